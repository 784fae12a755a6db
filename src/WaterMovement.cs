using UnityEngine;

public class WaterMovement : MonoBehaviour
{
    public float timeOffset = 120f;
    private string movementText="_Movement";
    private string uvOffsetText="_UVOffset";
    private Material materialToMove;
    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material gives this renderer its own copy, so others sharing the material keep
        // their offsets.
        materialToMove = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        Vector4 movement = materialToMove.GetVector(movementText);
        Vector4 uv = movement;

        // timeOffset shifts the phase; at Time.time 0 the scroll factor is already about 120.
        float timeToUse = Time.time + timeOffset;

        // Basic One
        uv += (Mathf.Sin(timeToUse) * 0.2f + timeToUse) * new Vector4(movement.x, movement.y, 0, 0);
        // Basic One
        uv += (Mathf.Cos(timeToUse) * 0.2f + timeToUse) * new Vector4(0, 0, movement.z, movement.w);

        materialToMove.SetVector(uvOffsetText, uv);
    }
}

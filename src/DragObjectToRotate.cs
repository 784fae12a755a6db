using UnityEngine;

/// <summary>
/// Turns this object around its vertical axis while the screen is dragged sideways. IsDragging
/// stays set from the moment the drag passes the threshold until the next press, so the tap that
/// ends a drag does not also open what lies under it.
/// </summary>
public class DragObjectToRotate : MonoBehaviour
{
    [SerializeField]
    private float degreesPerPixel = 0.4f;
    [SerializeField]
    private float dragThreshold = 10f;

    private bool isDragging = false;
    private bool isPressed = false;
    private Vector3 pressPosition;
    private Vector3 lastPosition;

    public bool IsDragging
    {
        get { return isDragging; }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            isPressed = true;
            isDragging = false;
            pressPosition = Input.mousePosition;
            lastPosition = pressPosition;
        }
        else if (isPressed && Input.GetMouseButton(0))
        {
            Vector3 position = Input.mousePosition;
            if (!isDragging && Mathf.Abs(position.x - pressPosition.x) > dragThreshold)
            {
                isDragging = true;
            }
            if (isDragging)
            {
                transform.Rotate(0f, -(position.x - lastPosition.x) * degreesPerPixel, 0f, Space.World);
            }
            lastPosition = position;
        }
        else
        {
            isPressed = false;
        }
    }
}

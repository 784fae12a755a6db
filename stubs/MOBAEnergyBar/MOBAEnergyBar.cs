// Stand-in for the MOBA energy bar asset: a health bar that holds its maximum, value (kept within
// 0..MaxValue) and cell texture; nothing is drawn.
using UnityEngine;

public class MOBAEnergyBar : MonoBehaviour
{
    [SerializeField] private float maxValue = 100f;
    [SerializeField] private float value = 100f;

    public Texture CellTexture { get; set; }

    public float MaxValue
    {
        get { return maxValue; }
        set { maxValue = Mathf.Max(0f, value); this.value = Mathf.Min(this.value, maxValue); }
    }

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp(value, 0f, maxValue); }
    }
}

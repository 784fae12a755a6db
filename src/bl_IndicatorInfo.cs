using UnityEngine;

/// <summary>
/// Element of the DamageIndicator 
/// </summary >
[System.Serializable]
public class bl_IndicatorInfo
{
    //Main direction of the indicator
    public Vector3 Direction = Vector3.zero;
    //Color of the indicator
    public Color Color = new Color(1, 1, 1, 0);
    //Size of the indicator
    public Vector2 Size;
    //Current time showing
    [HideInInspector] public float TimeToShow = 7.0f;
    //Size of the pivot reference
    [HideInInspector] public float PivotSize = 20f;  
    //Who sent the damage of the indicador
    public GameObject Sender;
    //If the indicator will show the other directions
    public bool ShowDistance;

    /// <summary>
    /// Only Direction is set; Size stays zero, Sender null and Color transparent white until
    /// assigned.
    /// </summary>
    public bl_IndicatorInfo(Vector3 vector)
    {
        Direction = vector;
    }
}

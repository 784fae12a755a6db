using UnityEngine;

/// <summary>
/// Information sent to the player when it is damaged
/// </summary>
[System.Serializable]
public class bl_DamageInfo
{
    //How many damage will give
    public float Damage;
    //Who sent the damage
    public GameObject Sender;

    /// <summary>
    /// Sender stays null unless set after construction.
    /// </summary>
    public bl_DamageInfo(float _damage)
    {
        Damage = _damage;
    }
}

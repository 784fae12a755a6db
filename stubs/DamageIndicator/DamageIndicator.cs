// Stand-in for the damage-indicator asset's bl_DamageDelegate and bl_IndicatorUtils: the damage event
// and the "show an indicator towards this attacker" call, which reach whoever listens (nothing drawn).
using System;
using UnityEngine;

public static class bl_DamageDelegate
{
    public delegate void DamageEventHandler(bl_DamageInfo info);

    public static DamageEventHandler OnDamageEvent = delegate { };
}

public static class bl_IndicatorUtils
{
    public static event Action<bl_IndicatorInfo> OnNewIndicator;

    public static void SetIndicator(GameObject sender)
    {
        if (sender == null)
            return;
        bl_IndicatorInfo info = new bl_IndicatorInfo(sender.transform.position) { Sender = sender };
        if (OnNewIndicator != null)
            OnNewIndicator(info);
    }
}

/*
 * Serializable gacha box contents: a total debris count and min/max pairs for debris types, gems
 * and gold.
 */
using System;

[Serializable]
public class GachaBoxModel : ModelBase
{
    public int TotalDebrisCount;

    public int MinDebrisType;
    public int MaxDebrisType;

    public int MinGem;
    public int MaxGem;

    public int MinGold;
    public int MaxGold;
}

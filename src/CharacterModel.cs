/*
 * Serializable character definition holding identity, rank, release and ordering flags, skill ids,
 * and five base stats, each paired with a per-level weight. Each Current getter grows linearly
 * from its base, adding the weight once per level above 1 and using this model's own Level.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterModel : ModelBase
{
    public string Id;
    public int GrowthType;
    public CharacterType RankType;
    public bool IsReleased;
    public bool IsNew;
    public int SortOrder;
    /// <summary>
    /// Level feeds every Current getter; at Level 1 each getter returns its base value unchanged.
    /// </summary>
    public int Level;

    public List<string> SkillIds;

    public float BaseHp;
    public float BaseAtk;
    public float BaseAtkSpeed;
    public float BaseRange;
    public float BaseCritical;

    public float HpWeight;
    public float AtkWeight;
    public float AtkSpeedWeight;
    public float RangeWeight;
    public float CriticalWeight;

    public float CurrentHp
    {
        get
        {
            // Example: BaseHp 200, HpWeight 15, Level 3 gives 200 + 15 * 2 = 230.
            return BaseHp + HpWeight * (Level - 1);
        }
    }

    public float CurrentAtk
    {
        get
        {
            return BaseAtk + AtkWeight * (Level - 1);
        }
    }

    public float CurrentAtkSpeed
    {
        get
        {
            return BaseAtkSpeed + AtkSpeedWeight * (Level - 1);
        }
    }

    public float CurrentRange
    {
        get
        {
            return BaseRange + RangeWeight * (Level - 1);
        }
    }

    public float CurrentCritical
    {
        get
        {
            return BaseCritical + CriticalWeight * (Level - 1);
        }
    }
}

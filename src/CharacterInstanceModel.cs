/*
 * Owned character record with an id and level, whose stats are computed from a linked
 * CharacterModel as base plus per-level weight times (Level - 1). The link is not serialized, so
 * it must be assigned after loading and before any stat is read, or the getters throw
 * NullReferenceException.
 */
using System;

[Serializable]
public class CharacterInstanceModel : ModelBase
{
    public string Id;
    public int Level;

    /// <summary>
    /// The getters read base and weight values from this model but always use this instance's
    /// Level, not characterModel.Level.
    /// </summary>
    [NonSerialized]
    public CharacterModel characterModel;

    public float CurrentHp
    {
        get
        {
            // Example: BaseHp 100, HpWeight 10, Level 5 gives 100 + 10 * 4 = 140; at Level 1 the
            // result is just BaseHp.
            return characterModel.BaseHp + characterModel.HpWeight * (Level - 1);
        }
    }

    public float CurrentAtk
    {
        get
        {
            return characterModel.BaseAtk + characterModel.AtkWeight * (Level - 1);
        }
    }

    public float CurrentAtkSpeed
    {
        get
        {
            return characterModel.BaseAtkSpeed + characterModel.AtkSpeedWeight * (Level - 1);
        }
    }

    public float CurrentRange
    {
        get
        {
            return characterModel.BaseRange + characterModel.RangeWeight * (Level - 1);
        }
    }

    public float CurrentCritical
    {
        get
        {
            return characterModel.BaseCritical + characterModel.CriticalWeight * (Level - 1);
        }
    }
}

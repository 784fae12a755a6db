/// <summary>
/// Skill charge kinds: NONE, HP, or ADDITIONAL_HP.
/// </summary>
public enum SkillChargeType
{
    NONE,
    HP,
    ADDITIONAL_HP
}

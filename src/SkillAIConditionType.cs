/// <summary>
/// Skill AI conditions: none, target visibility, lower HP or additional HP, or a near target.
/// </summary>
public enum SkillAIConditionType
{
    NONE,
    INVISIBLE_TARGET,
    VISIBLE_TARGET,
    LOWER_HP,
    LOWER_ADDITIONAL_HP,
    NEAR_TARGET
}

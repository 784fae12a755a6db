/// <summary>
/// Skill buff kinds covering speed, max HP and armor, damage, crit, healing, and sight range.
/// </summary>
public enum SkillBuffType
{
    NONE,
    BUFF_MOVE_SPEED,
    BUFF_ATTACK_SPEED,
    BUFF_MAX_HP,
    BUFF_ATTACK_DAMAGE,
    BUFF_CRITICAL_CHANCE,
    BUFF_MAX_ARMOR,
    BUFF_HEAL_PER_SEC,
    BUFF_ATTACK_SIGHT_RANGE
}

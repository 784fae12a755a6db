/// <summary>
/// Skill motions: down-sight, soar, roll, sprint, dash, and two weapon-swap forms.
/// </summary>
public enum SkillMotionType
{
    DOWNSIGHT,
    SOAR,
    ROLL,
    SPRINT,
    DASH,
    SWAP_WEAPON,
    SWAP_WEAPON_ATTACK
}

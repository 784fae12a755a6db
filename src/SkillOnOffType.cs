/// <summary>
/// On-off skill objects: barrier, drone, turret, trap, poison zone, and cat box.
/// </summary>
public enum SkillOnOffType
{
    BARRIER,
    DRONE,
    TURRET,
    TRAP,
    POISON_ZONE,
    CAT_BOX
}

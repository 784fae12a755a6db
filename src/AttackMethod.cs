/// <summary>
/// Each way an attack can land: default shots with headshot and CC variants, falls, explosions,
/// named skills, and suicide.
/// </summary>
public enum AttackMethod
{
    DEFAULT,
    DEFAULT_HEADSHOT,
    DEFAULT_CC,
    FALL,
    EXPLOSION,
    SKILL_GRENADE,
    SKILL_TRAP,
    SKILL_TURRET,
    SKILL_REFLECTION,
    SKILL_EMP,
    SKILL_POISON_ZONE,
    SKILL_BASH,
    SKILL_SWAP_WEAPON_ATTACK,
	SKILL_LAUNCH_GRENADE,
	SKILL_HOOK,
	SKILL_BLOCK,
	SKILL_CAT,
	SUICIDE
}

/// <summary>
/// Gameplay modes; UNSET is 0, so a field left uninitialized reads as UNSET.
/// </summary>
public enum GameplayModeType
{
    UNSET,
    F4A_DEATHMATCH,
    TEAM_DEATHMATCH,
    F4A_DEATHMATCH_NOOB
}

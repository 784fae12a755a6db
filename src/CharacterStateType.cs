/// <summary>
/// Character states from respawning through dead; NONE comes last, so its value is 5, not 0.
/// </summary>
public enum CharacterStateType
{
    RESPAWNING,
    RESPAWNED,
    ALIVE,
    DYING,
    DEAD,
    NONE
}

/// <summary>
/// Team membership: NONE is the zero default, followed by two teams.
/// </summary>
public enum CharacterTeamType
{
    NONE,
    TEAM_1,
    TEAM_2
}

/// <summary>
/// Quest goals: kill, play, win, or trophy.
/// </summary>
public enum QuestType
{
    KILL,
    PLAY,
    WIN,
    TROPHY
}

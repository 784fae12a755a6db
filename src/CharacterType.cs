/// <summary>
/// Four character grades, NORMAL through HEROIC, with values 0 to 3.
/// </summary>
public enum CharacterType
{
    NORMAL,
    RARE,
    ELITE,
    HEROIC
}

/// <summary>
/// Kinds of floating damage display; NUMBER is 0 and the other four follow as 1 to 4.
/// </summary>
public enum FloatingHUDDamageType
{
    NUMBER = 0,
    MISS,
    CRITICAL,
    HEADSHOT,
    CRITICAL_HEADSHOT
}

/// <summary>
/// CC effects: NONE, two movement limits, faint, and three DOT kinds: bleed, fire, poison.
/// </summary>
public enum CCType
{
    NONE,
    CC_MOVEMENT_SLOW,
    CC_MOVEMENT_BLOCK,
    CC_FAINT,
    CC_DOT_BLEED,
    CC_DOT_FIRE,
    CC_DOT_POISON
}

/// <summary>
/// Crosshair shapes DEFAULT, CIRCLE and POINT, where DEFAULT is the zero value.
/// </summary>
public enum CrossHairType
{
    DEFAULT,
    CIRCLE,
    POINT
}

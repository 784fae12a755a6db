/// <summary>Defines which component of the Transform should be synchronized.</summary>
public enum OnSerializeTransform
{
    /// <summary>
    /// OnlyPosition is 0 and the default, and All is 4.
    /// </summary>
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

/// <summary>
/// Defines how the updates of an observed object are synchronized.
/// </summary>
public enum ViewSynchronization
{
    /// <summary>
    /// Off is 0 and the default, and the explicit values survive reordering.
    /// </summary>
    Off = 0,
    ReliableDeltaCompressed = 1,
    Unreliable = 2,
    UnreliableOnChange = 3
}

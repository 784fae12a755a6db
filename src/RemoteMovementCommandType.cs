/// <summary>
/// Remote movement commands: NONE or TRAP.
/// </summary>
public enum RemoteMovementCommandType
{
    NONE,
    TRAP
}

/// <summary>
/// Connection life-cycle states, plus a state for initializing the application.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

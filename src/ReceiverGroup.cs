/// <summary>
/// Selects the group of clients that receives an event.
/// </summary>
public enum ReceiverGroup : byte
{
    /// <summary>Sends event to eveyrone but "me", this client</summary>
    Others = 0,

    /// <summary>Sends event to eveyrone in the room, including "me", this client</summary>
    All = 1,

    /// <summary>Sends event only to the Master Client. This client might not be the current Master Client anymore when the message is received.</summary>
    MasterClient = 2
}

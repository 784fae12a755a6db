/// <summary>Options for random matchmaking.</summary>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// Default option: Fills up rooms (oldest first) to get players together as fast as possible. Makes most sense with MaxPlayers > 0 and games that can only start with more players.
    /// </summary>
    FillRoom = 0,

    /// <summary>
    /// Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.
    /// </summary>
    SerialMatching = 1,

    /// <summary>
    /// Joins a (fully) random room. Expected MaxPlayers parameter as filter. Players distribute randomly across available rooms, and you could join a room that's almost full!
    /// </summary>
    RandomMatching = 2,
}

/// <summary>
/// Value 1 is unused: SqlLobby is 2 and AsyncRandomLobby is 3.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>Default Lobby (by name as string).</summary>
    Default = 0,

    /// <summary>Game-lists are accessible by SQL-like "where" filter. This lobby is used for matchmaking.</summary>
    SqlLobby = 2,

    /// <summary>Alternative matchmaking lobby, being an "async random lobby". This matchmaking only works for random matching.</summary>
    AsyncRandomLobby = 3,
}

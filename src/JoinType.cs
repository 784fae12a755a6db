/// <summary>
/// Internal join operations: create, join, join random, or join-or-create, with values 0 to 3.
/// </summary>
internal enum JoinType
{
    CreateRoom = 0,
    JoinRoom = 1,
    JoinRandomRoom = 2,
    JoinOrCreateRoom = 3
}

using System;

/// <summary>Used to define the type of properties handled by PhotonNetwork.GetCustomProperties and SetCustomProperties.</summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x00,

    Game = 0x01,

    Actor = 0x02,

    /// <summary>
    /// Equals 0x03. Test for it with &amp; or HasFlag, since it combines both bits.
    /// </summary>
    GameAndActor = Game | Actor
}

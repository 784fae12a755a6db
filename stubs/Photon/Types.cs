// Stand-in for Photon PUN Classic: the enums, options and small value types of its API.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public enum ClientState
{
    PeerCreated,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnecting,
    Disconnected,
    ConnectedToMaster,
    ConnectingToNameServer
}

public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042
}

public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    usw = 6,
    sa = 7,
    cae = 8,
    kr = 9,
    @in = 10,
    ru = 11,
    rue = 12,
    none = 4
}

public enum CustomAuthenticationType : byte
{
    Custom = 0,
    None = byte.MaxValue
}

/// <summary>
/// OthersBuffered is 3 here; PUN Classic puts AllBuffered at 3 and OthersBuffered at 4, and adds
/// AllViaServer and AllBufferedViaServer.
/// </summary>
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    OthersBuffered
}

/// <summary>
/// PUN Classic defines more messages, among them OnMasterClientSwitched between OnLeftRoom and
/// OnPhotonCreateRoomFailed, so the numbers here differ from its own.
/// </summary>
public enum PhotonNetworkingMessage
{
    OnConnectedToPhoton,
    OnLeftRoom,
    OnPhotonCreateRoomFailed,
    OnCreatedRoom,
    OnDisconnectedFromPhoton,
    OnJoinedRoom,
    OnPhotonRandomJoinFailed,
    OnConnectedToMaster,
    OnPhotonSerializeView,
    OnPhotonInstantiate,
    OnPhotonCustomRoomPropertiesChanged,
    OnPhotonPlayerPropertiesChanged
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string AuthGetParameters = "";
    public string Token;
    public string UserId;

    public AuthenticationValues()
    {
    }

    public void AddAuthParameter(string key, string value)
    {
        string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
        AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ampersand, Uri.EscapeDataString(key), Uri.EscapeDataString(value));
    }

    public override string ToString()
    {
        return string.Format("AuthenticationValues UserId: {0}, GetParameters: {1} Token available: {2}", UserId, AuthGetParameters, Token != null);
    }
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby()
    {
        Name = string.Empty;
        Type = LobbyType.Default;
    }

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }

    public override string ToString()
    {
        return string.Format("lobby '{0}'[{1}]", Name, Type);
    }
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public struct PhotonMessageInfo
{
    private readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    internal double timestamp
    {
        get { return (uint)timeInt / 1000.0; }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
    }
}

/// <summary>The values one observed component writes in one update, read back in the same order.</summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int readIndex;

    internal PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public bool isReading
    {
        get { return !write; }
    }

    public object ReceiveNext()
    {
        if (write)
        {
            UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return data[readIndex++];
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            UnityEngine.Debug.LogError("Error: you cannot write/send to this stream that you are reading!");
            return;
        }
        data.Add(obj);
    }
}

// Stand-in for Photon PUN Classic's RoomInfo and Room: the one room, which lives on this machine.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
    protected string nameField;
    protected bool openField = true;
    protected bool visibleField = true;
    protected byte maxPlayersField;

    internal RoomInfo(string roomName, Hashtable properties)
    {
        nameField = roomName;
        CustomProperties = new Hashtable();
        if (properties != null)
            foreach (KeyValuePair<object, object> pair in properties)
                if (pair.Key is string && pair.Value != null)
                    CustomProperties[pair.Key] = pair.Value;
    }

    public Hashtable CustomProperties { get; private set; }

    /// <summary>
    /// Never set, so it is always 0 and ToString always reports 0 players; in PUN Classic it holds
    /// the room's player count.
    /// </summary>
    private int PlayerCount { get; }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", nameField, visibleField ? "visible" : "hidden", openField ? "open" : "closed", maxPlayersField, PlayerCount);
    }
}

public class Room : RoomInfo
{
    internal Room(string roomName, RoomOptions options) : base(roomName, options == null ? null : options.CustomRoomProperties)
    {
        if (options == null)
            options = new RoomOptions();
        visibleField = options.IsVisible;
        openField = options.IsOpen;
        maxPlayersField = options.MaxPlayers;
    }

    public new bool IsOpen
    {
        get { return openField; }
        // Only changes the local field; PUN Classic also sends the change to the server.
        set { openField = value; }
    }

    public new byte MaxPlayers
    {
        get { return maxPlayersField; }
    }

    /// <summary>Merges the string-keyed values (a null value removes its key) and tells every listener.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
            return;
        if (expectedValues != null && expectedValues.Count > 0)
            foreach (KeyValuePair<object, object> pair in expectedValues)
                if (!Equals(CustomProperties[pair.Key], pair.Value))
                    return;
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
        {
            if (!(pair.Key is string))
                continue;
            changed[pair.Key] = pair.Value;
            if (pair.Value == null)
                CustomProperties.Remove(pair.Key);
            else
                CustomProperties[pair.Key] = pair.Value;
        }
        PhotonNetwork.SendMonoMessage(PhotonNetworkingMessage.OnPhotonCustomRoomPropertiesChanged, changed);
    }
}

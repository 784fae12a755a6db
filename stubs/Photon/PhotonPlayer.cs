// Stand-in for Photon PUN Classic's PhotonPlayer: a player of the local room, with custom properties kept here.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer : IComparable<PhotonPlayer>, IEquatable<PhotonPlayer>
{
    private int actorID;
    private string nickName = string.Empty;
    public readonly bool IsLocal;
    public object TagObject;

    internal PhotonPlayer(bool isLocal, int actorID, string name)
    {
        CustomProperties = new Hashtable();
        IsLocal = isLocal;
        this.actorID = actorID;
        nickName = name;
    }

    public int ID
    {
        get { return actorID; }
    }

    public string NickName
    {
        get { return nickName; }
        set
        {
            if (!IsLocal)
            {
                UnityEngine.Debug.LogWarning("Error: Cannot change the name of a remote player!");
                return;
            }
            if (string.IsNullOrEmpty(value) || value.Equals(nickName))
                return;
            nickName = value;
        }
    }

    private bool IsMasterClient
    {
        get { return PhotonNetwork.masterClient == this; }
    }

    public Hashtable CustomProperties { get; internal set; }

    internal void ChangeLocalID(int newID)
    {
        actorID = newID;
    }

    /// <summary>Merges the string-keyed values (a null value removes its key) and tells every listener.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        // webForward is ignored and nothing is sent, whereas PUN Classic sends an online player's
        // change to the room server, which checks expectedValues itself.
        if (propertiesToSet == null)
            return;
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
            if (pair.Key is string)
                changed[pair.Key] = pair.Value;
        if (expectedValues != null && expectedValues.Count > 0)
            foreach (KeyValuePair<object, object> pair in expectedValues)
                if (!Equals(CustomProperties[pair.Key], pair.Value))
                    return;
        foreach (KeyValuePair<object, object> pair in changed)
        {
            if (pair.Value == null)
                CustomProperties.Remove(pair.Key);
            else
                CustomProperties[pair.Key] = pair.Value;
        }
        PhotonNetwork.SendMonoMessage(PhotonNetworkingMessage.OnPhotonPlayerPropertiesChanged, new object[] { this, changed });
    }

    internal static PhotonPlayer Find(int ID)
    {
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
            if (p.ID == ID)
                return p;
        return null;
    }

    public int CompareTo(PhotonPlayer other)
    {
        return other == null ? -1 : ID.CompareTo(other.ID);
    }

    public bool Equals(PhotonPlayer other)
    {
        return other != null && ReferenceEquals(this, other);
    }

    /// <summary>
    /// Equality here is by reference, with the default hash, whereas in PUN Classic players with
    /// the same ID are equal and the ID is the hash.
    /// </summary>
    public override bool Equals(object p)
    {
        return Equals(p as PhotonPlayer);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'{2}", ID, NickName, IsMasterClient ? "(master)" : "");
    }
}

// Stand-in for Photon PUN Classic's PhotonNetwork: the realtime server is not rebuilt; the one room lives on this machine and holds the local player, whose bots play in it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public class Region
{
    public CloudRegionCode Code;
    public int Ping;
}

public class NetworkingPeer
{
    public static bool IsModifiedLib;
    public int MaximumTransferUnit = 1200;
    public CloudRegionCode CloudRegion = CloudRegionCode.none;
    public List<Region> AvailableRegions = new List<Region>();
}

public static class PhotonNetwork
{
    private const CloudRegionCode DefaultRegion = CloudRegionCode.eu;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    private static int sendRateOnSerialize = 10;
    public static float BackgroundTimeout = 60.0f;
    public static int MaxResendsBeforeDisconnect = 5;
    public static Type SendMonoMessageTargetType = typeof(UnityEngine.MonoBehaviour);
    public static AuthenticationValues AuthValues;

    private const short NoRandomMatchFound = 32760;
    private const short OperationNotAllowedInCurrentState = -3;
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static readonly Dictionary<int, object[]> instantiationData = new Dictionary<int, object[]>();
    private static readonly List<Pending> pending = new List<Pending>();
    private static PhotonHandler handler;
    private static HashSet<GameObject> monoMessageTargets;
    private static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");
    private static ClientState state = ClientState.PeerCreated;
    private static bool offline;
    private static bool queueRunning = true;
    private static Room currentRoom;
    private static int lastViewSubId;
    private static int lastSceneViewId;
    private static float nextSerializeTime;

    private class Pending
    {
        public int Frame;
        public bool Always;
        public Action Run;
    }

    #region State
    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    internal static PhotonPlayer masterClient
    {
        get { return offline || currentRoom != null ? localPlayer : null; }
    }

    internal static PhotonPlayer[] playerList
    {
        get { return new[] { localPlayer }; }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
                return;
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
                state = ClientState.Disconnected;
            offline = value;
            currentRoom = null;
            localPlayer.ChangeLocalID(-1);
            if (offline)
            {
                EnsureHandler();
                networkingPeer.CloudRegion = CloudRegionCode.none;
                // OnConnectedToMaster arrives one frame later through Service, even while the
                // message queue is paused, and is dropped if offline mode ends first; PUN sends it
                // at once from the setter.
                Enqueue(() =>
                {
                    if (offline)
                        SendMonoMessage(PhotonNetworkingMessage.OnConnectedToMaster);
                }, true);
            }
        }
    }

    public static bool connected
    {
        get
        {
            if (offline)
                return true;
            switch (state)
            {
                case ClientState.ConnectedToMaster:
                case ClientState.JoinedLobby:
                case ClientState.Joining:
                case ClientState.Joined:
                case ClientState.Leaving:
                    return true;
                default:
                    return false;
            }
        }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (offline)
                return currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            return state;
        }
    }

    public static bool inRoom
    {
        get { return connectionStateDetailed == ClientState.Joined; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static bool isMasterClient
    {
        get { return offline || (currentRoom != null && localPlayer.ID == 1); }
    }

    public static int countOfPlayers
    {
        // PUN reports the players on the whole Photon application, taken from the server's
        // statistics; here it is 1 while connected and 0 otherwise.
        get { return connected ? 1 : 0; }
    }

    /// <summary>The room's clock in seconds: game time offline (as PUN), else the clock of this machine, which serves the room.</summary>
    public static double time
    {
        get { return offline ? Time.time : Time.realtimeSinceStartup; }
    }

    public static bool isMessageQueueRunning
    {
        get { return queueRunning; }
        set { queueRunning = value; }
    }

    /// <summary>When not set, the GameObjects that carry a component of SendMonoMessageTargetType, as PUN sends its callbacks to.</summary>
    public static HashSet<GameObject> SendMonoMessageTargets
    {
        // Reading this while it is unset gives a newly found set; in PUN the field stays null
        // until the game assigns a set.
        get { return monoMessageTargets ?? FindGameObjectsWithComponent(SendMonoMessageTargetType); }
        set { monoMessageTargets = value; }
    }

    /// <summary>The room is in this process: a round trip to it takes no time.</summary>
    public static int GetPing()
    {
        return 0;
    }
    #endregion

    #region Connection
    /// <summary>
    /// No server settings are read and no region is pinged. The region stored in preferences is
    /// used, or DefaultRegion, which is then stored; PUN takes its host and region from
    /// PhotonServerSettings.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        CloudRegionCode best = PhotonHandler.BestRegionCodeInPreferences;
        if (best == CloudRegionCode.none)
        {
            best = DefaultRegion;
            PhotonHandler.BestRegionCodeInPreferences = best;
        }
        return Connect(gameVersion, best);
    }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if (region == CloudRegionCode.none)
        {
            Debug.LogError("ConnectToRegion() failed. Use a region other than 'none'.");
            return false;
        }
        return Connect(gameVersion, region);
    }

    public static bool OverrideBestCloudServer(CloudRegionCode region)
    {
        PhotonHandler.BestRegionCodeInPreferences = region;
        return true;
    }

    private static bool Connect(string version, CloudRegionCode region)
    {
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        EnsureHandler();
        state = ClientState.ConnectingToNameServer;
        // No server is contacted: the state becomes ConnectedToMaster in Service one frame later
        // at the earliest, where PUN waits for the name server and then the master server to
        // answer.
        Enqueue(() =>
        {
            if (state != ClientState.ConnectingToNameServer)
                return;
            networkingPeer.CloudRegion = region;
            state = ClientState.ConnectedToMaster;
            SendMonoMessage(PhotonNetworkingMessage.OnConnectedToPhoton);
            SendMonoMessage(PhotonNetworkingMessage.OnConnectedToMaster);
        }, false);
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            bool wasInRoom = currentRoom != null;
            offline = false;
            LeaveRoomNow();
            state = ClientState.Disconnected;
            if (wasInRoom)
                SendMonoMessage(PhotonNetworkingMessage.OnLeftRoom);
            SendMonoMessage(PhotonNetworkingMessage.OnDisconnectedFromPhoton);
            return;
        }
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected)
        {
            Debug.LogWarning("Disconnect() was skipped: already disconnected.");
            return;
        }
        state = ClientState.Disconnecting;
        Enqueue(() =>
        {
            bool wasInRoom = currentRoom != null;
            LeaveRoomNow();
            state = ClientState.Disconnected;
            if (wasInRoom)
                SendMonoMessage(PhotonNetworkingMessage.OnLeftRoom);
            SendMonoMessage(PhotonNetworkingMessage.OnDisconnectedFromPhoton);
        }, false);
    }
    #endregion

    #region Rooms
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
        {
            if (currentRoom != null)
            {
                SendMonoMessage(PhotonNetworkingMessage.OnPhotonCreateRoomFailed, OperationNotAllowedInCurrentState, "CreateRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterRoom(roomName, roomOptions, true);
            return true;
        }
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        state = ClientState.Joining;
        Enqueue(() =>
        {
            if (state == ClientState.Joining)
                EnterRoom(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions, true);
        }, false);
        return true;
    }

    /// <summary>No room is open on this machine but the one the local player is in, so online a random join always fails.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (offline)
        {
            if (currentRoom != null)
            {
                SendMonoMessage(PhotonNetworkingMessage.OnPhotonRandomJoinFailed, OperationNotAllowedInCurrentState, "JoinRandomRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterRoom("offline room", null, true);
            return true;
        }
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
        {
            Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        state = ClientState.Joining;
        Enqueue(() =>
        {
            if (state != ClientState.Joining)
                return;
            state = ClientState.ConnectedToMaster;
            SendMonoMessage(PhotonNetworkingMessage.OnPhotonRandomJoinFailed, NoRandomMatchFound, "No match found");
        }, false);
        return true;
    }

    private static void EnterRoom(string roomName, RoomOptions options, bool created)
    {
        currentRoom = new Room(roomName, options);
        // The local player always becomes actor 1 and so master client; in PUN the server numbers
        // the actors in the order they join a room.
        localPlayer.ChangeLocalID(1);
        state = ClientState.Joined;
        if (created)
            SendMonoMessage(PhotonNetworkingMessage.OnCreatedRoom);
        SendMonoMessage(PhotonNetworkingMessage.OnJoinedRoom);
    }

    private static void LeaveRoomNow()
    {
        foreach (PhotonView view in views.Values.ToArray())
            if (view != null && view.isRuntimeInstantiated && view.gameObject != null)
                UnityEngine.Object.Destroy(view.gameObject);
        currentRoom = null;
        localPlayer.ChangeLocalID(-1);
        lastViewSubId = 0;
    }
    #endregion

    #region Instantiate and Destroy
    /// <summary>Builds the prefab of that name in Resources, gives its views fresh ids owned by the local player, then calls OnPhotonInstantiate.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0)
        {
            Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName);
            return null;
        }
        int[] ids = new int[prefabViews.Length];
        for (int i = 0; i < ids.Length; i++)
            ids[i] = AllocateViewID(localPlayer.ID);
        int instantiationId = ids[0];
        instantiationData[instantiationId] = data;

        int[] savedIds = prefabViews.Select(v => v.viewID).ToArray();
        int[] savedOwners = prefabViews.Select(v => v.ownerId).ToArray();
        int[] savedInstantiations = prefabViews.Select(v => v.instantiationId).ToArray();
        byte[] savedGroups = prefabViews.Select(v => v.group).ToArray();
        for (int i = 0; i < prefabViews.Length; i++)
            SetUp(prefabViews[i], ids[i], instantiationId, group, data, false);
        GameObject clone;
        try
        {
            clone = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].viewID = savedIds[i];
                prefabViews[i].ownerId = savedOwners[i];
                prefabViews[i].instantiationId = savedInstantiations[i];
                prefabViews[i].group = savedGroups[i];
                prefabViews[i].isRuntimeInstantiated = false;
                prefabViews[i].instantiationData = null;
            }
        }
        PhotonView[] cloneViews = clone.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < cloneViews.Length && i < ids.Length; i++)
            SetUp(cloneViews[i], ids[i], instantiationId, group, data, true);

        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, TimeStamp(), cloneViews.Length > 0 ? cloneViews[0] : null);
        foreach (UnityEngine.MonoBehaviour b in clone.GetComponents<UnityEngine.MonoBehaviour>())
            if (b != null)
                Engine.CallMessage(b, PhotonNetworkingMessage.OnPhotonInstantiate.ToString(), new object[] { info });
        return clone;
    }

    private static void SetUp(PhotonView view, int id, int instantiationId, byte group, object[] data, bool register)
    {
        view.viewID = id;
        view.ownerId = localPlayer.ID;
        view.instantiationId = instantiationId;
        view.group = group;
        view.isRuntimeInstantiated = true;
        view.instantiationData = data;
        if (register)
            RegisterView(view);
    }

    public static void Destroy(GameObject targetGo)
    {
        // A null object returns silently here; PUN logs an error for it.
        if (targetGo == null)
            return;
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        Destroy(view);
    }

    private static void Destroy(PhotonView targetView)
    {
        if (targetView == null)
            return;
        if (targetView.instantiationId < 1)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + targetView + ". Not Destroying GameObject or PhotonViews!");
            return;
        }
        if (inRoom && !targetView.isMine)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + targetView);
            return;
        }
        foreach (PhotonView view in targetView.gameObject.GetComponentsInChildren<PhotonView>(true))
            UnregisterView(view);
        UnityEngine.Object.Destroy(targetView.gameObject);
    }

    private static int AllocateViewID(int ownerId)
    {
        for (int i = 0; i < PhotonView.MaxViewIds - 1; i++)
        {
            lastViewSubId = lastViewSubId % (PhotonView.MaxViewIds - 1) + 1;
            int id = ownerId * PhotonView.MaxViewIds + lastViewSubId;
            if (!views.ContainsKey(id))
                return id;
        }
        throw new Exception(string.Format("AllocateViewID() failed. User {0} is out of subIds, as all viewIDs are used.", ownerId));
    }

    internal static int AllocateSceneViewID()
    {
        for (int i = 0; i < PhotonView.MaxViewIds - 1; i++)
        {
            lastSceneViewId = lastSceneViewId % (PhotonView.MaxViewIds - 1) + 1;
            if (!views.ContainsKey(lastSceneViewId))
                return lastSceneViewId;
        }
        return 0;
    }

    internal static void RegisterView(PhotonView view)
    {
        if (view.viewID == 0)
            return;
        PhotonView known;
        if (views.TryGetValue(view.viewID, out known) && known != view && known != null)
            Debug.LogError(string.Format("PhotonView ID duplicate found: {0}. New: {1} old: {2}.", view.viewID, view, known));
        // On a duplicate id the newer view replaces the older one in the table and the older
        // object is left alone; PUN destroys the older view's GameObject locally.
        views[view.viewID] = view;
        view.Registered = true;
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView known;
        if (views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view))
            views.Remove(view.viewID);
        view.Registered = false;
    }

    internal static void ViewDestroyed(PhotonView view)
    {
        UnregisterView(view);
        if (view.instantiationId == view.viewID)
            instantiationData.Remove(view.instantiationId);
    }

    internal static object[] FetchInstantiationData(int instantiationId)
    {
        object[] data;
        return instantiationId != 0 && instantiationData.TryGetValue(instantiationId, out data) ? data : null;
    }
    #endregion

    #region RPC
    private static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();

    /// <summary>The room holds one real player, so every target but Others (and a remote player) means this machine, once.</summary>
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (view.viewID < 1)
            Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);
        if (currentRoom == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        bool local = targetPlayer != null
            ? targetPlayer == localPlayer
            : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || isMasterClient);
        if (local)
            ExecuteRpc(view, methodName, parameters ?? new object[0]);
    }

    private static MethodInfo[] RpcMethods(Type type)
    {
        MethodInfo[] found;
        if (rpcMethods.TryGetValue(type, out found))
            return found;
        List<MethodInfo> list = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.IsDefined(typeof(PunRPC), true) && !list.Any(k => k.Name == m.Name && k.GetBaseDefinition() == m.GetBaseDefinition()))
                    list.Add(m);
        found = list.ToArray();
        rpcMethods[type] = found;
        return found;
    }

    private static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
    {
        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, TimeStamp(), view);
        int named = 0;
        int called = 0;
        foreach (UnityEngine.MonoBehaviour b in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (b == null)
                continue;
            foreach (MethodInfo m in RpcMethods(b.GetType()))
            {
                if (m.Name != methodName)
                    continue;
                named++;
                object[] args = FitArguments(m.GetParameters(), parameters, info);
                if (args == null)
                    continue;
                called++;
                try
                {
                    object result = m.Invoke(b, args);
                    System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                    if (routine != null)
                        b.StartCoroutine(routine);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
        // Any number of calls above zero passes without a message; PUN also calls each matching
        // method but logs an error when more than one took the call.
        if (called > 0)
            return;
        string argTypes = string.Join(", ", parameters.Select(p => p == null ? "null" : p.GetType().Name).ToArray());
        if (named == 0)
            Debug.LogError(string.Format("PhotonView with ID {0} has no method \"{1}\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: {2}", view.viewID, methodName, argTypes));
        else
            Debug.LogError(string.Format("PhotonView with ID {0} has no method \"{1}\" that takes {2} argument(s): {3}", view.viewID, methodName, parameters.Length, argTypes));
    }

    private static object[] FitArguments(ParameterInfo[] wanted, object[] given, PhotonMessageInfo info)
    {
        bool withInfo = wanted.Length == given.Length + 1 && wanted[wanted.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (wanted.Length != given.Length && !withInfo)
        {
            if (wanted.Length == 1 && wanted[0].ParameterType == typeof(object[]))
                return new object[] { given };
            return null;
        }
        object[] args = new object[wanted.Length];
        for (int i = 0; i < given.Length; i++)
        {
            Type type = wanted[i].ParameterType;
            object value = given[i];
            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                    return null;
            }
            else if (!type.IsInstanceOfType(value))
            {
                if (type.IsEnum && Enum.GetUnderlyingType(type) == value.GetType())
                    value = Enum.ToObject(type, value);
                else
                    return null;
            }
            args[i] = value;
        }
        if (withInfo)
            args[wanted.Length - 1] = info;
        return args;
    }
    #endregion

    #region Callbacks and frames
    private static void EnsureHandler()
    {
        if (handler != null)
            return;
        GameObject go = new GameObject("PhotonMono");
        UnityEngine.Object.DontDestroyOnLoad(go);
        handler = go.AddComponent<PhotonHandler>();
    }

    /// <summary>The handler goes only when the player is reset (tests): the network state goes with it.</summary>
    internal static void HandlerGone(PhotonHandler gone)
    {
        if (!ReferenceEquals(gone, handler))
            return;
        handler = null;
        pending.Clear();
        views.Clear();
        instantiationData.Clear();
        monoMessageTargets = null;
        localPlayer = new PhotonPlayer(true, -1, "");
        state = ClientState.PeerCreated;
        offline = false;
        queueRunning = true;
        currentRoom = null;
        lastViewSubId = 0;
        lastSceneViewId = 0;
        nextSerializeTime = 0f;
        AuthValues = null;
        SendMonoMessageTargetType = typeof(UnityEngine.MonoBehaviour);
        networkingPeer.CloudRegion = CloudRegionCode.none;
        networkingPeer.AvailableRegions = new List<Region>();
    }

    private static void Enqueue(Action run, bool always)
    {
        pending.Add(new Pending { Frame = Time.frameCount + 1, Always = always, Run = run });
    }

    private static int TimeStamp()
    {
        return (int)(long)(time * 1000.0);
    }

    /// <summary>One frame of the local room: due callbacks, then the observed views' updates, both held while the message queue is paused.</summary>
    internal static void Service()
    {
        foreach (Pending p in pending.ToArray())
        {
            if (p.Frame > Time.frameCount || (!queueRunning && !p.Always))
                continue;
            pending.Remove(p);
            p.Run();
        }
        // Observed views are serialized even offline and while the local player is alone in the
        // room; PUN skips OnPhotonSerializeView in offline mode and with one player.
        if (!queueRunning || !inRoom || Time.realtimeSinceStartup < nextSerializeTime)
            return;
        nextSerializeTime = Time.realtimeSinceStartup + 1f / Mathf.Max(1, sendRateOnSerialize) - 1e-4f;
        foreach (PhotonView view in views.Values.ToArray())
        {
            if (view == null || view.synchronization == ViewSynchronization.Off || !view.isMine || !view.gameObject.activeInHierarchy)
                continue;
            PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, TimeStamp(), view);
            foreach (Component observed in view.ObservedComponents.ToArray())
            {
                if (observed == null)
                    continue;
                // The written stream is discarded and no other client reads it, whereas PUN sends
                // it to the room's other players, whose copies get it in reading mode.
                PhotonStream stream = new PhotonStream(true, null);
                IPunObservable observable = observed as IPunObservable;
                if (observable != null)
                    observable.OnPhotonSerializeView(stream, info);
                else if (observed is UnityEngine.MonoBehaviour)
                    Engine.CallMessage((UnityEngine.MonoBehaviour)observed, PhotonNetworkingMessage.OnPhotonSerializeView.ToString(), new object[] { stream, info });
            }
        }
    }

    private static HashSet<GameObject> FindGameObjectsWithComponent(Type type)
    {
        HashSet<GameObject> found = new HashSet<GameObject>();
        foreach (UnityEngine.Object o in Engine.FindObjects(type ?? typeof(UnityEngine.MonoBehaviour)))
        {
            Component c = o as Component;
            if (c != null)
                found.Add(c.gameObject);
        }
        return found;
    }

    /// <summary>As PUN: the callback goes by name to every MonoBehaviour of the target objects, with one argument, or with the
    /// arguments as one object[] when there are several.</summary>
    internal static void SendMonoMessage(PhotonNetworkingMessage message, params object[] parameters)
    {
        HashSet<GameObject> targets = SendMonoMessageTargets;
        // PunBehaviour objects are added even to a set the game assigned, which changes that set;
        // PUN sends only to the assigned set or, when none is set, to the found objects.
        foreach (UnityEngine.Object o in Engine.FindObjects(typeof(Photon.PunBehaviour)))
            targets.Add(((Component)o).gameObject);
        string name = message.ToString();
        object[] args = parameters == null || parameters.Length == 0 ? null
            : new object[] { parameters.Length == 1 ? parameters[0] : parameters };
        foreach (GameObject go in targets.ToArray())
        {
            if (go == null || !go.activeInHierarchy)
                continue;
            foreach (UnityEngine.MonoBehaviour b in go.GetComponents<UnityEngine.MonoBehaviour>())
                if (b != null && !Engine.CallMessage(b, name, args) && args != null)
                    Engine.CallMessage(b, name, null);
        }
    }
    #endregion
}

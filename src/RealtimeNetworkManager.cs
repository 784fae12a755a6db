/*
 * Drives the Photon session from login through matchmaking to the in-game map and back.
 * StartRealtimeNetwork logs in with the auth values stored by SetPhotonAuthInfo, or returns to the
 * Outgame scene if there are none, and then connects online or switches to offline mode.
 * OnConnectedToMaster then joins a random room that matches a C0/C1 SQL filter or creates one.
 * OnJoinedRoom reads the room's mode and map and loads the map scene, pausing the message queue
 * until the scene's controllers have initialized. A disconnect leads to BackToOutgame, which
 * clears per-slot player properties and reloads Outgame, while the failure callbacks leave a
 * localized cause in RecentDisconnectReason.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ExitGames.Client.Photon;
using Facebook.Unity;
using SmartLocalization;

public class RealtimeNetworkManager : Photon.PunBehaviour {
	/// <summary>
	/// Sent as the game version string on both connect paths in LogInPhoton.
	/// </summary>
	[SerializeField] private int version;
	public int Version {
		get { return version; }
	}

	public string NickName {
		get { return PhotonNetwork.player.NickName; }
		set { 	
			PhotonNetwork.player.NickName = value;
		}
	}

	#region StaticMemberVariables
	/// <summary>
	/// Lazily finds the first manager in the loaded scenes and caches it, so it is null if no
	/// manager exists yet.
	/// </summary>
	public static RealtimeNetworkManager Instance { 
		get {
			if (instance == null)
				instance = FindObjectOfType<RealtimeNetworkManager> ();
			return instance;
		}
	} private static RealtimeNetworkManager instance = null; 

	/// <summary>
	/// Number of per-player slots cleared in ResetPlayerRoomData, and the room size for every mode
	/// except F4A_DEATHMATCH_NOOB.
	/// </summary>
	public static int NumberOfPlayers = 8;
	#endregion

	private int joinRoomAttemptCount = 0;

	/// <summary>
	/// When true, OnConnectedToMaster tries a random join, and when false it creates a room
	/// directly.
	/// </summary>
	private bool joinMode = true;
	public bool JoinMode {
		get { return joinMode; }
		set { joinMode = value; }
	}

	/// <summary>
	/// Null means public matchmaking in the SQL lobby "mainLobby". Otherwise the value names a
	/// default-type lobby for CreateRoom, join mode does nothing on connect, and CloseRoom is
	/// skipped.
	/// </summary>
	private string currentRoomName = null;
	public string CurrentRoomName {
		get { return currentRoomName; }
		set { currentRoomName = value; }
	}

	#region DisconnectRecognition
	/// <summary>
	/// Cleared to empty at each login and overwritten with a localized message by the ping check
	/// and the failure callbacks.
	/// </summary>
	public string RecentDisconnectReason = "NO_PROBLEM";
	/// <summary>
	/// Maximum ping in milliseconds that OnConnectedToMaster accepts before it disconnects.
	/// </summary>
	private int pingLimit = 500;
	#endregion

	#region ModeType
	[SerializeField] private GameplayModeType gameplayMode;

	public GameplayModeType GameplayMode {
		get { return gameplayMode; }
		set { gameplayMode = value; }
	}

	[SerializeField] private bool offlineMode = false;

	public bool OfflineMode {
		get { return offlineMode; }
		set { offlineMode = value; }
	}

	#endregion	

	void Start () {
		SetPhotonSettings ();
	}

	#region RegionSelection
	/// <summary>
	/// Maps an option name to a Photon region, for example "KOREA" gives kr. "AUTO" and any unknown
	/// name both give none.
	/// </summary>
	public CloudRegionCode GetRegionCodeFromServerModeType(string type) {
		switch (type) {
		case "AUTO":			return CloudRegionCode.none;
		case "US_EAST":			return CloudRegionCode.us;
		case "US_WEST":			return CloudRegionCode.usw;
		case "CANADA":			return CloudRegionCode.cae;
		case "SOUTH_AMERICA":	return CloudRegionCode.sa;
		case "ASIA":			return CloudRegionCode.asia;
		case "KOREA":			return CloudRegionCode.kr;
		case "JAPAN":			return CloudRegionCode.jp;
		case "INDIA":			return CloudRegionCode.@in;
		case "EU":				return CloudRegionCode.eu;
		case "RUSSIA_EAST":		return CloudRegionCode.rue;
		case "RUSSIA_WEST":		return CloudRegionCode.ru;
		case "AUSTRALIA":		return CloudRegionCode.au;
		default: 				return CloudRegionCode.none;
		}
	}
	#endregion

	// ====================================================================================

	private void SetPhotonSettings() {
		// Applied once from Start, before any connect call.
		PhotonNetwork.MaxResendsBeforeDisconnect = 10;
		PhotonNetwork.networkingPeer.MaximumTransferUnit = 520;
		PhotonNetwork.BackgroundTimeout = 5.0f;
		PhotonNetwork.SendMonoMessageTargetType = typeof(Photon.PunBehaviour);
		NetworkingPeer.IsModifiedLib = true;
		PhotonHandler.IsModifiedLib = true;
	}

	/// <summary>
	/// True raises the background timeout to 60 seconds, after first despawning local AI characters
	/// when online. False restores the 5 seconds set in SetPhotonSettings.
	/// </summary>
	public void SetDisconnectTimeForAds(bool value) {
		if (!value) {
			PhotonNetwork.BackgroundTimeout = 5.0f;
		} else {
			if (!PhotonNetwork.offlineMode) {
				FindObjectOfType<SpawnController> ().DespawnAllLocalAICharacters ();
			}
			PhotonNetwork.BackgroundTimeout = 60.0f;
		}
	}

	/// <summary>
	/// Writes each region's measured ping to PlayerPrefs under "ping_" plus the region code.
	/// </summary>
	public void SaveRegionPings() { // for manual setting
		foreach (Region ping in PhotonNetwork.networkingPeer.AvailableRegions) {
			Debug.Log (ping.Code + ", " + ping.Ping);
			PlayerPrefs.SetInt ("ping_" + ping.Code, ping.Ping);
		}
	}

	/// <summary>
	/// Must run before StartRealtimeNetwork, which only logs in when AuthValues is non-null.
	/// </summary>
	public void SetPhotonAuthInfo(string storageKey, string uuid, string nickname) {
		AuthenticationValues auth = new AuthenticationValues ();
		auth.AuthType = CustomAuthenticationType.Custom;
		auth.AddAuthParameter ("storage_key", storageKey);
		auth.AddAuthParameter ("uuid", uuid);
		auth.AddAuthParameter ("nickname", nickname);
		PhotonNetwork.AuthValues = auth;
	}

	public void StartRealtimeNetwork() {
		if (PhotonNetwork.AuthValues != null)
			LogInPhoton ();
		else
			BackToOutgame ();
	}

	private void LogInPhoton() {
		if (PhotonHandler.AppQuits)
			return;
		Debug.Log ("RealtimeNetworkManager.LogInPhoton");

		NickName = ServerNetworkManager.Instance.UserInfo.Nickname;

		// The key includes the app version, so the stored best region is reset to none once per
		// app version, and the check at 162 then uses ConnectUsingSettings.
		string serverSetting = "server_setting_exist_" + Application.version;
		if (!PlayerPrefs.HasKey (serverSetting)) {
			PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;
			PlayerPrefs.SetInt (serverSetting, 1);
		}

		RecentDisconnectReason = "";

		// System.Version throws on malformed strings and compares every component, so "1.2" and
		// "1.2.0" are not equal because their build parts are -1 and 0.
		Version serverReviewVersion = new Version (ServerNetworkManager.Instance.CatalogInfo.ReviewVersion);
		Version thisAppVersion = new Version (Application.version);
		if ((serverReviewVersion == thisAppVersion && Application.platform == RuntimePlatform.IPhonePlayer) || offlineMode) {
			StartCoroutine (ConnectOfflineCoroutine());
		} else {
			if (OptionManager.Instance.Server == OptionManager.ServerModeType.AUTO || PhotonHandler.BestRegionCodeInPreferences == CloudRegionCode.none)
				PhotonNetwork.ConnectUsingSettings (version.ToString());
			else
				PhotonNetwork.ConnectToRegion (GetRegionCodeFromServerModeType (OptionManager.Instance.Server.ToString()), version.ToString());
		}
	}

	/// <summary>
	/// Waits one frame before switching PUN to offline mode.
	/// </summary>
	IEnumerator ConnectOfflineCoroutine() {
		yield return -1;
		PhotonNetwork.offlineMode = true;
	}

	/// <summary>
	/// Guards against overlapping returns. It is cleared one frame after LoadOutGame is called.
	/// </summary>
	private bool isReturningToOutgame = false;
	private void BackToOutgame() {
		if (PhotonHandler.AppQuits || isReturningToOutgame)
			return;

		isReturningToOutgame = true;

		// The fade only runs when no "Temp Objects" exists.
		if (GameObject.Find ("Temp Objects") == null)
			FindObjectOfType<UIViewFade> ().FadeOut (false, 0.75f);

		ResetPlayerRoomData ();

		PhotonNetwork.SendMonoMessageTargets = null;

		// The one-second delay outlasts the 0.75-second fade.
		StartCoroutine (BackToOutgameAfter (1.0f));
	}

	IEnumerator BackToOutgameAfter(float after) {
		yield return new WaitForSeconds (after);

		SceneChangeManager.Instance.LoadOutGame ();

		StartCoroutine (AfterOutgameLoaded ());
	}

	/// <summary>
	/// SceneManager.LoadScene finishes on the next frame, so the flag clears only after the Outgame
	/// scene is in place.
	/// </summary>
	IEnumerator AfterOutgameLoaded() {
		yield return 0;

		isReturningToOutgame = false;
	}

	private void LoadMapForThisRoom(int mapId) {
		if (PhotonHandler.AppQuits)
			return;

		SceneChangeManager.Instance.LoadMap (mapId);
		// Pauses dispatch of incoming network messages while the map scene loads. AfterMapLoaded
		// resumes it once the controllers are ready.
		PhotonNetwork.isMessageQueueRunning = false;

		StartCoroutine (AfterMapLoaded ());
	}

	/// <summary>
	/// The first frame wait lets the map scene finish loading before its controllers are looked up.
	/// The second wait separates their initialization from resuming the queue.
	/// </summary>
	IEnumerator AfterMapLoaded() {
		yield return 0;
		if (GameObject.Find ("Temp Objects") != null)
			Destroy (GameObject.Find("Temp Objects"));
		FindObjectOfType<SpawnController> ().InitializeAfterMapLoad ();
		FindObjectOfType<UIViewScoreboard> ().InitializeAfterMapLoad ();
		FindObjectOfType<TimeController> ().InitializeAfterMapLoad ();
		FindObjectOfType<IngameController> ().InitializeAfterMapLoad ();
		FindObjectOfType<PostEffectController> ().InitializeAfterMapLoad ();
		FindObjectOfType<PingRecord> ().InitializeAfterMapLoad ();
		yield return -1;
		PhotonNetwork.isMessageQueueRunning = true;
		PerformanceManager.Instance.AdjustDPIAndFramerate ();
		// In team deathmatch, waits frame by frame until slot 0 of the local player has a team,
		// and only then fades in.
		do {
			yield return -1;
		} while (Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH && ((PhotonNetwork.player.GetTeam(0) == CharacterTeamType.NONE)));
		FindObjectOfType<UIViewFade> ().FadeIn (false, 0.75f);
		yield return new WaitForSeconds (1f);
		UIManager.Instance.HideCanvas ("Fade Canvas");
	}

	public void CloseRoom() {
		// Acts only for the master client of an open room reached by public matchmaking. It closes
		// the room to further joins.
		if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient && currentRoomName == null && PhotonNetwork.room.IsOpen) {
			Debug.Log ("RealtimeNetworkManager.CloseRoom");
			PhotonNetwork.room.IsOpen = false;
		}
	}

	private void ResetPlayerRoomData() {
		if (PhotonHandler.AppQuits)
			return;
		
		if (PhotonNetwork.player == null)
			return;

		// With NumberOfPlayers at 8, slots 0 to 7 on the local player are reset to default state,
		// character, team, nickname, flag and level.
		for (int i = 0; i < NumberOfPlayers; i++) {

            PhotonNetwork.player.SetState(i, CharacterStateType.NONE);
            PhotonNetwork.player.SetCharacterId(i, "character_000_default");
            PhotonNetwork.player.SetTeam(i, CharacterTeamType.NONE);
            PhotonNetwork.player.SetNickname(i, "");
            PhotonNetwork.player.SetFlag(i, 0);
            PhotonNetwork.player.SetLevel(i, 0);
		}

		PhotonNetwork.player.TagObject = null;
        CharacterState.ClearCachedCharacterStates();
        CharacterScore.ClearCachedCharacterScores();
        TurretHealth.ClearCachedTurretHealths();
	}

	private void CreateRoom() {
		Debug.Log (string.Format ("RealtimeNetworkManager.CreateRoomWithHash: C0 = {0} AND C1 = {1}", LevelToTier (), (int)gameplayMode));
		// C0 and C1 are listed for the lobby so the SQL filter in OnConnectedToMaster can match
		// them. For example, a mode whose enum value is 2 gives C1 = 2 and the filter "C0 = 1 AND
		// C1 = 2".
		RoomOptions roomOptions = new RoomOptions ()
		{ 
			CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "map", ChooseMap (gameplayMode) }, { "C0", LevelToTier() }, { "C1", (int)gameplayMode } },
			CustomRoomPropertiesForLobby = new string[] { "C0", "C1" },
			MaxPlayers = (byte)RealPlayerCount()
		};
        if (currentRoomName == null) {
            var sqlLobby = new TypedLobby("mainLobby", LobbyType.SqlLobby);
            PhotonNetwork.CreateRoom (null, roomOptions, sqlLobby);
        } else {
            var defaultLobby = new TypedLobby(currentRoomName, LobbyType.Default);
            PhotonNetwork.CreateRoom (null, roomOptions, defaultLobby);
        }
	}

	private int LevelToTier() {
		return 1;
	}

	private int RealPlayerCount() {
		if (gameplayMode == GameplayModeType.F4A_DEATHMATCH_NOOB)
			return 4;
		else
			return RealtimeNetworkManager.NumberOfPlayers;
	}

	/// <summary>
	/// Random.Range on ints excludes the upper bound, so team deathmatch picks map 2, 3 or 4, and
	/// every other mode uses map 1.
	/// </summary>
	private int ChooseMap(GameplayModeType gameplayMode) {
		if (gameplayMode == GameplayModeType.TEAM_DEATHMATCH)
			return UnityEngine.Random.Range (2, 5);
		else		
			return 1;
	}

	#region Callbacks

	public override void OnConnectedToMaster() {
		Debug.Log ("RealtimeNetworkManager.OnConnectedToMaster: with ping: " + PhotonNetwork.GetPing());
        Debug.Log("# of Players in current server => " + PhotonNetwork.countOfPlayers);
		// A ping above pingLimit stores a localized reason and disconnects, which then leads to
		// BackToOutgame.
		if (PhotonNetwork.GetPing () <= pingLimit) {
			if (joinMode) {
                if (currentRoomName == null) {
                    Debug.Log ("RealtimeNetworkManager.JoinRoomWithQuery: " + string.Format ("C0 = {0} AND C1 = {1}", LevelToTier (), (int)gameplayMode));
                    var sqlLobby = new TypedLobby("mainLobby", LobbyType.SqlLobby);

                    PhotonNetwork.JoinRandomRoom (null, (byte)RealPlayerCount (), MatchmakingMode.FillRoom, sqlLobby,  
						string.Format ("C0 = {0} AND C1 = {1}", LevelToTier (), (int)gameplayMode));
                }
			} else {
				CreateRoom ();
			}
		} else {     
			RecentDisconnectReason = string.Format(LanguageManager.Instance.GetTextValue("UI.Message.disconnect_ping"), PhotonNetwork.GetPing(), pingLimit);
			PhotonNetwork.Disconnect ();
		}
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
		Debug.Log ("RealtimeNetworkManager.OnPhotonRandomJoinFailed");
        // Falls back to creating a room only in public matchmaking.
        if (currentRoomName == null) {
            CreateRoom ();
        }
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
		Debug.Log ("RealtimeNetworkManager.OnPhotonCreateRoomFailed: " + codeAndMsg [0] + ", : " + codeAndMsg[1]);
		RecentDisconnectReason = string.Format(LanguageManager.Instance.GetTextValue("UI.Message.network"), currentRoomName);
		PhotonNetwork.Disconnect ();
	}

	public override void OnJoinedRoom() {
		Debug.Log ("RealtimeNetworkManager.OnJoinedRoom");
		joinRoomAttemptCount = 0;

		// A joiner takes the creator's mode from C1, which must hold a boxed int for the unboxing
		// cast. The map comes from the "map" property when present.
		if (PhotonNetwork.room.CustomProperties.ContainsKey ("C1")) {
			gameplayMode = (GameplayModeType)(int)PhotonNetwork.room.CustomProperties ["C1"];
		}

		if (PhotonNetwork.room.CustomProperties.ContainsKey ("map")) {
			int mapId = (int)PhotonNetwork.room.CustomProperties ["map"];
			LoadMapForThisRoom (mapId);
		} else {
			LoadMapForThisRoom (ChooseMap(gameplayMode));
		}
	}

	public override void OnLeftRoom() {
		Debug.Log ("RealtimeNetworkManager.OnLeftRoom");
	}

	/// <summary>
	/// Only records the reason and does not disconnect here.
	/// </summary>
	public override void OnPhotonMaxCccuReached() {
		RecentDisconnectReason = LanguageManager.Instance.GetTextValue("UI.Message.disconnect_ccu");
		Debug.LogWarning ("RealtimeNetworkManager.OnPhotonMaxCccuReached");
	}
	public override void OnFailedToConnectToPhoton(DisconnectCause cause) {
		Debug.LogWarning ("RealtimeNetworkManager.OnFailedToConnectToPhoton: " + cause);
	}

	public override void OnConnectionFail (DisconnectCause cause) {
		Debug.LogWarning ("RealtimeNetworkManager.OnConnectionFail: " + cause);
	}

	public override void OnCustomAuthenticationFailed(string debugMessage) {
		Debug.LogWarning ("RealtimeNetworkManager.OnCustomAuthenticationFailed: " + debugMessage);
		RecentDisconnectReason = string.Format(LanguageManager.Instance.GetTextValue("UI.Message.blocked_abuse"), currentRoomName);
	}

	/// <summary>
	/// Every disconnect, including the ones requested in this class, returns to Outgame.
	/// </summary>
	public override void OnDisconnectedFromPhoton() {
		Debug.Log ("RealtimeNetworkManager.OnDisconnectedFromPhoton");
		BackToOutgame ();
	}

	#endregion

}

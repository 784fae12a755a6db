/*
 * Spawns networked characters through PhotonNetwork and places them at spawn points collected once
 * after the map loads. InitializeAfterMapLoad gathers the points, spawns the local hero at index 0
 * and starts a loop. On the master client, outside the ENDING timer, that loop adds bots at free
 * indices up to the room size, or removes one when there are too many. Each placement takes the
 * point with the oldest usedTime in the character's team list, falling back to the free-for-all
 * list or to all points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Spawns the local hero (index 0) and, on the master client, the bots (index 1 and up) that fill
/// the room up to its size; places characters at the least recently used spawn point.
/// </summary>
public class SpawnController : MonoBehaviour
{
    /// <summary>
    /// Pairs a spawn point with the Time.time of its last use; a lower usedTime means the point is
    /// picked sooner.
    /// </summary>
    public class PositionAndUsage
    {
        public Transform characterPosition;
        public float usedTime;
    }

    public static SpawnController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SpawnController>();
            }
            return instance;
        }
    }
    private static SpawnController instance;

    [SerializeField]
    private string characterPrefabName = "Character";
    [SerializeField]
    private float aiCheckInterval = 2f;

    private List<PositionAndUsage> characterPositionsForF4A = new List<PositionAndUsage>();
    private List<PositionAndUsage> characterPositionsForTeam1 = new List<PositionAndUsage>();
    private List<PositionAndUsage> characterPositionsForTeam2 = new List<PositionAndUsage>();

    private bool isInitialized;

    public List<PositionAndUsage> CharacterPositionsForF4A { get { return characterPositionsForF4A; } }

    public void InitializeAfterMapLoad()
    {
        // A second call returns at once, so the hero and the bot loop are started only once.
        if (isInitialized)
            return;

        isInitialized = true;
        CollectSpawnPoints();

        string characterId = ServerNetworkManager.Instance.SelectedCharacter.Id;
        SpawnLocalCharacter(0, characterId, ServerNetworkManager.Instance.UserInfo.Nickname,
            ServerNetworkManager.Instance.GetCharacterLevellWithId(characterId), ServerNetworkManager.Instance.UserInfo.FlagIndex);

        StartCoroutine(KeepAICharactersCoroutine());
    }

    public void RespawnCharacter(Transform target, int characterIndex)
    {
        PositionAndUsage positionAndUsage = ChooseSpawnPosition(target.GetComponent<CharacterTeam>());
        if (positionAndUsage == null)
            return;

        // Marking the point used at Time.time sends it to the back of the order for the next pick.
        positionAndUsage.usedTime = Time.time;
        target.position = positionAndUsage.characterPosition.position;
        target.rotation = positionAndUsage.characterPosition.rotation;
        target.GetComponent<CharacterMovement>().Reset(positionAndUsage.characterPosition.position);
    }

    public string GetRandomCharacterId(int characterIndex)
    {
        // The local hero always uses the selected character; other indices draw one at random.
        if (characterIndex == 0)
            return ServerNetworkManager.Instance.SelectedCharacter.Id;

        List<CharacterModel> candidates = ServerNetworkManager.Instance.BalanceInfo.CharacterList.Where(n => n.IsReleased).ToList();
        // When no character is released, every character in the list is a candidate instead.
        if (candidates.Count == 0)
            candidates = ServerNetworkManager.Instance.BalanceInfo.CharacterList;

        return candidates[Random.Range(0, candidates.Count)].Id;
    }

    public void DespawnAllLocalAICharacters()
    {
        // Loops over a snapshot of CharacterStateList taken before any character is destroyed.
        foreach (CharacterState characterState in CharacterState.CharacterStateList.ToList())
        {
            if (characterState != null && characterState.photonView.isMine && characterState.characterIndex != 0)
            {
                DespawnLocalAICharacter(characterState);
            }
        }
    }

    private void CollectSpawnPoints()
    {
        characterPositionsForF4A.Clear();
        characterPositionsForTeam1.Clear();
        characterPositionsForTeam2.Clear();

        foreach (SpawnPoint spawnPoint in FindObjectsOfType<SpawnPoint>())
        {
            // A small negative start shuffles the first picks of each client.
            PositionAndUsage positionAndUsage = new PositionAndUsage { characterPosition = spawnPoint.transform, usedTime = -Random.value };
            switch (spawnPoint.type)
            {
                case SpawnPoint.SpawnPointType.CHARACTER_SPAWN_TEAM_1:
                    characterPositionsForTeam1.Add(positionAndUsage);
                    break;
                case SpawnPoint.SpawnPointType.CHARACTER_SPAWN_TEAM_2:
                    characterPositionsForTeam2.Add(positionAndUsage);
                    break;
                default:
                    characterPositionsForF4A.Add(positionAndUsage);
                    break;
            }
        }
    }

    private PositionAndUsage ChooseSpawnPosition(CharacterTeam characterTeam)
    {
        List<PositionAndUsage> positions = characterPositionsForF4A;
        // Team lists are used only in TEAM_DEATHMATCH and only when that team has points;
        // otherwise the free-for-all list is used.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH && characterTeam != null)
        {
            if (characterTeam.Team == CharacterTeamType.TEAM_1 && characterPositionsForTeam1.Count > 0)
                positions = characterPositionsForTeam1;
            else if (characterTeam.Team == CharacterTeamType.TEAM_2 && characterPositionsForTeam2.Count > 0)
                positions = characterPositionsForTeam2;
        }
        // If the chosen list is empty, the points of all three lists are candidates; with no
        // points at all the caller gets null and leaves the character where it is.
        if (positions.Count == 0)
            positions = characterPositionsForF4A.Concat(characterPositionsForTeam1).Concat(characterPositionsForTeam2).ToList();
        if (positions.Count == 0)
            return null;

        // OrderBy is stable, so among equal usedTime the earliest collected point wins; points at
        // -0.3, -0.8 and 12.0 give the one at -0.8.
        return positions.OrderBy(n => n.usedTime).First();
    }

    private GameObject SpawnLocalCharacter(int characterIndex, string characterId, string nickname, int level, int flagId)
    {
        // The index's state, team, nickname and flag are written to the local player's properties
        // before the character exists.
        PhotonNetwork.player.SetState(characterIndex, CharacterStateType.NONE);
        PhotonNetwork.player.SetTeam(characterIndex, CharacterTeamType.NONE);
        PhotonNetwork.player.SetNickname(characterIndex, nickname);
        PhotonNetwork.player.SetFlag(characterIndex, flagId);

        // The character stays hidden until ALIVE; RESPAWNING moves it to its own spawn point.
        Vector3 position = transform.position;
        Quaternion rotation = Quaternion.identity;
        PositionAndUsage positionAndUsage = ChooseSpawnPosition(null);
        if (positionAndUsage != null)
        {
            position = positionAndUsage.characterPosition.position;
            rotation = positionAndUsage.characterPosition.rotation;
        }

        // Group 0; the instantiation data is id, index, nickname, level and flag, in this order.
        return PhotonNetwork.Instantiate(characterPrefabName, position, rotation, 0, new object[] { characterId, characterIndex, nickname, level, flagId });
    }

    private void SpawnLocalAICharacter(int characterIndex)
    {
        string characterId = GetRandomCharacterId(characterIndex);
        // Integer Random.Range excludes its upper end: for a stored level of 5 a bot gets level 1
        // to 4, and for level 1 it gets 1.
        int level = Random.Range(1, ServerNetworkManager.Instance.GetCharacterLevellWithId(characterId));
        SpawnLocalCharacter(characterIndex, characterId, NickNameMakerManager.Instance.MakeNickName(), level, GetAIFlagId());
    }

    private void DespawnLocalAICharacter(CharacterState characterState)
    {
        int characterIndex = characterState.characterIndex;
        // Clears the index's state and team in the player properties after the object is
        // destroyed.
        PhotonNetwork.Destroy(characterState.gameObject);
        PhotonNetwork.player.SetState(characterIndex, CharacterStateType.NONE);
        PhotonNetwork.player.SetTeam(characterIndex, CharacterTeamType.NONE);
    }

    private int GetAIFlagId()
    {
        // The flag follows the server chosen in the options; when that gives no region, the best
        // region in Photon's preferences is used.
        CloudRegionCode cloudRegionCode = RealtimeNetworkManager.Instance.GetRegionCodeFromServerModeType(OptionManager.Instance.Server.ToString());
        if (cloudRegionCode == CloudRegionCode.none)
        {
            cloudRegionCode = PhotonHandler.BestRegionCodeInPreferences;
        }
        return FlagDataManager.Instance.GetFlagIdxByServer(cloudRegionCode);
    }

    private IEnumerator KeepAICharactersCoroutine()
    {
        while (true)
        {
            // Only the master client manages bots, and it stops once the timer is ENDING.
            if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient
                && TimeController.Instance.timerMode != TimeController.TimerModeType.ENDING)
            {
                KeepAICharacters();
            }
            // WaitForSeconds uses scaled time, so the check pauses while the time scale is 0.
            yield return new WaitForSeconds(aiCheckInterval);
        }
    }

    /// <summary>
    /// Characters of every player count toward the room size; the master adds local bots in the
    /// free indices while the room has room, and takes one away per check when players joined.
    /// </summary>
    private void KeepAICharacters()
    {
        // The room's MaxPlayers is used when set, capped at NumberOfPlayers; MaxPlayers 10 with
        // NumberOfPlayers 8 gives 8.
        int roomSize = PhotonNetwork.room.MaxPlayers > 0 ? PhotonNetwork.room.MaxPlayers : RealtimeNetworkManager.NumberOfPlayers;
        roomSize = Mathf.Min(roomSize, RealtimeNetworkManager.NumberOfPlayers);
        int characterCount = CharacterState.CharacterStateList.Count(n => n != null);

        List<CharacterState> localAIList = CharacterState.CharacterStateList.Where(n => n != null && n.photonView.isMine && n.characterIndex != 0).ToList();

        if (characterCount > roomSize && localAIList.Count > 0)
        {
            // Bots that are not ALIVE sort first, then the highest index: among an ALIVE index 3
            // and dead indices 2 and 5, index 5 is removed.
            CharacterState toRemove = localAIList.OrderBy(n => n.CurrentState == CharacterStateType.ALIVE ? 1 : 0).ThenByDescending(n => n.characterIndex).First();
            DespawnLocalAICharacter(toRemove);
            return;
        }

        // Indices run from 1 to below NumberOfPlayers, skipping those with a local bot; with 8
        // players, a room size of 6 and 4 characters, two bots fill the first two such indices.
        for (int characterIndex = 1; characterIndex < RealtimeNetworkManager.NumberOfPlayers && characterCount < roomSize; characterIndex++)
        {
            if (localAIList.Any(n => n.characterIndex == characterIndex))
                continue;

            SpawnLocalAICharacter(characterIndex);
            characterCount++;
        }
    }
}

/*
 * Runs the local player's in-game session as a scene singleton. It uses a popup stack for
 * Escape-key back navigation, and it builds gold and debris into a per-life StatModel that
 * SaveGameResult folds into PlayerInfoManager's lastBattleResult. In team deathmatch it also
 * detects the end of the match, records every player's stats, works out the trophy change and
 * plays a slow-motion ending before the result screen. InitializeAfterMapLoad must run first,
 * because the increment and save methods return early until it has. ApplyValuesForRespawn decides
 * whether the next life gets a fresh StatModel or keeps the current one. SaveGameResult uses the
 * saved-gold and saved-debris counters so that each save adds only what is new.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class IngameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever controller woke most recently.
    /// </summary>
    public static IngameController Instance;

    /// <summary>
    /// Popups are pushed through PushPopupInStack, and Escape closes whichever one is on top.
    /// PopPopupInStack removes an entry only when that popup is the current top.
    /// </summary>
    private Stack<UIPopup> opendPopupStack = new Stack<UIPopup>();

    //로컬 유저가 사용중인 캐릭터의 각종 스탯 모델
    private StatModel currentStatModel;

    /// <summary>
    /// When the screen aspect ratio is 2:1 or wider, each of these gets a 100-unit inset on its
    /// left and right edges in SettingForUI.
    /// </summary>
    [SerializeField]
    private List<RectTransform> settingUIList;

    [SerializeField]
    private PingRecord pingRecord;

    /// <summary>
    /// Starts at 1 and rises by RespawnBonusExp on each respawn after the first outside team
    /// deathmatch, capped at 1.5. For example, a step of 0.2 gives 1.2, then 1.4, then 1.5.
    /// </summary>
    private float bonusExp = 1f;

    /// <summary>
    /// Set once by InitializeAfterMapLoad; until then the gold, debris and save methods do nothing.
    /// </summary>
    private bool isGameStarted;
    public bool isDying;

    /// <summary>
    /// Set by a save with isEndingSave; every later SaveGameResult call returns without effect.
    /// </summary>
    private bool isGameEnded;

    /// <summary>
    /// Both of these are filled lazily from the component on PhotonNetwork.player.TagObject and
    /// kept for later calls.
    /// </summary>
    private CharacterTeam local0thCharacterTeam;
    private CharacterState local0thCharacterState;

    public StatModel CurrentStatModel { get { return currentStatModel; } }
    public float BonusExp { get { return bonusExp; } }

    //최근 한번이라도 조각을 얻었는지
    private bool isSeasonCharacterDebrisGet;

    public bool IsSeasonCharacterDebrisGet { get { return isSeasonCharacterDebrisGet; } }

    //유저가 맵 컨텐츠 끝내기 전까지 사용했어야하는 캐릭터 종류와 갯수
    private List<CharacterModel> recentCharacterModelList = new List<CharacterModel>();

    public List<CharacterModel> RecentCharacterModelList { get { return recentCharacterModelList; } }


    //최근 죽었던 대상
    private CharacterModel recentRevengeTargetCharacterModel;

    private CharacterState recentRevengeTarget;

    private int recentRevengeTargetLevel;
    private int recentRevengeTargetStars;

    private string recentRevengeTargetName = "";

    private int recentRevengeTargetFlagId;

    /// <summary>
    /// This and the ads-respawn count are only read and written through their properties; this
    /// class does not change them itself.
    /// </summary>
    private int numberOfSuccessionRespawn;

    private int numberOfAdsRespawn;

    /// <summary>
    /// The first ApplyValuesForRespawn call always creates a fresh StatModel and never raises
    /// bonusExp, and then it clears this flag.
    /// </summary>
    private bool isFirstRespawn = true;

    /// <summary>
    /// If this is true when a non-first respawn is applied, the current StatModel carries over to
    /// the new life. ApplyValuesForRespawn always sets it back to false.
    /// </summary>
    private bool isRespawningSuccession;

    private bool isButtonSuicide;

    //현재 스탯 모델에서 이미 전투 결과에 더해진 골드와 조각
    private int savedGoldOfCurrentStat;
    /// <summary>
    /// Maps a debris Id to the count already added to the battle result. A stored 3 followed by a
    /// model count of 5 means the next save adds 2.
    /// </summary>
    private Dictionary<string, int> savedDebrisOfCurrentStat = new Dictionary<string, int>();

    public CharacterModel RecentRevengeTargetCharacterModel { get { return recentRevengeTargetCharacterModel; } }
    public CharacterState RecentRevengeTarget { get { return recentRevengeTarget; } }
    public int RecentRevengeTargetLevel { get { return recentRevengeTargetLevel; } }
    public int RecentRevengeTargetStars { get { return recentRevengeTargetStars; } }
    public string RecentRevengeTargetName { get { return recentRevengeTargetName; } }

    public int RecentRevengeTargetFlagId { get { return recentRevengeTargetFlagId; } }

    public int NumberOfSuccessionRespawn { get { return numberOfSuccessionRespawn; } set { numberOfSuccessionRespawn = value; } }

    public int NumberOfAdsRespawn { get { return numberOfAdsRespawn; } set { numberOfAdsRespawn = value; } }

    public bool IsRespawningSuccession { get { return isRespawningSuccession; } set { isRespawningSuccession = value; } }

    public bool IsButtonSuicide { get { return isButtonSuicide; } set { isButtonSuicide = value; } }


    /// <summary>
    /// An aspect test of 2.0 or more catches, for example, 2340x1080 (about 2.17), while 1920x1080
    /// (about 1.78) is left untouched.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        if ((float)Screen.width / (float)Screen.height >= 2.0f)
        {
            SettingForUI();
        }
    }

    private void Update()
    {
        // Escape is ignored while the loading or fade canvas is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!(UIManager.Instance.IsCanvasShowing("Loading Canvas") || UIManager.Instance.IsCanvasShowing("Fade Canvas")))
            {
                // Whether any popup is open is decided by searching the scene for UIPopup objects,
                // not by the size of the stack.
                if (FindObjectsOfType<UIPopup>().Count() == 0)
                {
                    // While dying or while the respawn HUD is up, Back goes to the respawn HUD;
                    // otherwise it goes to the fixed HUD.
                    if (isDying || UIManager.Instance.IsCanvasShowing("Respawn HUD Canvas"))
                    {
                        UIViewRespawnHUD.Instance.OnBackButtonClicked();
                    }
                    else
                    {
                        UIViewFixedHUD.Instance.OnBackButtonClicked();
                    }
                }
                else
                {
                    // Each press closes only the top popup, so nested popups close one press at a
                    // time.
                    if (opendPopupStack.Peek() != null)
                    {
                        opendPopupStack.Peek().Close();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns early unless the client is connected, the local player object exists, the mode is
    /// team deathmatch and the timer is not already ENDING. Because EndTeamGame sets ENDING, the
    /// ending can fire only once.
    /// </summary>
    public void CheckTeamModeEnding()
    {
        if (!PhotonNetwork.connected
            || (PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
            || RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH
            || TimeController.Instance.timerMode == TimeController.TimerModeType.ENDING)
            return;

        if (local0thCharacterTeam == null)
        {
            local0thCharacterTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
        }

        // Scores are copied from the local player's side, so "ally" is the local team whichever
        // team number it has.
        if (local0thCharacterTeam.Team == CharacterTeamType.TEAM_1)
        {
            PlayerInfoManager.Instance.lastAllyTeamResultScore = TeamController.Instance.Team1Score;
            PlayerInfoManager.Instance.lastEnemyTeamResultScore = TeamController.Instance.Team2Score;
        }
        else
        {
            PlayerInfoManager.Instance.lastAllyTeamResultScore = TeamController.Instance.Team2Score;
            PlayerInfoManager.Instance.lastEnemyTeamResultScore = TeamController.Instance.Team1Score;
        }

        // Team 1 is checked first, so it wins if both teams reach the goal on the same call. Stats
        // are saved before EndTeamGame because EndTeamGame reads the ally list to find the MVP.
        if (TeamController.Instance.Team1Score >= ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue)
        {
            SaveAllPlayerStats();
            EndTeamGame(1);
        }
        else if (TeamController.Instance.Team2Score >= ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue)
        {
            SaveAllPlayerStats();
            EndTeamGame(2);
        }

    }

    /// <summary>
    /// Rebuilds the ally and enemy stat lists in the order of
    /// CharacterScore.SortedCharacterScoreList. Only the first entry is marked MVP.
    /// </summary>
    private void SaveAllPlayerStats()
    {
        PlayerInfoManager.Instance.lastAllyPlayerStatList.Clear();
        PlayerInfoManager.Instance.lastEenemyPlayerStatList.Clear();
        bool isMvp = true;
        foreach (CharacterScore characterScore in CharacterScore.SortedCharacterScoreList)
        {
            PlayerTotalStat playerTotalStat = new PlayerTotalStat();
            bool isMine = characterScore == ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore>();
            // A player counts as an ally only when the local team is not NONE and matches that
            // player's team. With a NONE local team, every entry, including the local player's,
            // goes to the enemy list.
            bool isAlly = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>().Team != CharacterTeamType.NONE && ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>().Team == characterScore.GetComponent<CharacterTeam>().Team;

            playerTotalStat.IsMvp = isMvp;
            playerTotalStat.FlagIndex = characterScore.GetComponent<CharacterName>().FlagId;
            playerTotalStat.Nickname = characterScore.GetComponent<CharacterName>().Nickname;
            playerTotalStat.TotalKill = characterScore.TotalKillCount;
            playerTotalStat.TotalDeath = characterScore.TotalDieCount;
            playerTotalStat.isAlly = isAlly;
            playerTotalStat.isMine = isMine;

            
            if (isAlly)
            {
                PlayerInfoManager.Instance.lastAllyPlayerStatList.Add(playerTotalStat);
            }
            else
            {
                PlayerInfoManager.Instance.lastEenemyPlayerStatList.Add(playerTotalStat);
            }

            if(isMvp)
            {
                isMvp = false;
            }
        }
    }

    private void SettingForUI()
    {
        foreach (RectTransform rectTransform in settingUIList)
        {
            // Only the horizontal offsets change: the left edge moves in by 100 and the right edge
            // by 100. The vertical offsets keep their values.
            rectTransform.offsetMin = new Vector2(100.0f, rectTransform.offsetMin.y);
            rectTransform.offsetMax = new Vector2(-100.0f, rectTransform.offsetMax.y);
        }
    }

    public void PushPopupInStack(UIPopup popup)
    {
        opendPopupStack.Push(popup);
    }

    //닫기 버튼을 눌렀을 때는 호출되지 않음.
    public void PopPopupInStack(UIPopup popup)
    {
        // Nothing is removed when the given popup is not on top, so popups must be popped in
        // reverse order of pushing.
        if (opendPopupStack.Peek() == popup)
        {
            opendPopupStack.Pop();
        }
    }

    public void InitializeAfterMapLoad()
    {
        // Repeated calls are ignored, so the StatModel created here is not replaced by a later
        // map-load call.
        if (isGameStarted)
            return;

        isGameStarted = true;
        pingRecord = FindObjectOfType<PingRecord>();
        currentStatModel = new StatModel();
        PlayerInfoManager.Instance.lastBattleGameplayMode = RealtimeNetworkManager.Instance.GameplayMode;
        SoundManager.Instance.PlayBGM();
    }

    //인게임 내에서 유저가 골드를 획득할 때 호출해주어야 한다.
    public void IncrementGoldCount(GoldAcquireReasonType reason, int amount)
    {
        // Gold earned before InitializeAfterMapLoad is dropped.
        if (!isGameStarted)
        {
            return;
        }

        // A gold booster or VIP pass doubles every gold source, so 50 gold becomes 100.
        int multPlyAmount = 1;

        if (ServerNetworkManager.Instance.IsGoldBoosterOwned || ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            multPlyAmount = 2;
        }

        switch (reason)
        {
            case GoldAcquireReasonType.FROM_BEAD:
                {
                    currentStatModel.GoldAcquireFromBead += amount * multPlyAmount;
                    break;
                }
            case GoldAcquireReasonType.FROM_KILL:
                {
                    // Kill gold is capped at 300 after doubling. For example, 280 plus 20×2 gives
                    // 320, which is stored as 300. Multi-kill gold has the same cap; bead and rank
                    // gold are uncapped.
                    currentStatModel.GoldAcquireFromKill = Mathf.Min(300, currentStatModel.GoldAcquireFromKill + amount * multPlyAmount);
                    break;
                }
            case GoldAcquireReasonType.FROM_MULTI_KILL:
                {
                    currentStatModel.GoldAcquireFromMultikill = Mathf.Min(300, currentStatModel.GoldAcquireFromMultikill + amount * multPlyAmount);
                    break;
                }
            case GoldAcquireReasonType.FROM_RANK:
                {
                    currentStatModel.GoldAcquireFromRank += amount * multPlyAmount;
                    break;
                }
        }
    }

    //인게임 내에서 유저가 조각을 획득할 때 호출해주어야 한다.
    public void IncrementDebrisCount(string debrisId, int amount)
    {
        // Debris earned before InitializeAfterMapLoad is dropped.
        if (!isGameStarted)
        {
            return;
        }

        int multPlyAmount = 1;

        // A figure booster or VIP pass doubles the amount, so 3 becomes 6.
        if (ServerNetworkManager.Instance.IsFigureBoosterOwned || ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            multPlyAmount = 2;
        }

        // Adds to the existing entry with the same Id, or appends a new entry, so each Id appears
        // at most once in the list.
        bool isIdDetected = false;
        foreach (DebrisModel debrisModel in currentStatModel.CollectedDebrisList)
        {
            if (debrisModel.Id == debrisId)
            {
                debrisModel.Count += amount * multPlyAmount;
                isIdDetected = true;
                break;
            }
        }
        if (!isIdDetected)
        {
            DebrisModel newDebrsisModel = new DebrisModel();
            newDebrsisModel.Id = debrisId;
            newDebrsisModel.Count = amount * multPlyAmount;
            currentStatModel.CollectedDebrisList.Add(newDebrsisModel);
        }
    }

    public void ApplyValuesForRespawn(CharacterScore characterScore, string characterId)
    {
        // A new model also resets the saved gold and debris counters. This way the next save adds
        // the new life's totals from zero rather than subtracting what the previous life already
        // added.
        if (!IsRespawningSuccession || isFirstRespawn)
        {
            currentStatModel = new StatModel();
            savedGoldOfCurrentStat = 0;
            savedDebrisOfCurrentStat.Clear();
        }

        IsRespawningSuccession = false;
        isSeasonCharacterDebrisGet = false;


        // Bonus experience never grows in team deathmatch or on the first respawn.
        if(!isFirstRespawn && RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
        {
            bonusExp = Mathf.Min(1.5f, bonusExp + ServerNetworkManager.Instance.BalanceInfo.RespawnBonusExp);
        }

        isFirstRespawn = false;
    }

    /// <summary>
    /// Sets a trophy penalty by tier: above 1000 gives -9, 501–1000 gives -7, 251–500 gives -5,
    /// 101–250 gives -3, and 100 or less gives -1. For example, 500 trophies gives -5. It then
    /// clears the battle's gold and debris.
    /// </summary>
    public void QuitIngameForButtonSuicide()
    {
        if(ServerNetworkManager.Instance.UserInfo.trophyCount > 1000)
        {
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = -9;
        }
        else if(ServerNetworkManager.Instance.UserInfo.trophyCount > 500)
        {
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = -7;
        }
        else if (ServerNetworkManager.Instance.UserInfo.trophyCount > 250)
        {
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = -5;
        }
        else if(ServerNetworkManager.Instance.UserInfo.trophyCount > 100)
        {
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = -3; 
        }
        else
        {
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = -1;
        }

        PlayerInfoManager.Instance.lastBattleResult.TotalGold = 0;
        PlayerInfoManager.Instance.lastBattleResult.CollectedDebrisList.Clear();

        // The disconnect reason is set before disconnecting, and no disconnect is made while the
        // app is quitting or already offline.
        if (!PhotonHandler.AppQuits && PhotonNetwork.connected)
        {
            RealtimeNetworkManager.Instance.RecentDisconnectReason = "NO_PROBLEM";
            PhotonNetwork.Disconnect();
        }
    }

    /// <summary>
    /// Writes the given character's current score data into the current StatModel and adds the
    /// model's counts to lastBattleResult. If a reward is allowed, it also adds rank gold and then
    /// the gold and debris not yet added. Kills, deaths, assists, score and play time are added on
    /// every call.
    /// </summary>
    public void SaveGameResult(double playTime, CharacterState characterState = null, CharacterState characterToRevenge = null, bool canGetReward = true, bool isWin = false, bool isEndingSave = false)
    {
        // Calls made before InitializeAfterMapLoad or after an ending save are ignored.
        if (!isGameStarted || isGameEnded)
        {
            return;
        }

        if (isEndingSave)
        {
            isGameEnded = true;
        }

        
        // One character model is appended on every save, so a character saved twice appears twice
        // in the list.
        recentCharacterModelList.Add(ServerNetworkManager.Instance.BalanceInfo.CharacterList.First(n => n.Id == characterState.CharacterId));

        // The revenge details are overwritten only when a target is passed; otherwise the previous
        // target stays.
        if (characterToRevenge != null)
        {
            recentRevengeTarget = characterToRevenge;
            recentRevengeTargetCharacterModel = ServerNetworkManager.Instance.BalanceInfo.CharacterList.First(n => n.Id == characterToRevenge.CharacterId);
            recentRevengeTargetLevel = characterToRevenge.GetComponent<CharacterStat>().Level;
            recentRevengeTargetStars = characterToRevenge.GetComponent<CharacterScore>().Star;
            recentRevengeTargetName = characterToRevenge.GetComponent<CharacterName>().Nickname;
            recentRevengeTargetFlagId = characterToRevenge.GetComponent<CharacterName>().FlagId;
        }

        currentStatModel.CharacterId = characterState.CharacterId;

        CharacterExp characterExp = characterState.GetComponent<CharacterExp>();
        CharacterScore characterScore = characterState.GetComponent<CharacterScore>();

        currentStatModel.CharacterLevel = characterState.GetComponent<CharacterStat>().Level;
        currentStatModel.Star = characterScore.Star;

        currentStatModel.Score = characterScore.Score;

        if (currentStatModel.IngameBestScore < characterScore.Score)
            currentStatModel.IngameBestScore = characterScore.Score;

        // Across saves of a model kept by a succession respawn, the best score keeps the maximum
        // and the total score keeps adding.
        currentStatModel.IngameTotalScore += characterScore.Score;

        currentStatModel.Rank = characterScore.CurrentRank;
        currentStatModel.PlayTime = playTime;

        currentStatModel.KillCount = characterScore.KillCount;
        currentStatModel.TotalKillCount = characterScore.TotalKillCount;
        currentStatModel.DeathCount = characterScore.DieCount;
        currentStatModel.TotalDeathCount = characterScore.TotalDieCount;

        currentStatModel.AssistCount = characterScore.AssistCount;

        // The battle result is created on first use and then shared by every later save.
        if (PlayerInfoManager.Instance.lastBattleResult == null)
        {
            PlayerInfoManager.Instance.lastBattleResult = new BattleResult();
        }

        // A model kept across a succession respawn is listed once, so its stats are reported once.
        if (!PlayerInfoManager.Instance.lastBattleResult.CharacterStatList.Contains(currentStatModel))
            PlayerInfoManager.Instance.lastBattleResult.CharacterStatList.Add(currentStatModel);
        PlayerInfoManager.Instance.lastBattleResult.TotalKills += currentStatModel.KillCount;
        PlayerInfoManager.Instance.lastBattleResult.TotalDeaths += currentStatModel.DeathCount;
        PlayerInfoManager.Instance.lastBattleResult.TotalAssists += currentStatModel.AssistCount;
        PlayerInfoManager.Instance.lastBattleResult.TotalScore += currentStatModel.Score;
        PlayerInfoManager.Instance.lastBattleResult.TotalPlayTime += currentStatModel.PlayTime;

        // Region and ping come from the PingRecord found at map load.
        PlayerInfoManager.Instance.lastBattleRegion = pingRecord.Region;
        PlayerInfoManager.Instance.lastBattleAveragePing = (int)pingRecord.PingAverage;
        PlayerInfoManager.Instance.lastBattleMaxPing = pingRecord.PingMax;

        if (isWin)
        {
            PlayerInfoManager.Instance.lastBattleResult.belongsToWinnerTeam = true;
        }
        else
        {
            PlayerInfoManager.Instance.lastBattleResult.belongsToWinnerTeam = false;
        }
        //main place where gold value is decided
        if (canGetReward)
        {
            // Rank gold before any doubling is 100 for 1st, 50 for 2nd, 30 for 3rd and 10 for any
            // other rank.
            int rank = currentStatModel.Rank;

            switch (rank)
            {
                case 1:
                    {
                        IncrementGoldCount(GoldAcquireReasonType.FROM_RANK, 100);
                        break;
                    }
                case 2:
                    {
                        IncrementGoldCount(GoldAcquireReasonType.FROM_RANK, 50);
                        break;
                    }
                case 3:
                    {
                        IncrementGoldCount(GoldAcquireReasonType.FROM_RANK, 30);
                        break;
                    }
                default:
                    {
                        IncrementGoldCount(GoldAcquireReasonType.FROM_RANK, 10);
                        break;
                    }
            }
            // All four sources are read after the rank gold is added, so the total includes it.
            // Each saved life adds only the part of its model not already added; a model kept
            // across a succession respawn adds just what was gained since its last save.
            int statGold = currentStatModel.GoldAcquireFromBead + currentStatModel.GoldAcquireFromKill + currentStatModel.GoldAcquireFromMultikill + currentStatModel.GoldAcquireFromRank;
            PlayerInfoManager.Instance.lastBattleResult.TotalGold += statGold - savedGoldOfCurrentStat;
            savedGoldOfCurrentStat = statGold;

            // Only the increase since the last save is added, and the saved count is then set to
            // the current count. TryGetValue leaves savedCount at 0 for an Id not yet saved, so a
            // new Id adds its full count.
            foreach (DebrisModel debrisModel in currentStatModel.CollectedDebrisList)
            {
                int savedCount;
                savedDebrisOfCurrentStat.TryGetValue(debrisModel.Id, out savedCount);
                int newCount = debrisModel.Count - savedCount;
                savedDebrisOfCurrentStat[debrisModel.Id] = debrisModel.Count;
                bool isIdDetected = false;
                foreach (DebrisModel pddebrisModel in PlayerInfoManager.Instance.lastBattleResult.CollectedDebrisList)
                {
                    if(pddebrisModel.Id == debrisModel.Id)
                    {
                        pddebrisModel.Count += newCount;
                        isIdDetected = true;
                        break;
                    }
                }
                if(!isIdDetected)
                {
                    DebrisModel newDebrsisModel = new DebrisModel();
                    newDebrsisModel.Id = debrisModel.Id;
                    newDebrsisModel.Count = newCount;
                    PlayerInfoManager.Instance.lastBattleResult.CollectedDebrisList.Add(newDebrsisModel);
                }
            }
        }
        else
        {
            // Without a reward, the life's gold sources and saved gold are zeroed while collected
            // debris is kept.
            currentStatModel.GoldAcquireFromBead = 0;
            currentStatModel.GoldAcquireFromKill = 0;
            currentStatModel.GoldAcquireFromMultikill = 0;
            currentStatModel.GoldAcquireFromRank = 0;
            savedGoldOfCurrentStat = 0;
        }
    }

    public void EndTeamGame(int winTeamId)
    {
        // ENDING is set before the connection check, so CheckTeamModeEnding stops triggering even
        // when this method returns early.
        TimeController.Instance.timerMode = TimeController.TimerModeType.ENDING;

        if (!PhotonNetwork.connected || (PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null))
        {
            //배경 화면으로 나가게 되는 경우.
            return;
        }

        if (local0thCharacterTeam == null)
        {
            local0thCharacterTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
        }
        if (local0thCharacterState == null)
        {
            local0thCharacterState = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterState>();
        }

        // The AI coroutines on every character are stopped, so no character acts during the ending
        // sequence.
        foreach (CharacterState characterState in CharacterState.CharacterStateList)
        {
            characterState.GetComponent<CharacterAI>().StopAICoroutines();
        }

        // The trophy change starts at 0 and gains 1 when the local player is the MVP in the ally
        // list.
        PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = 0;
        
        foreach (PlayerTotalStat playerTotalStat in PlayerInfoManager.Instance.lastAllyPlayerStatList)
        {
            if (playerTotalStat.isMine && playerTotalStat.IsMvp)
            {
                PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement += 1;
                break;
            }
        }
        // winTeamId is compared with the integer value of the local team. Play time is the Photon
        // time elapsed since the timer's start.
        if (winTeamId == (int)local0thCharacterTeam.Team)
        {
            SaveGameResult(PhotonNetwork.time - TimeController.Instance.StartTime, local0thCharacterState, null, true, true, true);

            // A win adds 5, so an MVP winner gets +6. A loss subtracts by the same tiers as the
            // suicide penalty: a non-MVP loser with 300 trophies gets -5, and an MVP loser with
            // 300 gets -4.
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement += 5;

            StartCoroutine(SlowmotionThenResultForEndTeamGameCoroutine(isWin: true));
        }
        else
        {
            SaveGameResult(PhotonNetwork.time - TimeController.Instance.StartTime, local0thCharacterState, null, true, false, true);
            if (ServerNetworkManager.Instance.UserInfo.trophyCount > 1000)
            {
                PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement -= 9;
            }
            else if (ServerNetworkManager.Instance.UserInfo.trophyCount > 500)
            {
                PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement -= 7;
            }
            else if (ServerNetworkManager.Instance.UserInfo.trophyCount > 250)
            {
                PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement -= 5;
            }
            else if (ServerNetworkManager.Instance.UserInfo.trophyCount > 100)
            {
                PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement -= 3;
            }
            else
            {
                PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement -= 1;
            }

            StartCoroutine(SlowmotionThenResultForEndTeamGameCoroutine(isWin: false));
        }
    }

    /// <summary>
    /// The waits use real time, so they are not stretched by the lowered timeScale. After a 0.5 s
    /// fade, the game runs at 0.7, then 0.5, then 0.25 speed for one real second each. The scale is
    /// then restored to 1 before the result menu opens, about 3.5 real seconds in all.
    /// </summary>
    private IEnumerator SlowmotionThenResultForEndTeamGameCoroutine(bool isWin)
    {
        FindObjectOfType<UIViewFade>().FadeOutIn(true, 0.5f, 0.05f, 0.45f);
        yield return new WaitForSecondsRealtime(0.5f);
        Time.timeScale = 0.7f;
        yield return new WaitForSecondsRealtime(1f);
        Time.timeScale = 0.5f;
        yield return new WaitForSecondsRealtime(1f);
        Time.timeScale = 0.25f;
        yield return new WaitForSecondsRealtime(1f);
        Time.timeScale = 1.0f;

        UIViewTeamResultHUD.Instance.ShowMenu(isWin);
    }

    /// <summary>
    /// Only the local inventory values are changed. A balance equal to the price is enough, so 100
    /// gold pays a price of 100 and leaves 0. A type not handled here calls neither callback.
    /// </summary>
    public void TrySpend(GoodsPriceType type, int amount, System.Action onSuccess, System.Action onFailure)
    {
        switch (type)
        {
            // Cash prices are never paid here; they always report failure.
            case GoodsPriceType.CASH:
                {
                    onFailure();
                    break;
                }
            case GoodsPriceType.GEM:
                {
                    if (ServerNetworkManager.Instance.UserInventory.GemCount >= amount)
                    {
                        ServerNetworkManager.Instance.UserInventory.GemCount -= amount;
                        onSuccess();
                    }
                    else
                    {
                        onFailure();
                    }
                    break;
                }
            case GoodsPriceType.GOLD:
                {
                    if (ServerNetworkManager.Instance.UserInventory.GoldCount >= amount)
                    {
                        ServerNetworkManager.Instance.UserInventory.GoldCount -= amount;
                        onSuccess();
                    }
                    else
                    {
                        onFailure();
                    }
                    break;
                }
        }
    }
}

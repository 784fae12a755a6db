/*
 * Runs the lobby scene from sign-in to the start of a match. Start either signs in with the saved
 * login mode or logs in again with the existing session, and a successful login shows the lobby
 * and starts a chain of checks: consent, nickname, season reward, then the result of the last
 * match and new announcements. Popups call the public methods, which wrap server requests in the
 * "Loading Canvas" and then refresh the main view or open a result popup. Several of these methods
 * hide that canvas without showing it, so the calling popup shows it. Shared state is the popup
 * stack used by Escape, the lobby-check and battle-start flags, and the pending store purchase
 * read back in OnPurchseItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The lobby's controller: signs in, runs every lobby action through the managers, opens the
/// popups and shows the results.
/// </summary>
public class OutgameController : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// CheckBeforeStartBattle tests only whether this key exists, so any stored value counts as
    /// done; the server-selection key below works the same way.
    /// </summary>
    private const string TutorialCompleteKey = "tutorial_complete";
    private const string ServerSelectionCompleteKey = "server_selection_complete";
    /// <summary>
    /// Holds the player's current-season world rank (the Ranking field), written by
    /// GetMyCurrentRankingInfo.
    /// </summary>
    private const string LastMyRankingScoreKey = "last_my_ranking_score";
    /// <summary>
    /// Row limit passed with every season ranking-table request, both for the current season and
    /// for the previous one.
    /// </summary>
    public const int RankingTableLimit = 199;
    /// <summary>
    /// Row limit for a hall-of-fame request, which reads the world table of one given season.
    /// </summary>
    private const int HallOfFameLimit = 5;

    /// <summary>
    /// The main lobby view; most successful actions end with its Refresh so that currencies and
    /// character data are shown again.
    /// </summary>
    [SerializeField]
    private UIViewOutgameMain outgameMain;

    [SerializeField]
    private UIPopupSelectAuthMethod uiPopupSelectAuthMethod;
    [SerializeField]
    private UIPopupGDPR uiPopupGDPR;
    [SerializeField]
    private UIPopupNickname uiPopupNickname;
    [SerializeField]
    private UIPopupFlagSelect uiPopupFlagSelect;
    [SerializeField]
    private UIPopupServer uiPopupServer;
    [SerializeField]
    private UIPopupTutorial uiPopupTutorial;
    [SerializeField]
    private UIPopupGameMode uiPopupGameMode;
    [SerializeField]
    private UIPopupCharacterInfo uiPopupCharacterInfo;
    [SerializeField]
    private UIPopupLevelupPreview uiPopupLevelupPreview;
    [SerializeField]
    private UIPopupLevelupResult uiPopupLevelupResult;
    [SerializeField]
    private UIPopupUnlockCharacter uiPopupUnlockCharacter;
    [SerializeField]
    private UIPopupSkillInfo uiPopupSkillInfo;
    [SerializeField]
    private UIPopupShop uiPopupShop;
    [SerializeField]
    private UIPopupGachaResult uiPopupGachaResult;
    /// <summary>
    /// Parent of the gacha box rows that RefreshGachaList rebuilds from listItemGachaPrefab each
    /// time the shop opens.
    /// </summary>
    [SerializeField]
    private RectTransform gachaListParentTransform;
    [SerializeField]
    private Transform listItemGachaPrefab;
    [SerializeField]
    private UIPopupRanking uiPopupRanking;
    [SerializeField]
    private UIPopupRankingResultPopup uiPopupRankingResult;
    [SerializeField]
    private UIPopupMailBox uiPopupMailBox;
    [SerializeField]
    private UIPopupOption uiPopupOption;
    [SerializeField]
    private UIPopupNotice uiPopupNotice;
    [SerializeField]
    private UIPopupResult uiPopupResult;
    [SerializeField]
    private UIPopupTeamModeResult uiPopupTeamModeResult;

    /// <summary>
    /// Popups that are currently open, with the newest on top; Escape closes the top one. Entries
    /// can become null when a popup object is destroyed, so readers skip those entries.
    /// </summary>
    private Stack<UIPopup> opendPopupStack = new Stack<UIPopup>();

    // The checks that follow a sign-in (consent, nickname, season reward, last match) run one
    // after another; each popup's answer continues the chain while this is set.
    private bool isRunningLobbyChecks;
    /// <summary>
    /// Makes the season reward offer at most once for this controller, even when the player leaves
    /// the reward popup or the request fails; otherwise each pass of the chain would ask the server
    /// again.
    /// </summary>
    private bool isSeasonRewardChecked;
    /// <summary>
    /// Set by StartBattle and not cleared in this class. From then on, CheckBeforeStartBattle and
    /// StartBattle return at once, so repeated taps during the fade cannot start a second scene
    /// load.
    /// </summary>
    private bool isStartingBattle;

    /// <summary>
    /// The store product id and display name from the last PurchaseFromStore. OnPurchseItem
    /// prefixes the name to its message when the completed id matches, then clears both.
    /// </summary>
    private string pendingPurchaseId = "";
    private string pendingPurchaseName = "";
    #endregion

    #region Unity Events
    /// <summary>
    /// A session that is still logged in, as when coming back from a match, only logs in again to
    /// reload the data. Otherwise the saved login mode decides how to sign in.
    /// </summary>
    private void Start()
    {
        if (ServerNetworkManager.Instance.IsLoggedIn)
        {
            Login();
        }
        else
        {
            SignIn();
        }
    }

    private void Update()
    {
        // Escape acts as the Android back key: each press closes only the topmost live popup.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Ignored while any loading or fade canvas is up, so a popup underneath cannot close
            // while a request or a transition is still running.
            if (UIManager.Instance.IsCanvasShowing("Loading Canvas") || UIManager.Instance.IsCanvasShowing("Loading Initial Canvas") || UIManager.Instance.IsCanvasShowing("Fade Canvas"))
            {
                return;
            }

            // Alerts destroy themselves after closing, so destroyed entries are dropped first.
            while (opendPopupStack.Count > 0 && opendPopupStack.Peek() == null)
            {
                opendPopupStack.Pop();
            }

            if (opendPopupStack.Count > 0)
            {
                // The popup is only closed here; taking it off the stack is left to
                // PopPopupInStack.
                opendPopupStack.Peek().Close();
            }
        }
    }
    #endregion

    #region Popup Stack
    public void PushPopupInStack(UIPopup popup)
    {
        // Duplicates are not checked, so pushing the same popup twice leaves two entries and needs
        // two pops.
        opendPopupStack.Push(popup);
    }

    //닫기 버튼을 눌렀을 때는 호출되지 않음.
    public void PopPopupInStack(UIPopup popup)
    {
        // Only removes the popup when it is on top. An out-of-order call leaves the stack
        // unchanged, and the stale entry is closed again or dropped as null on a later Escape.
        if (opendPopupStack.Count > 0 && opendPopupStack.Peek() == popup)
        {
            opendPopupStack.Pop();
        }
    }
    #endregion

    #region Sign In
    /// <summary>
    /// UDID signs in with the device id alone. SOCIAL and FACEBOOK first sign in to the platform,
    /// and only their success callbacks go on to Login. Any other mode, such as UNSET, shows the
    /// chooser.
    /// </summary>
    private void SignIn()
    {
        switch (OptionManager.Instance.LoginMode)
        {
            case OptionManager.LoginModeType.UDID:
                ServerNetworkManager.Instance.AuthKey = SystemInfo.deviceUniqueIdentifier;
                Login();
                break;
            case OptionManager.LoginModeType.SOCIAL:
                SocialPlatformManager.Instance.LoginSocialService(() =>
                {
                    // The social account is linked to the device id, which stays the auth key
                    // until the server finds an earlier link.
                    ServerNetworkManager.Instance.AuthKey = SystemInfo.deviceUniqueIdentifier;
                    ServerNetworkManager.Instance.SocialAccount = Social.localUser.id;
                    Login();
                }, OnSignInFailed);
                break;
            case OptionManager.LoginModeType.FACEBOOK:
                // As with the social sign-in, the device id stays the auth key; the Facebook id is
                // only sent with the login.
                SocialPlatformManager.Instance.LoginFaceBookService((facebookId) =>
                {
                    ServerNetworkManager.Instance.AuthKey = SystemInfo.deviceUniqueIdentifier;
                    ServerNetworkManager.Instance.FacebookAccount = facebookId;
                    Login();
                }, OnSignInFailed);
                break;
            default:
                ShowSelectAuthMethod();
                break;
        }
    }

    /// <summary>
    /// The initial loading canvas would cover the chooser, so it is hidden first.
    /// </summary>
    private void ShowSelectAuthMethod()
    {
        UIManager.Instance.HideCanvas("Loading Initial Canvas");
        uiPopupSelectAuthMethod.OpenWithValues(true);
    }

    /// <summary>
    /// Both buttons of the alert lead back to the chooser, so a failed platform sign-in always ends
    /// at the method choice.
    /// </summary>
    private void OnSignInFailed()
    {
        UIManager.Instance.HideCanvas("Loading Initial Canvas");
        UIManager.Instance.ShowAlertLocalized("UI.Message.login_fail", ShowSelectAuthMethod, ShowSelectAuthMethod);
    }

    /// <summary>
    /// The full-screen loading canvas is shown only on a first login. A relogin after a match runs
    /// behind the lobby that is already on screen.
    /// </summary>
    private void Login()
    {
        if (!ServerNetworkManager.Instance.IsLoggedIn)
        {
            UIManager.Instance.ShowCanvas("Loading Initial Canvas");
        }

        ServerNetworkManager.Instance.Login(OnLoginSuccess, OnLoginFailure);
    }

    private void OnLoginFailure(string reason)
    {
        Debug.Log("OutgameController.OnLoginFailure: " + reason);

        UIManager.Instance.HideCanvas("Loading Initial Canvas");

        // The server refuses versions older than its minimum; both buttons quit, so the app cannot
        // go on past this point.
        if (reason == "below_min_version")
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.below_min_version", Application.Quit, Application.Quit);
            return;
        }

        // The login chain marks itself logged in halfway, so a retry starts it over.
        UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + reason + ")", () =>
        {
            // The retry logs out and then logs in again. The alert has no cancel action, so the
            // player can only retry.
            ServerNetworkManager.Instance.Logout();
            Login();
        }, null, false);
    }

    /// <summary>
    /// The lobby is shown before the checks so that the checks' popups open over it; the disconnect
    /// alert from the previous match is queued with them.
    /// </summary>
    private void OnLoginSuccess()
    {
        ShowLobby();
        ShowDisconnectReason();

        // While this flag is set, each popup's answer calls ContinueLobbyChecks, which picks the
        // next unmet step.
        isRunningLobbyChecks = true;
        ContinueLobbyChecks();
    }

    /// <summary>
    /// Two paths. A logged-in player reloads the scene after Logout, and Start then calls SignIn,
    /// going by Start's IsLoggedIn check. A player who is not logged in signs in here, after the
    /// chooser is closed if it was open.
    /// </summary>
    private void ReLogin()
    {
        if (ServerNetworkManager.Instance.IsLoggedIn)
        {
            // A fresh Outgame scene signs in again from Start with the new login mode.
            ServerNetworkManager.Instance.Logout();
            SceneChangeManager.Instance.LoadOutGame(true);
        }
        else
        {
            if (uiPopupSelectAuthMethod.gameObject.activeSelf)
            {
                uiPopupSelectAuthMethod.Close();
            }

            UIManager.Instance.ShowCanvas("Loading Initial Canvas");
            SignIn();
        }
    }

    public void LogoutAndReLoginWithGuest()
    {
        // Guest mode keeps only the device id, so both linked account ids are cleared before
        // signing in again.
        OptionManager.Instance.LoginMode = OptionManager.LoginModeType.UDID;
        ServerNetworkManager.Instance.FacebookAccount = "";
        ServerNetworkManager.Instance.SocialAccount = "";
        ReLogin();
    }

    public void LogoutAndReLoginWithSocial()
    {
        // The login mode changes only after the platform sign-in succeeds; a failure shows an
        // alert and leaves the current account and mode as they were.
        SocialPlatformManager.Instance.LoginSocialService(() =>
        {
            OptionManager.Instance.LoginMode = OptionManager.LoginModeType.SOCIAL;
            ServerNetworkManager.Instance.FacebookAccount = "";
            ReLogin();
        }, () =>
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.login_fail", null, null);
        });
    }

    /// <summary>
    /// Links the Facebook account to this account and signs in with it. An account that is already
    /// linked elsewhere is signed in to instead, once the player confirms.
    /// </summary>
    public void FacebookLinkAndReLogin()
    {
        // The loading canvas is shown before the platform sign-in, and every branch below hides it
        // before it shows an alert or calls ReLogin.
        UIManager.Instance.ShowCanvas("Loading Canvas");

        SocialPlatformManager.Instance.LoginFaceBookService((facebookId) =>
        {
            // Saved so that a refused link can put the login mode back; the Facebook account set
            // below is not put back.
            OptionManager.LoginModeType previousLoginMode = OptionManager.Instance.LoginMode;
            ServerNetworkManager.Instance.FacebookAccount = facebookId;
            OptionManager.Instance.LoginMode = OptionManager.LoginModeType.FACEBOOK;

            // Without a session there is no account to link, so this is a plain sign-in with the
            // new FACEBOOK mode.
            if (!ServerNetworkManager.Instance.IsLoggedIn)
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                ReLogin();
                return;
            }

            ServerNetworkManager.Instance.LinkFacebookAccount(facebookId, () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                ReLogin();
            }, (errorKey) =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");

                // The Facebook account already belongs to another game account. Confirming signs
                // in to that account through ReLogin with FACEBOOK mode; cancelling keeps the
                // current session and restores the old mode.
                if (errorKey == "UI.Message.already_linked")
                {
                    UIManager.Instance.ShowAlertLocalized(errorKey, ReLogin, () =>
                    {
                        OptionManager.Instance.LoginMode = previousLoginMode;
                    });
                }
                else
                {
                    OptionManager.Instance.LoginMode = previousLoginMode;
                    UIManager.Instance.ShowAlertLocalized(errorKey, null, null);
                }
            });
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlertLocalized("UI.Message.link_fail", null, null);
        });
    }

    public void FacebookLink()
    {
        SocialPlatformManager.Instance.LoginFaceBookService((facebookId) =>
        {
            // Unlike FacebookLinkAndReLogin, the session is kept. The previous account id is
            // restored on failure, and the login mode changes only on success.
            string previousFacebookAccount = ServerNetworkManager.Instance.FacebookAccount;
            ServerNetworkManager.Instance.FacebookAccount = facebookId;

            ServerNetworkManager.Instance.LinkFacebookAccount(facebookId, () =>
            {
                // Hides a loading canvas that this method never shows; the calling popup is
                // expected to have shown it.
                UIManager.Instance.HideCanvas("Loading Canvas");
                OptionManager.Instance.LoginMode = OptionManager.LoginModeType.FACEBOOK;
                uiPopupOption.Refresh();
            }, (errorKey) =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                ServerNetworkManager.Instance.FacebookAccount = previousFacebookAccount;
                UIManager.Instance.ShowAlertLocalized(errorKey, null, null);
            });
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlertLocalized("UI.Message.link_fail", null, null);
        });
    }

    public void ExplicitSignOutSocial()
    {
        SocialPlatformManager.Instance.LogoutSocialService();

        // An account reached through the social sign-in cannot be kept without it, so the player
        // chooses the sign-in again.
        if (OptionManager.Instance.LoginMode == OptionManager.LoginModeType.SOCIAL)
        {
            OptionManager.Instance.LoginMode = OptionManager.LoginModeType.UNSET;
            ServerNetworkManager.Instance.SocialAccount = "";
            ReLogin();
            return;
        }

        // Under guest or Facebook login the account stays usable, so the options popup is only
        // redrawn to show the signed-out platform.
        uiPopupOption.Refresh();
    }

    public void ShowAchievement()
    {
        // Signs in to the platform again before each display; a failed sign-in shows the login
        // failure alert instead.
        SocialPlatformManager.Instance.LoginSocialService(() =>
        {
            SocialPlatformManager.Instance.ShowAchievements();
        }, () =>
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.login_fail", null, null);
        });
    }

    public void ShowLeaderBoard()
    {
        SocialPlatformManager.Instance.LoginSocialService(() =>
        {
            SocialPlatformManager.Instance.ShowLeaderBoard();
        }, () =>
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.login_fail", null, null);
        });
    }

    public void SelectServer(OptionManager.ServerModeType serverMode)
    {
        // Only stores the choice and redraws the popup; the start-battle gate stays closed until
        // CompleteServerSelection.
        OptionManager.Instance.Server = serverMode;
        uiPopupServer.UpdateEntity();
    }

    public void CompleteServerSelection()
    {
        // Once the flag is set, CheckBeforeStartBattle passes the server gate and goes on to the
        // game mode popup.
        PlayerPrefs.SetInt(ServerSelectionCompleteKey, 1);
        CheckBeforeStartBattle();
    }
    #endregion

    #region Lobby
    private void ShowLobby()
    {
        // Shows the main menu, fills it with the current data, starts its timers and the lobby
        // music, then fades in from black.
        outgameMain.ShowMainMenu();
        outgameMain.Refresh();
        outgameMain.StartUpdateTime();

        SoundManager.Instance.PlayBGM();

        UIManager.Instance.HideCanvas("Loading Initial Canvas");
        StartCoroutine(FadeInCoroutine());
    }

    private IEnumerator FadeInCoroutine()
    {
        UIViewFade fade = FindObjectOfType<UIViewFade>();
        if (fade != null)
        {
            // The wait matches the 0.75-second fade. Without a UIViewFade in the scene, the fade
            // canvas is hidden at once.
            fade.FadeIn(false, 0.75f);
            yield return new WaitForSeconds(0.75f);
        }

        UIManager.Instance.HideCanvas("Fade Canvas");
    }

    private void ShowDisconnectReason()
    {
        // An empty reason or "NO_PROBLEM" shows nothing. Writing "NO_PROBLEM" back makes any other
        // reason appear only once.
        string reason = RealtimeNetworkManager.Instance.RecentDisconnectReason;

        if (!string.IsNullOrEmpty(reason) && reason != "NO_PROBLEM")
        {
            UIManager.Instance.ShowAlert(reason, null, null, false);
        }

        RealtimeNetworkManager.Instance.RecentDisconnectReason = "NO_PROBLEM";
    }

    /// <summary>
    /// Order: consent, then nickname, then season reward, then the last match, then announcements.
    /// Each popup step returns and waits for the popup's answer to call back. Example: a player who
    /// has agreed but has no nickname gets the nickname popup; SetPlayerName then calls back, the
    /// nickname check passes, and the chain goes on to the season reward.
    /// </summary>
    private void ContinueLobbyChecks()
    {
        if (!isRunningLobbyChecks)
        {
            return;
        }

        UserModel userInfo = ServerNetworkManager.Instance.UserInfo;

        if (!userInfo.isAgreeGDPR)
        {
            uiPopupGDPR.Open();
            return;
        }

        if (string.IsNullOrEmpty(userInfo.Nickname))
        {
            uiPopupNickname.Open();
            return;
        }

        // The season reward is read from the last season played, which reporting a match moves to
        // the current one, so it is offered first.
        if (!isSeasonRewardChecked && IsSeasonRewardPending())
        {
            isSeasonRewardChecked = true;
            OfferSeasonReward();
            return;
        }

        // Cleared before the match report, so the report's own popups do not re-enter the chain;
        // later calls, such as from SetPlayerName, return at once.
        isRunningLobbyChecks = false;

        // After a match report the announcement step is not reached in this pass; only a lobby
        // without a pending result opens the notice here.
        if (PlayerInfoManager.Instance.lastBattleResult != null)
        {
            ReportLastBattle();
            return;
        }

        if (ServerNetworkManager.Instance.IsNewAnnouncement)
        {
            outgameMain.OnNoticeButtonClick(true);
        }
    }

    /// <summary>
    /// LastParticipatedSeason 0 means no season played yet, so no reward. Example: last 3 and
    /// current 4 is pending; last 4 and current 4 is not.
    /// </summary>
    private bool IsSeasonRewardPending()
    {
        RankingModel rankingInfo = ServerNetworkManager.Instance.RankingInfo;
        int lastSeason = ServerNetworkManager.Instance.UserInfo.LastParticipatedSeason;

        return rankingInfo != null && lastSeason > 0 && lastSeason < rankingInfo.SeasonNumber;
    }

    private void OfferSeasonReward()
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.GetRankingReward((rewardType, myBestScore, myWorldRank) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            // The server gives a reward tier, and its reward is looked up in the balance data. An
            // unknown tier skips the popup and goes on with the chain, as an error does below.
            RankingRewardModel rankingReward = ServerNetworkManager.Instance.BalanceInfo.RankingRewardList.FirstOrDefault(n => n.RewardTier == rewardType);
            if (rankingReward == null)
            {
                ContinueLobbyChecks();
                return;
            }

            // The chain waits here; the popup's claim goes through ReceiveRankingReward, which
            // continues it.
            uiPopupRankingResult.OpenWithValues(rankingReward, myBestScore, myWorldRank);
        }, (errorCode) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            Debug.Log("OutgameController.OfferSeasonReward: " + errorCode);
            ContinueLobbyChecks();
        });
    }

    private void ReportLastBattle()
    {
        BattleResult battleResult = PlayerInfoManager.Instance.lastBattleResult;

        // A result with no character stats is dropped without a report; this also guarantees that
        // UploadLeaderBoards' Max call gets a non-empty list.
        if (battleResult.CharacterStatList.Count == 0)
        {
            ClearLastBattle();
            return;
        }

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.ReportGameComplete(() =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            // The platform leaderboards are updated only after the server accepts the result.
            UploadLeaderBoards(battleResult);

            outgameMain.HideMainMenu();
            // Team deathmatch has its own result popup, which also takes the trophy change stored
            // for the last team match.
            if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
                uiPopupTeamModeResult.OpenWithValues(battleResult, PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement);
            }
            else
            {
                uiPopupResult.OpenWithValues(battleResult);
            }

            // Cleared after a success and also after a failure, so one result is reported or
            // dropped at most once and never resent on a later login.
            ClearLastBattle();
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to report the game result.)", null, null, false);

            ClearLastBattle();
            outgameMain.Refresh();
        });
    }

    private void ClearLastBattle()
    {
        PlayerInfoManager.Instance.lastBattleResult = null;
        PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = 0;
    }

    private void UploadLeaderBoards(BattleResult battleResult)
    {
        UserModel userInfo = ServerNetworkManager.Instance.UserInfo;

        // HIGH_SCORE is the best score of any character in this match. The kill total is summed as
        // long over the account's characters so that it cannot overflow int. Gold is the
        // inventory's lifetime total.
        SocialPlatformManager.Instance.UploadLeaderBoard(SocialPlatformManager.LeaderBoardType.HIGH_SCORE, battleResult.CharacterStatList.Max(n => n.IngameBestScore));
        SocialPlatformManager.Instance.UploadLeaderBoard(SocialPlatformManager.LeaderBoardType.TOTAL_KILL, userInfo.CharacterStatList.Sum(n => (long)n.KillCount));
        SocialPlatformManager.Instance.UploadLeaderBoard(SocialPlatformManager.LeaderBoardType.TOTAL_GOLD, ServerNetworkManager.Instance.UserInventory.TotalGoldCount);
    }

    /// <summary>
    /// Gates in order: a session, no battle already starting, then nickname, tutorial and server
    /// choice. Each popup's completion calls this again, such as CompleteTutorial and
    /// CompleteServerSelection, until the game mode popup opens.
    /// </summary>
    public void CheckBeforeStartBattle()
    {
        if (!ServerNetworkManager.Instance.IsLoggedIn || isStartingBattle)
        {
            return;
        }

        if (string.IsNullOrEmpty(ServerNetworkManager.Instance.UserInfo.Nickname))
        {
            uiPopupNickname.Open();
            return;
        }

        if (!PlayerPrefs.HasKey(TutorialCompleteKey))
        {
            uiPopupTutorial.Open();
            return;
        }

        if (!PlayerPrefs.HasKey(ServerSelectionCompleteKey))
        {
            uiPopupServer.Open();
            return;
        }

        uiPopupGameMode.Open();
    }

    public void StartBattle(GameplayModeType gameplayMode)
    {
        if (isStartingBattle)
        {
            return;
        }

        // Free-for-all players go to the four-player newbie rooms until their progress is done.
        if (gameplayMode == GameplayModeType.F4A_DEATHMATCH && ServerNetworkManager.Instance.UserInfo.newbieRoomProgress < 4)
        {
            // Example: newbieRoomProgress 3 goes to the newbie mode; 4 or more keeps the chosen
            // free-for-all mode.
            gameplayMode = GameplayModeType.F4A_DEATHMATCH_NOOB;
        }

        isStartingBattle = true;
        RealtimeNetworkManager.Instance.GameplayMode = gameplayMode;
        // A result left over from an earlier match is cleared so that the next lobby does not
        // report it.
        ClearLastBattle();

        StartCoroutine(StartBattleCoroutine());
    }

    private IEnumerator StartBattleCoroutine()
    {
        UIViewFade fade = FindObjectOfType<UIViewFade>();
        if (fade != null)
        {
            // Fades out for 0.5 seconds, then loads the game scene and starts the realtime
            // connection; without a fade object both happen at once.
            fade.FadeOut(false, 0.5f);
            yield return new WaitForSeconds(0.5f);
        }

        SceneChangeManager.Instance.LoadInGame();
        RealtimeNetworkManager.Instance.StartRealtimeNetwork();
    }

    public void RequestQuestReward()
    {
        InventoryModel inventory = ServerNetworkManager.Instance.UserInventory;
        // A reward is asked for only from an active quest whose progress has reached its goal;
        // otherwise the tap does nothing.
        if (!inventory.IsQuestActive || inventory.CurrentQuest == null || inventory.CurrentQuest.CurrentValue < inventory.CurrentQuest.GoalValue)
        {
            return;
        }

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.CompleteDailyQuest((gachaRewardInfo) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            outgameMain.StartFigurePurchaseEffect(() =>
            {
                uiPopupGachaResult.OpenWithValues(gachaRewardInfo, null);
            });
        }, (errorCode) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")", null, null, false);
        });
    }

    public void RenewDailyQuest()
    {
        InventoryModel inventory = ServerNetworkManager.Instance.UserInventory;
        // Renews only when no quest is active and the cooldown has passed. NextQuestReceiveTime is
        // compared in epoch seconds from GetEpochSeconds.
        if (inventory.IsQuestActive || inventory.NextQuestReceiveTime > GetEpochSeconds())
        {
            return;
        }

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.RenewDailyQuest(() =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            outgameMain.Refresh();
        }, (errorCode) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")", null, null, false);
        });
    }

    public void ShowQuestTimeShortenPopup()
    {
        BalanceInfoModel balanceInfo = ServerNetworkManager.Instance.BalanceInfo;
        // The shorten time is stored in seconds and shown in whole minutes, truncated: 5400 shows
        // 90 and 90 shows 1.
        string text = string.Format(LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_time_shorten"), balanceInfo.QuestShortenGemPrice, (int)(balanceInfo.QuestShortenTime / 60));

        UIManager.Instance.ShowAlert(text, () =>
        {
            // The gem balance is checked on the client first. A shortfall offers shop tab 3 and
            // sends no request.
            if (ServerNetworkManager.Instance.UserInventory.GemCount < balanceInfo.QuestShortenGemPrice)
            {
                UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem", () => outgameMain.OnShopButtonClick(3), null);
                return;
            }

            UIManager.Instance.ShowCanvas("Loading Canvas");

            ServerNetworkManager.Instance.TimeShortenDailyQuest(() =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                outgameMain.Refresh();
            }, (errorCode) =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")", null, null, false);
            });
        }, () => { });
    }

    public void ShowCharacterInfoPopup()
    {
        uiPopupCharacterInfo.Open();
    }

    public void ShowShopPopup(int tabId)
    {
        // The gacha list is rebuilt after the shop opens.
        uiPopupShop.OpenWithValues(tabId);
        RefreshGachaList();
    }

    // The shop's own refresh leaves the gacha boxes out; they are listed from the catalog here.
    private void RefreshGachaList()
    {
        // Includes inactive rows (the true argument) so that hidden ones are removed as well.
        // Destroy takes effect at the end of the frame, after the new rows are added.
        foreach (ListItemGacha oldGacha in gachaListParentTransform.GetComponentsInChildren<ListItemGacha>(true))
        {
            Destroy(oldGacha.gameObject);
        }

        foreach (GachaModel gacha in ServerNetworkManager.Instance.CatalogInfo.GachaList)
        {
            Transform item = Instantiate(listItemGachaPrefab);
            item.GetComponent<ListItemGacha>().UpdateEntity(gacha.Id, gacha.PaymentMethod, gacha.Price, gacha.OpenPeriod);
            // Parenting with worldPositionStays false lets each row take its layout from the list
            // instead of keeping its spawn position.
            item.SetParent(gachaListParentTransform, false);
        }
    }

    public void ShowRanking()
    {
        if (ServerNetworkManager.Instance.RankingInfo == null)
        {
            // Without season data there is nothing to rank. Either button brings the main menu
            // back, since opening the ranking hid it.
            UIManager.Instance.ShowAlertLocalized("UI.Ranking.no_ranking_error", outgameMain.ShowMainMenu, outgameMain.ShowMainMenu);
            return;
        }

        uiPopupRanking.Open();
    }

    public void ShowMailbox()
    {
        uiPopupMailBox.Open();
    }

    public void ShowOption()
    {
        uiPopupOption.OpenWithValues(0);
    }

    public void ShowNoticePopup(bool showHomeButton)
    {
        uiPopupNotice.Open();

        if (showHomeButton)
        {
            uiPopupNotice.ShowHomeButton();
        }

        // Stores the current announcement as seen under the server's key and clears the flag, so
        // the lobby checks do not open the notice again.
        if (ServerNetworkManager.Instance.IsNewAnnouncement)
        {
            PlayerPrefs.SetInt(ServerNetworkManager.Instance.AnnouncementKey, 1);
            ServerNetworkManager.Instance.IsNewAnnouncement = false;
        }
    }

    public void ShowNanooHelp()
    {
        ServerNetworkManager.Instance.OpenHelp();
    }

    public void OpenForumView(string url)
    {
        ServerNetworkManager.Instance.OpenForumView(url);
    }

    public void UpdateNoticeInfo(Action<List<NewsModel>, List<BannerWithImageModel>> onSuccess, Action onFailure)
    {
        // News and then banners are fetched one after the other, and onSuccess receives both. Only
        // a news failure reaches onFailure, since no failure callback is passed for banners.
        ServerNetworkManager.Instance.GetForumThread((newsList) =>
        {
            ServerNetworkManager.Instance.GetBannerImage((bannerList) =>
            {
                onSuccess(newsList, bannerList);
            });
        }, onFailure);
    }

    /// <summary>
    /// The main view's free gem button: a watched rewarded ad grants the catalog's free gems once
    /// per refresh period.
    /// </summary>
    public void RequestFreeGem()
    {
        // Seconds since the last free gem, against the catalog's refresh period. Example: period
        // 14400 and last open 10000 seconds ago returns quietly with no ad.
        double timePassed = GetEpochSeconds() - ServerNetworkManager.Instance.UserInventory.LastFreeGemOpenTime;
        if (timePassed < ServerNetworkManager.Instance.CatalogInfo.FreeGemRefreshTime)
        {
            return;
        }

        UIManager.Instance.ShowCanvas("Loading Canvas");

        // The loading canvas stays up through the ad. Skipped, failed or unavailable ads all end
        // with the no-ad alert and no server request.
        InterstitialRewardedManager.Instance.ShowAds("free_gem", (showResult) =>
        {
            if (showResult != ShowResult.Finished)
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail", null, null);
                return;
            }

            ServerNetworkManager.Instance.RequestFreeGem(() =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                outgameMain.Refresh();
                // The amount shown is the catalog's FreeGemReward, not a value returned by the
                // request.
                UIManager.Instance.ShowAlert(string.Format(LanguageManager.Instance.GetTextValue("UI.Mail.get_success"), LanguageManager.Instance.GetTextValue("UI.Mail.gem"), ServerNetworkManager.Instance.CatalogInfo.FreeGemReward), null, null, false);
            }, () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to receive free gems.)", null, null, false);
            });
        });
    }
    #endregion

    #region Profile
    public void SetPlayerName(string nickname)
    {
        // Hides a loading canvas that this method never shows. On success the chain is resumed;
        // outside the lobby checks ContinueLobbyChecks returns at once.
        ServerNetworkManager.Instance.SetPlayerName(nickname, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            uiPopupNickname.Close();
            outgameMain.Refresh();
            ContinueLobbyChecks();
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to set the nickname.)", null, null, false);
        });
    }

    public void SetPlayerFlag(int flagIndex)
    {
        ServerNetworkManager.Instance.SetPlayerFlag(flagIndex, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            uiPopupFlagSelect.Close();
            outgameMain.Refresh();
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to set the flag.)", null, null, false);
        });
    }

    public void SetGDPRAgree()
    {
        // Set locally before the save, so the lobby checks treat consent as given even if the save
        // fails.
        ServerNetworkManager.Instance.UserInfo.isAgreeGDPR = true;

        NanooAPIManager.Instance.SetUserDataAPI(ServerNetworkManager.Instance.UserInfo, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            ContinueLobbyChecks();
        }, (errorCode) =>
        {
            // The consent popup is already closed; the agreement is saved with the next user data
            // save.
            UIManager.Instance.HideCanvas("Loading Canvas");
            Debug.Log("OutgameController.SetGDPRAgree: " + errorCode);
            ContinueLobbyChecks();
        });
    }

    public void CompleteTutorial()
    {
        // Stored on the device only; another device shows the tutorial again.
        PlayerPrefs.SetInt(TutorialCompleteKey, 1);
        CheckBeforeStartBattle();
    }

    public void RedeemCoupon(string code, Action onComplete)
    {
        // An empty code is refused on the client, with the same alert as a server refusal.
        if (string.IsNullOrEmpty(code))
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlertLocalized("UI.Message.coupon_failed", null, null);
            return;
        }

        ServerNetworkManager.Instance.RedeemCoupon(code, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            outgameMain.Refresh();
            UIManager.Instance.ShowAlertLocalized("UI.Message.thank_you", null, null);

            if (onComplete != null)
            {
                onComplete();
            }
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlertLocalized("UI.Message.coupon_failed", null, null);
        });
    }
    #endregion

    #region Mail
    public void UpdateMail(Action onSuccess, Action onFailure)
    {
        ServerNetworkManager.Instance.UpdateMail(onSuccess, onFailure);
    }

    public void ReceiveMail(string postUId, string message)
    {
        // The alert shows the message the caller passed, and the mailbox is redrawn so that the
        // received mail is shown as received.
        ServerNetworkManager.Instance.ReceiveMail(postUId, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(message, null, null, false);
            outgameMain.Refresh();
            uiPopupMailBox.UpdateEntity();
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to receive mail.)", null, null, false);
        });
    }
    #endregion

    #region Heroes
    public void SelectCharacter(CharacterModel characterModel)
    {
        ServerNetworkManager.Instance.SelectedCharacter = characterModel;

        // The main menu is hidden behind the hero popup, so its full Refresh would skip these.
        outgameMain.RefreshCharacterSkin();
        outgameMain.RefreshCharacterInfo();
    }

    public void ShowLevelupPreview(CharacterModel characterModel, int characterLevel, int requiredGold)
    {
        uiPopupLevelupPreview.OpenWithValues(characterModel, characterLevel, requiredGold);
    }

    public void ShowSkillInfo(int characterLevel, CharacterModel characterModel)
    {
        uiPopupSkillInfo.OpenWithValues(characterLevel, characterModel);
    }

    public void Unlock(CharacterModel characterModel, int requiredResourceCount, PaymentMethodType requiredResourceType, bool isPremiumUnlock, Action onComplete)
    {
        // The player's level and experience before the unlock are captured so that the result
        // popup can show the gain from rewardExp.
        int previousPlayerLevel = ServerNetworkManager.Instance.UserInfo.Level;
        int previousPlayerExp = ServerNetworkManager.Instance.UserInfo.Exp;

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.RequestUnlock(characterModel, requiredResourceCount, requiredResourceType, isPremiumUnlock, (rewardExp) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            // onComplete runs before the unlock effect, so the caller can update its own view
            // while the animation plays.
            if (onComplete != null)
            {
                onComplete();
            }

            outgameMain.StartUnlockEffect(() =>
            {
                uiPopupUnlockCharacter.OpenWithValues(characterModel.Id, previousPlayerLevel, previousPlayerExp, rewardExp);
            });
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            // Any failure is reported as a lack of the resource that the unlock costs.
            ShowNotEnoughResourceAlert(requiredResourceType);
        });
    }

    public void LevelUp(CharacterModel characterModel)
    {
        CharacterInstanceModel characterInstance = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.FirstOrDefault(n => n.Id == characterModel.Id);
        // A character that is not owned, or is already at the balance's maximum level, does
        // nothing.
        if (characterInstance == null || characterInstance.Level >= ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
        {
            return;
        }

        ExpModel expModel = ServerNetworkManager.Instance.BalanceInfo.GrowthTableList.First(n => n.GrowthType == characterModel.GrowthType);
        int currentLevel = characterInstance.Level;
        // The gold cost is read by the current level: a level 3 character pays RequireGoldList[3].
        // The list needs an entry for each level below the maximum.
        int requiredGold = expModel.RequireGoldList[currentLevel];
        int previousPlayerLevel = ServerNetworkManager.Instance.UserInfo.Level;
        int previousPlayerExp = ServerNetworkManager.Instance.UserInfo.Exp;

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.RequestLevelup(characterModel, currentLevel, requiredGold, (rewardExp) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            outgameMain.StartLevelUpEffect(() =>
            {
                uiPopupLevelupResult.OpenWithValues(characterModel.Id, currentLevel, previousPlayerLevel, previousPlayerExp, rewardExp);
            });
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            // Any failure of the request is shown as not enough gold.
            UIManager.Instance.ShowAlertLocalized("UI.HeroInfo.not_enough_gold", null, null);
        });
    }

    private void ShowNotEnoughResourceAlert(PaymentMethodType paymentMethod)
    {
        // Gold opens shop tab 4 and gems open tab 3 from the alert's confirm button. Any other
        // payment type gets only the generic network message.
        if (paymentMethod == PaymentMethodType.GOLD)
        {
            UIManager.Instance.ShowAlertLocalized("UI.HeroInfo.not_enough_gold", () => outgameMain.OnShopButtonClick(4), null);
        }
        else if (paymentMethod == PaymentMethodType.GEM)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem", () => outgameMain.OnShopButtonClick(3), null);
        }
        else
        {
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network"), null, null, false);
        }
    }
    #endregion

    #region Shop
    public void RefreshMyFigureShop(bool isFreeRefresh, Action onSuccess)
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");

        // onSuccess runs only after the refreshed list has arrived; a failure shows the error code
        // and skips it.
        ServerNetworkManager.Instance.RefreshMyFigureShopList(isFreeRefresh, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            if (onSuccess != null)
            {
                onSuccess();
            }
        }, (errorCode) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")", null, null, false);
        });
    }

    public void PurchasePackage(string id, string packageName)
    {
        // Packages and subscriptions take the same store path, and their name is kept for the
        // thank-you message.
        PurchaseFromStore(id, packageName);
    }

    public void SubscriptionPurchasePackage(string id, string packageName)
    {
        PurchaseFromStore(id, packageName);
    }

    /// <summary>
    /// Cash goods go through the store; the others are paid with gems or gold. A non-empty
    /// confirmText is asked first.
    /// </summary>
    public void PurchaseItem(string id, bool isCashItem, string confirmText)
    {
        // Cash goods get no display name, so their thank-you message has no prefix. A non-cash
        // item with confirmText waits for the confirm button; its cancel does nothing.
        if (isCashItem)
        {
            PurchaseFromStore(id, "");
            return;
        }

        if (!string.IsNullOrEmpty(confirmText))
        {
            UIManager.Instance.ShowAlert(confirmText, () => PurchaseNoneCashItem(id), () => { });
            return;
        }

        PurchaseNoneCashItem(id);
    }

    private void PurchaseNoneCashItem(string id)
    {
        // An id not in the catalog returns without showing the loading canvas or an alert.
        GoodsModel goods = ServerNetworkManager.Instance.CatalogInfo.GoodsList.FirstOrDefault(n => n.Id == id);
        if (goods == null)
        {
            return;
        }

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.PurchaseNoneCashItem(id, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            RefreshAfterPurchase();
            UIManager.Instance.ShowAlertLocalized("UI.Message.thank_you", null, null);
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            // Any price type other than gold is reported as a lack of gems.
            ShowNotEnoughResourceAlert(goods.PriceType == GoodsPriceType.GOLD ? PaymentMethodType.GOLD : PaymentMethodType.GEM);
        });
    }

    private void PurchaseFromStore(string id, string itemName)
    {
        // Before the store is initialised no purchase can start, and the player sees the
        // unavailable alert.
        if (!PurchaseManager.Instance.IsInited)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.no_item_avail", null, null);
            return;
        }

        // Stored before the purchase starts so that OnPurchseItem can match the completed product
        // to its name.
        pendingPurchaseId = id;
        pendingPurchaseName = itemName;

        PurchaseManager.Instance.Purchase(id);
    }

    public void PurchaseFigure(string myFigureShopId, bool isAd)
    {
        // isAd only changes the log line; the same request is sent either way.
        Debug.Log("OutgameController.PurchaseFigure: " + myFigureShopId + (isAd ? " (ad)" : ""));

        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.PurchaseFigureItem(myFigureShopId, (gachaRewardInfo) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            outgameMain.StartFigurePurchaseEffect(() =>
            {
                uiPopupGachaResult.OpenWithValues(gachaRewardInfo, () =>
                {
                    // The figure tab is redrawn after the result popup closes, so the bought slot
                    // no longer shows as for sale.
                    uiPopupShop.RefreshFigureTap();
                });
            });
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlertLocalized("UI.Message.no_item_avail", null, null);
        });
    }

    public void Gacha(string gachaId)
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.Gacha(gachaId, (gachaRewardInfo) =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");

            // The effect receives the gacha id, and the result popup opens only when the effect
            // ends.
            outgameMain.StartGachaEffect(gachaId, () =>
            {
                uiPopupGachaResult.OpenWithValues(gachaRewardInfo, null);
            });
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to open the box.)", null, null, false);
        });
    }

    public void ShowTapjoy()
    {
        // Initialises the offerwall each time before it requests the placement.
        TapJoyManager.Instance.Init();
        TapJoyManager.Instance.RequestPlacement();
    }

    public void RestorePurchase()
    {
        // Only the view is refreshed after a restore; no thank-you alert is shown.
        PurchaseManager.Instance.Restore(() =>
        {
            RefreshAfterPurchase();
        });
    }

    public void OnPurchseItem(string id)
    {
        RefreshAfterPurchase();

        string message = LanguageManager.Instance.GetTextValue("UI.Message.thank_you");
        // The name is added only for the product this controller started. Example: pending id "a"
        // with name "Pack" and completed id "a" gives "Pack", a new line, then the thank-you text.
        // Another id gets the plain text. The pending values are cleared either way.
        if (id == pendingPurchaseId && !string.IsNullOrEmpty(pendingPurchaseName))
        {
            message = pendingPurchaseName + "\n" + message;
        }

        pendingPurchaseId = "";
        pendingPurchaseName = "";

        UIManager.Instance.ShowAlert(message, null, null, false);
    }

    public void OnPurchseStatReset()
    {
        // Unlike the other purchase callbacks, this one shows the loading canvas itself while the
        // stat reset is sent.
        UIManager.Instance.ShowCanvas("Loading Canvas");

        ServerNetworkManager.Instance.ResetPlayerStat(() =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            RefreshAfterPurchase();
            UIManager.Instance.ShowAlertLocalized("UI.Message.thank_you", null, null);
        }, () =>
        {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (Failed to reset the stats.)", null, null, false);
        });
    }

    private void RefreshAfterPurchase()
    {
        outgameMain.Refresh();

        // The shop is redrawn only while it is open, since a closed shop refreshes when it opens.
        if (uiPopupShop.gameObject.activeSelf)
        {
            uiPopupShop.Refresh();
        }
    }
    #endregion

    #region Ranking
    public void GetWorldRankingTable(Action<ArrayList, MyRankingDataModel, ArrayList> onSuccess)
    {
        // Without season data the failure alert is shown and onSuccess is never called.
        if (!CheckRankingInfo())
        {
            return;
        }

        int seasonNumber = ServerNetworkManager.Instance.RankingInfo.SeasonNumber;

        // Three requests in a row. With season 5: the table for season 4, my score for season 5,
        // then the table for season 5. A failure at any step stops the chain and shows the alert;
        // the total player count is not used.
        ServerNetworkManager.Instance.GetWorldRankingTable(seasonNumber - 1, RankingTableLimit, (lastSeasonRankingData) =>
        {
            ServerNetworkManager.Instance.GetMySeasonWorldRankingScore(seasonNumber, (mySeasonRankingScore, totalPlayerCount) =>
            {
                ServerNetworkManager.Instance.GetWorldRankingTable(seasonNumber, RankingTableLimit, (rankingData) =>
                {
                    onSuccess(lastSeasonRankingData, mySeasonRankingScore, rankingData);
                }, OnRankingFailure);
            }, OnRankingFailure);
        }, OnRankingFailure);
    }

    public void GetRegionRankingTable(Action<ArrayList, MyRankingDataModel, ArrayList> onSuccess)
    {
        if (!CheckRankingInfo())
        {
            return;
        }

        int seasonNumber = ServerNetworkManager.Instance.RankingInfo.SeasonNumber;

        // Same order as the world version, with region tables and the region score.
        ServerNetworkManager.Instance.GetRegionRankingTable(seasonNumber - 1, RankingTableLimit, (lastSeasonRankingData) =>
        {
            ServerNetworkManager.Instance.GetMySeasonRegionRankingScore(seasonNumber, (mySeasonRankingScore) =>
            {
                ServerNetworkManager.Instance.GetRegionRankingTable(seasonNumber, RankingTableLimit, (rankingData) =>
                {
                    onSuccess(lastSeasonRankingData, mySeasonRankingScore, rankingData);
                }, OnRankingFailure);
            }, OnRankingFailure);
        }, OnRankingFailure);
    }

    public void GetHellOfFame(int seasonNumber, Action<ArrayList> onSuccess)
    {
        // Needs no current season data: it reads the top rows of the given season's world table.
        ServerNetworkManager.Instance.GetWorldRankingTable(seasonNumber, HallOfFameLimit, onSuccess, OnRankingFailure);
    }

    public void GetMyLastSeasonWorldRankingScore(Action<MyRankingDataModel> onSuccess)
    {
        if (!CheckRankingInfo())
        {
            return;
        }

        // The previous season is the current one minus 1; only the score is passed on.
        ServerNetworkManager.Instance.GetMySeasonWorldRankingScore(ServerNetworkManager.Instance.RankingInfo.SeasonNumber - 1, (myRankingScore, totalPlayerCount) =>
        {
            onSuccess(myRankingScore);
        }, OnRankingFailure);
    }

    public void GetMyLastSeasonRegionRankingScore(Action<MyRankingDataModel> onSuccess)
    {
        if (!CheckRankingInfo())
        {
            return;
        }

        ServerNetworkManager.Instance.GetMySeasonRegionRankingScore(ServerNetworkManager.Instance.RankingInfo.SeasonNumber - 1, onSuccess, OnRankingFailure);
    }

    public void ReceiveRankingReward(int rewardTier, Action onSuccess, Action<string> onFailure)
    {
        // Both outcomes resume the lobby checks, so a failed claim does not stall the chain.
        ServerNetworkManager.Instance.ReceiveRankingReward(rewardTier, () =>
        {
            onSuccess();
            ContinueLobbyChecks();
        }, (errorCode) =>
        {
            onFailure(errorCode);
            ContinueLobbyChecks();
        });
    }

    public void GetMyCurrentRankingInfo(Action<int> onSuccess, Action<string> onFailure)
    {
        // Unlike CheckRankingInfo, a missing season goes to the caller's onFailure and not to the
        // shared alert.
        if (ServerNetworkManager.Instance.RankingInfo == null)
        {
            onFailure("Failed to get season info.");
            return;
        }

        ServerNetworkManager.Instance.GetMySeasonWorldRankingScore(ServerNetworkManager.Instance.RankingInfo.SeasonNumber, (myRankingScore, totalPlayerCount) =>
        {
            // Kept so that the next result screen can show how the ranking moved.
            PlayerPrefs.SetInt(LastMyRankingScoreKey, myRankingScore.Ranking);
            onSuccess(myRankingScore.Ranking);
        }, onFailure);
    }

    private bool CheckRankingInfo()
    {
        // Used only as a guard; a missing season shows the shared failure alert, and the caller
        // returns.
        if (ServerNetworkManager.Instance.RankingInfo != null)
        {
            return true;
        }

        OnRankingFailure("Failed to get season info.");
        return false;
    }

    // The ranking popup only passes success callbacks and hides its loading canvas in them.
    private void OnRankingFailure(string errorCode)
    {
        // Hides the loading canvas for those popups, then shows the error code with the network
        // message.
        UIManager.Instance.HideCanvas("Loading Canvas");
        UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")", null, null, false);
    }
    #endregion

    private double GetEpochSeconds()
    {
        // Seconds since the Unix epoch. The 1970 date has no kind, so ToLocalTime reads it as UTC
        // and moves it to local time, while Now is already local. The offsets cancel when the time
        // zone's offset is the same at both dates. The result is compared with server times such
        // as NextQuestReceiveTime and LastFreeGemOpenTime.
        return (DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;
    }
}

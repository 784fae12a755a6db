/*
 * Drives the respawn screen shown while the local player is out of play. ShowMenu opens the
 * canvas, resets the countdown, starts a once-per-second coroutine that calls QuitIngame when the
 * countdown runs out, and calls Refresh. Refresh fills in the player's stats, the ranking list,
 * the killer panel, gold and figure rewards, booster and VIP state, the respawn ticket count and
 * the character picker. Respawn hands the chosen character to CharacterState, stops the countdown
 * and hides the canvas. Outside team deathmatch, overlay pages offer succession, ad or
 * ticket-purchase options, and PlayerPrefs timestamps limit how often each is suggested. Ad flows
 * pause the countdown and resume it if the ad does not finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using SmartLocalization;

/// <summary>
/// Most handlers are wired to buttons, and other code reaches the screen through the static
/// Instance. Every serialized reference is read without null checks, so each must be assigned in
/// the scene.
/// </summary>
public class UIViewRespawnHUD : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one. Button handlers call
    /// back through it to pause or resume the countdown.
    /// </summary>
    public static UIViewRespawnHUD Instance;

    /// <summary>
    /// Seconds left before the player is sent out of the match. ShowMenu sets it from the balance
    /// data, and each unpaused tick of the coroutine subtracts one.
    /// </summary>
    private float lobbyTime;
    /// <summary>
    /// While true, UpdateLobbyCount returns without counting down. Ad flows and confirmation
    /// dialogs set it so the timer cannot expire behind them.
    /// </summary>
    private bool isPause = false;

    [SerializeField]
    [TitleAttribute("Title", null, TitleAlignments.Left, true, true)]
    private Text titleText;
    [SerializeField]
    private List<Sprite> portraitImageList;
    [SerializeField]
    private List<Sprite> thumbnailBackgroundList;

    [SerializeField]
    [TitleAttribute("Scaling", null, TitleAlignments.Left, true, true)]
    private CanvasScaler canvasScaler;
    [SerializeField]
    private List<RectTransform> heightAdjustedUIList;

    [SerializeField]
    [TitleAttribute("Stat Info", null, TitleAlignments.Left, true, true)]
    private Text wasted;
    [SerializeField]
    private Text myLevel;
    [SerializeField]
    private Text myCharacterName;
    [SerializeField]
    private Image myCharacterProfile;
    [SerializeField]
    private Image myCharacterProfileBackground;
    [SerializeField]
    private Text myStar;
    [SerializeField]
    private Text myScoreDesc;
    [SerializeField]
    private Text myScore;
    [SerializeField]
    private Text myKillCountDesc;
    [SerializeField]
    private Text myKillCount;
    [SerializeField]
    private Text rankDesc;
    [SerializeField]
    private List<ListItemRank> itemList;
    [SerializeField]
    private Text killerDesc;
    [SerializeField]
    private Text killerStar;
    [SerializeField]
    private Text killerName;
    [SerializeField]
    private Text killerLevel;
    [SerializeField]
    private Text killerCharacterName;
    [SerializeField]
    private Image killerProfile;
    [SerializeField]
    private Image killerProfileBackground;

    [SerializeField]
    [TitleAttribute("Reward Info", null, TitleAlignments.Left, true, true)]
    private Text goldDesc;
    [SerializeField]
    private Transform goldBonusBack;
    [SerializeField]
    private Text goldBonusDesc;
    [SerializeField]
    private Text goldBonusTimeDesc;
    [SerializeField]
    private Image goldBonusVIPImage;
    [SerializeField]
    private Text goldRewardValue;
    [SerializeField]
    private Text rankRewardDesc;
    [SerializeField]
    private Text beadRewardDesc;
    [SerializeField]
    private Text honorCharacterRewardDesc;
    [SerializeField]
    private Text multiKillRewardDesc;
    [SerializeField]
    private Text rankRewardValue;
    [SerializeField]
    private Text beadRewardValue;
    [SerializeField]
    private Text honorCharacterRewardValue;
    [SerializeField]
    private Text multiKillRewardValue;
    [SerializeField]
    private Text figureDesc;
    [SerializeField]
    private Transform figureBonusBack;
    [SerializeField]
    private Text figureBonusDesc;
    [SerializeField]
    private Text figureBonusTimeDesc;
    [SerializeField]
    private Image figureBonusVIPImage;
    [SerializeField]
    private RectTransform figureListParent;
    [SerializeField]
    private Transform figurePrefab;
    [SerializeField]
    private ScrollRect figureListParentScrollRect;

    [SerializeField]
    [TitleAttribute("Character List Info", null, TitleAlignments.Left, true, true)]
    private RectTransform characterProfileListParent;
    [SerializeField]
    private Transform characterProfilePrefab;
    [SerializeField]
    private ScrollRect profileListParentScrollRect;

    [SerializeField]
    [TitleAttribute("Succession Respawn Page", null, TitleAlignments.Left, true, true)]
    private GameObject successionRespawnPage;
    [SerializeField]
    private Text successionRespawnDescText;
    [SerializeField]
    private Text successionRespawnGemButtonText;
    [SerializeField]
    private Text successionRespawnAdsButtonText;
    [SerializeField]
    private Text successionRespawnSkipButtonText;

    [SerializeField]
    [TitleAttribute("Ads Respawn Page", null, TitleAlignments.Left, true, true)]
    private GameObject adsRespawnPage;
    [SerializeField]
    private Text adsRespawnDescText;
    [SerializeField]
    private Text adsRespawnButtonText;

    [SerializeField]
    [TitleAttribute("Respawn Ticket Purchase Page", null, TitleAlignments.Left, true, true)]
    private GameObject respawnTicketPurchasePage;
    [SerializeField]
    private Text respawnTicketDescText;
    [SerializeField]
    private Text vipPassNameText;
    [SerializeField]
    private Text freeFor3DaysText;
    [SerializeField]
    private Text respawnTicketButtonText;
    [SerializeField]
    private Text unlimitedRespawnButtonText;

    [SerializeField]
    [TitleAttribute("Respawn Button", null, TitleAlignments.Left, true, true)]
    private Text respawnButtonText;
    [SerializeField]
    private RectTransform respawnCountLimitedBack;
    [SerializeField]
    private Text respawnCountLimitedText;
    [SerializeField]
    private RectTransform respawnCountUnlimitedBack;
    [SerializeField]
    private Text respawnCountUnlimitedText;
    [SerializeField]
    private Text respawnUnlimitedReasonText;
    [SerializeField]
    private Button respawnButton;
    [SerializeField]
    private Image respawnButtonImage;
    [SerializeField]
    private Material respawnButtonMaterial;
    [SerializeField]
    private RectTransform expBonusInfo;
    [SerializeField]
    private Text bonusInfo;

    [SerializeField]
    [TitleAttribute("Transluency Camera", null, TitleAlignments.Left, true, true)]
    private LeTai.Asset.TranslucentImage.TranslucentImage trnasluentImage;

    /// <summary>
    /// The character id the next normal respawn will use. Null means none is chosen, and Respawn
    /// then shows an alert instead of respawning. Refresh fills it from the selected character,
    /// SetRespawnCharacter replaces it, and HideMenu clears it.
    /// </summary>
    private string currentSelectedCharacterId;
    /// <summary>
    /// Both components are fetched from the local player's TagObject on first use and then reused
    /// for later calls.
    /// </summary>
    private CharacterState characterState;
    private CharacterScore characterScore;
    /// <summary>
    /// Set the first time QuitIngame runs so that later calls, from the timer or from buttons, do
    /// nothing. Nothing shown here clears it.
    /// </summary>
    private bool isQuiting;

    void Awake()
    {
        Instance = this;
        // Runs in Awake, before Start and before any rect is drawn. AdjustCanvas adds its margin
        // to the current offsets, so it must run only once per instance.
        AdjustCanvas();
    }

    void Start()
    {
        wasted.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.wasted");

        myScoreDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.score");
        myKillCountDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.kill");
        rankDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.rank");

        killerDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.killed_by");

        goldDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold");
        rankRewardDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold_rank");
        beadRewardDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold_bead");
        honorCharacterRewardDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold_hero");
        multiKillRewardDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold_multi_kill");
        figureDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.figures");

        successionRespawnDescText.text = LanguageManager.Instance.GetTextValue("UI.Message.respawn_offer_succession");
        // Shows the gem price for a succession respawn as a plain number taken from the catalog.
        successionRespawnGemButtonText.text = ServerNetworkManager.Instance.CatalogInfo.SuccessionRespawnPrice.ToString();
        successionRespawnAdsButtonText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.button_retry_ads");
        successionRespawnSkipButtonText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.button_cancel");
        adsRespawnDescText.text = LanguageManager.Instance.GetTextValue("UI.Message.respawn_offer_free");
        adsRespawnButtonText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.button_retry_ads");
        respawnTicketDescText.text = LanguageManager.Instance.GetTextValue("UI.Message.respawn_no_ticket");
        vipPassNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_04_vip");
        // Players who have held VIP before get an empty label here; others see the subscribe text.
        if (ServerNetworkManager.Instance.UserInventory.isVIPMemberEver)
        {
            freeFor3DaysText.text = "";
        } else
        {
            freeFor3DaysText.text = LanguageManager.Instance.GetTextValue("UI.Shop.button_subscribe");
        }
        respawnTicketButtonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_reticket_x30_tier2");
        unlimitedRespawnButtonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_reticket_7days_tier4");

        // The retry label is a format string that is given an empty argument, so any placeholder
        // in it is dropped.
        respawnButtonText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.button_retry"), "");

        // Start ends with the canvas hidden, so the screen only appears once ShowMenu is called.
        HideMenu();
    }

    /// <summary>
    /// Loops until stopped. Respawn stops it with StopAllCoroutines, and each ShowMenu call starts
    /// another one.
    /// </summary>
    IEnumerator UpdateLobbyCountCoroutine()
    {
        while (true)
        {
            // The wait comes before the first update, so the title set in ShowMenu stays up for a
            // full second.
            yield return new WaitForSeconds(1f);
            UpdateLobbyCount();
        }
    }

    /// <summary>
    /// Subtracts one second per tick and quits the match once less than one second remains. With a
    /// lobby time of 10, ticks show 9 down to 1 and the tenth tick reaches 0 and calls QuitIngame.
    /// A fractional start such as 10.5 shows 9 after the first tick because the value is floored.
    /// </summary>
    private void UpdateLobbyCount()
    {
        if (isPause)
        {
            return;
        }

        lobbyTime--;
        if (lobbyTime < 1f)
        {
            QuitIngame();
        } else
        {
            int lobbyTimeInteger = Mathf.FloorToInt(lobbyTime);
            if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
                titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title"), lobbyTimeInteger);
            } else
            {
                titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title"), lobbyTimeInteger);
            }
        }
    }

    /// <summary>
    /// Above 24 hours it shows days (hours / 24). From 6 to 23 hours it shows hours. At 5 hours or
    /// less it shows total minutes, and under one minute it shows "ends soon". For example, 90000 s
    /// gives 25 hours, shown as 1 day. 7200 s gives 2 hours, shown as 120 minutes.
    /// </summary>
    private string ConvertToTimeFormat(float timeCal)
    {
        int totalHours = 0;
        int minutes = 0;
        int seconds = 0;
        float seconds2;
        // The floor is taken of a possibly negative value. An expired booster end time gives a
        // negative hour count, a non-positive minute count, and the "ends soon" text.
        totalHours = Mathf.FloorToInt(timeCal / 3600);
        if (totalHours <= 5)
        {
            minutes = Mathf.FloorToInt(timeCal / 60);
            seconds2 = timeCal - minutes * 60;
            seconds = Mathf.FloorToInt(seconds2);
            timeCal = timeCal - seconds;

        }
        else
        {
            timeCal = timeCal - totalHours * 3600;
            minutes = Mathf.FloorToInt(timeCal / 60);
            seconds2 = timeCal - minutes * 60;
            seconds = Mathf.FloorToInt(seconds2);
            timeCal = timeCal - seconds;
        }


        // Checked before the hour branch, so 24 to 47 hours shows 1 day. For example, 100000 s
        // gives 27 hours and shows 1 day, not 27 hours.
        if ((totalHours / 24) > 0)
        {
            return string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (totalHours / 24).ToString());
        }
        else if (totalHours > 5)
        {
            return string.Format(LanguageManager.Instance.GetTextValue("UI.Time.hours"), totalHours.ToString());
        }
        else if (minutes > 0)
        {
            return string.Format(LanguageManager.Instance.GetTextValue("UI.Time.mins"), minutes.ToString());
        }
        else
        {
            return LanguageManager.Instance.GetTextValue("UI.Time.end_soon");
        }
    }

    /// <summary>
    /// Called by ShowMenu each time the screen opens, and rebuilds every panel. Gold and figure
    /// list items, as well as the character profiles, are destroyed and created again each time, so
    /// earlier entries do not pile up.
    /// </summary>
    private void Refresh()
    {
        if (characterScore == null)
        {
            // Cached before the connection guard below, because the star count is needed for the
            // player's own panel and later by ShowOverlayPages.
            characterScore = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore>();
        }
        StatModel currentStat = IngameController.Instance.CurrentStatModel;

        myLevel.text = currentStat.CharacterLevel.ToString();
        myCharacterName.text = LanguageManager.Instance.GetTextValue("Hero.Name.Last." + currentStat.CharacterId);
        // Both this lookup and the killer's depend on the id being longer than ten characters; a
        // shorter id makes Substring throw.
        myCharacterProfile.sprite = portraitImageList.FirstOrDefault(n => n.name == "portrait_" + currentStat.CharacterId.Substring(10));
        CharacterModel characterModel = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == currentStat.CharacterId);
        if (characterModel != null)
        {
            myCharacterProfileBackground.sprite = thumbnailBackgroundList[(int)characterModel.RankType];
        }
        else
        {
            myCharacterProfileBackground.sprite = thumbnailBackgroundList[0];
        }
        myStar.text = "";
        // One star character is added per star; a count of zero or below leaves the text empty.
        for (int i = 0; i < characterScore.Star; i++)
        {
            myStar.text += "★";
        }
        myScore.text = currentStat.Score.ToString();
        myKillCount.text = currentStat.KillCount.ToString();

        // Everything after this point needs the network player and its tag object. If the
        // connection is gone, only the player's own stats have been updated.
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        // All rows are cleared first, so rows beyond the current player count stay blank and do
        // not keep old names.
        foreach (ListItemRank item in itemList)
        {
            item.HideValues();
        }

        int index = 0;
        // The list is taken in its sorted order. The row index is passed as the position, and the
        // loop stops once every row is used.
        foreach (CharacterScore score in CharacterScore.SortedCharacterScoreList)
        {
            if (index == itemList.Count)
            {
                break;
            }
            bool isMe = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore>() == score;
            // A player counts as an ally only if the local team is not NONE and the teams match.
            // In free-for-all every other player, and the local player too, is passed as an enemy.
            bool isAlly = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>().Team != CharacterTeamType.NONE && ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>().Team == score.GetComponent<CharacterTeam>().Team;
            bool isRevengeTarget = false;
            // Compared with the recent revenge target so the row can highlight the player the
            // local player was last killed by.
            if (score.GetComponent<CharacterState>() == IngameController.Instance.RecentRevengeTarget)
            {
                isRevengeTarget = true;
            }
            itemList[index].UpdateEntity(
                index,
                score.GetComponent<CharacterName>().Nickname,
                score.GetComponent<CharacterName>().FlagId,
                isMe,
                !isAlly,
                isRevengeTarget
                );
            index++;
        }

        killerStar.text = "";
        for (int i = 0; i < IngameController.Instance.RecentRevengeTargetStars; i++)
        {
            killerStar.text += "★";
        }
        killerName.text = IngameController.Instance.RecentRevengeTargetName;
        killerLevel.text = IngameController.Instance.RecentRevengeTargetLevel.ToString();
        // The killer panel reads IngameController's recent revenge target fields directly, so they
        // must be set before the menu opens; a null character model throws here.
        killerCharacterName.text = LanguageManager.Instance.GetTextValue("Hero.Name.Last." + IngameController.Instance.RecentRevengeTargetCharacterModel.Id);
        killerProfile.sprite = portraitImageList.FirstOrDefault(n => n.name == "portrait_" + IngameController.Instance.RecentRevengeTargetCharacterModel.Id.Substring(10));
        CharacterModel characterModel2 = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == IngameController.Instance.RecentRevengeTargetCharacterModel.Id);
        if (characterModel2 != null)
        {
            killerProfileBackground.sprite = thumbnailBackgroundList[(int)characterModel2.RankType];
        }
        else
        {
            killerProfileBackground.sprite = thumbnailBackgroundList[0];
        }

        // The headline gold amount is the sum of the four sources. For example, bead 40, kill 300,
        // multikill 120 and rank 50 give 510.
        goldRewardValue.text = (currentStat.GoldAcquireFromBead + currentStat.GoldAcquireFromKill + currentStat.GoldAcquireFromMultikill + currentStat.GoldAcquireFromRank).ToString();
        rankRewardValue.text = currentStat.GoldAcquireFromRank.ToString();
        beadRewardValue.text = currentStat.GoldAcquireFromBead.ToString();
        // When exactly 300, the value gets a coloured "MAX" prefix. Any other value, including
        // higher ones, is shown plainly.
        if (currentStat.GoldAcquireFromKill == 300)
        {
            honorCharacterRewardValue.text = "<size=28><color=#FF5A01>MAX</color></size> " + currentStat.GoldAcquireFromKill.ToString();
        }
        else
        {
            honorCharacterRewardValue.text = currentStat.GoldAcquireFromKill.ToString();
        }
        if (currentStat.GoldAcquireFromMultikill == 300)
        {
            multiKillRewardValue.text = "<size=28><color=#FF5A01>MAX</color></size> " + currentStat.GoldAcquireFromMultikill.ToString();
        }
        else
        {
            multiKillRewardValue.text = currentStat.GoldAcquireFromMultikill.ToString();
        }
        foreach (ListItemFigure item in figureListParent.GetComponentsInChildren<ListItemFigure>())
        {
            Destroy(item.gameObject);
        }
        // Scroll views are reset to the top (normalized 1) before repopulating, so a new list does
        // not open at the old scroll offset.
        figureListParentScrollRect.verticalNormalizedPosition = 1;
        figureListParentScrollRect.vertical = true;
        foreach (DebrisModel debrieModel in currentStat.CollectedDebrisList)
        {
            Transform newBubble = Instantiate(figurePrefab);
            newBubble.GetComponent<ListItemFigure>().UpdateEntity(debrieModel.Id, debrieModel.Count);
            // The worldPositionStays argument is false, so the instance takes the layout's local
            // scale and position and not its spawn transform.
            newBubble.SetParent(figureListParent, false);
        }
        // Both bonus panels start hidden. Each owned booster then turns its own panel on, and VIP
        // below can turn both on.
        figureBonusBack.gameObject.SetActive(false);
        goldBonusBack.gameObject.SetActive(false);
        if (ServerNetworkManager.Instance.IsGoldBoosterOwned)
        {
            // The local time since 1970-01-01 is measured on the local clock. Subtracting it from
            // the stored end time gives the seconds that remain. For example, an end time 7200 s
            // ahead gives 7200, which is shown as 120 minutes.
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            double diffTime = ServerNetworkManager.Instance.UserInventory.GoldBoosterEndTime - utc_diff_time.TotalSeconds;
            goldBonusDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold_bonus");
            goldBonusTimeDesc.text = ConvertToTimeFormat((float)diffTime);
            goldBonusBack.gameObject.SetActive(true);
            goldBonusTimeDesc.gameObject.SetActive(true);
            goldBonusVIPImage.gameObject.SetActive(false);
        }
        if (ServerNetworkManager.Instance.IsFigureBoosterOwned)
        {
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            double diffTime = ServerNetworkManager.Instance.UserInventory.FigureBoosterEndTime - utc_diff_time.TotalSeconds;
            figureBonusDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.figure_bonus");
            figureBonusTimeDesc.text = ConvertToTimeFormat((float)diffTime);
            figureBonusBack.gameObject.SetActive(true);
            figureBonusTimeDesc.gameObject.SetActive(true);
            figureBonusVIPImage.gameObject.SetActive(false);
        }
        // Runs after the booster blocks, so VIP wins when both apply. It shows the VIP icon in
        // place of the remaining time on both panels.
        if (ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            goldBonusDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.gold_bonus");
            figureBonusDesc.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.figure_bonus");
            goldBonusBack.gameObject.SetActive(true);
            figureBonusBack.gameObject.SetActive(true);
            goldBonusTimeDesc.gameObject.SetActive(false);
            goldBonusVIPImage.gameObject.SetActive(true);
            figureBonusTimeDesc.gameObject.SetActive(false);
            figureBonusVIPImage.gameObject.SetActive(true);
        }
        // The character picker starts with the server's selected character marked, and the player
        // can change it before respawning.
        currentSelectedCharacterId = ServerNetworkManager.Instance.SelectedCharacter.Id;
        RefreshCharacterSelectList();

        // The checks run in a fixed order. VIP shows unlimited respawns with the VIP name.
        // Otherwise an infinite-respawn item shows unlimited with its remaining time. If neither
        // applies, the ticket count is shown, hidden in team deathmatch and coloured red when it
        // is zero.
        if (ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            respawnCountLimitedBack.gameObject.SetActive(false);
            respawnCountUnlimitedBack.gameObject.SetActive(true);
            respawnCountUnlimitedText.text = "x<size=80>∞</size>";
            respawnUnlimitedReasonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_04_vip");
        } else if (ServerNetworkManager.Instance.IsInfiniteRespawnOwned)
        {
            respawnCountLimitedBack.gameObject.SetActive(false);
            respawnCountUnlimitedBack.gameObject.SetActive(true);
            respawnCountUnlimitedText.text = "x<size=80>∞</size>";
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            double diffTime = ServerNetworkManager.Instance.UserInventory.InfiniteRespawnEndTime - utc_diff_time.TotalSeconds;
            respawnUnlimitedReasonText.text = ConvertToTimeFormat((float)diffTime);
        } else
        {
            if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH) {
                respawnCountLimitedBack.gameObject.SetActive(false);
            } else
            {
                respawnCountLimitedBack.gameObject.SetActive(true);
            }
            respawnCountUnlimitedBack.gameObject.SetActive(false);
            respawnCountLimitedText.text = "x" + ServerNetworkManager.Instance.UserInventory.RespawnTicket;
            if (ServerNetworkManager.Instance.UserInventory.RespawnTicket == 0)
            {
                respawnCountLimitedText.color = new Color(255f / 255f, 0, 0, 255f / 255f); ;
            } else
            {
                respawnCountLimitedText.color = new Color(255f/255f, 255f/255f, 255f/255f, 255f/255f);
            }
        }

        // Team deathmatch always allows respawning and shows no exp bonus or overlay offers. Other
        // modes need a ticket, VIP or infinite respawn to enable the button.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            bonusInfo.text = "";
            expBonusInfo.gameObject.SetActive(false);
            respawnButton.interactable = true;
        } else
        {
            // The combined multiplier is capped at 1.5 and shown as a percentage. For example, 1.1
            // plus 0.1 gives 1.2, shown as 20. Any total of 1.5 or more shows 50.
            bonusInfo.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.exp_bonus"), Mathf.Round((Mathf.Min(1.5f, IngameController.Instance.BonusExp + ServerNetworkManager.Instance.BalanceInfo.RespawnBonusExp) - 1f) * 100f));
            if (ServerNetworkManager.Instance.UserInventory.RespawnTicket < 1 && !ServerNetworkManager.Instance.IsInfiniteRespawnOwned && !ServerNetworkManager.Instance.IsVIPPassOwned)
            {
                respawnButton.interactable = false;
            } else
            {
                respawnButton.interactable = true;
            }
            // Overlays are chosen last, after the ticket and button state above, and they read the
            // star count cached at the start of this method.
            ShowOverlayPages();
        }
    }

    /// <summary>
    /// Rebuilds the character grid as four square cells per row sized to the container. Owned
    /// characters are shown as selectable, and the one matching currentSelectedCharacterId is
    /// marked as equipped. Characters that are not owned but released are shown as not owned.
    /// Characters that are neither owned nor released are skipped.
    /// </summary>
    public void RefreshCharacterSelectList()
    {
        foreach (ListItemIngameProfile item in characterProfileListParent.GetComponentsInChildren<ListItemIngameProfile>())
        {
            Destroy(item.gameObject);
        }

        float spacingX = characterProfileListParent.GetComponent<GridLayoutGroup>().spacing.x;
        int paddingLeft = characterProfileListParent.GetComponent<GridLayoutGroup>().padding.left;
        int paddingRight = characterProfileListParent.GetComponent<GridLayoutGroup>().padding.left;
        // Four columns leave three gaps. For example, a width of 1000, spacing of 20 and padding
        // values of 10 and 10 give (1000 - 80) / 4 = 230.
        float cellWidth = (characterProfileListParent.rect.width - (spacingX * 3 + paddingLeft + paddingRight)) / 4;

        characterProfileListParent.GetComponent<GridLayoutGroup>().constraintCount = 4;
        characterProfileListParent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cellWidth, cellWidth);
        profileListParentScrollRect.verticalNormalizedPosition = 1;
        profileListParentScrollRect.vertical = true;

        // The order is new characters first, then by rank from low to high, then by the configured
        // sort order.
        foreach (CharacterModel characterModel in ServerNetworkManager.Instance.BalanceInfo.CharacterList.OrderByDescending(n => n.IsNew).ThenBy(n => n.RankType).ThenBy(n => n.SortOrder))
        {
            CharacterInstanceModel characterInstanceModel = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.FirstOrDefault(n => n.Id == characterModel.Id);
            // Ownership also needs the inventory entry's model to be filled in; an entry without
            // one falls through to the released check.
            if (characterInstanceModel != null && characterInstanceModel.characterModel != null)
            {
                Transform newBubble = Instantiate(characterProfilePrefab);
                bool isEquipped = false;
                if (currentSelectedCharacterId == characterModel.Id)
                {
                    isEquipped = true;
                }
                newBubble.GetComponent<ListItemIngameProfile>().UpdateEntity(characterModel, false, isEquipped, true, characterModel.IsNew);
                newBubble.SetParent(characterProfileListParent, false);
            }
            else if (characterModel.IsReleased)
            {
                Transform newBubble = Instantiate(characterProfilePrefab);
                newBubble.GetComponent<ListItemIngameProfile>().UpdateEntity(characterModel, false, false, false, characterModel.IsNew);
                newBubble.SetParent(characterProfileListParent, false);
            }
        }
    }

    /// <summary>
    /// Hides all three pages, then shows at most one of them. A succession offer comes first if
    /// none has been used this match and the player has three or more stars. Next comes an ad offer
    /// or a ticket purchase offer, when no ad respawn has been used and no ticket or unlimited
    /// respawn is available. The level-up alert is checked last.
    /// </summary>
    private void ShowOverlayPages()
    {
        successionRespawnPage.SetActive(false);
        adsRespawnPage.SetActive(false);
        respawnTicketPurchasePage.SetActive(false);

        if (IngameController.Instance.NumberOfSuccessionRespawn < 1 && characterScore.Star >= 3)
        {
            successionRespawnPage.SetActive(true);
        }
        else if (IngameController.Instance.NumberOfAdsRespawn < 1 && ServerNetworkManager.Instance.UserInventory.RespawnTicket < 1 && !ServerNetworkManager.Instance.IsInfiniteRespawnOwned && !ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            // The ad page is tried first, and the ticket page is shown only while the ad
            // suggestion is still cooling down. If both are cooling down, no page is shown and the
            // level-up check is not reached.
            if (CheckAdsRespawn())
            {
                System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                // The suggestion time is saved as seconds since the epoch in text form, and the
                // matching Check method parses it on the next death to apply its cooldown.
                PlayerPrefs.SetString("suggest_ads_respawn", utc_diff_time.TotalSeconds.ToString());
                adsRespawnPage.SetActive(true);
            }
            else if (CheckRespawnTicketSuggest())
            {
                System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                PlayerPrefs.SetString("suggest_respawn_ticket", utc_diff_time.TotalSeconds.ToString());
                respawnTicketPurchasePage.SetActive(true);
            }
        }
        else if (CheckLevelUp())
        {
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            PlayerPrefs.SetString("suggest_hero", utc_diff_time.TotalSeconds.ToString());
            // Confirming the alert marks the hero info screen to open and leaves the match;
            // cancelling does nothing.
            UIManager.Instance.ShowAlertLocalized("UI.Message.level_up_avail", () =>
            {
                PlayerInfoManager.Instance.IsHeroInfoOpen = true;
                QuitIngame();
            }, () =>
            {
            });
        }
    }

    private void HideOverlayPages()
    {
        successionRespawnPage.SetActive(false);
        adsRespawnPage.SetActive(false);
        respawnTicketPurchasePage.SetActive(false);
    }

    /// <summary>
    /// Within an hour of the stored "suggest_hero" time it returns false at once.
    /// </summary>
    private bool CheckLevelUp()
    {
        bool result = false;
        if (PlayerPrefs.HasKey("suggest_hero"))
        {
            double previousTime = double.Parse(PlayerPrefs.GetString("suggest_hero"));
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (utc_diff_time.TotalSeconds - previousTime < 60 * 60)
            {
                return false;
            }
        }
        foreach (CharacterModel characterModel in ServerNetworkManager.Instance.BalanceInfo.CharacterList)
        {
            if (characterModel.IsReleased)
            {
                ExpModel expModel = ServerNetworkManager.Instance.BalanceInfo.GrowthTableList.First(n => n.GrowthType == characterModel.GrowthType);
                int Level = 0;
                if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == characterModel.Id))
                {
                    Level = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.First(n => n.Id == characterModel.Id).Level;

                    if (Level < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
                    {
                        if (characterModel.RankType == CharacterType.ELITE)
                        {
                            int requireGold = expModel.RequireGoldList[Level];
                        } else
                        {
                            int requireDebries = expModel.RequireDebrisList[Level];
                        }
                    }
                }
                else
                {
                    if (characterModel.RankType == CharacterType.ELITE)
                    {
                        int requireGold = expModel.RequireGoldList[0];
                    }
                    else
                    {
                        int requireDebries = expModel.RequireDebrisList[0];
                    }
                }
                if (characterModel.RankType == CharacterType.ELITE)
                {
                    int Gold = ServerNetworkManager.Instance.UserInventory.GoldCount;
                }
                else
                {
                    foreach (DebrisModel debrisModel in ServerNetworkManager.Instance.UserInventory.OwnedDebrisList)
                    {
                        if (debrisModel.Id == characterModel.Id)
                        {
                            int debrisCount = debrisModel.Count;
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Allows the ticket purchase page when no time is stored or when at least 15 minutes have
    /// passed since the last suggestion. For example, a stored 1000 and a current 1600 give 600
    /// &lt; 900, so it returns false.
    /// </summary>
    private bool CheckRespawnTicketSuggest()
    {
        if (PlayerPrefs.HasKey("suggest_respawn_ticket"))
        {
            double previousTime = double.Parse(PlayerPrefs.GetString("suggest_respawn_ticket"));
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (utc_diff_time.TotalSeconds - previousTime < 60 * 15)
            {
                return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// Same pattern as the ticket check with a five-minute (300 s) window. A stored time of 1000
    /// allows the ad page again from 1300 onward.
    /// </summary>
    private bool CheckAdsRespawn()
    {
        if (PlayerPrefs.HasKey("suggest_ads_respawn"))
        {
            double previousTime = double.Parse(PlayerPrefs.GetString("suggest_ads_respawn"));
            System.TimeSpan utc_diff_time = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (utc_diff_time.TotalSeconds - previousTime < 60 * 5)
            {
                return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// Called by the ad buttons before an ad plays, and its twin is called when an ad fails, so the
    /// match timer cannot run out while the ad is on screen.
    /// </summary>
    public void PauseLobbyCountdown()
    {
        isPause = true;
    }

    public void ResumeLobbyCountdown()
    {
        isPause = false;
    }

    /// <summary>
    /// Does nothing once the match timer has reached its ending phase, so the screen never opens
    /// over the end of a match. Otherwise it resets lobbyTime and the pause flag before starting
    /// the countdown.
    /// </summary>
    public void ShowMenu()
    {
        if (TimeController.Instance.timerMode == TimeController.TimerModeType.ENDING)
        {
            return;
        }

        UIManager.Instance.ShowCanvas("Respawn HUD Canvas");
        trnasluentImage.enabled = true;
        lobbyTime = ServerNetworkManager.Instance.BalanceInfo.LobbyTime;
        isPause = false;
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            // Team deathmatch uses its own title key here. Later ticks in UpdateLobbyCount write
            // the general title key in both modes.
            titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title_team"), lobbyTime);
        }
        else
        {
            titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title"), lobbyTime);
        }
        // Started before Refresh, so the countdown runs even if Refresh returns early when the
        // connection has dropped.
        StartCoroutine(UpdateLobbyCountCoroutine());
        Refresh();
    }

    /// <summary>
    /// Clearing the selection means a later ShowMenu must pick a character again through Refresh or
    /// SetRespawnCharacter.
    /// </summary>
    public void HideMenu()
    {
        UIManager.Instance.HideCanvas("Respawn HUD Canvas");
        trnasluentImage.enabled = false;
        currentSelectedCharacterId = null;
    }

    /// <summary>
    /// The guard makes repeated triggers harmless. The countdown, the quit and back buttons, the
    /// shop buttons and the level-up alert can all call this.
    /// </summary>
    public void QuitIngame()
    {
        if (isQuiting)
        {
            return;
        }

        isQuiting = true;
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            IngameController.Instance.QuitIngameForButtonSuicide();
        } else
        {
            // Outside team mode, leaving means disconnecting from Photon. It is skipped while the
            // application is quitting or already disconnected.
            if (!PhotonHandler.AppQuits && PhotonNetwork.connected)
            {
                // The reason is recorded before Disconnect, so the disconnect is tagged as a
                // normal exit from the start.
                RealtimeNetworkManager.Instance.RecentDisconnectReason = "NO_PROBLEM";
                PhotonNetwork.Disconnect();
            }
        }
    }

    /// <summary>
    /// The selection is only stored; nothing happens until the respawn button calls Respawn.
    /// </summary>
    public void SetRespawnCharacter(string id)
    {
        currentSelectedCharacterId = id;
    }

    /// <summary>
    /// Respawns with the selected character, or with the current character when isSuccession is
    /// true. It returns without effect if the network player, its CharacterState or a selected id
    /// is missing; the last case shows an alert.
    /// </summary>
    private void Respawn(bool isSuccession = false)
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (characterState == null)
        {
            characterState = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterState>();
        }

        if (characterState == null)
        {
            return;
        }

        if (currentSelectedCharacterId == null)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.select_to_resapwn", null);
            return;
        }

        // A ticket is used only in modes that count tickets and only without VIP or infinite
        // respawn. The local count is reduced by one and never goes below zero here.
        if (!ServerNetworkManager.Instance.IsInfiniteRespawnOwned && !ServerNetworkManager.Instance.IsVIPPassOwned && RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
        {
            if (ServerNetworkManager.Instance.UserInventory.RespawnTicket > 0)
            {
                ServerNetworkManager.Instance.UserInventory.RespawnTicket -= 1;
            }
        }

        if (isSuccession)
        {
            // The flag is set before ChooseRespawnCharacter so the call sees that this respawn is
            // a succession.
            IngameController.Instance.IsRespawningSuccession = true;
            characterState.ChooseRespawnCharacter(characterState.CharacterId);
        } else
        {
            characterState.ChooseRespawnCharacter(currentSelectedCharacterId);
        }
        IngameController.Instance.isDying = false;
        // StopAllCoroutines ends the countdown coroutine that ShowMenu started, so the timer
        // cannot quit the match after the player has respawned.
        StopAllCoroutines();
        HideMenu();
    }

    /// <summary>
    /// Ad callback for succession. The loading canvas is hidden and the ad disconnect setting is
    /// turned off in every case. A finished ad counts a succession respawn and respawns at once.
    /// Any other result shows an alert and restarts the countdown.
    /// </summary>
    private void OnShowSuccessionRespawnAds(ShowResult showResult)
    {
        UIManager.Instance.HideCanvas("Loading Canvas");
        RealtimeNetworkManager.Instance.SetDisconnectTimeForAds(false);
        if (showResult == ShowResult.Finished)
        {
            IngameController.Instance.NumberOfSuccessionRespawn += 1;
            Respawn(true);
        }
        else
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail", null);
            Instance.ResumeLobbyCountdown();
        }
    }

    /// <summary>
    /// A finished ad does not respawn by itself. It counts the ad respawn, enables the respawn
    /// button and closes the overlays, so the player can still pick a character and press respawn.
    /// </summary>
    private void OnShowRespawnAds(ShowResult showResult)
    {
        UIManager.Instance.HideCanvas("Loading Canvas");
        RealtimeNetworkManager.Instance.SetDisconnectTimeForAds(false);
        if (showResult == ShowResult.Finished)
        {
            IngameController.Instance.NumberOfAdsRespawn += 1;
            respawnButton.interactable = true;
            OnSkipButtonClicked();
        }
        else
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail", null);
            Instance.ResumeLobbyCountdown();
        }
    }

    public void OnRespawnButtonClicked()
    {
        Respawn();
    }

    /// <summary>
    /// The loading canvas, the pause and the disconnect setting set here are undone in
    /// OnShowRespawnAds, whatever the ad result.
    /// </summary>
    public void OnAdsRespawnButtonClicked()
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");
        Instance.PauseLobbyCountdown();
        RealtimeNetworkManager.Instance.SetDisconnectTimeForAds(true);
        InterstitialRewardedManager.Instance.ShowAds("free_respawn", OnShowRespawnAds);
    }

    /// <summary>
    /// Succession skips the character picker but still needs a selected id, because Respawn checks
    /// it before looking at isSuccession.
    /// </summary>
    public void OnSuccessionResapwnButtonClicked()
    {
        Respawn(true);
    }

    public void OnAdsSuccessionResapwnButtonClicked()
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");
        Instance.PauseLobbyCountdown();
        RealtimeNetworkManager.Instance.SetDisconnectTimeForAds(true);
        InterstitialRewardedManager.Instance.ShowAds("free_succesion_respawn", OnShowSuccessionRespawnAds);
    }

    /// <summary>
    /// The success callback counts the succession and respawns. The failure callback only shows the
    /// not-enough-gems alert, and the countdown keeps running.
    /// </summary>
    public void OnGemSuccessionResapwnButtonClicked()
    {
        IngameController.Instance.TrySpend(GoodsPriceType.GEM, ServerNetworkManager.Instance.CatalogInfo.SuccessionRespawnPrice, () =>
        {
            IngameController.Instance.NumberOfSuccessionRespawn += 1;
            Respawn(true);
        },
        () =>
        {
            UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem", () =>
            {
            });
        });
    }

    public void OnBackButtonClicked()
    {
        // In team deathmatch, leaving asks for a resign confirmation. The countdown is paused
        // while the dialog is open, confirming quits and cancelling resumes the countdown.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            isPause = true;
            UIManager.Instance.ShowAlertLocalized("UI.Message.ingame_team_resign", () =>
            {
                QuitIngame();
            }, () =>
            {
                isPause = false;
            });
        }
        else
        {
            // Cancelling outside team mode clears isPause, so the countdown resumes.
            isPause = true;
            UIManager.Instance.ShowAlertLocalized("UI.Message.ingame_quit", () =>
            {
                QuitIngame();
            }, () =>
            {
                isPause = false;
            });
        }
    }

    /// <summary>
    /// Only the overlay pages close. The rest of the respawn screen and the countdown stay as they
    /// are.
    /// </summary>
    public void OnSkipButtonClicked()
    {
        HideOverlayPages();
    }

    /// <summary>
    /// Team deathmatch asks for a confirmation and pauses the countdown while it is open. Other
    /// modes quit at once.
    /// </summary>
    public void OnQuitButtonClicked()
    {
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            isPause = true;
            UIManager.Instance.ShowAlertLocalized("UI.Message.ingame_team_resign", () =>
            {
                QuitIngame();
            }, () =>
            {
                isPause = false;
            });
        } else
        {
            QuitIngame();
        }
    }

    /// <summary>
    /// The shop flag is set before leaving. If a quit is already under way, the flag is still set,
    /// but QuitIngame returns at once.
    /// </summary>
    public void OnPackageButtonClicked()
    {
        PlayerInfoManager.Instance.IsPackageShopOpen = true;
        QuitIngame();
    }

    public void OnBoosterButtonClicked()
    {
        PlayerInfoManager.Instance.IsBoosterShopOpen = true;
        QuitIngame();
    }

    /// <summary>
    /// Screens narrower than 1.7:1 are matched on width with a 1920-wide reference. The height that
    /// reference implies, beyond 1080, is split as a margin at the top and bottom of each listed
    /// rect. For example, at 4:3 the height is 1920 / 1.333 = 1440, and each rect moves in by
    /// floor(360 / 2) = 180 on both edges. Wider screens keep the scaler and offsets unchanged.
    /// </summary>
    private void AdjustCanvas()
    {
        float ratio = (float)Screen.width / (float)Screen.height;
        if (ratio < 1.7f)
        {
            canvasScaler.matchWidthOrHeight = 0;
            float resolutionX = 1920;
            float resolutionY = resolutionX / ratio;
            float originResolutionY = 1080;
            float adjustedMarginY = Mathf.Floor((resolutionY - originResolutionY) / 2);

            foreach (RectTransform rectTransform in heightAdjustedUIList)
            {
                rectTransform.offsetMin = rectTransform.offsetMin + new Vector2(0, adjustedMarginY);
                rectTransform.offsetMax = rectTransform.offsetMax - new Vector2(0, adjustedMarginY);
            }
        }
    }
}

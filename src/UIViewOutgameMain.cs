/*
 * Drives the lobby screen of the out-of-game UI. On Awake it fits the canvases to the screen's
 * aspect ratio, and Refresh copies user, inventory, catalog, balance and ranking data from the
 * ServerNetworkManager singleton into labels, sliders, badges and red dots. A once-per-second loop
 * started by StartUpdateTime keeps the season countdown, the next-quest countdown and the free gem
 * button current. Button handlers forward to the OutgameController found in the scene and hide the
 * main menu until ShowMainMenu restores it. The isHidingMainMenu and isShowingGachaCharacter flags
 * set by the show and hide methods decide which parts Refresh redraws, and several coroutines play
 * fade, box and ray effects before invoking a completion callback.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIViewOutgameMain : MonoBehaviour
{
    /// <summary>
    /// Awake picks one of three fitting strategies for these scalers and lists, depending on screen
    /// width divided by height.
    /// </summary>
    [Title("Scaling")]
    [SerializeField] private List<CanvasScaler> canvasScalers;
    /// <summary>
    /// These are inset left and right by blankValue, and only on screens at least 1.85 times as
    /// wide as they are tall.
    /// </summary>
    [SerializeField] private List<RectTransform> safeZoneAdjustedUIList;
    [SerializeField] private float blankValue = 0;
    /// <summary>
    /// These are shrunk vertically by AdjustCanvasHeight, and only on screens narrower than 1.7 to
    /// 1.
    /// </summary>
    [SerializeField] private List<RectTransform> heightAdjustedUIList;

    [Title("Profile")]
    [SerializeField] private Image flagImage;
    [SerializeField] private Text gemText;
    [SerializeField] private Text goldText;
    [SerializeField] private Text nickNameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Slider expSlider;
    [SerializeField] private Text expText;
    
    /// <summary>
    /// Its IsDragging flag blocks the character info click while the model is being rotated.
    /// </summary>
    [SerializeField] private DragObjectToRotate dragObject;
    
    [TitleGroup("Top Bar")]
    [SerializeField] private Transform profileButton;
    [SerializeField] private Transform noticeButton;
    [SerializeField] private Transform postButton;
    [SerializeField] private Transform optionButton;
    
    [TitleGroup("Side Bar")]
    [SerializeField] private Transform sideBar;
    [SerializeField] private Transform rankingButton;
    [SerializeField] private Text heroInfoButtonText;
    [SerializeField] private Text shopButtonText;
    [SerializeField] private Text rankingButtonText;
    
    [Title("Main Contents")]
    [SerializeField] private Transform main;
    [SerializeField] private Text playButtonText;
    
    [Title("Daily Quest")]
    [SerializeField] private Transform dailyQuestPanel;
    [SerializeField] private Text dailyQuestTitleText;
    [SerializeField] private Text questNameText;
    [SerializeField] private Button questCompleteButton;
    [SerializeField] private Button questRefreshButton;
    [SerializeField] private Text questProgressText;
    [SerializeField] private Slider questProgressSlider;
    [SerializeField] private Image boxIcon;
    [SerializeField] private GameObject alertIcon;
    [SerializeField] private Material blinkMaterial;
    [SerializeField] private Button timeShortenButton;
    
    [Title("Season")]
    [SerializeField] private Text seasonTitleText;
    [SerializeField] private Text seasonRemainTimeText;
    [SerializeField] private Text trophyCountText;
    
    [Title("VIP Pass")]
    [SerializeField] private Text vipPassTitleText;
    [SerializeField] private Text freeFor3DaysText;
    [SerializeField] private Text ownedText;
    [SerializeField] private GameObject newBadge;
    [SerializeField] private GameObject hotBadge;

    [Title("Character Info")]
    [SerializeField] private SkinApplier skinApplier;
    [SerializeField] private Text characterFristName;
    [SerializeField] private Text characterLastName;
    [SerializeField] private Text characterStat1Text;
    [SerializeField] private Text characterStat2Text;
    [SerializeField] private Text characterLevel;
    [SerializeField] private Transform character;
    [SerializeField] private Transform characterMainParent;
    [SerializeField] private Transform characterMainHighParent;
    [SerializeField] private Transform characterGachaParent;
    
    [Title("Level Up And Unlock Notification")]
    [SerializeField] private Transform characterLevelUpNotification;
    [SerializeField] private Text characterLevelUpNotificationText;
    [SerializeField] private Image notificationIcon;
    /// <summary>
    /// Only index 0 is assigned, for the level-up notice.
    /// </summary>
    [SerializeField] private List<Sprite> notificationIconList;
    /// <summary>
    /// Set by HideMainMenu and cleared by ShowMainMenu. While it is true, Refresh skips everything
    /// except the top bar.
    /// </summary>
    private bool isHidingMainMenu = false;
    /// <summary>
    /// Set by ShowGachaCharacter and cleared by HideGachaCharacter. While it is true, Refresh skips
    /// the top bar.
    /// </summary>
    private bool isShowingGachaCharacter = false;
    
    [Title("Free Gem")]
    [SerializeField] private Transform freeGemButton;
    [SerializeField] private Text freeGemText;

    [Title("Red Dot")]
    [SerializeField] private Image mailBoxRedDot;
    [SerializeField] private Text mailRedDotCountText;
    [SerializeField] private Image shopRedDot;
    [SerializeField] private Image heroRedDot;
    [SerializeField] private Text heroRedDotCountText;
    
    [Title("For All Event")]
    [SerializeField] private Transform popupCanvasOverFade;
    [SerializeField] private Transform rayEffect;
    
    [Title("Gacha Event")]
    [SerializeField] private Transform boxPrefab;

    [Title("Items To Hide")]
    [SerializeField] private List<GameObject> UIListToHide;
    /// <summary>
    /// Holds exactly the objects that HideObjectsToShowBack deactivated, so RestoreHiddenObjects
    /// reactivates those and not objects that were already off.
    /// </summary>
    private List<GameObject> hiddenUIList = new List<GameObject>();
    
    [Title("From Other Canvas")]
    [SerializeField] private List<Canvas> otherCanvasForMain;
    
    [Title("Shaders")]
    [SerializeField] private Shader normalShader;

    /// <summary>
    /// Handle of the running blink loop, kept so that a new refresh can stop it before starting
    /// another.
    /// </summary>
    private Coroutine blinkCoroutine;

    /// <summary>
    /// Chooses the fitting by aspect ratio. For example, 2160x1080 gives 2.0 and takes the
    /// safe-zone insets; 1920x1080 gives about 1.78 and matches canvas height; 1024x768 gives about
    /// 1.33, matches width and then enlarges the vertical margins.
    /// </summary>
    private void Awake()
    {
        float screenRatio = (float) Screen.width / Screen.height;
        
        if (screenRatio >= 1.85f)
        {
            ApplySafezone();
        }
        else if (screenRatio >= 1.7f)
        {
            foreach (CanvasScaler canvasScaler in canvasScalers)
            {
                // A value of 1 makes the scalers follow screen height.
                canvasScaler.matchWidthOrHeight = 1;
            }
        }
        else
        {
            foreach (CanvasScaler canvasScaler in canvasScalers)
            {
                // A value of 0 makes the scalers follow screen width, which leaves extra canvas
                // height for AdjustCanvasHeight to absorb.
                canvasScaler.matchWidthOrHeight = 0;
            }
            AdjustCanvasHeight(screenRatio);
        }
    }
    
    /// <summary>
    /// Fills the fixed button labels from the localization table once; the changing texts are
    /// written by the refresh methods.
    /// </summary>
    private void Start()
    {
        playButtonText.text = LanguageManager.Instance.GetTextValue("UI.Main.play");
        heroInfoButtonText.text = LanguageManager.Instance.GetTextValue("UI.Main.hero_info");
        shopButtonText.text = LanguageManager.Instance.GetTextValue("UI.Main.shop");
        rankingButtonText.text = LanguageManager.Instance.GetTextValue("UI.Main.ranking");

        vipPassTitleText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_04_vip");
    }

    /// <summary>
    /// Each call starts another endless loop, and nothing here stops one, so a loop lasts as long
    /// as this component runs coroutines.
    /// </summary>
    public void StartUpdateTime()
    {
        StartCoroutine(UpdateTimeCoroutine());
    }

    /// <summary>
    /// Runs forever in one-second steps and recomputes the countdowns from server data on every
    /// pass, rather than ticking a local counter.
    /// </summary>
    private IEnumerator UpdateTimeCoroutine()
    {
        while (true)
        {
            var timeRemaining = 0;

            // Counts down only while the ranking button is visible. When the season time runs out,
            // the button is hidden and this block stops running.
            if (rankingButton.gameObject.GetActive())
            {
                timeRemaining = (int) ServerNetworkManager.Instance.RankingInfo.ExpireSeasonTime;
                if (timeRemaining > 0)
                {
                    // Splits the seconds into hours, minutes and seconds. For example, 93784 gives
                    // 26 h, 3 min and 4 s; since 26 / 24 is 1, the days text is shown with 1.
                    var hours = timeRemaining / 3600;
                    timeRemaining -= hours * 3600;
                    var minutes = timeRemaining / 60;
                    timeRemaining -= minutes * 60;
                    var seconds = timeRemaining;
                    timeRemaining -= seconds;
                    
                    if (hours / 24 > 0)
                    {
                        seasonRemainTimeText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.days"), ((int)(hours / (float)24)).ToString());
                    }
                    else if (hours > 0)
                    {
                        seasonRemainTimeText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.hours"), hours);
                    }
                    else if (minutes > 0)
                    {
                        seasonRemainTimeText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.mins"), minutes);
                    }
                    else
                    {
                        // Under one minute, the seconds text is shown without a number.
                        seasonRemainTimeText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.secs");
                    }
                }
                else
                {
                    // Once the button is hidden here, only RefreshSeasonRanking can show it again,
                    // when a positive season time arrives.
                    rankingButton.gameObject.SetActive(false);
                }
            }
            
            // While no quest is active, the panel shows the time left until the next quest is
            // granted.
            if (ServerNetworkManager.Instance.UserInventory != null && ServerNetworkManager.Instance.UserInventory.IsQuestActive == false)
            {
                // Local now minus the Unix epoch converted to local time gives the seconds since
                // the epoch, which is the scale the server timestamps are compared on.
                var epochTime = (DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime());
                // NextQuestReceiveTime is on the same epoch-seconds scale, so the difference is
                // the seconds left. For example, 5400 left shows 1 hour, 600 shows 10 minutes, and
                // 42 shows the bare number 42.
                timeRemaining = (int)(ServerNetworkManager.Instance.UserInventory.NextQuestReceiveTime - epochTime.TotalSeconds);
                
                if (timeRemaining > 0)
                {
                    var hours = timeRemaining / 3600;
                    timeRemaining -= hours * 3600;
                    var minutes = timeRemaining / 60;
                    timeRemaining -= minutes * 60;
                    var seconds = timeRemaining;
                    timeRemaining -= seconds;

                    if (hours > 0)
                    {
                        questProgressText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_next_hours"), hours);
                    }
                    else if (minutes > 0)
                    {
                        questProgressText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_next_mins"), minutes);
                    }
                    else
                    {
                        questProgressText.text = seconds.ToString();
                    }
                }
                else if (UIManager.Instance.IsCanvasShowing("Loading Canvas") == false)
                {
                    questProgressText.text = "";
                    questRefreshButton.gameObject.SetActive(true);
                }
                
                // The slider stays empty during the wait.
                questProgressSlider.value = 0;
            }

            // The free gem button appears once FreeGemRefreshTime seconds have passed since
            // LastFreeGemOpenTime, and this is rechecked every second.
            if (ServerNetworkManager.Instance.UserInventory != null && ServerNetworkManager.Instance.CatalogInfo != null)
            {
                var epochTime = (DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime());
                var timePassed = epochTime.TotalSeconds - ServerNetworkManager.Instance.UserInventory.LastFreeGemOpenTime;
                if (timePassed >= ServerNetworkManager.Instance.CatalogInfo.FreeGemRefreshTime)
                {
                    freeGemButton.gameObject.SetActive(true);
                }
                else
                {
                    freeGemButton.gameObject.SetActive(false);
                }
            }
            
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Redraws from the current server data. The two flags gate the top bar and the lobby body
    /// separately, so an open popup or gacha view is not overwritten.
    /// </summary>
    public void Refresh()
    {
        if (!isShowingGachaCharacter)
        {
            RefreshTopbar();
        }

        if (!isHidingMainMenu)
        {
            RefreshCharacterSkin();
            RefreshCharacterInfo();
            RefreshLevelUpNotification();
            RefreshDailyQuest();
            RefreshFreeGem();
            RefreshSeasonRanking();
            RefreshRedDotIndicator();
            RefreshVIPPassBadge();
        }
    }

    /// <summary>
    /// Has two states. An active quest shows progress and the complete button; otherwise the panel
    /// shows a done label while UpdateTimeCoroutine fills the progress text with the countdown.
    /// </summary>
    public void RefreshDailyQuest()
    {
        if (ServerNetworkManager.Instance.UserInventory.IsQuestActive)
        {
            timeShortenButton.gameObject.SetActive(false);
            dailyQuestPanel.gameObject.SetActive(true);
            
            var quest = ServerNetworkManager.Instance.UserInventory.CurrentQuest;

            dailyQuestTitleText.text = LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_title");
            // The localization key embeds the numeric quest type, and the goal value is formatted
            // into the text.
            questNameText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_" + (int)quest.Type + "_name"), quest.GoalValue);
            // The current value is capped at the goal, so 12 of 10 shows 10/10.
            questProgressText.text = $"{Mathf.Min(quest.CurrentValue, quest.GoalValue)}/{quest.GoalValue}";
            // Guards the division; a zero goal leaves the slider empty.
            if (quest.GoalValue != 0)
            {
                questProgressSlider.value = Mathf.Clamp01((float)quest.CurrentValue / quest.GoalValue);
            }
            else
            {
                questProgressSlider.value = 0;
            }

            questCompleteButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_complete");

            // Reaching the goal enables the button, shows the alert and swaps the box icon to the
            // blinking material; setting a null material restores the default.
            if (quest.CurrentValue >= quest.GoalValue)
            {
                questCompleteButton.interactable = true;
                alertIcon.gameObject.SetActive(true);
                boxIcon.material = blinkMaterial;
            }
            else
            {
                questCompleteButton.interactable = false;
                alertIcon.gameObject.SetActive(false);
                boxIcon.material = null;
            }
        }
        else
        {
            dailyQuestPanel.gameObject.SetActive(true);
            alertIcon.gameObject.SetActive(false);

            dailyQuestTitleText.text = LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_title");
            questNameText.text = LanguageManager.Instance.GetTextValue("UI.Main.daily_quest_complete");
            questProgressSlider.value = 0;
            questCompleteButton.interactable = false;

            // The shorten button needs both the global feature switch and the per-user allowance.
            if (ServerNetworkManager.Instance.BalanceInfo.IsAvailableQuestShortenFunction)
            {
                if (ServerNetworkManager.Instance.UserInventory.IsAvailableQuestTimeShorten)
                {
                    timeShortenButton.gameObject.SetActive(true);    
                }
                else
                {
                    timeShortenButton.gameObject.SetActive(false);
                }
            }
            else
            {
                timeShortenButton.gameObject.SetActive(false);
            }
        }
        
        // Hidden on every redraw; only the countdown loop shows it again after the wait ends.
        questRefreshButton.gameObject.SetActive(false);
    }

    private void RefreshFreeGem()
    {
        // Prefixes the reward count with x, so 50 becomes x50.
        freeGemText.text = "x" + ServerNetworkManager.Instance.CatalogInfo.FreeGemReward;
    }

    private void RefreshSeasonRanking()
    {
        // A positive season time shows the button, and the countdown loop then keeps its
        // remaining-time text current.
        if (ServerNetworkManager.Instance.RankingInfo.ExpireSeasonTime > 0)
        {
            rankingButton.gameObject.SetActive(true);
        }
        else
        {
            rankingButton.gameObject.SetActive(false);
        }
        
        seasonTitleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Main.season_number"), ServerNetworkManager.Instance.RankingInfo.SeasonNumber);
        trophyCountText.text = ServerNetworkManager.Instance.UserInfo.trophyCount.ToString();
    }

    /// <summary>
    /// The currency counts use thousands grouping, so 1234567 becomes 1,234,567.
    /// </summary>
    private void RefreshTopbar()
    {
        nickNameText.text = ServerNetworkManager.Instance.UserInfo.Nickname;
        levelText.text = ServerNetworkManager.Instance.UserInfo.Level.ToString();
        flagImage.sprite = FlagDataManager.Instance.GetFlagResource(ServerNetworkManager.Instance.UserInfo.FlagIndex);
        goldText.text = $"{ServerNetworkManager.Instance.UserInventory.GoldCount:#,###0.#}";
        gemText.text = $"{ServerNetworkManager.Instance.UserInventory.GemCount:#,###0.#}";

        // UserRequiredExpList is indexed by the current level, so it must hold an entry for every
        // level below MaxUserLevel. For example, level 3 with 150 of 400 exp gives a slider value
        // of 0.375 and the text 150/400.
        if (ServerNetworkManager.Instance.UserInfo.Level < ServerNetworkManager.Instance.BalanceInfo.MaxUserLevel)
        {
            var maxExp = ServerNetworkManager.Instance.BalanceInfo.UserRequiredExpList[ServerNetworkManager.Instance.UserInfo.Level];
            var curExp = ServerNetworkManager.Instance.UserInfo.Exp;

            expSlider.value = Mathf.Clamp01((float) curExp / maxExp);
            expText.text = $"{curExp}/{maxExp}";
        }
        else
        {
            // At max level the slider is full and the text reads Max.
            var maxExp = 1;
            var curExp = 1;
            
            expSlider.value = Mathf.Clamp01((float) curExp / maxExp);
            expText.text = $"Max";
        }
    }

    /// <summary>
    /// Counts the characters that could be levelled up right now; the count feeds both the hero red
    /// dot number and the level-up notice.
    /// </summary>
    private void RefreshLevelUpNotification()
    {
        var availableUpgradeCount = 0;
        var isLevelUpAvailable = false;
        
        foreach (var tmp in ServerNetworkManager.Instance.BalanceInfo.CharacterList)
        {
            // Only released characters that the user owns are counted.
            if (tmp.IsReleased)
            {
                // First throws when no growth table has the character's growth type, so every
                // released character needs one.
                var exp = ServerNetworkManager.Instance.BalanceInfo.GrowthTableList.First(n => n.GrowthType == tmp.GrowthType);
                var requiredAmount = 0;
                var ownedCount = 0;
                var currentLevel = 0;

                CharacterUnlockInfoModel characterUnlockInfo = ServerNetworkManager.Instance.CatalogInfo.CharacterUnlockInfoList.FirstOrDefault(n => n.Id == tmp.Id);
                
                if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == tmp.Id))
                {
                    currentLevel = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.First(n => n.Id == tmp.Id).Level;
                    
                    // The cost lists are indexed by the current level. ELITE characters cost gold
                    // and the others cost their own debris; at max level, -1 marks that no upgrade
                    // is possible.
                    if (currentLevel < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
                    {
                        if (tmp.RankType == CharacterType.ELITE)
                        {
                            requiredAmount = exp.RequireGoldList[currentLevel];
                        }
                        else
                        {
                            requiredAmount = exp.RequireDebrisList[currentLevel];
                        }
                    }
                    else
                    {
                        requiredAmount = -1;
                    }

                    if (tmp.RankType == CharacterType.ELITE)
                    {
                        ownedCount = ServerNetworkManager.Instance.UserInventory.GoldCount;
                    }
                    else
                    {
                        // Debris is matched by character id; without a match, the owned count
                        // stays 0.
                        foreach (var debris in ServerNetworkManager.Instance.UserInventory.OwnedDebrisList)
                        {
                            if (debris.Id == tmp.Id)
                            {
                                ownedCount = debris.Count;
                                break;
                            }
                        }
                    }

                    // For example, a non-ELITE character at level 4 needing 30 debris and 2000
                    // gold counts only if the user holds at least 30 of its debris and 2000 gold.
                    if (requiredAmount != -1)
                    {
                        if (tmp.RankType == CharacterType.ELITE)
                        {
                            if (requiredAmount <= ownedCount)
                            {
                                availableUpgradeCount++;
                                isLevelUpAvailable = true;
                            }
                        }
                        else
                        {
                            // 에픽이나 레전더리의 경우 Gold도 어느정도 충족되어있어야 레벨업 가능
                            // 1레벨 업에 필요한 골드량
                            int requireGoldCountForLevelUpOne = exp.RequireGoldList[currentLevel];
                            
                            if (requiredAmount <= ownedCount && requireGoldCountForLevelUpOne <= ServerNetworkManager.Instance.UserInventory.GoldCount)
                            {
                                availableUpgradeCount++;
                                isLevelUpAvailable = true;
                            }
                        }
                    }
                }
            }
        }
        
        // Any affordable upgrade shows the red dot with the count and the notice with the first
        // icon; if there is none, both are hidden.
        if (isLevelUpAvailable)
        {
            heroRedDot.gameObject.SetActive(true);
            characterLevelUpNotification.gameObject.SetActive(true);
            notificationIcon.sprite = notificationIconList[0];
            heroRedDotCountText.text = availableUpgradeCount.ToString();
            characterLevelUpNotificationText.text = LanguageManager.Instance.GetTextValue("UI.Profile.level_up_avail");
        }
        else
        {
            heroRedDot.gameObject.SetActive(false);
            characterLevelUpNotification.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes the name, stats and level of the selected character.
    /// </summary>
    public void RefreshCharacterInfo()
    {
        characterFristName.text = LanguageManager.Instance.GetTextValue("Hero.Name.First." + ServerNetworkManager.Instance.SelectedCharacter.Id);
        characterLastName.text = LanguageManager.Instance.GetTextValue("Hero.Name.Last." + ServerNetworkManager.Instance.SelectedCharacter.Id);

        var playText = LanguageManager.Instance.GetTextValue("UI.Profile.play_count");
        
        if (ServerNetworkManager.Instance.UserInfo.CharacterStatList.Exists(n => n.CharacterId == ServerNetworkManager.Instance.SelectedCharacter.Id))
        {
            var characterStat = ServerNetworkManager.Instance.UserInfo.CharacterStatList.First(n => n.CharacterId == ServerNetworkManager.Instance.SelectedCharacter.Id);
            // Kills divided by deaths, with deaths floored at 1 so that zero deaths does not
            // divide by zero. For example, 7 kills and 0 deaths shows 7.00.
            var k_Ratio = characterStat.KillCount / Mathf.Max((float) characterStat.DeathCount, 1);
            
            characterStat1Text.text = string.Format("{0}: {1}", playText, characterStat.PlayCount);
            characterStat2Text.text = string.Format("{0}: {1}", "승률", k_Ratio.ToString("N2"));
        }
        else
        {
            characterStat1Text.text = string.Format("{0}: {1}", playText, 0);
            characterStat2Text.text = string.Format("{0}: {1}", "승리", 0);
        }

        // An owned character shows its purchased level; otherwise the level stored on the selected
        // character is shown.
        if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == ServerNetworkManager.Instance.SelectedCharacter.Id))
        {
            characterLevel.text = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.First(n => n.Id == ServerNetworkManager.Instance.SelectedCharacter.Id).Level.ToString();
        }
        else
        {
            characterLevel.text = ServerNetworkManager.Instance.SelectedCharacter.Level.ToString();
        }
    }

    /// <summary>
    /// An empty id falls back to the selected character; any other id is used as given. Either way
    /// the skin is applied first and then switched to normalShader.
    /// </summary>
    public void RefreshCharacterSkin(string characterIdToUse = "")
    {
        if (characterIdToUse == "")
        {
            skinApplier.ApplySkin(ServerNetworkManager.Instance.SelectedCharacter.Id, true);
            skinApplier.ChangeShader(ServerNetworkManager.Instance.SelectedCharacter.Id, normalShader);
        }
        else
        {
            skinApplier.ApplySkin(characterIdToUse, true);
            skinApplier.ChangeShader(characterIdToUse, normalShader);
        }
    }
    
    /// <summary>
    /// The mail dot shows the unread count. The shop dot lights when the free gacha's OpenPeriod in
    /// seconds has passed since LastOpenTime.
    /// </summary>
    private void RefreshRedDotIndicator()
    {
        if (ServerNetworkManager.Instance.NewMaiCount > 0)
        {
            mailBoxRedDot.enabled = true;
            mailRedDotCountText.enabled = true;
            mailRedDotCountText.text = ServerNetworkManager.Instance.NewMaiCount.ToString();
        }
        else
        {
            mailBoxRedDot.enabled = false;
            mailRedDotCountText.enabled = false;
        }

        var epochTime = (DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime());
        var timePassed = epochTime.TotalSeconds - ServerNetworkManager.Instance.UserInventory.LastOpenTime;

        // Without a catalog entry having this id, the shop dot stays off.
        var freeGachaModel = ServerNetworkManager.Instance.CatalogInfo.GachaList.FirstOrDefault(n => n.Id == "gacha_01_free");

        if (freeGachaModel != null)
        {
            if (freeGachaModel.OpenPeriod <= timePassed)
            {
                shopRedDot.enabled = true;
            }
            else
            {
                shopRedDot.enabled = false;
            }
        }
        else
        {
            shopRedDot.enabled = false;
        }
    }

    /// <summary>
    /// Reads only the first VIP package. IsNew wins over IsSpecial, so a package with both flags
    /// shows only the new badge.
    /// </summary>
    private void RefreshVIPPassBadge()
    {
        if (ServerNetworkManager.Instance.CatalogInfo.VIPPackageList[0].IsNew == true)
        {
            newBadge.SetActive(true);
            hotBadge.SetActive(false);
        }
        else if (ServerNetworkManager.Instance.CatalogInfo.VIPPackageList[0].IsSpecial == true)
        {
            newBadge.SetActive(false);
            hotBadge.SetActive(true);
        }
        else
        {
            newBadge.SetActive(false);
            hotBadge.SetActive(false);
        }
        
        // The Version constructor throws on a string it cannot parse, so both the catalog value
        // and Application.version must be dotted numbers.
        Version reviewVersion = new Version(ServerNetworkManager.Instance.CatalogInfo.ReviewVersion);
        Version currentVersion = new Version(Application.version);
        
        bool isReviewer = false;
        
        // On an iPhone running exactly the version named in the catalog, the subscribe text is
        // left empty, as it is for users who were ever VIP members.
        if (reviewVersion == currentVersion && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            isReviewer = true;
        }
        
        if (ServerNetworkManager.Instance.UserInventory.isVIPMemberEver || isReviewer)
        {
            freeFor3DaysText.text = "";
        }
        else
        {
            freeFor3DaysText.text = LanguageManager.Instance.GetTextValue("UI.Shop.button_subscribe");
            
            // Stopping the old loop first keeps a single blink running across repeated refreshes.
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
            }
            
            blinkCoroutine = StartCoroutine(BlinkAnimationCoroutine());
        }
        

        if (ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            ownedText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.already_own");
        }
        else
        {
            ownedText.text = "";
        }
    }

    /// <summary>
    /// Each handler looks up OutgameController in the scene on every click.
    /// </summary>
    public void OnBattleButtonClick()
    {
        FindObjectOfType<OutgameController>().CheckBeforeStartBattle();
    }

    /// <summary>
    /// The same button claims the reward while a quest is active and asks for a new quest
    /// otherwise.
    /// </summary>
    public void OnQuestButtonClick()
    {
        if (ServerNetworkManager.Instance.UserInventory.IsQuestActive)
        {
            FindObjectOfType<OutgameController>().RequestQuestReward();
        }
        else
        {
            FindObjectOfType<OutgameController>().RenewDailyQuest();
        }
    }

    public void OnQuestTimeShortenButtonClick()
    {
        // Ignored when a quest is active or the shorten feature is off, which matches when
        // RefreshDailyQuest shows the button.
        if (ServerNetworkManager.Instance.UserInventory.IsQuestActive == true ||
            !ServerNetworkManager.Instance.BalanceInfo.IsAvailableQuestShortenFunction)
        {
            return;
        }

        FindObjectOfType<OutgameController>().ShowQuestTimeShortenPopup();
    }

    public void OnCharacterInfoButtonClick()
    {
        // A drag that rotates the character can end in a click on it; this skips that click.
        if (dragObject.IsDragging)
        {
            return;
        }
        
        FindObjectOfType<OutgameController>().ShowCharacterInfoPopup();
        // Passing false keeps the character model visible behind the info popup.
        HideMainMenu(false);
    }

    public void OnShopButtonClick(int value)
    {
        // Blocked while a character info popup is animating an exp gain; without such a popup, the
        // click goes through.
        if (FindObjectOfType<UIPopupCharacterInfo>() != null && FindObjectOfType<UIPopupCharacterInfo>().IsShowingExpGain)
        {
            return;
        }
        
        FindObjectOfType<OutgameController>().ShowShopPopup(value);
        HideMainMenu();
    }

    public void OnRankingButtonClick()
    {
        FindObjectOfType<OutgameController>().ShowRanking();
        HideMainMenu();
    }

    public void OnMailBoxButtonClick()
    {
        FindObjectOfType<OutgameController>().ShowMailbox();
        HideMainMenu();
    }

    public void OnOptionButtonClick()
    {
        FindObjectOfType<OutgameController>().ShowOption();
        HideMainMenu();
    }

    public void OnNoticeButtonClick(bool showHomeButton = false)
    {
        FindObjectOfType<OutgameController>().ShowNoticePopup(showHomeButton);
        HideMainMenu();
    }
    
    /// <summary>
    /// Each effect fades the screen out, plays its part, fades back in and then calls onComplete,
    /// which must not be null.
    /// </summary>
    public void StartGachaEffect(string gachaId, Action onComplete)
    {
        StartCoroutine(GachaEffectCoroutine(gachaId, 2.0f, onComplete));
    }

    /// <summary>
    /// Timeline: 0.5 s after the fade starts, a box whose sprite is loaded from Resources under
    /// gachaId appears above the fade. It stays for animationTime (2 s from StartGachaEffect) and
    /// is destroyed; 0.2 s later the ray shows, the fade in starts and onComplete runs, about 2.7 s
    /// in all.
    /// </summary>
    private IEnumerator GachaEffectCoroutine(string gachaId, float animationTime, Action onComplete)
    {
        FindObjectOfType<UIViewFade>().FadeOut(true, 0.75f);
        yield return new WaitForSeconds(0.5f);
        
        var box = Instantiate(boxPrefab);
        var image = box.GetComponentInChildren<Image>();
        image.sprite = Resources.Load<Sprite>(gachaId);
        
        // Passing false keeps the prefab's local layout instead of preserving its world position.
        box.SetParent(popupCanvasOverFade, false);

        yield return new WaitForSeconds(animationTime);
        
        Destroy(box.gameObject);
        yield return new WaitForSeconds(0.2f);
        ShowRayEffect();
        FindObjectOfType<UIViewFade>().FadeIn(true, 0.75f);
        onComplete();
    }
    
    public void StartFigurePurchaseEffect(Action onComplete)
    {
        StartCoroutine(FigurePurchaseEffectCoroutine(2.0f, onComplete));
    }

    /// <summary>
    /// Only a 0.2 s pause separates the fade out from the ray.
    /// </summary>
    private IEnumerator FigurePurchaseEffectCoroutine(float animationTime, Action onComplete)
    {
        FindObjectOfType<UIViewFade>().FadeOut(true, 0.75f);
        yield return new WaitForSeconds(0.2f);
        ShowRayEffect();
        FindObjectOfType<UIViewFade>().FadeIn(true, 0.75f);
        onComplete();
    }

    public void StartLevelUpEffect(Action onComplete)
    {
        StartCoroutine(LevelUpEffectCoroutine(0.5f, onComplete));
    }

    /// <summary>
    /// Level-up and unlock share this sequence, with a 0.5 s pause.
    /// </summary>
    private IEnumerator LevelUpEffectCoroutine(float animationTime, Action onComplete)
    {
        FindObjectOfType<UIViewFade>().FadeOut(true, 0.75f);
        yield return new WaitForSeconds(animationTime);
        ShowRayEffect();
        FindObjectOfType<UIViewFade>().FadeIn(true, 0.75f);
        onComplete();
    }

    public void StartUnlockEffect(Action onComplete)
    {
        StartCoroutine(UnlockEffectCoroutine(0.5f, onComplete));
    }

    private IEnumerator UnlockEffectCoroutine(float animationTime, Action onComplete)
    {
        FindObjectOfType<UIViewFade>().FadeOut(true, 0.75f);
        yield return new WaitForSeconds(animationTime);
        ShowRayEffect();
        FindObjectOfType<UIViewFade>().FadeIn(true, 0.75f);
        onComplete();
    }

    /// <summary>
    /// The ray stays on until HideRayEffect is called; none of the effect coroutines turn it off.
    /// </summary>
    public void ShowRayEffect()
    {
        rayEffect.gameObject.SetActive(true);
    }

    public void HideRayEffect()
    {
        rayEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each cycle lasts 4 s: three off-on blinks made of 0.5 s halves, then 1.5 s of steady text.
    /// It runs until it is stopped or the object is disabled.
    /// </summary>
    private IEnumerator BlinkAnimationCoroutine()
    {
        while (true)
        {
            freeFor3DaysText.enabled = false;
            yield return new WaitForSeconds(0.5f);
            freeFor3DaysText.enabled = true;
            yield return new WaitForSeconds(0.5f);
            freeFor3DaysText.enabled = false;
            yield return new WaitForSeconds(0.5f);
            freeFor3DaysText.enabled = true;
            yield return new WaitForSeconds(0.5f);
            freeFor3DaysText.enabled = false;
            yield return new WaitForSeconds(0.5f);
            freeFor3DaysText.enabled = true;
            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Keeps the vertical offsets and insets left and right by blankValue. For example, 80 makes
    /// offsetMin.x 80 and offsetMax.x -80.
    /// </summary>
    private void ApplySafezone()
    {
        foreach (var safeZoneAdjustedUI in safeZoneAdjustedUIList)
        {
            safeZoneAdjustedUI.offsetMin = new Vector2(blankValue, safeZoneAdjustedUI.offsetMin.y);
            safeZoneAdjustedUI.offsetMax = new Vector2(-blankValue,  safeZoneAdjustedUI.offsetMax.y);
        }
    }

    /// <summary>
    /// With width matched, the canvas is 1920 units wide and 1920 / ratio tall. At 4:3 that is
    /// 1440, so the extra 360 units are split and floored to 180, and each element is inset 180 at
    /// the bottom and the top. This runs only below 1.7, so the difference is positive.
    /// </summary>
    private void AdjustCanvasHeight(float screenRatio)
    {
        var referenceWidth = 1920f;
        var scaledCanvasHeight = referenceWidth / screenRatio;
        var canvasHeight = 1080;

        var h_Difference = Mathf.Floor((scaledCanvasHeight - canvasHeight) / 2);
             
        foreach (var heightAdjustedUI in heightAdjustedUIList)
        {
            heightAdjustedUI.offsetMin = heightAdjustedUI.offsetMin + new Vector2(0, h_Difference);
            heightAdjustedUI.offsetMax = heightAdjustedUI.offsetMax - new Vector2(0, h_Difference);
        }
    }

    /// <summary>
    /// Hides the top bar, side bar, main contents and the extra canvases; Refresh then leaves the
    /// lobby body alone until ShowMainMenu runs.
    /// </summary>
    public void HideMainMenu(bool hideCharacter = true)
    {
        isHidingMainMenu = true;
        profileButton.gameObject.SetActive(false);
        noticeButton.gameObject.SetActive(false);
        postButton.gameObject.SetActive(false);
        optionButton.gameObject.SetActive(false);
        sideBar.gameObject.SetActive(false);
        main.gameObject.SetActive(false);

        foreach (var otherCanvas in otherCanvasForMain)
        {
            otherCanvas.enabled = false;
        }

        if (hideCharacter)
        {
            character.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes HideMainMenu and puts the character back in its lobby slot with scale and rotation
    /// reset, which discards any rotation from dragging and any placement under the gacha parent.
    /// </summary>
    public void ShowMainMenu()
    {
        isHidingMainMenu = false;
        profileButton.gameObject.SetActive(true);
        noticeButton.gameObject.SetActive(true);
        postButton.gameObject.SetActive(true);
        optionButton.gameObject.SetActive(true);
        sideBar.gameObject.SetActive(true);
        main.gameObject.SetActive(true);
        
        foreach (var otherCanvas in otherCanvasForMain)
        {
            otherCanvas.enabled = true;
            // Every Image under the canvas, inactive ones included, is disabled and re-enabled
            // right after the canvas comes back.
            foreach (var image in otherCanvas.GetComponentsInChildren<Image>(true))
            {
                image.enabled = false;
                image.enabled = true;
            }
        }

        character.gameObject.SetActive(true);
        
        // These five character ids go under the higher parent; any other id uses the regular one.
        if (ServerNetworkManager.Instance.SelectedCharacter.Id == "character_002_knight" 
            || ServerNetworkManager.Instance.SelectedCharacter.Id == "character_007_robber"
            || ServerNetworkManager.Instance.SelectedCharacter.Id == "character_008_turretter"
            || ServerNetworkManager.Instance.SelectedCharacter.Id == "character_009_singer"
            || ServerNetworkManager.Instance.SelectedCharacter.Id == "character_010_ninja")
        {
            character.SetParent(characterMainHighParent, false);
        }
        else
        {
            character.SetParent(characterMainParent, false);
        }

        character.transform.localScale = Vector3.one;
        character.transform.localRotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Moves the character under the gacha parent at unit scale and with no rotation; the top bar
    /// stops refreshing until HideGachaCharacter runs.
    /// </summary>
    public void ShowGachaCharacter(string characterId)
    {
        isShowingGachaCharacter = true;
        
        character.gameObject.SetActive(true);
        character.SetParent(characterGachaParent, false);
        character.transform.localScale = Vector3.one;
        character.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Only clears the flag; the character stays under the gacha parent until ShowMainMenu moves
    /// it.
    /// </summary>
    public void HideGachaCharacter()
    {
        isShowingGachaCharacter = false;
    }

    /// <summary>
    /// Only objects that are active at this moment are hidden and recorded, so a restore cannot
    /// reveal what was already off. A root Image is re-enabled so that it is on when the object
    /// returns.
    /// </summary>
    public void HideObjectsToShowBack(bool shouldHideCharacter)
    {
        foreach (var obj in UIListToHide)
        {
            if (obj.activeSelf)
            {
                obj.SetActive(false);
                
                var image = obj.GetComponent<Image>();
                if (image != null)
                {
                    image.enabled = true;
                }
                
                hiddenUIList.Add(obj);
            }
        }

        // The skin object is recorded too, so that RestoreHiddenObjects brings it back.
        if (shouldHideCharacter)
        {
            skinApplier.gameObject.SetActive(false);
            hiddenUIList.Add(skinApplier.gameObject);
        }
    }

    /// <summary>
    /// Reactivates the recorded objects, enables every Image under them including inactive
    /// children, and then empties the record so that a second call does nothing.
    /// </summary>
    public void RestoreHiddenObjects()
    {
        foreach (var obj in hiddenUIList)
        {
            obj.SetActive(true);
            
            foreach (var image in obj.GetComponentsInChildren<Image>(true))
            {
                image.enabled = true;
            }
        }
        
        hiddenUIList.Clear();
    }
}

/*
 * Shows one character's portrait, stats, skills and level-up or unlock state, alongside a grid of
 * selectable characters and an animated player experience bar. Open takes the server's selected
 * character and calls Refresh, which puts the preview model back in place, rebuilds the detail
 * panel through UpdateEntity and then rebuilds the grid through CharacterListRefresh. UpdateEntity
 * stores the level, price, payment type and premium gem price in fields, and the click handlers
 * read those fields later. So a Refresh must run before those handlers are used for a newly set
 * model. ShowExpGain starts a coroutine and sets isShowingExpGain, and Close does nothing while
 * that flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// 영웅 설정 팝업
/// </summary>
public class UIPopupCharacterInfo : UIPopup
{
    #region Character Info UI Set
    /// <summary>
    /// Header labels. UpdateEntity refills all of them from localization keys on every refresh, so
    /// any text typed into them in the scene is replaced.
    /// </summary>
    [SerializeField, TitleAttribute("UI")]
    Text titleText;
    [SerializeField]
    Text characterListTitleText;
    [SerializeField]
    Text rewardNameText;
    #endregion
    #region Exp Info UI Set
    /// <summary>
    /// Player profile block. ShowExpGain fills it, and ShowExpGainCoroutine shows it only while the
    /// experience animation runs.
    /// </summary>
    [SerializeField, TitleAttribute("Exp Info")]
    Transform profileInfo;
    /// <summary>
    /// The coroutine scales this badge to 1.5 on a level-up and then eases it back to 1.
    /// </summary>
    [SerializeField]
    Transform levelBack;
    [SerializeField]
    Image flagImage;
    [SerializeField]
    Text nickNameText;
    [SerializeField]
    Text levelText;
    [SerializeField]
    Slider expSlider;
    [SerializeField]
    Text expText;
    #endregion
    #region Character UI Set
    /// <summary>
    /// Applies the current character's skin, then swaps its shader between normalShader for owned
    /// characters and lockedShader for the rest.
    /// </summary>
    [SerializeField, TitleAttribute("Character Info")]
    SkinApplier skinApplier;
    [SerializeField]
    Transform characterParent;
    /// <summary>
    /// Preview model. On every Refresh it is reparented under characterParent, and its local scale
    /// and rotation are reset.
    /// </summary>
    [SerializeField]
    Transform character;
    [SerializeField]
    Text characterFristName;
    [SerializeField]
    Text characterLastName;
    [SerializeField]
    Text characterLevel;
    /// <summary>
    /// Visible only when the shown character is not in the purchased list.
    /// </summary>
    [SerializeField]
    Image lockIcon;
    #endregion
    #region Stat UI Set
    /// <summary>
    /// Each stat slider's maxValue is the character's own value at 14 weight steps. Its width is
    /// that value divided by the largest such value among released characters, times 230, so bars
    /// for different characters compare on one track.
    /// </summary>
    [SerializeField, TitleAttribute("Stat Info")]
    Slider hpSlider;
    [SerializeField]
    Text hpValueText;
    [SerializeField]
    Slider dmgSlider;
    [SerializeField]
    Text dmgValueText;
    [SerializeField]
    Slider critSlider;
    [SerializeField]
    Text critValueText;
    [SerializeField]
    Slider rateSlider;
    [SerializeField]
    Text rateValueText;
    [SerializeField]
    Slider rangeSlider;
    [SerializeField]
    Text rangeValueText;
    #endregion
    #region Skill UI Set
    /// <summary>
    /// Indexed by the integer value of a skill's Type, so it needs an entry for every Type value in
    /// use.
    /// </summary>
    [SerializeField, TitleAttribute("Skill Info")]
    List<Color> skillBackgroundColorList;
    /// <summary>
    /// One skill slot. SkillListRefresh fills slots in the order of the character's SkillIds and
    /// indexes skillInfoList directly, so there must be at least as many slots as any character has
    /// skills.
    /// </summary>
    [System.Serializable]
    public struct skillInfoUISet
    {
        public Image skillIcon;
        public Image skillIconBackground;
        public Image skillLevelBackground;
        public Text skillLevelText;
    }
    [SerializeField]
    public List<skillInfoUISet> skillInfoList;
    [SerializeField]
    Text activeSkillText;
    [SerializeField]
    Text passiveSkillText;
    #endregion
    #region Debris & Level Up UI Set
    /// <summary>
    /// Indices 0 and 1 are used for non-ELITE characters: 0 when the requirement is met, 1 when it
    /// is short or at max level. Indices 2 and 3 play the same roles for ELITE characters. Both
    /// sprite lists therefore need four entries.
    /// </summary>
    [SerializeField, TitleAttribute("Debris & Level Up Info")]
    List<Sprite> levelUpIconList;
    [SerializeField]
    List<Sprite> levelUpGaugeList;
    [SerializeField]
    Image levelUpIcon;
    [SerializeField]
    Image levelUpGauge;
    /// <summary>
    /// Shows held resource divided by required resource, clamped to the range 0 to 1. At max level
    /// it is forced full.
    /// </summary>
    [SerializeField]
    Slider debrisSlider;
    [SerializeField]
    Text debrisText;
    #endregion
    [SerializeField]
    Image resourceIcon;
    /// <summary>
    /// Index 0 is the gold icon, used for owned characters and gold unlocks; index 1 is the gem
    /// icon, used for gem unlocks.
    /// </summary>
    [SerializeField]
    List<Sprite> resourceIconList;
    /// <summary>
    /// Priced button. It is used for owned characters below max level and for gold or gem unlocks;
    /// levelupGoldText shows the price on it.
    /// </summary>
    [SerializeField]
    GameObject levelupButtonWithGold;
    /// <summary>
    /// Button with no price. It is used for package and other unlocks, and it is also the disabled
    /// button labelled MAX at max level.
    /// </summary>
    [SerializeField]
    GameObject LevelupButtonWithOutGold;
    [SerializeField]
    Text levelupButtonWithGoldText;
    [SerializeField]
    Text levelupGoldText;
    [SerializeField]
    Text LevelupButtonWithOutGoldText;
    [SerializeField]
    Text levelupRewardText;
    [SerializeField]
    Text levelupRewardValueText;
    /// <summary>
    /// Shown only below max level and only when the reward experience for the step is not zero.
    /// </summary>
    [SerializeField]
    GameObject levelUPRewardTooltip;
    /// <summary>
    /// Enabled only when the held resource meets the requirement, together with gaugeMaterial on
    /// the gauge.
    /// </summary>
    [SerializeField]
    Animator animator;
    /// <summary>
    /// Set on levelUpGauge when the requirement is met, and cleared to null otherwise.
    /// </summary>
    [SerializeField]
    Material gaugeMaterial;
    /// <summary>
    /// Set on the active button whenever it is interactable, and cleared to null when the button is
    /// disabled.
    /// </summary>
    [SerializeField]
    Material buttonMaterial;
    /// <summary>
    /// For locked non-ELITE characters, shows the owned debris count as "x" followed by the count.
    /// Its sprite is loaded from Resources as "figure_" plus the character Id from index 10 on.
    /// </summary>
    [SerializeField]
    Image figureIcon;
    [SerializeField]
    Text figureText;
    #region Character List
    /// <summary>
    /// Must carry a GridLayoutGroup, because CharacterListRefresh reads its spacing and padding and
    /// writes its cell size and column count.
    /// </summary>
    [SerializeField, TitleAttribute("Character List")]
    RectTransform listParentTransform;
    [SerializeField]
    Transform listItemCharacterProfilePrefab;
    [SerializeField]
    ScrollRect scrollRect;
    #endregion
    #region Shaders
    [SerializeField, TitleAttribute("Shaders")]
    Shader normalShader;
    [SerializeField]
    Shader lockedShader;
    #endregion
    /// <summary>
    /// Opened by OnLevelUpButtonClicked for locked non-ELITE characters that are not package
    /// unlocks.
    /// </summary>
    [SerializeField, TitleAttribute("Reference")]
    UIPopupSpecialOffer uiPopupSpecialOffer;

    /// <summary>
    /// Level of the shown character, or 1 when it is not owned. Set by UpdateEntity and read by the
    /// level-up and skill-info handlers.
    /// </summary>
    int currentCharacterLevel;
    /// <summary>
    /// Gold or gem price for the next level or for unlocking, as chosen by UpdateEntity. It is
    /// shown on levelupGoldText and passed to the level-up flow.
    /// </summary>
    int requiredResourceCount;
    /// <summary>
    /// Non-zero only for GEM unlocks. It is passed to the special offer popup together with the
    /// normal price.
    /// </summary>
    int premiumUnlockRequiredGem;
    /// <summary>
    /// FREE for owned characters; for locked ones, the payment method of the catalog unlock entry.
    /// </summary>
    PaymentMethodType requiredResourceType;
    /// <summary>
    /// True from just before the experience coroutine starts until its last step. While it is true,
    /// Close returns early.
    /// </summary>
    private bool isShowingExpGain = false;
    public bool IsShowingExpGain { get { return isShowingExpGain; } }
    CharacterModel currentCharacterModel;
    /// <summary>
    /// Returns null when no model has been set yet.
    /// </summary>
    public string GetCurrentCharacterModelID()
    {
        if (currentCharacterModel != null)
        {
            return currentCharacterModel.Id;
        }

        return null;
    }
    #region Common Function
    /// <summary>
    /// Always shows the server's selected character. To show another one, call
    /// SetCurrentCharacterModel and then Refresh.
    /// </summary>
    public override void Open()
    {
        base.Open();
        SetCurrentCharacterModel(ServerNetworkManager.Instance.SelectedCharacter);
        Refresh();
    }
    /// <summary>
    /// Resets the list to its top and re-enables vertical scrolling each time the popup opens.
    /// </summary>
    protected override void OnOpen()
    {
        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.vertical = true;
    }
    public override void Close()
    {
        // Returning here keeps the popup open until the experience coroutine clears the flag.
        if (isShowingExpGain) return;
        // After closing, the list is reset to the top and the main outgame view is told to show
        // its menu and refresh.
        base.Close();
        scrollRect.verticalNormalizedPosition = 1;
        FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }
    /// <summary>
    /// Only stores the model; nothing on screen changes until Refresh runs.
    /// </summary>
    public void SetCurrentCharacterModel(CharacterModel targetCharacter)
    {
        currentCharacterModel = targetCharacter;
    }
    public override void Refresh()
    {
        // Passing false keeps the local transform values rather than the world position. Scale and
        // rotation are then reset, so the model sits unscaled and unrotated under characterParent.
        character.SetParent(characterParent, false);
        character.transform.localScale = Vector3.one;
        character.transform.localRotation = Quaternion.identity;
        // The detail panel is rebuilt before the grid. Both read currentCharacterModel, which must
        // not be null.
        UpdateEntity();
        CharacterListRefresh();
    }
    #endregion
    #region Data Update Function
    /// <summary>
    /// Rebuilds the detail panel in four stages: localized labels; price and stats, taken from the
    /// inventory instance for owned characters or from the model and catalog unlock entry for
    /// locked ones; the amount the player holds toward the requirement; and finally the gauge and
    /// button state. It overwrites the fields that the click handlers read.
    /// </summary>
    void UpdateEntity()
    {
        GameObject targetButtonObject;
        bool isLocked = false;
        // Both buttons are hidden first. Each branch below then shows exactly one of them, and the
        // max-level block switches to the button with no price.
        levelupButtonWithGold.gameObject.SetActive(false);
        LevelupButtonWithOutGold.gameObject.SetActive(false);

        titleText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.title");
        characterListTitleText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.hero_list");
        rewardNameText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.reward");
        levelupButtonWithGoldText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.levelup");
        LevelupButtonWithOutGoldText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.levelup");
        activeSkillText.text = LanguageManager.Instance.GetTextValue("Skill.Type.active");
        passiveSkillText.text = LanguageManager.Instance.GetTextValue("Skill.Type.passive");

        skinApplier.ApplySkin(currentCharacterModel.Id, true);
        // First throws if no growth table matches the character's GrowthType.
        var tableModel = ServerNetworkManager.Instance.BalanceInfo.GrowthTableList.First(n => n.GrowthType == currentCharacterModel.GrowthType);
        requiredResourceCount = 0;
        requiredResourceType = PaymentMethodType.FREE;
        int requireDebrisCount = 0;
        premiumUnlockRequiredGem = 0;
        int rewardExp = 0;
        // Locked characters keep this default, so they display level 1 and their skills show "Lv
        // 1".
        currentCharacterLevel = 1;

        var maxHp = 0f;
        var maxAtk = 0f;
        var maxCri = 0f;
        var maxAtkSpeed = 0f;
        var maxRange = 0f;

        // Only released characters set the scale. For each stat, the largest Base plus Weight
        // times 14 becomes the full 230 width; for example, BaseHp 100 with HpWeight 10 gives 240.
        foreach (var character in ServerNetworkManager.Instance.BalanceInfo.CharacterList.Where(n => n.IsReleased))
        {
            if (maxHp < character.BaseHp + character.HpWeight * 14)
                maxHp = character.BaseHp + character.HpWeight * 14;
            if (maxAtk < character.BaseAtk + character.AtkWeight * 14)
                maxAtk = character.BaseAtk + character.AtkWeight * 14;
            if (maxCri < character.BaseCritical + character.CriticalWeight * 14)
                maxCri = character.BaseCritical + character.CriticalWeight * 14;
            if (maxAtkSpeed < character.BaseAtkSpeed + character.AtkSpeedWeight * 14)
                maxAtkSpeed = character.BaseAtkSpeed + character.AtkSpeedWeight * 14;
            if (maxRange < character.BaseRange + character.RangeWeight * 14)
                maxRange = character.BaseRange + character.RangeWeight * 14;
        }

        // Owned branch. The stats come from the player's character instance rather than the base
        // model.
        if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == currentCharacterModel.Id))
        {
            isLocked = false;
            levelupButtonWithGold.gameObject.SetActive(true);
            targetButtonObject = levelupButtonWithGold;
            resourceIcon.sprite = resourceIconList[0];
            var characterInstance = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.First(n => n.Id == currentCharacterModel.Id);

            currentCharacterLevel = characterInstance.Level;

            characterLevel.text = currentCharacterLevel.ToString();

            // The growth lists are indexed by the current level. At or above MaxCharacterLevel,
            // the price, requirement and reward all stay zero.
            if (currentCharacterLevel < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
            {
                // ELITE characters use the gold list for both the gauge target and the price, so
                // their gauge measures gold rather than debris.
                if (currentCharacterModel.RankType == CharacterType.ELITE)
                {
                    requireDebrisCount = tableModel.RequireGoldList[currentCharacterLevel];
                    requiredResourceCount = tableModel.RequireGoldList[currentCharacterLevel];
                    rewardExp = tableModel.RewardExpList[currentCharacterLevel];
                }
                else
                {
                    requireDebrisCount = tableModel.RequireDebrisList[currentCharacterLevel];
                    requiredResourceCount = tableModel.RequireGoldList[currentCharacterLevel];
                    rewardExp = tableModel.RewardExpList[currentCharacterLevel];
                }
            }
            else
            {
                requireDebrisCount = 0;
                rewardExp = 0;
                requiredResourceCount = 0;
            }

            hpValueText.text = characterInstance.CurrentHp.ToString();
            // The bar spans this character's own value at 14 steps. For example, maxValue 240
            // against a maxHp of 300 gives 0.8 times 230, which is a width of 184.
            hpSlider.maxValue = characterInstance.characterModel.BaseHp + characterInstance.characterModel.HpWeight * 14;
            hpSlider.value = characterInstance.CurrentHp;
            hpSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((hpSlider.maxValue / maxHp) * 230,
                hpSlider.GetComponent<RectTransform>().sizeDelta.y);

            dmgValueText.text = characterInstance.CurrentAtk.ToString();
            dmgSlider.maxValue = characterInstance.characterModel.BaseAtk + characterInstance.characterModel.AtkWeight * 14;
            dmgSlider.value = characterInstance.CurrentAtk;
            dmgSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((dmgSlider.maxValue / maxAtk) * 230,
                dmgSlider.GetComponent<RectTransform>().sizeDelta.y);

            // Critical is stored as a fraction and multiplied by 100 for the percent label.
            critValueText.text = (characterInstance.CurrentCritical * 100).ToString() + "%";
            critSlider.maxValue = characterInstance.characterModel.BaseCritical + characterInstance.characterModel.CriticalWeight * 14;
            critSlider.value = characterInstance.CurrentCritical;
            critSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((critSlider.maxValue / maxCri) * 230,
                critSlider.GetComponent<RectTransform>().sizeDelta.y);

            rateValueText.text = characterInstance.CurrentAtkSpeed.ToString();
            rateSlider.maxValue = characterInstance.characterModel.BaseAtkSpeed + characterInstance.characterModel.AtkSpeedWeight * 14;
            rateSlider.value = characterInstance.CurrentAtkSpeed;
            rateSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((rateSlider.maxValue / maxAtkSpeed) * 230,
                rateSlider.GetComponent<RectTransform>().sizeDelta.y);

            rangeValueText.text = characterInstance.CurrentRange.ToString() + "m";
            rangeSlider.maxValue = characterInstance.characterModel.BaseRange + characterInstance.characterModel.RangeWeight * 14;
            rangeSlider.value = characterInstance.CurrentRange;
            rangeSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((rangeSlider.maxValue / maxRange) * 230,
                rangeSlider.GetComponent<RectTransform>().sizeDelta.y);

            // Owned characters are drawn with the normal shader, and the lock icon is hidden.
            skinApplier.ChangeShader(currentCharacterModel.Id, normalShader);
            lockIcon.gameObject.SetActive(false);
        }
        else
        {
            // Locked branch. The catalog unlock entry's payment method decides the button, the
            // icon and the price.
            isLocked = true;
            var prices = ServerNetworkManager.Instance.CatalogInfo.CharacterUnlockInfoList.FirstOrDefault(n => n.Id == currentCharacterModel.Id);
            requiredResourceType = prices.PaymentMethod;
            // For gold unlocks, NormalUnlockPrice is both the gauge target and the price, and the
            // reward experience comes from the growth table's first entry.
            if (prices.PaymentMethod == PaymentMethodType.GOLD)
            {
                levelupButtonWithGold.gameObject.SetActive(true);
                targetButtonObject = levelupButtonWithGold;
                resourceIcon.sprite = resourceIconList[0];
                targetButtonObject.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.unlock");
                requireDebrisCount = prices.NormalUnlockPrice;
                requiredResourceCount = prices.NormalUnlockPrice;
                rewardExp = tableModel.RewardExpList[0];
            }
            else if (prices.PaymentMethod == PaymentMethodType.GEM)
            {
                // Gem unlocks also store PremiumUnlockPrice, which the special offer popup
                // receives as its second price.
                levelupButtonWithGold.gameObject.SetActive(true);
                targetButtonObject = levelupButtonWithGold;
                resourceIcon.sprite = resourceIconList[1];
                targetButtonObject.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.unlock");
                requireDebrisCount = prices.NormalUnlockPrice;
                requiredResourceCount = prices.NormalUnlockPrice;
                premiumUnlockRequiredGem = prices.PremiumUnlockPrice;
                rewardExp = tableModel.RewardExpList[0];
            }
            else if (prices.PaymentMethod == PaymentMethodType.PACKAGE)
            {
                // Package unlocks use the button with no price, labelled purchase. The gauge
                // target and price fall back to the growth table's first entries.
                LevelupButtonWithOutGold.gameObject.SetActive(true);
                targetButtonObject = LevelupButtonWithOutGold;
                targetButtonObject.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.purchase");
                requireDebrisCount = tableModel.RequireDebrisList[0];
                requiredResourceCount = tableModel.RequireGoldList[0];
                rewardExp = tableModel.RewardExpList[0];
            }
            else
            {
                // Any other payment method also uses the button with no price, labelled unlock,
                // with the growth table's first entries.
                LevelupButtonWithOutGold.gameObject.SetActive(true);
                targetButtonObject = LevelupButtonWithOutGold;
                targetButtonObject.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.unlock");
                requireDebrisCount = tableModel.RequireDebrisList[0];
                requiredResourceCount = tableModel.RequireGoldList[0];
                rewardExp = tableModel.RewardExpList[0];
            }
            // This shows the default level 1, because the locked branch never changes
            // currentCharacterLevel.
            characterLevel.text = currentCharacterLevel.ToString();

            // Without a player instance, the stats come from the base model's current values.
            hpValueText.text = currentCharacterModel.CurrentHp.ToString();
            hpSlider.maxValue = currentCharacterModel.BaseHp + currentCharacterModel.HpWeight * 14;
            hpSlider.value = currentCharacterModel.CurrentHp;
            hpSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((hpSlider.maxValue / maxHp) * 230,
                hpSlider.GetComponent<RectTransform>().sizeDelta.y);

            dmgValueText.text = currentCharacterModel.CurrentAtk.ToString();
            dmgSlider.maxValue = currentCharacterModel.BaseAtk + currentCharacterModel.AtkWeight * 14;
            dmgSlider.value = currentCharacterModel.CurrentAtk;
            dmgSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((dmgSlider.maxValue / maxAtk) * 230,
                dmgSlider.GetComponent<RectTransform>().sizeDelta.y);

            critValueText.text = (currentCharacterModel.CurrentCritical * 100).ToString() + "%";
            critSlider.maxValue = currentCharacterModel.BaseCritical + currentCharacterModel.CriticalWeight * 14;
            critSlider.value = currentCharacterModel.CurrentCritical;
            critSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((critSlider.maxValue / maxCri) * 230,
                critSlider.GetComponent<RectTransform>().sizeDelta.y);

            rateValueText.text = currentCharacterModel.CurrentAtkSpeed.ToString();
            rateSlider.maxValue = currentCharacterModel.BaseAtkSpeed + currentCharacterModel.AtkSpeedWeight * 14;
            rateSlider.value = currentCharacterModel.CurrentAtkSpeed;
            rateSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((rateSlider.maxValue / maxAtkSpeed) * 230,
                rateSlider.GetComponent<RectTransform>().sizeDelta.y);

            rangeValueText.text = currentCharacterModel.CurrentRange.ToString() + "m";
            rangeSlider.maxValue = currentCharacterModel.BaseRange + currentCharacterModel.RangeWeight * 14;
            rangeSlider.value = currentCharacterModel.CurrentRange;
            rangeSlider.GetComponent<RectTransform>().sizeDelta = new Vector3((rangeSlider.maxValue / maxRange) * 230,
                rangeSlider.GetComponent<RectTransform>().sizeDelta.y);

            // Locked characters are drawn with the locked shader, and the lock icon is shown.
            skinApplier.ChangeShader(currentCharacterModel.Id, lockedShader);
            lockIcon.gameObject.SetActive(true);
        }
        // The skill labels use the level resolved above, so a locked character shows Lv 1.
        SkillListRefresh(currentCharacterLevel);
        levelupGoldText.text = this.requiredResourceCount.ToString();
        levelupRewardText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.reward");

        // Both name lines are looked up with keys built from the character Id.
        characterFristName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Hero.Name.First." + currentCharacterModel.Id);
        characterLastName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Hero.Name.Last." + currentCharacterModel.Id);

        // The Id needs at least 10 characters, or Substring throws.
        figureIcon.sprite = Resources.Load<Sprite>("figure_" + currentCharacterModel.Id.Substring(10));

        // Stays 0 for locked package characters and other unlock types, so their gauge reads empty
        // unless the requirement is 0.
        int currentResourceCount = 0;

        // A locked character's progress is measured in whichever currency its unlock costs, gold
        // or gems.
        if (isLocked)//캐릭터가 현재 잠겨있는 상태라면.
        {
            var unlockCharacterModel = ServerNetworkManager.Instance.CatalogInfo.CharacterUnlockInfoList.FirstOrDefault(n => n.Id == currentCharacterModel.Id);

            if (unlockCharacterModel != null)
            {
                if (unlockCharacterModel.PaymentMethod == PaymentMethodType.GOLD)
                {
                    currentResourceCount = ServerNetworkManager.Instance.UserInventory.GoldCount;
                }
                else if (unlockCharacterModel.PaymentMethod == PaymentMethodType.GEM)
                {
                    currentResourceCount = ServerNetworkManager.Instance.UserInventory.GemCount;
                }
            }
        }
        else
        {
            // An owned ELITE character's progress is measured in gold. Other owned characters use
            // the debris entry whose Id matches the character, or 0 when there is none.
            if (currentCharacterModel.RankType == CharacterType.ELITE)
            {
                currentResourceCount = ServerNetworkManager.Instance.UserInventory.GoldCount;
            }
            else
            {
                foreach (var debrisModel in ServerNetworkManager.Instance.UserInventory.OwnedDebrisList)
                {
                    if (debrisModel.Id == currentCharacterModel.Id)
                    {
                        currentResourceCount = debrisModel.Count;
                        break;
                    }
                }
            }
        }

        // Max level takes priority over everything below. It shows the full gauge with the "at
        // max" sprites, labels the disabled button with no price as MAX, and hides the tooltip and
        // figure.
        if (currentCharacterLevel >= ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
        {
            if (currentCharacterModel.RankType == CharacterType.ELITE)
            {
                levelUpIcon.sprite = levelUpIconList[3];
                levelUpGauge.sprite = levelUpGaugeList[3];
            }
            else
            {
                levelUpIcon.sprite = levelUpIconList[1];
                levelUpGauge.sprite = levelUpGaugeList[1];
            }
            levelUpGauge.material = null;
            animator.enabled = false;
            levelUpIcon.enabled = true;
            levelUpGauge.enabled = true;
            debrisSlider.gameObject.SetActive(true);
            debrisText.gameObject.SetActive(true);
            figureIcon.enabled = false;
            figureText.gameObject.SetActive(false);
            levelUPRewardTooltip.SetActive(false);
            // Clamp01 of 1 is 1, so the slider is simply filled.
            debrisSlider.value = Mathf.Clamp01(1);
            debrisText.text = "MAX";
            levelupButtonWithGold.gameObject.SetActive(false);
            LevelupButtonWithOutGold.gameObject.SetActive(true);
            targetButtonObject = LevelupButtonWithOutGold;
            targetButtonObject.GetComponent<Image>().material = null;
            targetButtonObject.GetComponent<Button>().interactable = false;
            targetButtonObject.GetComponentInChildren<AdvancedText>().text = "MAX";
        }
        else
        {
            // Below max level, the tooltip appears only when completing the step gives experience.
            if (rewardExp != 0)
            {
                levelUPRewardTooltip.SetActive(true);
                levelupRewardValueText.text = rewardExp.ToString();
            }
            else
            {
                levelUPRewardTooltip.SetActive(false);
            }
            // For example, 30 held of 50 required gives 0.6. Holding more than required still caps
            // the slider at 1.
            debrisSlider.value = Mathf.Clamp01((float)currentResourceCount / (float)requireDebrisCount);
            // Requirement met: the gauge animates and the active button becomes interactable,
            // whether the character is owned or locked.
            if (currentResourceCount >= requireDebrisCount)
            {
                levelUpGauge.material = gaugeMaterial;
                animator.enabled = true;
                // Owned characters show the gauge. ELITE ones show a percent of gold, and the
                // others show held over required debris.
                if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == currentCharacterModel.Id))
                {
                    levelUpIcon.enabled = true;
                    levelUpGauge.enabled = true;
                    debrisSlider.gameObject.SetActive(true);
                    debrisText.gameObject.SetActive(true);
                    figureIcon.enabled = false;
                    figureText.gameObject.SetActive(false);
                    if (currentCharacterModel.RankType == CharacterType.ELITE)
                    {
                        levelUpIcon.sprite = levelUpIconList[2];
                        levelUpGauge.sprite = levelUpGaugeList[2];
                        // The percent is floored and capped. For example, 333 of 1000 shows 33%,
                        // and 750 of 500 would be 150 but shows 100%.
                        var percent = ((float)currentResourceCount / (float)requireDebrisCount) * 100;
                        debrisText.text = Mathf.Min(Mathf.FloorToInt(percent), 100) + "%";
                    }
                    else
                    {
                        levelUpIcon.sprite = levelUpIconList[0];
                        levelUpGauge.sprite = levelUpGaugeList[0];
                        debrisText.text = string.Format("{0}/{1}", currentResourceCount, requireDebrisCount);
                    }
                }
                else
                {
                    // Locked characters hide the gauge entirely. Non-ELITE ones show the owned
                    // debris count instead, defaulting to x0 when no entry matches.
                    levelUpIcon.enabled = false;
                    levelUpGauge.enabled = false;
                    debrisSlider.gameObject.SetActive(false);
                    debrisText.gameObject.SetActive(false);
                    if (currentCharacterModel.RankType == CharacterType.ELITE)
                    {
                        figureIcon.enabled = false;
                        figureText.gameObject.SetActive(false);
                    }
                    else
                    {
                        figureIcon.enabled = true;
                        figureText.gameObject.SetActive(true);
                        figureText.text = "x" + 0;
                        foreach (DebrisModel debris in ServerNetworkManager.Instance.UserInventory.OwnedDebrisList)
                        {
                            if (debris.Id == currentCharacterModel.Id)
                            {
                                figureText.text = "x" + debris.Count;
                                break;
                            }
                        }
                    }
                }
                // The button is enabled with buttonMaterial so the unlock or level-up flow can
                // start.
                targetButtonObject.GetComponent<Image>().material = buttonMaterial;
                targetButtonObject.GetComponent<Button>().interactable = true;
            }
            else
            {
                // Requirement not met: the gauge stops animating and shows the "short" sprites.
                levelUpGauge.material = null;
                animator.enabled = false;
                if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == currentCharacterModel.Id))
                {
                    levelUpIcon.enabled = true;
                    levelUpGauge.enabled = true;
                    debrisSlider.gameObject.SetActive(true);
                    debrisText.gameObject.SetActive(true);
                    figureIcon.enabled = false;
                    figureText.gameObject.SetActive(false);
                    if (currentCharacterModel.RankType == CharacterType.ELITE)
                    {
                        levelUpIcon.sprite = levelUpIconList[3];
                        levelUpGauge.sprite = levelUpGaugeList[3];
                        var percent = ((float)currentResourceCount / (float)requireDebrisCount) * 100;
                        debrisText.text = Mathf.Min(Mathf.FloorToInt(percent), 100) + "%";
                    }
                    else
                    {
                        levelUpIcon.sprite = levelUpIconList[1];
                        levelUpGauge.sprite = levelUpGaugeList[1];
                        debrisText.text = string.Format("{0}/{1}", currentResourceCount, requireDebrisCount);
                    }
                    // An owned character short of resources cannot press level up, so the button
                    // is disabled and loses its material.
                    targetButtonObject.GetComponent<Image>().material = null;
                    targetButtonObject.GetComponent<Button>().interactable = false;
                }
                else
                {
                    // A locked character short of resources keeps an enabled button. Pressing it
                    // still reaches OnLevelUpButtonClicked, which routes to the shop, the special
                    // offer or a not-enough-gold alert.
                    levelUpIcon.enabled = false;
                    levelUpGauge.enabled = false;
                    debrisSlider.gameObject.SetActive(false);
                    debrisText.gameObject.SetActive(false);
                    if (currentCharacterModel.RankType == CharacterType.ELITE)
                    {
                        figureIcon.enabled = false;
                        figureText.gameObject.SetActive(false);
                    }
                    else
                    {
                        figureIcon.enabled = true;
                        figureText.gameObject.SetActive(true);
                        figureText.text = "x" + 0;
                        foreach (DebrisModel debris in ServerNetworkManager.Instance.UserInventory.OwnedDebrisList)
                        {
                            if (debris.Id == currentCharacterModel.Id)
                            {
                                figureText.text = "x" + debris.Count;
                                break;
                            }
                        }
                    }
                    targetButtonObject.GetComponent<Image>().material = buttonMaterial;
                    targetButtonObject.GetComponent<Button>().interactable = true;
                }
            }
        }
    }
    /// <summary>
    /// Hides and clears every slot first. It then fills one slot per entry of SkillIds, in order,
    /// so slots beyond the skill count stay hidden. The level argument affects only the label text.
    /// </summary>
    void SkillListRefresh(int level)
    {
        int skillNumber = 0;
        foreach (skillInfoUISet skillInfo in skillInfoList)
        {
            skillInfo.skillIcon.enabled = false;
            skillInfo.skillIconBackground.enabled = false;
            skillInfo.skillLevelBackground.enabled = false;
            skillInfo.skillLevelText.text = "";
        }
        foreach (string skillString in currentCharacterModel.SkillIds)
        {
            SkillModel skillModel = ServerNetworkManager.Instance.BalanceInfo.SkillList.FirstOrDefault(n => n.Id == skillString);
            // Appending "-" and matching lazily up to the first hyphen gives the text before the
            // Id's first "-", or the whole Id when it has none. For "abc-2" the result is "abc",
            // which is used as the Resources path for the icon.
            string assetPath = Regex.Match(skillString + "-", ".+?(?=-)").Value;
            skillInfoList[skillNumber].skillIcon.enabled = true;
            skillInfoList[skillNumber].skillIconBackground.enabled = true;
            // The skill's Type, cast to int, picks the background color.
            skillInfoList[skillNumber].skillIconBackground.color = skillBackgroundColorList[(int)skillModel.Type];
            skillInfoList[skillNumber].skillLevelBackground.enabled = true;
            skillInfoList[skillNumber].skillIcon.sprite = Resources.Load<Sprite>(assetPath);
            // Ids containing "fake" are labelled MAX instead of with the character level.
            if (skillString.Contains("fake"))
            {
                skillInfoList[skillNumber].skillLevelText.text = "MAX";
            }
            else
            {
                skillInfoList[skillNumber].skillLevelText.text = "Lv " + level;
            }
            skillNumber++;
        }
    }
    /// <summary>
    /// Resizes the grid cells, then destroys the existing entries and creates new ones from the
    /// balance data.
    /// </summary>
    void CharacterListRefresh()
    {
        float ratio = (float)Screen.width / (float)Screen.height;
        float spacing = listParentTransform.GetComponent<GridLayoutGroup>().spacing.x;
        int padding = listParentTransform.GetComponent<GridLayoutGroup>().padding.left;
        // Screens at least 2.1 times wider than tall get four columns; all others get three.
        if (ratio >= 2.1f)
        {
            // The rect width minus three gaps and both side paddings is split four ways, and the
            // height is 1.25 times the width. For example, width 1000, spacing 20 and left padding
            // 30 give (1000 - 60 - 60) / 4 = 220, with a height of 275. The left padding is used
            // for both sides.
            float boxSize = (listParentTransform.rect.width - ((spacing * 3) + (padding * 2))) / 4;
            listParentTransform.GetComponent<GridLayoutGroup>().constraintCount = 4;
            listParentTransform.GetComponent<GridLayoutGroup>().cellSize = new Vector2(boxSize, boxSize * 1.25f);
        }
        else
        {
            // Same formula with two gaps and three columns.
            float boxSize = (listParentTransform.rect.width - ((spacing * 2) + (padding * 2))) / 3;
            listParentTransform.GetComponent<GridLayoutGroup>().constraintCount = 3;
            listParentTransform.GetComponent<GridLayoutGroup>().cellSize = new Vector2(boxSize, boxSize * 1.25f);
        }
        foreach (ListItemCharacterProfile littleChar in listParentTransform.GetComponentsInChildren<ListItemCharacterProfile>())
        {
            // Unity defers Destroy to the end of the frame, so the old items are still children
            // until then.
            GameObject.Destroy(littleChar.gameObject);
        }
        // New characters come first, because true sorts above false when descending. Ties are
        // broken by RankType ascending, then SortOrder.
        foreach (var model in ServerNetworkManager.Instance.BalanceInfo.CharacterList.OrderByDescending(n => n.IsNew)
            .ThenBy(n => n.RankType).ThenBy(n => n.SortOrder))
        {
            // Released characters always get an entry. Unreleased ones appear only if the player
            // has purchased them.
            if (model.IsReleased)
            {
                Transform listItem = Instantiate(listItemCharacterProfilePrefab);
                listItem.GetComponent<ListItemCharacterProfile>().UpdateEntity(model, model.IsNew);
                listItem.SetParent(listParentTransform, false);
            }
            else if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == model.Id))
            {
                Transform listItem = Instantiate(listItemCharacterProfilePrefab);
                listItem.GetComponent<ListItemCharacterProfile>().UpdateEntity(model, model.IsNew);
                listItem.SetParent(listParentTransform, false);
            }
        }
    }
    #endregion
    #region OnClickEvent Function
    public void OnSetMainCharacterButtonClicked()
    {
        // The grid is rebuilt after selecting, so the list entries reflect the new selection.
        FindObjectOfType<OutgameController>().SelectCharacter(currentCharacterModel);
        CharacterListRefresh();
    }
    /// <summary>
    /// 캐릭터 레벨업 버튼을 눌렀을 때의 처리
    /// </summary>
    public void OnLevelUpButtonClicked()
    {
        // The checks run in order and each one returns. An owned character opens the level-up
        // preview with the stored level and price.
        if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == currentCharacterModel.Id))
        {
            FindObjectOfType<OutgameController>().ShowLevelupPreview(currentCharacterModel, currentCharacterLevel, requiredResourceCount);
            return;
        }
        // This reads the catalog unlock entry. Package unlocks send the player to shop tab 5.
        if (ServerNetworkManager.Instance.CatalogInfo.CharacterUnlockInfoList.FirstOrDefault(n => n.Id == currentCharacterModel.Id).PaymentMethod == PaymentMethodType.PACKAGE)
        {
            FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(5);
            return;
        }
        // Locked non-ELITE characters go to the special offer popup with the normal and premium
        // prices.
        if (currentCharacterModel.RankType != CharacterType.ELITE)
        {
            uiPopupSpecialOffer.OpenWithValues(currentCharacterModel, requiredResourceCount, premiumUnlockRequiredGem);
            return;
        }
        // For ELITE unlocks, the stored price is compared with gold. If gold is short, the alert's
        // callback opens shop tab 4.
        if (requiredResourceCount > ServerNetworkManager.Instance.UserInventory.GoldCount)
        {
            UIManager.Instance.ShowAlertLocalized("UI.HeroInfo.not_enough_gold", () => FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(4));
            return;
        }
        // Unlocks directly with the stored price and payment type, passing false and an empty
        // callback.
        FindObjectOfType<OutgameController>().Unlock(currentCharacterModel, requiredResourceCount, requiredResourceType, false, () => { });
    }
    /// <summary>
    /// 스킬 정보 팝업을 표시하는 버튼을 눌렀을 떄의 처리
    /// </summary>
    public void OnSkillInfoButtonClicked()
    {
        // Uses the level stored by the last UpdateEntity, which is 1 for locked characters.
        FindObjectOfType<OutgameController>().ShowSkillInfo(currentCharacterLevel, currentCharacterModel);
    }
    #endregion
    #region Exp Gain Information
    /// <summary>
    /// Does nothing at or above MaxUserLevel. Otherwise it fills the profile with the previous
    /// level and experience, which are measured against that level's requirement.
    /// </summary>
    public void ShowExpGain(int previousPlayerLevel, int previousPlayerExp, int rewardExp)
    {
        if (previousPlayerLevel >= ServerNetworkManager.Instance.BalanceInfo.MaxUserLevel)
        {
            return;
        }
        nickNameText.text = ServerNetworkManager.Instance.UserInfo.Nickname;
        levelText.text = previousPlayerLevel.ToString();
        flagImage.sprite = FlagDataManager.Instance.GetFlagResource(ServerNetworkManager.Instance.UserInfo.FlagIndex);
        var requiredExp = ServerNetworkManager.Instance.BalanceInfo.UserRequiredExpList[previousPlayerLevel];
        // For example, 40 experience against a requirement of 100 puts the bar at 0.4.
        expSlider.value = Mathf.Clamp01((float)previousPlayerExp / requiredExp);
        expText.text = string.Format("{0}/{1}", previousPlayerExp, requiredExp);

        // The flag is set before the coroutine starts, so Close is blocked from the first frame of
        // the animation.
        isShowingExpGain = true;
        StartCoroutine(ShowExpGainCoroutine(previousPlayerLevel, previousPlayerExp, rewardExp, requiredExp));
    }

    /// <summary>
    /// Shows the profile, waits one second, animates the bar over one second, waits one more
    /// second, then hides the profile and clears the flag. UserInfo must already hold the new level
    /// and experience, because a level-up is detected and drawn from them.
    /// </summary>
    IEnumerator ShowExpGainCoroutine(int previousPlayerLevel, int previousPlayerExp, int rewardExp, int requiredExp)
    {
        profileInfo.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        float passed = 0;
        float duration = 1f;

        // A level change splits the second into two halves. The first half fills the bar to 1
        // against the old requirement. The second half swaps in the new level, then grows the bar
        // from 0 to the new experience fraction while the badge shrinks from 1.5.
        if (previousPlayerLevel != ServerNetworkManager.Instance.UserInfo.Level)
        {
            var originalSliderValue = expSlider.value;
            var targetSliderValue = 1f;
            // During the fill, the label shows the sum against the old requirement. For example,
            // 90 plus 30 of 100 shows 120/100.
            expText.text = string.Format("{0}/{1}", previousPlayerExp + rewardExp, requiredExp);
            while (passed < duration * 0.5f)
            {
                expSlider.value = Mathf.Lerp(originalSliderValue, targetSliderValue, passed / (duration * 0.5f));
                passed += Time.deltaTime;
                yield return null;
            }
            // The requirement switches to the new level's entry for the second half.
            requiredExp = ServerNetworkManager.Instance.BalanceInfo.UserRequiredExpList[ServerNetworkManager.Instance.UserInfo.Level];
            levelText.text = ServerNetworkManager.Instance.UserInfo.Level.ToString();
            levelBack.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            originalSliderValue = 0;
            targetSliderValue = Mathf.Clamp01((float)ServerNetworkManager.Instance.UserInfo.Exp / requiredExp);
            expText.text = string.Format("{0}/{1}", ServerNetworkManager.Instance.UserInfo.Exp, requiredExp);
            passed = 0;
            while (passed < duration * 0.5f)
            {
                expSlider.value = Mathf.Lerp(originalSliderValue, targetSliderValue, passed / (duration * 0.5f));
                // Each frame lerps from the current scale rather than from 1.5, so the badge eases
                // out and may not reach 1 inside the loop.
                levelBack.transform.localScale = Vector3.Lerp(levelBack.transform.localScale, new Vector3(1, 1, 1), passed / (duration * 0.5f));
                passed += Time.deltaTime;
                yield return null;
            }
            // Snaps the badge to exactly 1 after the loop.
            levelBack.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            var originalSliderValue = expSlider.value;
            // The bar runs from its current value to the new fraction. For example, 40 + 20 of 100
            // moves it from 0.4 to 0.6.
            var targetSliderValue = Mathf.Clamp01((float)(previousPlayerExp + rewardExp) / requiredExp);
            expText.text = string.Format("{0}/{1}", previousPlayerExp + rewardExp, requiredExp);
            // Without a level change, there is a single phase over the full second.
            while (passed < duration)
            {
                expSlider.value = Mathf.Lerp(originalSliderValue, targetSliderValue, passed / duration);
                passed += Time.deltaTime;
                yield return null;
            }
        }
        // The profile stays visible for one more second after the bar settles.
        yield return new WaitForSeconds(1f);
        profileInfo.gameObject.SetActive(false);
        // Clearing the flag last lets Close work again only after the profile is hidden.
        isShowingExpGain = false;
    }
    #endregion
}

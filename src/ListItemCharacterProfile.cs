/*
 * Renders one character card in a character list. UpdateEntity reads owned characters, the growth
 * table and the unlock catalog from ServerNetworkManager, then sets the level text, the selection
 * highlight, the set-main button, the lock overlay and a progress gauge. For owned characters the
 * gauge measures progress toward the next level: gold for ELITE rank, the matching debris count
 * for other ranks. For unowned characters it measures the held gold or gems against the unlock
 * price. The card keeps the model it last rendered, and the click handlers pass that model, or the
 * set-main request, to the UIPopupCharacterInfo found in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListItemCharacterProfile : MonoBehaviour
{
    /// <summary>
    /// UpdateEntity picks from this list by index. Entries 0 and 1 are the affordable and
    /// unaffordable sprites for non-ELITE characters, and 2 and 3 are the same for ELITE. Entry 1
    /// is also used at the level cap.
    /// </summary>
    [Sirenix.OdinInspector.Title("LevelUp")]
    [SerializeField]
    private List<Sprite> levelUpIconList;
    [SerializeField]
    private List<Sprite> levelUpGaugeList;
    [SerializeField]
    private Image levelUpIcon;
    [SerializeField]
    private Image levelUpGauge;
    [SerializeField]
    private GameObject levelInfo;
    [SerializeField]
    private Text heroLevelText;
    [SerializeField]
    private Text expText;
    [SerializeField]
    private Slider heroExpGauge;

    [Sirenix.OdinInspector.Title("Select/Unselect")]
    [SerializeField]
    private GameObject selectedBadge;
    [SerializeField]
    private GameObject setMainBackground;
    [SerializeField]
    private Button setMainButton;
    [SerializeField]
    private RectTransform setMainButtonRectTransform;
    [SerializeField]
    private Text setMainButtonText;
    [Sirenix.OdinInspector.Title("Lock")]
    [SerializeField]
    private Text lockText;
    [SerializeField]
    private GameObject lockObject;

    [Sirenix.OdinInspector.Title("Etc")]
    [SerializeField]
    private Animator animator;
    /// <summary>
    /// Entry 1 marks the selected main character; entry 0 is used for every other card.
    /// </summary>
    [SerializeField]
    private List<Sprite> selectBackgroundColorList;
    [SerializeField]
    private Image selectBackground;
    /// <summary>
    /// Indexed by the integer value of the character's RankType, so it needs an entry for each rank
    /// value that occurs.
    /// </summary>
    [SerializeField]
    private List<Sprite> backgroundColorList;
    [SerializeField]
    private Image profileBackground;
    [SerializeField]
    private Image heroProfilePic;
    [SerializeField]
    private Image lockedGaugeBackground;
    [SerializeField]
    private GameObject newBadge;
    [SerializeField]
    private Material material;

    /// <summary>
    /// Holds the model from the last UpdateEntity call, which OnCharItemClicked passes to the
    /// popup; it is null until UpdateEntity has run.
    /// </summary>
    [NonSerialized]
    private CharacterModel referencedCharacter;

    public void UpdateEntity(CharacterModel characterModel, bool isNew)
    {
        lockText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.HeroInfo.lock");

        referencedCharacter = characterModel;

        // First throws if no growth table has the character's GrowthType.
        ExpModel referenceExpTable =
            ServerNetworkManager.Instance.BalanceInfo.GrowthTableList.First(n => n.GrowthType == referencedCharacter.GrowthType);

        // The cost of the next upgrade or of the unlock, and the divisor for the gauge below.
        int requiredCount = 0;
        // Stays 1 for unowned characters, so the gauge block below still runs for them whenever
        // MaxCharacterLevel is above 1.
        int maxLevel = 1;
        bool isCharacterLocked = false;

        if (isNew)
        {
            newBadge.SetActive(true);
        }
        else
        {
            newBadge.SetActive(false);
        }

        if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n => n.Id == referencedCharacter.Id))
        {
            // Holds the owned character's current level. It is compared with MaxCharacterLevel and
            // used directly as the index into the cost lists: at level 3, the cost is entry 3.
            maxLevel =
                ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.First(n => n.Id == referencedCharacter.Id)
                    .Level;
            heroLevelText.text = maxLevel.ToString();

            if (maxLevel < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
            {
                // ELITE characters level up with gold; every other rank levels up with debris.
                if (referencedCharacter.RankType ==
                    CharacterType.ELITE)
                {
                    requiredCount = referenceExpTable.RequireGoldList[maxLevel];
                }
                else
                {
                    requiredCount = referenceExpTable.RequireDebrisList[maxLevel];
                }
            }
            else
            {
                // At the level cap there is no further cost.
                requiredCount = 0;
            }

            // Three display cases follow. The main character open in the popup gets a disabled
            // "selected" button. Any other owned character open in the popup gets an enabled
            // "select" button. All other cards show level info instead of the button.
            if (characterModel.Id ==
                ServerNetworkManager.Instance.SelectedCharacter.Id)
            {
                if (newBadge.GetActive())
                {
                    newBadge.SetActive(false);
                }

                selectedBadge.SetActive(true);
                selectBackground.sprite = selectBackgroundColorList[1];
                if (FindObjectOfType<UIPopupCharacterInfo>().GetCurrentCharacterModelID() == characterModel.Id)
                {
                    levelInfo.gameObject.SetActive(false);
                    setMainBackground.SetActive(true);
                    setMainButton.gameObject.SetActive(true);
                    setMainButton.interactable = false;
                    setMainButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.HeroInfo.selected");
                }
                else
                {
                    levelInfo.gameObject.SetActive(true);
                    setMainBackground.SetActive(false);
                    setMainButton.gameObject.SetActive(false);
                }
            }
            else if (FindObjectOfType<UIPopupCharacterInfo>().GetCurrentCharacterModelID() != null &&
                     FindObjectOfType<UIPopupCharacterInfo>().GetCurrentCharacterModelID() == characterModel.Id)
            {
                selectedBadge.SetActive(false);
                selectBackground.sprite = selectBackgroundColorList[0];

                levelInfo.gameObject.SetActive(false);
                setMainBackground.SetActive(true);
                setMainButton.gameObject.SetActive(true);
                setMainButton.interactable = true;
                setMainButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.HeroInfo.select");
            }
            else
            {
                selectedBadge.SetActive(false);
                selectBackground.sprite = selectBackgroundColorList[0];

                levelInfo.gameObject.SetActive(true);
                setMainBackground.SetActive(false);
                setMainButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // An unowned card shows the model's own Level and never the set-main button, but it
            // still gets the highlight background while the popup is showing it.
            levelInfo.gameObject.SetActive(false);
            heroLevelText.text = referencedCharacter.Level.ToString();

            selectedBadge.SetActive(false);
            selectBackground.sprite = selectBackgroundColorList[0];
            setMainButton.gameObject.SetActive(false);

            if (FindObjectOfType<UIPopupCharacterInfo>().GetCurrentCharacterModelID() != null &&
                     FindObjectOfType<UIPopupCharacterInfo>().GetCurrentCharacterModelID() == characterModel.Id)
            {
                setMainBackground.SetActive(true);
            }
            else
            {
                setMainBackground.SetActive(false);
            }

            isCharacterLocked = true;
        }

        // The amount the player holds of whatever pays for the next step. It stays 0 when there is
        // no unlock entry, when the payment method is neither GOLD nor GEM, or when no debris
        // entry matches.
        int ownedExpCountValue = 0;
        if (isCharacterLocked)
        {
            CharacterUnlockInfoModel lockModel =
                ServerNetworkManager.Instance.CatalogInfo.CharacterUnlockInfoList.FirstOrDefault(n => n.Id == characterModel.Id);
            // With no unlock entry, requiredCount stays 0, and the progress formula below treats
            // that as full progress.
            if (lockModel != null)
            {
                requiredCount = lockModel.NormalUnlockPrice;
                if (lockModel.PaymentMethod == PaymentMethodType.GOLD)
                {
                    ownedExpCountValue = ServerNetworkManager.Instance.UserInventory.GoldCount;
                }
                else if (lockModel.PaymentMethod ==
                         PaymentMethodType.GEM)
                {
                    ownedExpCountValue = ServerNetworkManager.Instance.UserInventory.GemCount;
                }
            }
        }
        else
        {
            if (referencedCharacter.RankType == CharacterType.ELITE)
            {
                ownedExpCountValue = ServerNetworkManager.Instance.UserInventory.GoldCount;
            }
            else
            {
                // Takes the count from the first debris entry whose Id equals the character's Id.
                foreach (DebrisModel debrisModel in ServerNetworkManager.Instance.UserInventory.OwnedDebrisList)
                {
                    if (debrisModel.Id == referencedCharacter.Id)
                    {
                        ownedExpCountValue = debrisModel.Count;
                        break;
                    }
                }
            }
        }

        // The overlay follows the lock state. The branches below turn it on again for locked cards
        // and otherwise only toggle the animator.
        lockObject.SetActive(isCharacterLocked);

        if (maxLevel < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
        {
            // Example: 60 held against 50 required meets the cost and uses the affordable sprites;
            // 30 against 50 uses the unaffordable ones.
            if (ownedExpCountValue >= requiredCount)
            {
                levelUpGauge.material = material;

                if (referencedCharacter.RankType == CharacterType.ELITE)
                {
                    levelUpIcon.sprite = levelUpIconList[2];
                    levelUpGauge.sprite = levelUpGaugeList[2];
                }
                else
                {
                    levelUpIcon.sprite = levelUpIconList[0];
                    levelUpGauge.sprite = levelUpGaugeList[0];
                }

                if (isCharacterLocked)
                {
                    lockObject.SetActive(true);
                }
                else
                {
                    animator.enabled = true;
                }
            }
            else
            {
                if (referencedCharacter.RankType == CharacterType.ELITE)
                {
                    levelUpIcon.sprite = levelUpIconList[3];
                    levelUpGauge.sprite = levelUpGaugeList[3];
                }
                else
                {
                    levelUpIcon.sprite = levelUpIconList[1];
                    levelUpGauge.sprite = levelUpGaugeList[1];
                }

                if (isCharacterLocked)
                {
                    lockObject.SetActive(true);
                }
                else
                {
                    animator.enabled = false;
                }
            }

            // A cost of 0 counts as full progress, so the gauge and locked text stay in range.
            float progress = requiredCount > 0 ? (float)ownedExpCountValue / requiredCount : 1f;
            // Example: 30 held against 50 required gives 0.6; a surplus such as 120 against 50 is
            // clamped to 1.
            heroExpGauge.value = Mathf.Clamp01(progress);

            // Locked and ELITE cards show a floored percentage capped at 100. For example, 30/50
            // shows "60%" and 120/50 shows "100%".
            if (isCharacterLocked)
            {
                float value = progress * 100;
                expText.text = Mathf.Min(Mathf.FloorToInt(value), 100) + "%";
            }
            else if (referencedCharacter.RankType == CharacterType.ELITE)
            {
                float value = ((float)ownedExpCountValue / requiredCount) * 100;
                expText.text = Mathf.Min(Mathf.FloorToInt(value), 100) + "%";
            }
            else
            {
                // Debris is shown as raw counts without a cap, for example "30/50" or "70/50".
                expText.text = ownedExpCountValue + "/" + requiredCount;
            }
        }
        else
        {
            // At the level cap the gauge is full, the unaffordable sprite for non-ELITE characters
            // is used, the label reads "MAX" and the animation is off.
            levelUpIcon.sprite = levelUpIconList[1];
            levelUpGauge.sprite = levelUpGaugeList[1];

            heroExpGauge.value = Mathf.Clamp01(1f);
            expText.text = "MAX";
            animator.enabled = false;
        }

        // The portrait name is the id with its first ten characters removed. Substring throws if
        // the id has fewer than ten characters, and Resources.Load returns null if no sprite has
        // that name.
        heroProfilePic.sprite = Resources.Load<Sprite>("portrait_" + characterModel.Id.Substring(10));
        profileBackground.sprite = backgroundColorList[(int)characterModel.RankType];
    }

    /// <summary>
    /// Each FindObjectOfType call searches the scene, and these two calls must find the same popup
    /// for the refresh to show this card's character.
    /// </summary>
    public void OnCharItemClicked()
    {
        FindObjectOfType<UIPopupCharacterInfo>().SetCurrentCharacterModel(referencedCharacter);
        FindObjectOfType<UIPopupCharacterInfo>().Refresh();
    }

    /// <summary>
    /// Forwards the click to the popup, which acts on whichever character it currently holds.
    /// </summary>
    public void OnSetMainCharacterButtonClicked()
    {
        FindObjectOfType<UIPopupCharacterInfo>().OnSetMainCharacterButtonClicked();
    }
}

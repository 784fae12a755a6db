/*
 * Previews a character's next level: OpenWithValues stores the character model, its current level
 * and the gold cost, then Refresh fills names, portrait, levels, experience reward, current stats
 * and next-level bonuses. It also rebuilds the skill list. Refresh chooses between a plain gold
 * level-up button and an honor button for ELITE characters. The level-up handler checks the
 * player's gold, offering the shop when it is short, and otherwise asks OutgameController to level
 * the character and closes.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupLevelupPreview : UIPopup
{
    [SerializeField] private Text titleText;

    [Title("Name & Level Info"), SerializeField]
    private List<Sprite> backgroundColorList;

    [SerializeField] private Image characterBackgroundImage;
    [SerializeField] private Image characterImage;
    [SerializeField] private Text firstNameText;
    [SerializeField] private Text lastNameText;
    [SerializeField] private Text currentLevelText;
    [SerializeField] private Text nextLevelText;
    [SerializeField] private Text expRewardText;

    [Title("Stat Info"), SerializeField]
    private Text hpValueText;

    [SerializeField] private Text bonusHpValueText;
    [SerializeField] private Text dmgValueText;
    [SerializeField] private Text bonusDmgValueText;
    [SerializeField] private Text critValueText;
    [SerializeField] private Text bonusCritValueText;
    [SerializeField] private Text rateValueText;
    [SerializeField] private Text bonusRateValueText;
    [SerializeField] private Text rangeValueText;
    [SerializeField] private Text bonusRangeValueText;

    [Title("Skill Info"), SerializeField]
    private Transform listItemSkillInfoPrefab;

    [SerializeField] private RectTransform skillRectTransform;

    private CharacterModel currentCharacterModel;

    [Title("Level Up"), SerializeField]
    private GameObject levelupButton;

    [SerializeField] private GameObject honorLevelupButton;
    [SerializeField] private Text levelupButtonText;
    [SerializeField] private Text requiredGoldText;
    [SerializeField] private Text honorLevelupButtonText;

    private int currentLevel;
    private int requiredGold;

    public override void Open()
    {
        // A bare Open only logs a warning, since Refresh needs the character data.
        Debug.LogWarning("UIPopupLevelupResult shouldn't be open without parameters");
    }

    public void OpenWithValues(CharacterModel targetCharacter, int targetCharacterLevel, int requiredGold)
    {
        base.Open();
        this.currentCharacterModel = null;
        this.currentCharacterModel = targetCharacter;
        this.currentLevel = targetCharacterLevel;
        this.requiredGold = requiredGold;

        this.Refresh();
    }

    public override void Refresh()
    {
        // Both buttons are hidden first so exactly one is shown below.
        this.levelupButton.gameObject.SetActive(false);
        this.honorLevelupButton.gameObject.SetActive(false);

        // ELITE characters get the honor button, which shows no gold cost; every other rank shows
        // the gold button with requiredGold.
        if (this.currentCharacterModel.RankType == CharacterType.ELITE)
        {
            this.honorLevelupButton.gameObject.SetActive(true);
            this.honorLevelupButtonText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.levelup");
        }
        else
        {
            this.levelupButton.gameObject.SetActive(true);
            this.requiredGoldText.text = this.requiredGold.ToString();
            this.levelupButtonText.text = LanguageManager.Instance.GetTextValue("UI.HeroInfo.levelup");
        }

        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.LevelupPreview.title");
        this.firstNameText.text =
            LanguageManager.Instance.GetTextValue("Hero.Name.First." + this.currentCharacterModel.Id);
        this.lastNameText.text = LanguageManager.Instance.GetTextValue("Hero.Name.Last." + this.currentCharacterModel.Id);
        this.currentLevelText.text = this.currentLevel.ToString();

        this.nextLevelText.text = (this.currentLevel + 1).ToString();

        // First throws InvalidOperationException when no growth table matches the character's
        // growth type.
        var t = ServerNetworkManager.Instance.BalanceInfo.GrowthTableList.First(n =>
            n.GrowthType == this.currentCharacterModel.GrowthType);
        // The experience reward is taken at index currentLevel, so the table must have more
        // entries than that level value.
        this.expRewardText.text = t.RewardExpList[this.currentLevel].ToString();

        // 캐릭터 등급별 배경 이미지 설정
        this.characterImage.sprite =
            Resources.Load<Sprite>("portrait_" + this.currentCharacterModel.Id.Substring(10));

        if (this.currentCharacterModel.RankType == CharacterType.ELITE)
        {
            // ELITE uses the second background in the list and every other rank the first, so the
            // list needs at least two sprites.
            this.characterBackgroundImage.sprite = this.backgroundColorList[1];
        }
        else
        {
            this.characterBackgroundImage.sprite = this.backgroundColorList[0];
        }

        // CharacterModel is a reference type, so this writes currentLevel onto the model the
        // caller passed in before its Current values are read.
        this.currentCharacterModel.Level = this.currentLevel;

        // Each next-level stat is base plus weight times currentLevel, and the bonus shown is its
        // difference from the current value: BaseHp 100, HpWeight 10 and level 3 give 130, shown
        // as a bonus of 10 if CurrentHp is 120.
        var nextHp = this.currentCharacterModel.BaseHp + (this.currentCharacterModel.HpWeight * this.currentLevel);
        // The "#,###0.#" format adds thousands separators and keeps one decimal at most, so
        // 1234.56 is shown as "1,234.6".
        this.hpValueText.text = $"{currentCharacterModel.CurrentHp:#,###0.#}";
        this.bonusHpValueText.text = $"{nextHp - currentCharacterModel.CurrentHp:#,###0.#}";

        var nextAtk = this.currentCharacterModel.BaseAtk + (this.currentCharacterModel.AtkWeight * this.currentLevel);
        this.dmgValueText.text = $"{currentCharacterModel.CurrentAtk:#,###0.#}";
        this.bonusDmgValueText.text = $"{(nextAtk - currentCharacterModel.CurrentAtk):#,###0.#}";

        var nextCritical = this.currentCharacterModel.BaseCritical +
                           (this.currentCharacterModel.CriticalWeight * this.currentLevel);
        // Critical is stored as a fraction and shown as a percentage with one decimal, so 0.125 is
        // shown as "12.5%".
        this.critValueText.text = (currentCharacterModel.CurrentCritical * 100f).ToString("N1") + "%";
        this.bonusCritValueText.text = ((nextCritical - currentCharacterModel.CurrentCritical) * 100f).ToString("N1") + "%";

        var nextAtkSpeed = this.currentCharacterModel.BaseAtkSpeed +
                           (this.currentCharacterModel.AtkSpeedWeight * this.currentLevel);
        this.rateValueText.text = $"{currentCharacterModel.CurrentAtkSpeed:#,###0.#}";
        this.bonusRateValueText.text = $"{nextAtkSpeed - currentCharacterModel.CurrentAtkSpeed:#,###0.#}";

        var nextRange = this.currentCharacterModel.BaseRange +
                        (this.currentCharacterModel.RangeWeight * this.currentLevel);
        this.rangeValueText.text = currentCharacterModel.CurrentRange.ToString("N1") + "m";
        this.bonusRangeValueText.text = (nextRange - currentCharacterModel.CurrentRange).ToString("N1") + "m";

        // Old skill entries are destroyed before the new ones are added, so repeated refreshes do
        // not pile them up.
        var cachedSkills = this.skillRectTransform.GetComponentsInChildren<ListItemLevelupPreviewSkill>();
        foreach (var item in cachedSkills)
        {
            Destroy(item.gameObject);
        }

        foreach (var skillId in this.currentCharacterModel.SkillIds)
        {
            // The skill type is the part of the ID before the first underscore; "fake" skills get
            // level -1 instead of the current level.
            var skillType = skillId.Split('_')[0];
            var item = Instantiate(this.listItemSkillInfoPrefab);

            if (skillType == "fake")
            {
                item.GetComponent<ListItemLevelupPreviewSkill>().UpdateEntity(this.currentCharacterModel.Id, skillId, -1);
            }
            else
            {
                item.GetComponent<ListItemLevelupPreviewSkill>()
                    .UpdateEntity(this.currentCharacterModel.Id, skillId, this.currentLevel);
            }

            // Passing false keeps the prefab's local layout values under the new parent.
            item.SetParent(this.skillRectTransform, false);
        }
    }

    public void OnLevelUpButtonClicked()
    {
        // gold가 필요할 경우
        if (ServerNetworkManager.Instance.UserInventory.GoldCount < this.requiredGold)
        {
            UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.HeroInfo.not_enough_gold"), delegate
            {
                // Confirming the not-enough-gold alert opens the shop at tab 4 and closes this
                // popup.
                FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(4);
                this.Close();
            }, null);

            return;
        }

        // The level-up request goes to OutgameController and the popup closes at once without
        // waiting for a result.
        FindObjectOfType<OutgameController>().LevelUp(this.currentCharacterModel);
        this.Close();
    }
}

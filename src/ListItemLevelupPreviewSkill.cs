/*
 * Fills one row of a skill level-up preview. It looks the skill up in the server balance data to
 * color the icon background by skill type. It loads the icon and the localized name from the part
 * of the id before its first hyphen, and uses that same part to choose which level panel and type
 * label to show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class ListItemLevelupPreviewSkill : MonoBehaviour
{
    [SerializeField, TitleAttribute("Related Texts")]
    Text currentLevelText;
    [SerializeField]
    Text nextLevelText;
    [SerializeField]
    Text skillNameText;

    [SerializeField, TitleAttribute("Related Graphics")]
    List<Color> skillBackgroundColorList;
    [SerializeField]
    Image skillIconBackground;
    [SerializeField]
    Image skillIcon;
    [SerializeField]
    Text skillTypeText;

    [SerializeField, TitleAttribute("Related GameObejcts")]
    GameObject normalSkillLevelInfo;
    [SerializeField]
    GameObject naturalSkillLevelInfo;

    public void UpdateEntity(string characterId, string skillId, int level)
    {
        var skillModel = ServerNetworkManager.Instance.BalanceInfo.SkillList.FirstOrDefault(n => n.Id == skillId);
        // Appending a hyphen makes the lazy match always stop at the first hyphen, so only the
        // text before it is kept: "abc-2" becomes "abc-2-" and yields "abc", and an id with no
        // hyphen is kept whole.
        var skillIdWithoutNumber = Regex.Match(skillId + "-", ".+?(?=-)").Value;

        // The skill's Type value is used as an index, so skillBackgroundColorList needs one color
        // for each Type value.
        skillIconBackground.color = skillBackgroundColorList[(int)skillModel.Type];

        skillIcon.sprite = Resources.Load<Sprite>(skillIdWithoutNumber);

        // "fake" is tested first, so such ids take the level-less panel and the passive label even
        // if they also contain "active".
        if(skillIdWithoutNumber.Contains("fake"))
        {
            naturalSkillLevelInfo.SetActive(true);
            normalSkillLevelInfo.SetActive(false);

            skillTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Skill.Type.passive");
        }
        else if(skillIdWithoutNumber.Contains("active"))
        {
            naturalSkillLevelInfo.SetActive(false);
            normalSkillLevelInfo.SetActive(true);

            // Shows the current level and the next one, for example 4 and 5.
            currentLevelText.text = level.ToString();
            nextLevelText.text = (level + 1).ToString();

            skillTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Skill.Type.active");
        }
        else
        {
            // Any other id gets the same level panel as active skills but the passive label.
            naturalSkillLevelInfo.SetActive(false);
            normalSkillLevelInfo.SetActive(true);

            currentLevelText.text = level.ToString();
            nextLevelText.text = (level + 1).ToString();

            skillTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Skill.Type.passive");
        }

        skillNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Skill.Name." + skillIdWithoutNumber);
    }
}

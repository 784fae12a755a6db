/*
 * Fills a skill row for a character and resizes it to fit the description. UpdateEntity looks the
 * skill up in the balance data and derives an icon id from the skill id, which doubles as sprite
 * path and localization key. The first underscore-separated part of that icon id selects fake,
 * active or passive presentation. A coroutine then waits for layout, sets the row height and
 * invokes the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using System.Text.RegularExpressions;

using SmartLocalization;

public class ListItemSkillInfo : MonoBehaviour
{
    [SerializeField]
    private List<Color> skillBackgroundColorList;

    [SerializeField]
    public Text skillLevelText;
    [SerializeField]
    public Image skillIcon;
    [SerializeField]
    public Image skillIconBackground;
    [SerializeField]
    public Image skillTypeActive;
    [SerializeField]
    public Image skillTypePassive;
    [SerializeField]
    public Text skillTypeText;
    [SerializeField]
    public Color activeTextColor;
    [SerializeField]
    public Color passiveTextColor;
    [SerializeField]
    public Text skillName;
    [SerializeField]
    public Text skillDesc;

    public void UpdateEntity(string characterId, string skillId, int currentLevel, System.Action attachListAction)
    {
        SkillModel skillModel = ServerNetworkManager.Instance.BalanceInfo.SkillList.FirstOrDefault(n => n.Id == skillId);
        // Appending "-" lets an id with no dash still match, returning the whole id.
        string skillIconId = Regex.Match(skillId + "-", @".+?(?=-)").Value;// 정규식. 맨앞--> (+가장 가까운거)-(-가 앞에 올때까지)까지. char_Zeta-lv3-1 의 경우 char_Zeta가 반환됨.

        // The skill's Type is cast to an index into skillBackgroundColorList, so each type needs a
        // color at that position.
        skillIconBackground.color = skillBackgroundColorList[(int)skillModel.Type];

        skillIcon.sprite = Resources.Load<Sprite>(skillIconId);


        string[] skillType = skillIconId.Split('_');

        // A "fake" prefix shows a passive skill at MAX with its description unformatted, ignoring
        // currentLevel.
        if (skillType[0] == "fake")
        {
            skillName.text = LanguageManager.Instance.GetTextValue("Skill.Name." + skillIconId);

            string desc = LanguageManager.Instance.GetTextValue("Skill.Desc." + skillIconId);

            skillDesc.text = desc;
            skillTypeText.text = LanguageManager.Instance.GetTextValue("Skill.Type.passive");
            skillTypeText.color = passiveTextColor;

            skillLevelText.text = "MAX";

            skillTypeActive.gameObject.SetActive(false);
            skillTypePassive.gameObject.SetActive(true);
        }
        else
        {
            skillName.text = LanguageManager.Instance.GetTextValue("Skill.Name." + skillIconId);

            skillLevelText.text = "Lv " + currentLevel;

            string desc = LanguageManager.Instance.GetTextValue("Skill.Desc." + skillIconId);

            // Each stat grows linearly from level 1. With Power 10, PowerIncrease 2 and level 3
            // the first value is 14, and CoolTime 20 with CoolTimeDecrease 1.5 gives 17.
            skillDesc.text = string.Format(desc, skillModel.Power + (skillModel.PowerIncrease * (currentLevel - 1)),
                                                                               skillModel.OnTime + (skillModel.OnTimeIncrease * (currentLevel - 1)),
                                                                               (skillModel.CoolTime - (skillModel.CoolTimeDecrease * (currentLevel - 1))));



            // Any prefix other than "active" is presented as passive.
            if (skillType[0] == "active")
            {
                skillTypeText.text = LanguageManager.Instance.GetTextValue("Skill.Type.active");
                skillTypeText.color = activeTextColor;
                skillTypeActive.gameObject.SetActive(true);
                skillTypePassive.gameObject.SetActive(false);
            }
            else
            {
                skillTypeText.text = LanguageManager.Instance.GetTextValue("Skill.Type.passive");
                skillTypeText.color = passiveTextColor;
                skillTypeActive.gameObject.SetActive(false);
                skillTypePassive.gameObject.SetActive(true);
            }
        }

        // Text height is not final until layout runs, so it is read at the end of the frame;
        // StartCoroutine needs this object to be active.
        skillDesc.rectTransform.ForceUpdateRectTransforms();
        StartCoroutine(SettingHeight(attachListAction));


    }

    private IEnumerator SettingHeight(System.Action attachListAction)
    {
        yield return new WaitForEndOfFrame();

        // Descriptions taller than 100 make the row 50 plus their height, so 140 gives 190. At 100
        // or less the row stays 150, and the width is 530 in both cases.
        if(100f < skillDesc.rectTransform.rect.height)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(530, 50f + skillDesc.rectTransform.rect.height);
        }else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(530, 150);
        }
        

        // The callback fires only after the size is set, one frame after UpdateEntity returns.
        attachListAction();
    }
}

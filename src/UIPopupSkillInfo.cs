/*
 * Shows a scrollable list of a character's skills at a given level. OpenWithValues stores the
 * level and character, then Refresh destroys any existing skill rows and creates one row from the
 * prefab for each skill id. Each row joins the list only when its own UpdateEntity invokes the
 * callback it is given. Open without arguments only logs a warning, so callers must use
 * OpenWithValues.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Sirenix.OdinInspector;

public class UIPopupSkillInfo : UIPopup
{    
    [TitleAttribute("UI")]
    [SerializeField] private Text titleText;

    [SerializeField]
    [TitleAttribute("Skill Info")]
    private Transform listItemSkillInfoPrefab;
    [SerializeField]
    private ScrollRect skillScrollRect;
    [SerializeField]
    private RectTransform skillRectTransform;

    private int level;
    private CharacterModel currentCharacterModel;

    public override void Open()
    {
        Debug.LogWarning("UIPopupSkillInfo shouldn't be open without parameters");
    }

    public void OpenWithValues(int level, CharacterModel currentCharacterModel)
    {
        base.Open();

        titleText.text = LanguageManager.Instance.GetTextValue("UI.SkillInfo.title");

        this.level = level;
        this.currentCharacterModel = currentCharacterModel;
        Refresh();
    }

    protected override void OnOpen()
    {
        skillScrollRect.verticalNormalizedPosition = 0f;
        skillScrollRect.vertical = true;
        skillRectTransform.anchoredPosition = new Vector2(0f, 0f);
    }

    public override void Close()
    {
        base.Close();
        skillScrollRect.verticalNormalizedPosition = 0f;
    }

    public override void Refresh()
    {
        // Old rows are removed before new ones are created, so opening the popup again does not
        // stack duplicate entries.
        foreach (ListItemSkillInfo listItemSkillInfo in skillRectTransform.GetComponentsInChildren<ListItemSkillInfo>())
        {
            Destroy(listItemSkillInfo.gameObject);
        }

        foreach (string skillId in currentCharacterModel.SkillIds)
        {
            Transform extractionItemTransform = Instantiate(listItemSkillInfoPrefab);
            // The row is parented inside the callback, so a row whose update never calls back
            // stays detached from the list.
            extractionItemTransform.GetComponent<ListItemSkillInfo>().UpdateEntity(currentCharacterModel.Id, skillId, level, () =>
            {
                extractionItemTransform.SetParent(skillRectTransform, false);
            });
        }

        skillRectTransform.anchoredPosition = new Vector2(0f, 0f);
    }
}

/*
 * Shows a credits popup; Open opens the base popup and then Refresh fills in the localized title.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupCredit : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text contentText;

    public override void Open()
    {
        base.Open();
        this.Refresh();
    }

    public override void Refresh()
    {
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.Credit.title");
    }
}

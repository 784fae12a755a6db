/*
 * Opens a popup and fills its two description labels with localized texts for the ranked and
 * friends options.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupStart : UIPopup
{
    [SerializeField] private Text rankDescText;
    [SerializeField] private Text friendDescText;

    public override void Open()
    {
        base.Open();
        rankDescText.text = LanguageManager.Instance.GetTextValue("UI.Start.Ranked");
        friendDescText.text = LanguageManager.Instance.GetTextValue("UI.Start.Friends");
    }
}

/*
 * Builds the reward explanation when the popup opens, appending fixed score ranges that map to box
 * counts from 1 to 6, and then lets the base class open it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupRewardInfo : UIPopup
{
    [SerializeField]    
    private Text descText;

    public override void Open() {
        // The first range uses the singular box key with count 1, and the other five share the
        // plural key with counts 2 to 6. The ranges are literal text, not computed values.
        descText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.RewardInfo.Desc")
            + "\n\n0001 ~ 1499: " + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box.Singular"), 1)
            + "\n1500 ~ 1549: " + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), 2)
            + "\n1550 ~ 1649: " + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), 3)
            + "\n1650 ~ 1799: " + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), 4)
            + "\n1800 ~ 1999: " + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), 5)
            + "\n2000 ~ 9999: " + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), 6);
        base.Open();
    }
}

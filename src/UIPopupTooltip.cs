/*
 * Shows localized tooltip text. OpenWithValues appends the given name to "UI.Tooltip." to build
 * the key, so a name "X" looks up "UI.Tooltip.X".
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
public class UIPopupTooltip : UIPopup
{

    [SerializeField] private Text contentText;
    
    public override void Open()
    {
        Debug.LogWarning("UIPopupTooltip shouldn't be open without parameters");
    }

    public override void Close()
    {
        base.Close();
    }

    public void OpenWithValues(string toolTipName)
    {
        base.Open();

        contentText.text = LanguageManager.Instance.GetTextValue("UI.Tooltip."+ toolTipName);
    }
}

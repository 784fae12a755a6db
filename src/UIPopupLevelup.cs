/*
 * Shows a level-up popup that must be opened through OpenWithValues, which prints the new level
 * and fills a localized reward line with the reward box count.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupLevelup : UIPopup
{
    [SerializeField] private Text newLevelText;
    [SerializeField] private Text rewardDescText;

    public override void Open()
    {
        // A bare Open only logs a warning and leaves the popup closed.
        Debug.LogWarning("UIPopupLevelup shouldn't be open without parameters");
    }

    public void OpenWithValues(int level, int rewardBoxCount)
    {
        base.Open();
        this.newLevelText.text = "LEVEL " + level;
        this.rewardDescText.text =
            string.Format(LanguageManager.Instance.GetTextValue("UI.Levelup.Reward"), rewardBoxCount);
    }
}

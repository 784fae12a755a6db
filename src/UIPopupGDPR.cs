/*
 * Shows a consent popup that can only be left by agreeing. Open localizes every label and disables
 * the OK button. The checkbox toggles the agreement flag and the button's interactable state
 * together. Close is overridden to do nothing, so only the OK handler, which records agreement
 * through OutgameController and calls the base Close directly, dismisses it.
 */
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupGDPR : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text contentText;
    [SerializeField] private Text linkButtonText;
    [SerializeField] private Text checkBoxText;
    [SerializeField] private Text okButtonText;

    [SerializeField] private Button okButton;
    private bool isAgree = false;

    public override void Open()
    {
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.GDPR.title");
        this.contentText.text = LanguageManager.Instance.GetTextValue("UI.GDPR.content");
        this.linkButtonText.text = LanguageManager.Instance.GetTextValue("UI.GDPR.link_button");
        this.checkBoxText.text = LanguageManager.Instance.GetTextValue("UI.GDPR.checkbox");
        this.okButtonText.text = LanguageManager.Instance.GetTextValue("UI.GDPR.ok_button");
        // The OK button starts disabled on each Open, so the checkbox must be clicked before it
        // can be pressed.
        this.okButton.interactable = false;
        base.Open();
    }

    /// <summary>
    /// An empty override swallows generic close requests, such as back buttons, that call Close.
    /// </summary>
    public override void Close()
    {
        // 닫히지 않음 
    }

    public void OnCheckBoxClicked()
    {
        // isAgree and okButton.interactable are always set to the same value, so the button is
        // usable exactly while the flag is true.
        if (isAgree)
        {
            isAgree = false;
            this.okButton.interactable = false;
        }
        else
        {
            isAgree = true;
            this.okButton.interactable = true;
        }
    }

    public void OnLinkButtonClicked()
    {
        // Opens the privacy policy page in an external browser or app.
        Application.OpenURL("https://game-service.playnanoo.com/privacy");
    }

    public void OnOkButtonClicked()
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");
        FindObjectOfType<OutgameController>().SetGDPRAgree();
        // base.Close bypasses the empty override above; the loading canvas shown earlier is left
        // to the agreement call to hide.
        base.Close();
    }
}

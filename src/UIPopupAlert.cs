/*
 * Confirmation dialog built on the popup. It fills in localized title and button labels, shows
 * text from the caller, and runs a callback when a button is pressed. It destroys itself once the
 * close animation ends, so each instance serves a single use.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupAlert : UIPopup {
    [SerializeField]
    private UnityEngine.UI.Text titleText;
    [SerializeField]
    private UnityEngine.UI.Text contentText;
    [SerializeField]
    private UnityEngine.UI.Text acceptButtonText;
    [SerializeField]
    private UnityEngine.UI.Text cancelButtonText;

    private System.Action OnAcceptAction;
    private System.Action OnCancelAction;

    public override void Open() {
        // The plain Open only logs, so OpenWithValues must be used instead.
        UnityEngine.Debug.LogWarning("UIPopupAlert shouldn't be open without parameters");
    }

    public void OpenWithValues(string textToUse, System.Action OnAccept, System.Action OnCancel)
	{
        // Opening first activates the object and starts the animation, then the texts and
        // callbacks are filled in.
        base.Open();

        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Alert.title");
        acceptButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Alert.accept");

        // The cancel label is optional, which allows single-button layouts.
        if (cancelButtonText != null)
        {
            cancelButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Alert.cancel");
        }

        contentText.text = textToUse;
		OnAcceptAction = OnAccept;
		OnCancelAction = OnCancel;
	}

	public void OnAcceptButton() {
        // The callback still fires even if Close was ignored because the open animation was still
        // running.
        this.Close();

        if (OnAcceptAction != null)
        {
            OnAcceptAction();
        }
    }

    public void OnCancelButton()
    {
        this.Close();

        if (OnCancelAction != null)
        {
            OnCancelAction();
        }
	}

    public override void OnPopupCloseCompleted() {
        // Called at the end of the close coroutine, after the object has been deactivated.
        Destroy(this.gameObject);
    }
}

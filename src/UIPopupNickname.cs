/*
 * Lets the player set a nickname. Open fills the labels and puts the current nickname in the
 * field. The change button validates the text, shows the loading canvas and passes the text to
 * OutgameController.SetPlayerName. Close does nothing while the stored nickname is empty, so the
 * popup can't be dismissed before a nickname exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNickname : UIPopup {
    [SerializeField]
    Text titleText;
    [SerializeField]
    Text okButtonText;
    [SerializeField]
    Text cancalButtonText;
    [SerializeField]
    InputField textField;

    public override void Open () {
        base.Open();
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Nickname.title");
        okButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Nickname.ok_button");
        cancalButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Nickname.cancel_button");
        textField.text = ServerNetworkManager.Instance.UserInfo.Nickname;
    }

    public override void Close () {
        if (ServerNetworkManager.Instance.UserInfo.Nickname != "") {
            base.Close();
        }
    }

    public void OnChangeButton () {
        bool isRejected = false;
        // Any character that is not a letter, digit or whitespace rejects the name, so "a_b" fails
        // while "ab 1" passes.
        foreach (char c in textField.text) {
            if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c))
                isRejected = true;
        }
        // Also rejects one-character names such as "a".
        if (textField.text.Length < 2) isRejected = true;
        if (textField.text == "") isRejected = true;
        if (isRejected) {            
            UIManager.Instance.ShowAlertLocalized("UI.Message.nickname_limit", null, null);
            return;
        }
        // The loading canvas is not hidden anywhere in this class.
        UIManager.Instance.ShowCanvas("Loading Canvas");
        FindObjectOfType<OutgameController>().SetPlayerName(textField.text);
    }
}

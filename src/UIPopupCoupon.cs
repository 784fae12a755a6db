/*
 * Shows a coupon-entry popup whose labels are localized once in Start. On accept it rejects input
 * longer than ten characters with a localized alert. Otherwise it shows the loading canvas and
 * passes the text to OutgameController.RedeemCoupon, whose completion callback clears the field
 * and closes the popup.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupCoupon : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text textHolder;
    [SerializeField] private Text okButtonText;
    [SerializeField] private Text cancelButtonText;
    [SerializeField] private InputField textField;

    private void Start()
    {
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.Coupon.title");
        this.textHolder.text = LanguageManager.Instance.GetTextValue("UI.Coupon.text_holder");
        this.okButtonText.text = LanguageManager.Instance.GetTextValue("UI.Coupon.ok_button");
        this.cancelButtonText.text = LanguageManager.Instance.GetTextValue("UI.Coupon.cancel_button");
    }

    public void OnAcceptButton()
    {
        var isFiltered = false;

        // Only length is checked, so ten characters such as "ABCDE12345" go through while eleven
        // are rejected; an empty field also passes to the server call.
        if (this.textField.text.Length > 10) // 10글자
        {
            isFiltered = true;
        }

        if (isFiltered)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.coupon_failed", null);
            return;
        }

        // The loading canvas goes up before the asynchronous redeem; this method never hides it,
        // so that is left to the redeem path.
        UIManager.Instance.ShowCanvas("Loading Canvas");
        FindObjectOfType<OutgameController>().RedeemCoupon(textField.text, delegate
        {
            // Clearing the field before Close means the next opening starts empty.
            this.textField.text = "";
            this.Close();
        });
    }
}

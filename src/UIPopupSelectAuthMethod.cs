/*
 * Lets the player choose a login method and hands that choice to the OutgameController. Start
 * fills the localized labels once. OpenWithValues decides which buttons appear: the initial
 * variant offers the Android social and guest buttons, and the later variant offers the Android
 * social and Facebook buttons, disabling the one that matches OptionManager's current login mode.
 * The iOS social button is hidden in both variants.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupSelectAuthMethod : UIPopup {

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text guestText;
    [SerializeField]
    private Text facebookText;
    [SerializeField]
    private Text gameCenterText;
    [SerializeField]
    private Text googlePlayText;
    
    [SerializeField]
    private RectTransform socialLoginButtoniOS;
    [SerializeField]
    private RectTransform socialLoginButtonAndroid;
    [SerializeField]
    private RectTransform facebookButton;
    [SerializeField]
    private RectTransform guestButton;

    void Start () {
        
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Option.Login.title");
        guestText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Option.Login.guest");
        facebookText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Option.Login.facebook");
        googlePlayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Option.Login.google_play");
        gameCenterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Option.Login.game_center");
    }
		
    /// <summary>
    /// Opening requires the isInitial flag, so this override only logs a warning and does not call
    /// base.Open.
    /// </summary>
    public override void Open() {

        Debug.LogWarning("UIPopupSelectAuthMethod shouldn't be open without parameters");
    }

    public void OpenWithValues(bool isInitial) {

        base.Open();
				
        // The initial branch returns early and does not touch interactability, so buttons keep
        // whatever state an earlier open or the prefab gave them.
        if (isInitial) {

            socialLoginButtoniOS.gameObject.SetActive(false);
            socialLoginButtonAndroid.gameObject.SetActive(true);
            facebookButton.gameObject.SetActive(false);
            guestButton.gameObject.SetActive(true);

            return;
        }
        else {
            
            socialLoginButtoniOS.gameObject.SetActive(false);
            socialLoginButtonAndroid.gameObject.SetActive(true);
            facebookButton.gameObject.SetActive(true);
            guestButton.gameObject.SetActive(false);

            // The button for the current login mode is made non-interactable, and any other mode
            // re-enables it. This matters because the same popup instance may be reopened after
            // the mode has changed.
            if (OptionManager.Instance.LoginMode == OptionManager.LoginModeType.FACEBOOK) {
                facebookButton.GetComponent<Button>().interactable = false;
            }
            else {
                facebookButton.GetComponent<Button>().interactable = true;
            }

            // Both social buttons follow the SOCIAL mode together, even though the iOS one is
            // never shown here.
            if (OptionManager.Instance.LoginMode == OptionManager.LoginModeType.SOCIAL) {
                socialLoginButtoniOS.GetComponent<Button>().interactable = false;
                socialLoginButtonAndroid.GetComponent<Button>().interactable = false;
            }
            else {
                socialLoginButtoniOS.GetComponent<Button>().interactable = true;
                socialLoginButtonAndroid.GetComponent<Button>().interactable = true;
            }
        }					
    }


    /// <summary>
    /// Each of the three handlers only finds the OutgameController and delegates to it; none of
    /// them closes the popup.
    /// </summary>
    public void OnFacebookButton() {
        var outgameController = FindObjectOfType<OutgameController>();
        outgameController.FacebookLinkAndReLogin();
    }

    public void OnSocialButton() {
        var outgameController = FindObjectOfType<OutgameController>();
        outgameController.LogoutAndReLoginWithSocial();
    }

    public void OnGuestButton() {
        var outgameController = FindObjectOfType<OutgameController>();
        outgameController.LogoutAndReLoginWithGuest();
    }
}

/*
 * Shows the initial loading screen with a localized caption, and while its canvas is enabled
 * mirrors the server login phase text into a status label.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIViewOutgameLoadingInitial : MonoBehaviour
{
    /// Public Field
    public Canvas canvas;
    public RectTransform loadingMenu;
    public Image fadeCover;

    #region Private
    [SerializeField] private Text loadingText;
    [SerializeField] private Text stateText;
    #endregion

    string stateString = "";
    private void Start()
    {
        loadingMenu.gameObject.SetActive(true);

        loadingText.text = LanguageManager.Instance.GetTextValue("UI.Loading.loading");
    }

    private void Update()
    {
        // Polls every frame while the canvas is on, but writes to the label only when the text
        // changes.
        if (canvas.enabled && stateString != ServerNetworkManager.Instance.loginChainPhaseText)
        {
            stateString = ServerNetworkManager.Instance.loginChainPhaseText;
            stateText.text = stateString;
        }
    }

    public void SetSkippable()
    {
        // The canvas is hidden by its name string, so a renamed canvas breaks this call.
        UIManager.Instance.HideCanvas("Loading Initial Canvas");
    }
}

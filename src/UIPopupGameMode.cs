/*
 * Shows the game-mode popup with localized labels and locks the team mode button until the
 * player's level reaches the server's unlock level. Each mode button closes the popup and then
 * starts a battle in that mode through OutgameController.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupGameMode : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text ioModeText;
    [SerializeField] private Text teamModeText;
    [SerializeField] private Text sandboxModeText;
    [SerializeField] private GameObject lockObject;
    [SerializeField] private Button teamModeButton;

    public override void Open()
    {
        base.Open();
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.GameMode.title");
        this.ioModeText.text = LanguageManager.Instance.GetTextValue("UI.GameMode.io_mode");
        this.teamModeText.text = LanguageManager.Instance.GetTextValue("UI.GameMode.team_mode");
        // The sandbox label uses the coming-soon text.
        this.sandboxModeText.text = LanguageManager.Instance.GetTextValue("UI.GameMode.coming_soon");

        // The lock holds only while level is below the unlock level, so with an unlock level of 5,
        // level 4 is locked and level 5 is open.
        if (ServerNetworkManager.Instance.UserInfo.Level < ServerNetworkManager.Instance.BalanceInfo.TeamModeUnlockLevel)
        {
            // The lock overlay and the button's interactable state are always set together, in
            // opposite directions.
            this.lockObject.SetActive(true);
            this.teamModeButton.interactable = false;
        }
        else
        {
            this.lockObject.SetActive(false);
            this.teamModeButton.interactable = true;
        }
    }

    public void OnTeamModeButtonClicked()
    {
        // The popup closes before the battle starts, for both modes.
        this.Close();
        FindObjectOfType<OutgameController>().StartBattle(GameplayModeType.TEAM_DEATHMATCH);
    }

    public void OnIOModeButtonClicked()
    {
        this.Close();
        FindObjectOfType<OutgameController>().StartBattle(GameplayModeType.F4A_DEATHMATCH);
    }
}

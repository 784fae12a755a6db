
/*
 * Shows a region choice with its last measured ping, marks the server currently set in
 * OptionManager, and routes a click to OutgameController. UpdateEntity must run before
 * OnSelectButtonClick, because the click parses the stored thisItemServerType back into a
 * ServerModeType.
 */
using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;

public class ListItemServer : MonoBehaviour
{
    [SerializeField]
    private Text pingText;

    [SerializeField]
    private Image check;

    [SerializeField]
    private Button button;

    public string thisItemServerType;
    public int thisItemping;
    public void UpdateEntity (string serverTypeString)
    {
        string pingString = "";
        CloudRegionCode serverTypeCode = RealtimeNetworkManager.Instance.GetRegionCodeFromServerModeType(serverTypeString);

        // Pings are read from PlayerPrefs under "ping_" plus the region code name; this method
        // only reads them.
        if (PlayerPrefs.HasKey("ping_" + serverTypeCode.ToString()))
        {
            int ping = PlayerPrefs.GetInt("ping_" + serverTypeCode.ToString());

            string pingColorString = "";

            // Thresholds run up to 100 ms for lime, 101 to 250 for orange, and red above that. A
            // stored 180 yields an orange " (180ms)" after the localized server name.
            if ( ping <= 100)
            {
                pingColorString = "<color=lime>" + " (" + ping + "ms)" + "</color>";
            }
            else if ( ping <= 250)
            {
                pingColorString = "<color=orange>" + " (" + ping + "ms)" + "</color>";
            }
            else
            {
                pingColorString = "<color=red>" + " (" + ping + "ms)" + "</color>";
            }

            pingString = LanguageManager.Instance.GetTextValue("Server." + serverTypeString) + pingColorString;

            thisItemping = ping;
        }
        else
        {
            // Without a stored ping the label has no ms suffix. thisItemping becomes -1 for AUTO
            // and 4000 for any other region.
            if (serverTypeString == "AUTO")
            {
                pingString = LanguageManager.Instance.GetTextValue("Server." + serverTypeString);

                thisItemping = -1;
            }
            else
            {
                pingString = LanguageManager.Instance.GetTextValue("Server." + serverTypeString);

                thisItemping = 4000;
            }
        }

        pingText.text = pingString;

        if (OptionManager.Instance.Server.ToString() == serverTypeString)
        {
            // The current server's check is fully opaque and its button is disabled, so it cannot
            // be picked again; the other entries show a faint check.
            check.color = new Color(1, 1, 1, 1);
            button.interactable = false;
        }
        else
        {
            check.color = new Color(1, 1, 1, 0.078f);
            button.interactable = true;
        }

        thisItemServerType = serverTypeString;
    }

    public void OnSelectButtonClick ()
    {
        // Enum.Parse throws if the stored string is not a ServerModeType member name.
        FindObjectOfType<OutgameController>().SelectServer((OptionManager.ServerModeType)System.Enum.Parse(typeof(OptionManager.ServerModeType), thisItemServerType));


    }
}

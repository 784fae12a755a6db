/*
 * Lists one item for each ServerModeType value, sorted by the ping each list item reports, and
 * then confirms or cancels the choice. On open, the scroll view is reset and the current
 * OptionManager server is remembered. Close writes that remembered value back, so leaving this way
 * cancels any change made through the list. OnStartButton skips that restore by calling base.Close
 * directly, which keeps the selected server, and then tells the OutgameController to finish server
 * selection.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class UIPopupServer : UIPopup {

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text okButtonText;
    [SerializeField]
    private Transform listParentTransform;
    [SerializeField]
    private Transform listItmeServerPrefab;
    [SerializeField, ReadOnly]
    private OptionManager.ServerModeType originalServerMode;
    [SerializeField]
    private ScrollRect scrollRect;

    public override void Open() {
        base.Open();

        Refresh();
    }

    protected override void OnOpen () {
        // In a ScrollRect, a normalized vertical position of 1 puts the list at its top.
        scrollRect.verticalNormalizedPosition = 1.0f;
        scrollRect.vertical = true;

        originalServerMode = OptionManager.Instance.Server;
    }

    public override void Refresh () {
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Server.title");
        okButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.GameResult.ok_button");
            
        UpdateEntity ();
    }
    public void UpdateEntity () {
        // Items from an earlier refresh are destroyed before one new item is created for each
        // ServerModeType value.
        var originalServerModeItemList = listParentTransform.GetComponentsInChildren<ListItemServer>();

        foreach(var originalServerModeItem in originalServerModeItemList) {
            Destroy(originalServerModeItem.gameObject);
        }

        foreach (OptionManager.ServerModeType originalServerModeItem in System.Enum.GetValues(typeof(OptionManager.ServerModeType))) {
            var tempOriginalServerModePrefab = Instantiate(listItmeServerPrefab);
            var originalServerModeItemPrefab =  tempOriginalServerModePrefab.GetComponent<ListItemServer>();
            originalServerModeItemPrefab.UpdateEntity(originalServerModeItem.ToString ());
            // The object name combines the item's server type and ping, which only changes how it
            // is labelled in the hierarchy.
            tempOriginalServerModePrefab.name = originalServerModeItemPrefab.thisItemServerType.ToString () + ": " + originalServerModeItemPrefab.thisItemping.ToString ();
            tempOriginalServerModePrefab.SetParent (listParentTransform, false);
        }

        // Items are reordered by ascending thisItemping, with each one's sibling index set to its
        // sorted position, so the lowest ping is listed first.
        var sortedServerModeItemList = listParentTransform.GetComponentsInChildren<ListItemServer> ().OrderBy(n => n.thisItemping);

        for (int iTempItem = 0; iTempItem < sortedServerModeItemList.Count(); iTempItem++) {
            sortedServerModeItemList.ElementAt (iTempItem).transform.SetSiblingIndex (iTempItem);
        }
    }

    public override void Close() {
        base.Close();
        // Restoring originalServerMode here undoes any selection made in the list.
        OptionManager.Instance.Server = originalServerMode;
    }

    public void OnStartButton() {
        base.Close();

        var server = FindObjectOfType<OutgameController>();
        server.CompleteServerSelection();
    }
}

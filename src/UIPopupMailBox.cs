/*
 * Shows the mail list. Open resets the panel position and calls Refresh, which sets the localized
 * texts and rebuilds the list through UpdateEntity. UpdateEntity removes the current items, shows
 * the loading canvas and asks OutgameController to update the mail. On success it builds one item
 * per mail in ServerNetworkManager.Instance.MailBox. On failure it alerts and closes, and Close
 * returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupMailBox : UIPopup {
    [SerializeField]
    Text titleText;
    [SerializeField]
    Text noItemText;
    [SerializeField]
    RectTransform listParentTransform;
    [SerializeField]
    Transform listItemPostPrefab;
    [SerializeField]
	ScrollRect scrollRect;
    [SerializeField]
    RectTransform rectTransform;

	public override void Open () {
        base.Open();
        rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
        Refresh();
	}

    protected override void OnOpen() {
		// In a ScrollRect, a vertical normalized position of 0 is the bottom of the content.
		scrollRect.verticalNormalizedPosition = 0.0f;
		scrollRect.vertical = true;
    }

    public override void Close () {
        base.Close();
		scrollRect.verticalNormalizedPosition = 0.0f;
        FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

	public override void Refresh () {       
		titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.MailBox.title");
        noItemText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.MailBox.no_item");
        UpdateEntity();
    }

    public void UpdateEntity () {
        // Clears earlier items so a refresh does not list the same mail twice.
        ListItemPost [] itemPostArray = listParentTransform.GetComponentsInChildren<ListItemPost>();
        foreach (var itemPost in itemPostArray) {
            GameObject.Destroy(itemPost.gameObject);
        }
        UIManager.Instance.ShowCanvas("Loading Canvas");
        FindObjectOfType<OutgameController>().UpdateMail (()=> {
            // Both callbacks hide the loading canvas shown before the request.
            UIManager.Instance.HideCanvas("Loading Canvas");
            foreach (var mail in ServerNetworkManager.Instance.MailBox) {
                Transform post = Instantiate(listItemPostPrefab);
                post.GetComponent<ListItemPost>().UpdateEntity(mail);
                // Passing false keeps the prefab's local layout rather than its world position.
                post.SetParent(listParentTransform, false);
            }
            // The empty-box text is shown only when the mail list has zero entries.
            if (ServerNetworkManager.Instance.MailBox.Count == 0) {
                noItemText.gameObject.SetActive(true);
            } else {
                noItemText.gameObject.SetActive(false);
            }
		}, ()=> {
            UIManager.Instance.HideCanvas("Loading Canvas");
            UIManager.Instance.ShowAlert(SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Message.network") + " (Failed to update mail box.)", null, null, false);
			// A failed update closes the popup, which also brings back the main menu.
			Close();
	    });
    }

}

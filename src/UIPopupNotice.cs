/*
 * Shows notices as a news list and a banner list. Open sets the title, shows the default icon
 * instead of the home icon, then opens and refreshes. Refresh rebuilds both lists through
 * UpdateEntity. UpdateEntity clears them, shows the loading canvas and asks OutgameController for
 * news and banners. It builds one item per entry on success, and on failure it alerts and closes.
 * Close returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNotice : UIPopup {
    [SerializeField]
    Text titleText;
	[SerializeField]
    Image defaultIcon;
    [SerializeField]
    Image homeIcon;
    [SerializeField]
    RectTransform bannerlistParentTransform;
    [SerializeField]
    Transform listItemBannerPrefab;
	[SerializeField]
    RectTransform newslistParentTransform;
    [SerializeField]
    Transform listItemNewsPrefab;

	public override void Open () {
         titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Notice.title");
         defaultIcon.gameObject.SetActive(true);
         homeIcon.gameObject.SetActive(false);
         base.Open();
        Refresh();
	}

    public override void Close () {
        base.Close();
        FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

	public override void Refresh () {       
        UpdateEntity();
    }

    /// <summary>
    /// Open resets the icons, so this must be called after Open for the home icon to stay visible.
    /// </summary>
    public void ShowHomeButton () {
        defaultIcon.gameObject.SetActive(false);
        homeIcon.gameObject.SetActive(true);
    }
    
    void UpdateEntity () {
        // Both lists are emptied before the request, so each refresh rebuilds them from the
        // fetched data alone.
        ListItemNews [] itemNewsArray = newslistParentTransform.GetComponentsInChildren<ListItemNews>();
        foreach (var itemNews in itemNewsArray) {
            GameObject.Destroy(itemNews.gameObject);
        }
        ListItemBanner [] itemBannerArray = bannerlistParentTransform.GetComponentsInChildren<ListItemBanner>();
        foreach (var itemBanner in itemBannerArray) {
            GameObject.Destroy(itemBanner.gameObject);
        }
        UIManager.Instance.ShowCanvas("Loading Canvas");
        FindObjectOfType<OutgameController>().UpdateNoticeInfo (
            (newsList, bannerList) => {
                UIManager.Instance.HideCanvas("Loading Canvas");
                foreach (var news in newsList) {
                    Transform post = Instantiate(listItemNewsPrefab);
                    // Each news item gets its title and URL.
                    post.GetComponent<ListItemNews>().UpdateEntity(news.Title, news.NewsURL);
                    post.SetParent(newslistParentTransform, false);
                }
                foreach (var banner in bannerList) {
                    Transform post = Instantiate(listItemBannerPrefab);
                    // Each banner item gets its image and its NanooForumURL.
                    post.GetComponent<ListItemBanner>().UpdateEntity(banner.BannerImage, banner.NanooForumURL);
                    post.SetParent(bannerlistParentTransform, false);
                }
            },
            ()=>{
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlertLocalized("UI.Notice.get_news_fail", null, null);
                // A failed request closes the popup, which also brings back the main menu.
                Close();
            }
        );
    }
}

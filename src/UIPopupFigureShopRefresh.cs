/*
 * Offers two ways to refresh the figure shop: watching a rewarded ad or paying the gem price from
 * the server catalog. Both set the network manager's OnRefreshingFigureShop flag first and then
 * call OutgameController.RefreshMyFigureShop, with true for the ad path and false for gems. Each
 * completion callback refreshes the shop popup's figure tab and closes this popup; the gem path
 * also refreshes the main outgame view.
 */
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UIPopupFigureShopRefresh : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text contentText;
    [SerializeField] private Text gemCountText;
    [SerializeField] private Text adOpenButtonText;

    private void Start()
    {
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.FigureShopRefresh.title");
        this.contentText.text = LanguageManager.Instance.GetTextValue("UI.FigureShopRefresh.content");
        this.adOpenButtonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Gacha.open");
        // The gem price is read once in Start, so a later catalog change is not shown until the
        // popup is rebuilt.
        this.gemCountText.text = ServerNetworkManager.Instance.CatalogInfo.FigureItemShopInfo.ShopRefreshPrice.ToString();
    }

    public void OnAdButtonClicked()
    {
        ServerNetworkManager.Instance.OnRefreshingFigureShop = true;
        // The loading canvas stays up until the ad callback hides it in OnShowFreeRefreshAds.
        UIManager.Instance.ShowCanvas("Loading Canvas");
        InterstitialRewardedManager.Instance.ShowAds("free_figure_shop_refresh", OnShowFreeRefreshAds);
    }

    public void OnGemButtonClicked()
    {
        ServerNetworkManager.Instance.OnRefreshingFigureShop = true;

        // The refresh is refused only when the price is strictly greater than the gem count, so a
        // price of 50 with exactly 50 gems goes through.
        if (ServerNetworkManager.Instance.CatalogInfo.FigureItemShopInfo.ShopRefreshPrice >
            ServerNetworkManager.Instance.UserInventory.GemCount)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Shop.Gacha.not_enough_gem", null);
            return;
        }

        FindObjectOfType<OutgameController>().RefreshMyFigureShop(false, delegate
        {
            FindObjectOfType<UIPopupShop>().RefreshFigureTap();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            this.Close();
        });
    }

    private void OnShowFreeRefreshAds(ShowResult showResult)
    {
        // The loading canvas is hidden for every ad result before the result is checked.
        UIManager.Instance.HideCanvas("Loading Canvas");

        // Only a Finished result earns the free refresh; a skipped or failed ad shows the no-ad
        // alert and keeps the popup open.
        if (showResult == ShowResult.Finished)
        {
            FindObjectOfType<OutgameController>().RefreshMyFigureShop(true, delegate
            {
                FindObjectOfType<UIPopupShop>().RefreshFigureTap();
                this.Close();
            });
        }
        else
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail", null);
        }
    }
}

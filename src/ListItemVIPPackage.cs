/*
 * Fills the single VIP subscription card with a fixed name, tags, a value badge, five benefit
 * labels, a price line, a subscribe or already-owned button, and terms text built from those
 * labels. The button handlers look up UIPopupShop, PageOpen or OutgameController in the scene at
 * click time. They hand the purchase, terms, privacy or restore request to those objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

using System.Linq;
using SmartLocalization;

public class ListItemVIPPackage : MonoBehaviour
{
    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    private GameObject itemTagSpecial;

    [SerializeField]
    private GameObject itemTagNew;

    [SerializeField]
    private Text packageValueText;

    [SerializeField]
    private Text buttonText;

    [SerializeField]
    private Button purchaseButton;

    [Title("VIP Package UI elements")]
    [SerializeField]
    private Text dailyGemInfoText;
    [SerializeField]
    private Text unlimitedRespawnsInfoText;
    [SerializeField]
    private Text figureBonusInfoText;
    [SerializeField]
    private Text goldBonusInfoText;
    [SerializeField]
    private Text noAdsInfoText;
    [SerializeField]
    private Text priceInfoText;
    [SerializeField]
    private Text respawnButtonText;
    [SerializeField]
    private RectTransform respawnButton;
    [SerializeField]
    private Text termsText;
    [SerializeField]
    private Text termsLinkText;
    [SerializeField]
    private Text policyLinkText;

    private string packageId;

    public void UpdateEntity(string id, bool isSpecial, bool isNew, bool isAvailable, string price, float packageValue)
    {
        packageId = id;

        if (isSpecial)
        {
            itemTagSpecial.gameObject.SetActive(true);
        }
        else
        {
            itemTagSpecial.gameObject.SetActive(false);
        }

        if (isNew)
        {
            itemTagNew.gameObject.SetActive(true);
        }
        else
        {
            itemTagNew.gameObject.SetActive(false);
        }

        itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_04_vip");

        // A packageValue of zero or less hides the value badge.
        if (packageValue > 0)
        {
            packageValueText.gameObject.SetActive(true);
            packageValueText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_value"), packageValue.ToString());
        }
        else
        {
            packageValueText.gameObject.SetActive(false);
        }

        PackageModel packageModel = ServerNetworkManager.Instance.CatalogInfo.VIPPackageList.FirstOrDefault((PackageModel n) => { return n.Id == id; });
        // With no matching VIPPackageList entry the method stops here, so the benefit texts,
        // button state and terms keep whatever they showed before.
        if (packageModel == null)
        {
            return;
        }

        // The template receives DailyGemReward and a second argument of 28; a template with only
        // one placeholder ignores the extra argument.
        dailyGemInfoText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_daily_gems_no_date"), packageModel.DailyGemReward, 28);
        unlimitedRespawnsInfoText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_reticket_7days_tier4");
        figureBonusInfoText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.item_boost_figure_180");
        goldBonusInfoText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.item_boost_gold_180");
        noAdsInfoText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_remove_ads_30days_tier3");
        priceInfoText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_04_vip.Content"), price);
        respawnButtonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.restore_purchase");

        // Whenever the method gets this far the restore button is hidden, even though its label is
        // set just above.
        respawnButton.gameObject.SetActive(false);

        // Ownership comes from ServerNetworkManager.IsVIPPassOwned, not from the package model,
        // and an owner sees a disabled button.
        if (ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            purchaseButton.interactable = false;
            buttonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.already_own");
        }
        else
        {
            purchaseButton.interactable = true;
            buttonText.text = LanguageManager.Instance.GetTextValue("UI.Shop.button_subscribe");
        }

        // The terms text reads the five benefit labels back from their Text components, so it must
        // be built after they are set; they are joined with ", ".
        string vipPackageInfoText = dailyGemInfoText.text + ", " + unlimitedRespawnsInfoText.text + ", " + figureBonusInfoText.text + ", " + goldBonusInfoText.text + ", " + noAdsInfoText.text;

        // The terms template gets the joined benefits as its first argument and the formatted
        // price line as its second.
        termsText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Terms.subscription_android"), vipPackageInfoText, priceInfoText.text);
        termsLinkText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Terms.subscription_terms");
        policyLinkText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Terms.subscription_policy");
    }

    public void OnPurchaseButton()
    {
        // The purchase goes through the same UIPopupShop.OnPurchasePackage call as regular
        // packages, using the stored id and the shown name.
        FindObjectOfType<UIPopupShop>().OnPurchasePackage(packageId, itemNameText.text);
    }

    public void OnTermsButton()
    {
        FindObjectOfType<PageOpen>().OpenTerms();
    }

    public void OnPrivacyButton()
    {
        FindObjectOfType<PageOpen>().OpenPrivacy();
    }

    public void OnRestoreButton()
    {
        FindObjectOfType<OutgameController>().RestorePurchase();
    }
}

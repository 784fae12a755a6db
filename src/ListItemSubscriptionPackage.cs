/*
 * Fills a subscription package card and forwards its purchase to UIPopupShop. UpdateEntity sets
 * the tags, value badge and name, then finds the id in the catalog's SubscriptionPackageList and
 * turns on one reward row per positive reward field. rewardList and rewardTextList are parallel by
 * index and need at least six entries. Slots 0 to 5 take daily gems, daily gold, unlimited
 * respawn, figure booster, gold booster and ad removal.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

using System.Collections.Generic;
using System.Linq;
using SmartLocalization;

public class ListItemSubscriptionPackage : MonoBehaviour
{
    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private GameObject itemTagSpecial;

    [SerializeField]
    private GameObject itemTagNew;

    [SerializeField]
    private Text packageValueText;

    [Title("Package UI elements")]
    [SerializeField]
    private List<GameObject> rewardList;
    [SerializeField]
    private List<Text> rewardTextList;

    private string packageId;

    public void UpdateEntity(string id, bool isSpecial, bool isNew, bool isAvailable, string packageName, string price, float packageValue)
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

        // A zero or negative packageValue hides the value badge; otherwise its default ToString
        // text fills the localized template.
        if (packageValue > 0)
        {
            packageValueText.gameObject.SetActive(true);
            packageValueText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_value"), packageValue.ToString());
        }
        else
        {
            packageValueText.gameObject.SetActive(false);
        }

        // Two ids have fixed localized names; any other id shows "PACK" plus packageName.
        if (id == "fps_premium_pass_tier25")
        {
            itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_09_premium_pass");
        }
        else if (id == "fps_basic_pass_tier5")
        {
            itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_10_basic_pas");
        }
        else
        {
            itemNameText.text = string.Format("PACK {0}", packageName);
        }

        SubscriptionPackageModel packageModel = ServerNetworkManager.Instance.CatalogInfo.SubscriptionPackageList.FirstOrDefault((SubscriptionPackageModel n) => { return n.Id == packageId; });

        // All reward rows are hidden first, so a reused card drops rows left over from an earlier
        // package. If no catalog entry matches, they all stay hidden and the background is left
        // unchanged.
        foreach (GameObject item in rewardList)
        {
            item.SetActive(false);
        }

        if (packageModel != null)
        {
            if (packageModel.BackgroundImageSprites.Count > 0)
            {
                backgroundImage.sprite = packageModel.BackgroundImageSprites[0];
            }

            

            if (packageModel.DailyGemReward > 0)
            {
                rewardList[0].SetActive(true);
                // Durations are seconds turned into days by float division: 604800 gives "7" and
                // 129600 gives "1.5".
                rewardTextList[0].text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_daily_gems_no_date"), packageModel.DailyGemReward) + "\n<color=lime>(" + string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (packageModel.UnlimitedRespawnTime / 86400f).ToString()) + ")</color>";
            }

            if (packageModel.DailyGoldReward > 0)
            {
                rewardList[1].SetActive(true);
                // The gold row shows no day count.
                rewardTextList[1].text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_daily_gems_no_date"), packageModel.DailyGoldReward);
            }
            // Each remaining duration row follows the same pattern: a localized item label, a line
            // break, and the day count in lime parentheses.
            if (packageModel.UnlimitedRespawnTime > 0)
            {
                rewardList[2].SetActive(true);
                rewardTextList[2].text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_reticket_7days_tier4") + "\n<color=lime>(" + string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (packageModel.UnlimitedRespawnTime / 86400f).ToString()) + ")</color>";
            }

            if (packageModel.FigureBoosterTime > 0)
            {
                rewardList[3].SetActive(true);
                rewardTextList[3].text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.item_boost_figure_180") + "\n<color=lime>(" + string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (packageModel.FigureBoosterTime / 86400f).ToString()) + ")</color>";
            }
            if (packageModel.GoldBoosterTime > 0)
            {
                rewardList[4].SetActive(true);
                rewardTextList[4].text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.item_boost_gold_180") + "\n<color=lime>(" + string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (packageModel.GoldBoosterTime / 86400f).ToString()) + ")</color>";
            }
            if (packageModel.RemovingAdsTime > 0)
            {
                rewardList[5].SetActive(true);
                rewardTextList[5].text = LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_remove_ads_30days_tier3") + "\n<color=lime>(" + string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (packageModel.RemovingAdsTime / 86400f).ToString()) + ")</color>";
            }


        }

        // The price string is shown as passed, whether or not a catalog entry was found.
        priceText.text = price;
    }

    public void OnPurchaseButton()
    {
        // UpdateEntity must run first so packageId and the displayed name are set, and
        // FindObjectOfType needs a UIPopupShop in the scene.
        FindObjectOfType<UIPopupShop>().OnPurchaseSubscriptionPackage(packageId, itemNameText.text);
    }
}

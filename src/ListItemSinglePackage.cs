/*
 * Fills a shop package card and forwards its purchase. UpdateEntity stores the id, toggles the
 * special and new tags and picks a display name from the id. It then looks the id up in the
 * catalog's SandboxPackageList to fill the background, hero portrait, unlock line and gold amount.
 * OnPurchaseButton later sends that id and the displayed name to UIPopupShop.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Linq;

using SmartLocalization;

public class ListItemSinglePackage : MonoBehaviour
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
    private Image heroIcon;

    [SerializeField]
    private Text itemText;

    [SerializeField]
    private Image goldIcon;
    [SerializeField]
    private Text goldCountText;

    private string packageId;

    public void UpdateEntity(string id, bool isSpecial, bool isNew, bool isAvailable, string packageName, string price)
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

        // Names are chosen in order: specific ids map to fixed localization keys, some of which
        // insert packageName. Ids containing either collabo hero prefix use the id itself as the
        // key suffix, and anything else shows "PACK" plus packageName.
        if (id == "fps_first_purchase_tier1")
        {
            itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_03_first");
        }
        else if (id == "fps_heroes_pack_a_tier23" || id=="fps_heroes_pack_b_tier23")
        {
            itemNameText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_02_hero"), packageName);
        }
        else if (id == "fps_pack_a")
        {
            itemNameText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_05_limited"), packageName);
        }
        else if(id == "fps_collabo_heropack_1_tier6")
        {
            itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_07_sandbox");
        }else if(id == "fps_collabo_heropack_2_tier6")
        {
            itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_08_sandbox");
        }
        else if(id.Contains("fps_collabo_hero_") || id.Contains("fps_kollabo_hero_"))
        {
            itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Package." + id);
        }
        else
        {
            itemNameText.text = string.Format("PACK {0}", packageName);
        }

        PackageModel packageModel = ServerNetworkManager.Instance.CatalogInfo.SandboxPackageList.FirstOrDefault((PackageModel n) => { return n.Id == packageId; });

        // When no catalog entry matches, the background, portrait, unlock and gold texts keep
        // whatever a previous call set; only the name, tags and price change.
        if (packageModel != null)
        {
            if (packageModel.BackgroundImageSprites.Count > 0)
            {
                backgroundImage.sprite = packageModel.BackgroundImageSprites[0];
            }

            // Only the first unlock character is shown. The list must be non-empty, and that id
            // must be at least ten characters long for the portrait path.
            heroIcon.sprite = Resources.Load<Sprite>("portrait_" + packageModel.UnlockCharacterIdList[0].Substring(10));
            string unlockString = string.Format(LanguageManager.Instance.GetTextValue("UI.HeroInfo.unlock") + " {0}", LanguageManager.Instance.GetTextValue("Hero.Name.Last." + packageModel.UnlockCharacterIdList[0]));
            // Every opening parenthesis in the localized unlock line starts a green color tag and
            // every closing one ends it, so any parenthesized part renders green.
            unlockString = unlockString.Replace("(", "<color=#00FF00>(");
            unlockString = unlockString.Replace(")", ")</color>");

            itemText.text = unlockString;

            // The gold format adds thousands separators and at most one decimal: 12500 becomes
            // "12,500" and 1234.5 becomes "1,234.5".
            goldCountText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_gold"), string.Format("{0:#,###0.#}", packageModel.GoldReward));
        }

        priceText.text = price;
    }

    public void OnPurchaseButton()
    {
        FindObjectOfType<UIPopupShop>().OnPurchasePackage(packageId, itemNameText.text);
    }
}

/*
 * Builds one shop package entry. UpdateEntity sets the tags, value badge and localized name, and
 * looks the package up in the normal or sandbox catalog. It then rebuilds the reward entries under
 * one parent and adds one fewer plus icon under another. Finally it sets the price and, for a
 * positive expiry, starts a once-per-second countdown that reads the expireTime field and destroys
 * the entry when time runs out. OnPurchaseButton sends the stored packageId and the displayed
 * name, so UpdateEntity must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class ListItemNormalPackage : MonoBehaviour
{
    [SerializeField]
    Text itemNameText;
    [SerializeField]
    Text priceText;

    [SerializeField]
    Image backgroundImage;

    [SerializeField]
    GameObject itemTagSpecial;

    [SerializeField]
    GameObject itemTagNew;

    [SerializeField]
    Text packageValueText;

    [SerializeField]
    Text remainTimeText;

    [SerializeField, TitleAttribute("Package UI elements")]
    RectTransform normalPackageRewardlistParentTransform;

    [SerializeField]
    RectTransform plusIconListParentTransform;

    [SerializeField]
    Transform listItemNormalPackageRewardPrefab;

    [SerializeField]
    Transform listItemPlusIconPrefab;

    /// <summary>
    /// Generic icons by index: 0 for gems, 1 for gold and the gold booster, 2 for the figure
    /// booster.
    /// </summary>
    [SerializeField]
    List<Sprite> itemIconList;

    /// <summary>
    /// Stored by UpdateEntity for the catalog lookup and for the purchase call.
    /// </summary>
    string packageId;
    /// <summary>
    /// Expiry in seconds since the Unix epoch, since the countdown compares it with seconds elapsed
    /// since the epoch.
    /// </summary>
    double expireTime;

    /// <summary>
    /// Makes the countdown text visible and starts the coroutine that refreshes it.
    /// </summary>
    void StartUpdateTime()
    {
        remainTimeText.gameObject.SetActive(true);

        StartCoroutine(UpdateTimeCoroutine());
    }

    IEnumerator UpdateTimeCoroutine()
    {
        while (true)
        {
            // Time elapsed since the Unix epoch, with both the current time and the epoch passed
            // through ToLocalTime before subtracting.
            TimeSpan utc0 = DateTime.Now.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            // Remaining whole seconds; the cast truncates toward zero.
            int seconds = (int)(expireTime - utc0.TotalSeconds);

            if (seconds > 0)
            {

                // Splits the remainder into hours, minutes and seconds: 3725 gives 1, 2 and 5,
                // shown as 01, 02 and 05. Hours are not folded into days, so 30 hours shows as 30.
                int hour = seconds / 3600;
                seconds -= hour * 3600;

                int minute = seconds / 60;
                seconds -= minute * 60;

                int second = seconds;
                seconds -= second;

                string hourStr = hour.ToString();
                string minuteStr = minute.ToString();
                string secondStr = second.ToString();

                if (hour < 10)
                {
                    hourStr = "0" + hour.ToString();
                }

                if (minute < 10)
                {
                    minuteStr = "0" + minute.ToString();
                }

                if (second < 10)
                {
                    secondStr = "0" + second.ToString();
                }

                // The localized template takes hours, minutes and seconds as arguments 0, 1 and 2.
                remainTimeText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_remain_time"), hourStr, minuteStr, secondStr);
            }
            else
            {
                // Once expired, shows a dash and removes the entry; Destroy takes effect at the
                // end of the frame, and StopAllCoroutines ends this loop.
                remainTimeText.text = "-";

                Destroy(gameObject);
                StopAllCoroutines();
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Sets up the entry from shop data; isSandBoxPack selects which catalog list is searched for
    /// id.
    /// </summary>
    public void UpdateEntity(string id, bool isSpecial, bool isNew, bool isAvailable, string packageName, string price, float packageValue, double expireTime, bool isSandBoxPack = false)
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

        // The value badge appears only for a positive value, inserted into its localized template.
        if (packageValue > 0f)
        {
            packageValueText.gameObject.SetActive(true);
            packageValueText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_value"), packageValue.ToString());
        }
        else
        {
            packageValueText.gameObject.SetActive(false);
        }

        // Display name: a few exact ids get fixed localized names, some filled in with
        // packageName. Ids containing either collaboration hero prefix use a key built from the id
        // itself, and anything else shows "PACK" followed by packageName.
        if (id == "fps_first_purchase_tier1")
        {
            itemNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_03_first");
        }
        else if (id == "fps_heroes_pack_a_tier23" || id == "fps_heroes_pack_b_tier23")
        {
            itemNameText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_02_hero"), packageName);
        }
        else if(id == "fps_pack_a")
        {
            itemNameText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_05_limited"), packageName);
        }
        else if(id == "fps_collabo_heropack_1_tier6")
        {
            itemNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_07_sandbox");
        }
        else if(id == "fps_collabo_heropack_2_tier6")
        {
            itemNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.package_08_sandbox");
        }
        else if(id.Contains("fps_collabo_hero_") || id.Contains("fps_kollabo_hero_"))
        {
            itemNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package." + id);
        }
        else
        {
            itemNameText.text = string.Format("PACK {0}", packageName);
        }

        PackageModel packageInfo;

        if (isSandBoxPack)
        {
            packageInfo = ServerNetworkManager.Instance.CatalogInfo.SandboxPackageList.FirstOrDefault(n => n.Id == packageId);
        }
        else
        {
            packageInfo = ServerNetworkManager.Instance.CatalogInfo.NormalPackageList.FirstOrDefault(n => n.Id == packageId);
        }

        // Removes reward entries left from an earlier call so they do not pile up when the entry
        // is reused.
        ListItemNormalPackageReward[] listItemNormalPackageRewards = normalPackageRewardlistParentTransform.GetComponentsInChildren<ListItemNormalPackageReward>();

        foreach (var package in listItemNormalPackageRewards)
        {
            Destroy(package.gameObject);
        }

        // If the id is in neither catalog list, no rewards or plus icons are built and only the
        // texts set above and below remain.
        if (packageInfo != null)
        {
            // Only the first background sprite is used, and only when the list has one.
            if (packageInfo.BackgroundImageSprites.Count > 0)
            {
                backgroundImage.sprite = packageInfo.BackgroundImageSprites[0];
            }

            // Counts every reward entry created below so the plus icons can be sized to fit
            // between them.
            int count = 0;


            // Character unlocks come first. The portrait sprite name is "portrait_" plus the id
            // after its first ten characters, so ids need at least ten characters.
            foreach (var unlockCharacterId in packageInfo.UnlockCharacterIdList)
            {
                count++;

                Transform listItemNormalPackageReward = Instantiate(listItemNormalPackageRewardPrefab);
                var listItemNormalPackageRewardScript = listItemNormalPackageReward.GetComponent<ListItemNormalPackageReward>();
                listItemNormalPackageRewardScript.UpdateEntity(Resources.Load<Sprite>("portrait_" + unlockCharacterId.Substring(10)), string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.HeroInfo.unlock") + " {0}", SmartLocalization.LanguageManager.Instance.GetTextValue("Hero.Name.Last." + unlockCharacterId)), true, false, false, false);
                listItemNormalPackageReward.SetParent(normalPackageRewardlistParentTransform, false);
            }

            // Figure rewards show the count and the hero's localized last name, keyed by the full
            // reward id, with the same ten-character cut for the sprite.
            foreach (var debrisReward in packageInfo.DebrisRewards)
            {
                count++;

                Transform listItemNormalPackageReward = Instantiate(listItemNormalPackageRewardPrefab);
                var listItemNormalPackageRewardScript = listItemNormalPackageReward.GetComponent<ListItemNormalPackageReward>();
                listItemNormalPackageRewardScript.UpdateEntity(Resources.Load<Sprite>("figure_" + debrisReward.Id.Substring(10)), string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_normal_figures"), debrisReward.Count, SmartLocalization.LanguageManager.Instance.GetTextValue("Hero.Name.Last." + debrisReward.Id)), true, false, false, false);
                listItemNormalPackageReward.SetParent(normalPackageRewardlistParentTransform, false);
            }

            if (packageInfo.GemReward > 0)
            {
                count++;

                Transform listItemNormalPackageReward = Instantiate(listItemNormalPackageRewardPrefab);
                var listItemNormalPackageRewardScript = listItemNormalPackageReward.GetComponent<ListItemNormalPackageReward>();
                // "{0:#,###0.#}" adds group separators and at most one decimal, so 1234567 becomes
                // "1,234,567" in a culture using commas.
                listItemNormalPackageRewardScript.UpdateEntity(itemIconList[0], string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_gem"), string.Format("{0:#,###0.#}", packageInfo.GemReward)), false, false, false, false);
                listItemNormalPackageReward.SetParent(normalPackageRewardlistParentTransform, false);
            }

            if (packageInfo.GoldReward > 0)
            {
                count++;

                Transform listItemNormalPackageReward = Instantiate(listItemNormalPackageRewardPrefab);
                var listItemNormalPackageRewardScript = listItemNormalPackageReward.GetComponent<ListItemNormalPackageReward>();
                listItemNormalPackageRewardScript.UpdateEntity(itemIconList[1], string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_gold"), string.Format("{0:#,###0.#}", packageInfo.GoldReward)), false, false, false, false);
                listItemNormalPackageReward.SetParent(normalPackageRewardlistParentTransform, false);
            }

            if (packageInfo.GoldBoosterReward > 0)
            {
                count++;

                Transform listItemNormalPackageReward = Instantiate(listItemNormalPackageRewardPrefab);
                var listItemNormalPackageRewardScript = listItemNormalPackageReward.GetComponent<ListItemNormalPackageReward>();
                // Boosters reuse the gold and figure icons with the 2x marker turned on.
                listItemNormalPackageRewardScript.UpdateEntity(itemIconList[1], string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_gold_booster"), packageInfo.GoldBoosterReward), false, true, false, false);
                listItemNormalPackageReward.SetParent(normalPackageRewardlistParentTransform, false);
            }

            if (packageInfo.FigureBoosterReward > 0)
            {
                count++;

                Transform listItemNormalPackageReward = Instantiate(listItemNormalPackageRewardPrefab);
                var listItemNormalPackageRewardScript = listItemNormalPackageReward.GetComponent<ListItemNormalPackageReward>();
                listItemNormalPackageRewardScript.UpdateEntity(itemIconList[2], string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Package.info_figure_booster"), packageInfo.FigureBoosterReward), false, true, false, false);
                listItemNormalPackageReward.SetParent(normalPackageRewardlistParentTransform, false);
            }

            // One plus icon per gap between rewards: 4 rewards give 3 icons, and 0 or 1 reward
            // gives none.
            for (int i = 0; i < count - 1; i++)
            {
                Transform listItemPlusIcon = Instantiate(listItemPlusIconPrefab);
                listItemPlusIcon.SetParent(plusIconListParentTransform, false);
            }
        }

        priceText.text = price;

        // A zero or negative expiry means no time limit, so the countdown text is hidden.
        if(expireTime > 0)
        {
            this.expireTime = expireTime;
            StartUpdateTime();
        }
        else
        {
            remainTimeText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the first UIPopupShop found in the scene and passes the name exactly as it is
    /// displayed.
    /// </summary>
    public void OnPurchaseButton()
    {
        FindObjectOfType<UIPopupShop>().OnPurchasePackage(packageId, itemNameText.text);
    }
}

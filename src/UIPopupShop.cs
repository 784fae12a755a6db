/*
 * Runs the shop popup. Opening it at a given tab closes other open popups, fills in the localized
 * titles and rebuilds the product lists from the server catalog and the user inventory. Refresh
 * destroys and re-creates list-item prefabs for packages, boosters, gems, gold and sandbox
 * packages, filtering them by availability, past purchases and sale end time. The figure tab is
 * rebuilt only while it is the current tab. A one-second countdown coroutine asks the server for a
 * new figure shop when its time runs out, and that request calls back into RefreshFigureTap.
 * Purchase buttons forward to OutgameController, and currentTabId must be set before Refresh runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;
using Debug = UnityEngine.Debug;
using SmartLocalization;
using ExitGames.Client.Photon;

public class UIPopupShop : UIPopup
{
    /// <summary>
    /// Tab switcher driven by tab index. OpenWithValues and OnTapButtonClicked both pass it the
    /// same id they store in currentTabId.
    /// </summary>
    [SerializeField]
    UITab uiTab;
    [SerializeField]
    Image gachaAlert;

    [SerializeField]
    private RectTransform packageListParentTransform;
    [SerializeField]
    private Transform listItemNormalPackagePrefab;
    [SerializeField]
    private Transform listItemVIPPackagePrefab;
    [SerializeField]
    private Transform listItemSubscriptionPackagePrefab;
    [SerializeField]
    private Transform listItemSinglePackagePrefab;
    [SerializeField]
    private RectTransform packageSandboxListParentTransform;
    [SerializeField]
    private RectTransform figureListParentTransform;
    [SerializeField]
    private Transform listItemFigurePrefab;
    [SerializeField]
    private RectTransform boosterListParentTransform;
    [SerializeField]
    private Transform listItemBoosterPrefab;
    [SerializeField]
    private Text adsLeftTimeText;
    [SerializeField]
    private Text unlimitedRespawnText;
    [SerializeField]
    private Text respawnTicketText;
    [SerializeField]
    private Text figure2xText;
    [SerializeField]
    private Text gold2xText;
    
    [SerializeField]
    private RectTransform gemListParentTransform;
    [SerializeField]
    private Transform listItemGemPrefab;

    [SerializeField]
    private RectTransform goldListParentTransform;
    [SerializeField]
    private Transform listItemGoldPrefab;

	[SerializeField]
	private ScrollRect packageRect;
	[SerializeField]
	private ScrollRect gachaRect;
	[SerializeField]
	private ScrollRect gemRect;
	[SerializeField]
	private ScrollRect goldRect;
	[SerializeField]
	private ScrollRect sandboxRect;

    [SerializeField]
    private RectTransform vipOverlay;
    [SerializeField]
	private Text vipOverlayText;

    [SerializeField]
    private RectTransform tapButtonGroup;

    [SerializeField]
	private Text titleText;
    /// <summary>
    /// Indexed 0 to 4 in OpenWithValues, so the list needs at least five entries in the inspector.
    /// </summary>
    [SerializeField]
    private List<Text> tapTitleText;
    /// <summary>
    /// Index 0 is shared by the package and booster sections, index 1 belongs to gems and index 2
    /// to the sandbox list. Refresh needs at least three entries.
    /// </summary>
    [SerializeField]
    private List<Text> noItemTextList;
    [SerializeField]
    private Text remainFigureRefreshTimeText;

    /// <summary>
    /// Tab index last chosen. Refresh rebuilds the figure list only when this is 1, and
    /// UpdateTimeCoroutine does its work only when it is 1. Value 2 is the tab that gets the VIP
    /// overlay.
    /// </summary>
    private int currentTabId;

    /// <summary>
    /// Handle to the running UpdateTimeCoroutine. It is kept so RefreshFigureTap can stop the old
    /// loop before it starts a new one.
    /// </summary>
    private Coroutine updateTimeCoroutine;

    /// <summary>
    /// The plain Open is replaced by a warning, so the popup only really opens through
    /// OpenWithValues, which calls base.Open itself.
    /// </summary>
    public override void Open()
    {
        Debug.LogWarning("UIPopupShop shouldn't be open without parameters");
    }

    /// <summary>
    /// Opens the shop on tabID. Other popups are closed first, the labels and tab bar are set up,
    /// and then Refresh builds every list.
    /// </summary>
    public void OpenWithValues(int tabID)
    {
        base.Open();

        // Each check needs the popup to exist and be active before Close is called.
        // FindObjectOfType returns null when no active instance exists.
        if (FindObjectOfType<UIPopupCharacterInfo>() != null && FindObjectOfType<UIPopupCharacterInfo>().gameObject.GetActive())
        {
            FindObjectOfType<UIPopupCharacterInfo>().Close();
        }

        if (FindObjectOfType<UIPopupMailBox>() != null && FindObjectOfType<UIPopupMailBox>().gameObject.GetActive())
		{
			FindObjectOfType<UIPopupMailBox>().Close();
		}

        if (FindObjectOfType<UIPopupOption>() != null && FindObjectOfType<UIPopupOption>().gameObject.GetActive())
		{
			FindObjectOfType<UIPopupOption>().Close();
		}

        if (FindObjectOfType<UIPopupRanking>() != null && FindObjectOfType<UIPopupRanking>().gameObject.GetActive())
        {
            FindObjectOfType<UIPopupRanking>().Close();
        }

        if (FindObjectOfType<UIPopupNotice>() != null && FindObjectOfType<UIPopupNotice>().gameObject.GetActive())
        {
            FindObjectOfType<UIPopupNotice>().Close();
        }
        
		titleText.text = LanguageManager.Instance.GetTextValue("UI.Shop.title");
		tapTitleText[0].text = LanguageManager.Instance.GetTextValue("UI.Shop.tab_package");
		tapTitleText[1].text = LanguageManager.Instance.GetTextValue("UI.Shop.tab_figure");
		tapTitleText[2].text = LanguageManager.Instance.GetTextValue("UI.Shop.tab_item");
		tapTitleText[3].text = LanguageManager.Instance.GetTextValue("UI.Shop.tab_gem");
		tapTitleText[4].text = LanguageManager.Instance.GetTextValue("UI.Shop.tab_gold");
		
		vipOverlayText.text = LanguageManager.Instance.GetTextValue("UI.Message.already_vip");
		
		// Spreads the tab buttons over six grid cells. For example, a 1000-unit-wide group gives
		// (1000 - 50 - 70) / 6 ≈ 146.7 units per cell, each 150 high.
		float width = ((tapButtonGroup.rect.width - 50 - 70) / 6);
		tapButtonGroup.GetComponent<GridLayoutGroup>().cellSize = new Vector2(width, 150);

        // Stored before Refresh because Refresh reads it to decide whether to rebuild the figure
        // tab.
        this.currentTabId = tabID;
        this.uiTab.OnTabButton(tabID);

        // The overlay covers tab 2 for players who already own the VIP pass. Its text was set to
        // the already-VIP message above.
        if (tabID == 2 && ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            this.vipOverlay.gameObject.SetActive(true);
        }
        else
        {
            this.vipOverlay.gameObject.SetActive(false);
        }

        this.Refresh();
    }

    /// <summary>
    /// Handler for the tab buttons. It repeats the tab and overlay steps of OpenWithValues and then
    /// runs a full Refresh, so every tab change rebuilds every list.
    /// </summary>
    public void OnTapButtonClicked(int tabID)
    {
        this.currentTabId = tabID;
        this.uiTab.OnTabButton(tabID);

        if (tabID == 2 && ServerNetworkManager.Instance.IsVIPPassOwned)
        {
            this.vipOverlay.gameObject.SetActive(true);
        }
        else
        {
            this.vipOverlay.gameObject.SetActive(false);
        }

        this.Refresh();
    }

	/// <summary>
	/// Scrolls each list back to its left edge and turns horizontal scrolling on.
	/// </summary>
	protected override void OnOpen()
	{
		this.gachaRect.horizontalNormalizedPosition = 0;
		this.gemRect.horizontalNormalizedPosition = 0;
		this.packageRect.horizontalNormalizedPosition = 0;
		this.goldRect.horizontalNormalizedPosition = 0;
		this.sandboxRect.horizontalNormalizedPosition = 0;
        
		this.gachaRect.horizontal = true;
		this.gemRect.horizontal = true;
		this.packageRect.horizontal = true;
		this.goldRect.horizontal = true;
		this.sandboxRect.horizontal = true;
	}

	/// <summary>
	/// Turns a seconds count into one coarse localized label, not a clock. Callers pass whole
	/// seconds. Negative input returns "00:00", and RefreshBoosterTime tests for that exact string
	/// to grey the text out.
	/// </summary>
	private string ConvertToTimeFormat(float timeCal)
    {
        if (timeCal < 0)
        {
            return "00:00";
        }

        int hoursLeft = 0;
        int minutesLeft = 0;
        int secondsLeft = 0;
		
        hoursLeft = Mathf.FloorToInt(timeCal / 3600);

        // With 5 hours or fewer, minutes are counted from the full total, not from the hours
        // remainder. 7200 seconds gives hoursLeft 2 and minutesLeft 120, so the result is the
        // minutes label with 120.
        if (hoursLeft <= 5)
        {
            minutesLeft = Mathf.FloorToInt(timeCal / 60);
            timeCal -= (minutesLeft * 60);
            secondsLeft = Mathf.FloorToInt(timeCal);
            timeCal -= (secondsLeft);
        }
        else
        {
            // Above 5 hours the hours are taken out first. 30000 seconds gives 8 hours and 1200
            // leftover seconds, or 20 minutes, and the hours label shows 8.
            timeCal -= (hoursLeft * 3600);
            minutesLeft = Mathf.FloorToInt(timeCal / 60);
            timeCal -= (minutesLeft * 60);
            secondsLeft = Mathf.FloorToInt(timeCal);
            timeCal -= (secondsLeft);
        }

        // One day or more wins over everything else. 100000 seconds is 27 hours, and 27 / 24 = 1,
        // so the days label with 1 is returned.
        if ((hoursLeft / 24) > 0)
        {
			return string.Format(LanguageManager.Instance.GetTextValue("UI.Time.days"), (hoursLeft / 24).ToString());
        }
        else if (hoursLeft > 5)
        {
			return string.Format(LanguageManager.Instance.GetTextValue("UI.Time.hours"), hoursLeft.ToString());
        }
        else if(minutesLeft > 0)
        {
			return string.Format(LanguageManager.Instance.GetTextValue("UI.Time.mins"), minutesLeft.ToString());
        }
        else if (secondsLeft > 0)
        {
            return LanguageManager.Instance.GetTextValue("UI.Time.end_soon");
        }

        return "00:00";
    }

    /// <summary>
    /// Rebuilds every shop list, section by section, in the order packages, boosters, gems, gold,
    /// sandbox. Each section destroys its old items first. Destroy is deferred to the end of the
    /// frame, and GetComponentsInChildren returns an array, so removing items inside these loops
    /// does not upset the iteration.
    /// </summary>
    public override void Refresh()
    {
        if (currentTabId == 1)
        {
            RefreshFigureTap();
        }

        foreach (ListItemNormalPackage oldPackage in this.packageListParentTransform.GetComponentsInChildren<ListItemNormalPackage>())
        {
            Destroy(oldPackage.gameObject);
        }

        foreach (ListItemVIPPackage oldVIPPackage in this.packageListParentTransform.GetComponentsInChildren<ListItemVIPPackage>())
        {
            Destroy(oldVIPPackage.gameObject);
        }

        foreach (ListItemSubscriptionPackage oldSubscriptionPackage in this.packageListParentTransform.GetComponentsInChildren<ListItemSubscriptionPackage>())
        {
            Destroy(oldSubscriptionPackage.gameObject);
        }

        // Package items are built only once PurchaseManager reports it is set up. Otherwise the
        // section is left empty and shows the no-item message.
        if (PurchaseManager.Instance.IsInited == true)
        {
	        foreach (PackageModel vipPackage in ServerNetworkManager.Instance.CatalogInfo.VIPPackageList)
	        {
	            if (vipPackage.IsAvailable == false)
	            {
	                continue;
	            }

				Transform item = Instantiate(this.listItemVIPPackagePrefab);
				item.GetComponent<ListItemVIPPackage>().UpdateEntity(vipPackage.Id, vipPackage.IsSpecial, vipPackage.IsNew, vipPackage.IsAvailable, vipPackage.Price, vipPackage.PackageValue);
				item.SetParent(this.packageListParentTransform, false);
	        }

	        foreach (SubscriptionPackageModel subscriptionPackage in ServerNetworkManager.Instance.CatalogInfo.SubscriptionPackageList)
	        {
	            if (subscriptionPackage.IsAvailable == false)
	            {
	                continue;
	            }

                // Only these two subscription ids are ever shown, each hidden once its pass is
                // owned. Subscriptions with any other id are skipped without a branch.
                if (subscriptionPackage.Id == "fps_premium_pass_tier25")
                {
                    if (ServerNetworkManager.Instance.IsPremiumPassOwned == true)
                    {
                        continue;
                    }

                    Transform item = Instantiate(this.listItemSubscriptionPackagePrefab);
                    item.GetComponent<ListItemSubscriptionPackage>().UpdateEntity(subscriptionPackage.Id, subscriptionPackage.IsSpecial, subscriptionPackage.IsNew, subscriptionPackage.IsAvailable, subscriptionPackage.PackageName, subscriptionPackage.Price, subscriptionPackage.PackageValue);
                    item.SetParent(this.packageListParentTransform, false);
                }
                else if(subscriptionPackage.Id == "fps_basic_pass_tier5")
                {
                    if (ServerNetworkManager.Instance.IsBasicPassOwned == true)
                    {
                        continue;
                    }

                    Transform item = Instantiate(this.listItemSubscriptionPackagePrefab);
                    item.GetComponent<ListItemSubscriptionPackage>().UpdateEntity(subscriptionPackage.Id, subscriptionPackage.IsSpecial, subscriptionPackage.IsNew, subscriptionPackage.IsAvailable, subscriptionPackage.PackageName, subscriptionPackage.Price, subscriptionPackage.PackageValue);
                    item.SetParent(this.packageListParentTransform, false);
                }
	        }
        
	        foreach (PackageModel normalPackage in ServerNetworkManager.Instance.CatalogInfo.NormalPackageList)
	        {
	            if (normalPackage.IsAvailable == false)
	            {
	                continue;
	            }

	            // Normal packages drop out for good once their id is in the user's purchased list.
	            if (ServerNetworkManager.Instance.UserInventory.PurchasedNormalPackageList.Exists(n => n == normalPackage.Id))
	            {
	                continue;
	            }

	            if (normalPackage.IsLimitedTimePackage == false)
	            {
	                Transform item = Instantiate(this.listItemNormalPackagePrefab);
	                item.GetComponent<ListItemNormalPackage>().UpdateEntity(normalPackage.Id, normalPackage.IsSpecial, normalPackage.IsNew, normalPackage.IsAvailable, normalPackage.PackageName, normalPackage.Price, normalPackage.PackageValue, 0, false);
					item.SetParent(this.packageListParentTransform, false);
	            }
	            else
	            {
	                // Local now minus the epoch turned to local time gives Unix seconds.
	                // SaleEndTime is subtracted as a value on that same scale. A limited package
	                // shows only while its end is still ahead, and the end time is passed to the
	                // item, where non-limited ones pass 0.
	                DateTime startDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
	                TimeSpan span = DateTime.Now.ToLocalTime() - startDateTime.ToLocalTime();
	                int timeCal = (int)((normalPackage.SaleEndTime) - span.TotalSeconds);
	                
	                if (timeCal > 0)
	                {
	                    Transform item = Instantiate(this.listItemNormalPackagePrefab);
	                    item.GetComponent<ListItemNormalPackage>().UpdateEntity(normalPackage.Id, normalPackage.IsSpecial, normalPackage.IsNew, normalPackage.IsAvailable, normalPackage.PackageName, normalPackage.Price, normalPackage.PackageValue, normalPackage.SaleEndTime, false);
						item.SetParent(this.packageListParentTransform, false);
	                }
	            }
	        }
	        
	        // Index 0 is set again by the booster section below, so the booster result decides
	        // what this message finally shows.
	        this.noItemTextList[0].gameObject.SetActive(false);
		}
		else
		{
			this.noItemTextList[0].gameObject.SetActive(true);
			this.noItemTextList[0].text = LanguageManager.Instance.GetTextValue("UI.Message.no_item_avail");
		}

		foreach (ListItemBooster oldBooster in this.boosterListParentTransform.GetComponentsInChildren<ListItemBooster>())
        {
            Destroy(oldBooster.gameObject);
        }
        
        if (PurchaseManager.Instance.IsInited == true)
        {
	        foreach (GoodsModel goods in ServerNetworkManager.Instance.CatalogInfo.GoodsList)
	        {
	            // Boosters are the goods whose ItemCode is "booster". The price string is passed
	            // through unchanged with its PriceType.
	            if (goods.ItemCode != "booster")
	            {
	                continue;
	            }
	
				string price = goods.Price;
				
				Transform item = Instantiate(this.listItemBoosterPrefab);
				item.GetComponent<ListItemBooster>().UpdateEntity(goods.Id, goods.GivingAmount, goods.PriceType, price);
				item.SetParent(this.boosterListParentTransform, false);
	        }
	        
	        this.noItemTextList[0].gameObject.SetActive(false);
		}
		else
		{
			this.noItemTextList[0].gameObject.SetActive(true);
			this.noItemTextList[0].text = LanguageManager.Instance.GetTextValue("UI.Message.no_item_avail");
		}

        // The booster timers and ticket count come from the inventory and are refreshed on every
        // Refresh, no matter which tab is shown.
        this.RefreshBoosterTime();
        
        foreach (ListItemGem oldGem in this.gemListParentTransform.GetComponentsInChildren<ListItemGem>())
        {
            Destroy(oldGem.gameObject);
        }

        if (PurchaseManager.Instance.IsInited == true)
        {
	        foreach (GoodsModel goods in ServerNetworkManager.Instance.CatalogInfo.GoodsList)
	        {
	            if (goods.ItemCode != "gem")
	            {
	                continue;
	            }

				// The free gem item is hidden only on iPhone builds whose app version equals the
				// catalog's ReviewVersion. System.Version throws on a string it cannot parse, and
				// that would stop the rest of Refresh.
				if (goods.Id == "fps_gem_free_tier1")
				{
					Version reviewVersion = new Version(ServerNetworkManager.Instance.CatalogInfo.ReviewVersion);
					Version currentVersion = new Version(Application.version);

					if (reviewVersion == currentVersion)
					{
						if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							continue;
						}
					}

					Transform item = Instantiate(this.listItemGemPrefab);
					item.GetComponent<ListItemGem>().UpdateEntity(goods.Id, goods.GivingAmount, goods.PriceType, goods.Price);
					item.SetParent(this.gemListParentTransform, false);
				}
				else
				{
					Transform item = Instantiate(this.listItemGemPrefab);
					item.GetComponent<ListItemGem>().UpdateEntity(goods.Id, goods.GivingAmount, goods.PriceType, goods.Price);
					item.SetParent(this.gemListParentTransform, false);
				}
	        }
	        
	        this.noItemTextList[1].gameObject.SetActive(false);
		}
		else
		{
			this.noItemTextList[1].gameObject.SetActive(true);
			this.noItemTextList[1].text = LanguageManager.Instance.GetTextValue("UI.Message.no_item_avail");
		}

        foreach (ListItemGold oldGold in this.goldListParentTransform.GetComponentsInChildren<ListItemGold>())
        {
            Destroy(oldGold.gameObject);
        }
        
        // Unlike the other sections, gold is built from the catalog without checking
        // PurchaseManager, and it has no no-item message.
        foreach (GoodsModel goods in ServerNetworkManager.Instance.CatalogInfo.GoodsList)
        {
            if (goods.ItemCode != "gold")
            {
                continue;
            }
            
			Transform item = Instantiate(this.listItemGoldPrefab);
			item.GetComponent<ListItemGold>().UpdateEntity(goods.Id, goods.GivingAmount, goods.PriceType, goods.Price);
			item.SetParent(this.goldListParentTransform, false);
        }

        foreach (ListItemSinglePackage oldSinglePackage in this.packageSandboxListParentTransform.GetComponentsInChildren<ListItemSinglePackage>())
        {
            Destroy(oldSinglePackage.gameObject);
        }

        foreach (ListItemNormalPackage oldNormalPackage in this.packageSandboxListParentTransform.GetComponentsInChildren<ListItemNormalPackage>())
        {
            Destroy(oldNormalPackage.gameObject);
        }

        // Set by every sandbox item added, not only the single-package kind. If it stays false,
        // the no-item message shows even after the IsInited branch hid it.
        bool isExistSinglePackage = false;

        if (PurchaseManager.Instance.IsInited == true)
        {
			foreach (PackageModel vipPackage in ServerNetworkManager.Instance.CatalogInfo.SandboxPackageList)
			{
				if (vipPackage.IsAvailable == false)
				{
					continue;
				}

				if (ServerNetworkManager.Instance.UserInventory.PurchasedNormalPackageList.Exists(n => n == vipPackage.Id))
				{
					continue;
				}

				// Ids containing either prefix become single-package items. Three listed tier2
				// singles are hidden once the hero pack bundle has been bought.
				if (vipPackage.Id.Contains("fps_collabo_hero_") || vipPackage.Id.Contains("fps_kollabo_hero_"))
				{
                    if (vipPackage.Id == "fps_kollabo_hero_1_tier2" || vipPackage.Id == "fps_kollabo_hero_2_tier2" || vipPackage.Id == "fps_collabo_hero_3_tier2")
                    {
                        if (ServerNetworkManager.Instance.UserInventory.PurchasedNormalPackageList.Exists(n => n == "fps_collabo_heropack_1_tier6"))
                        {
                            continue;
                        }
                    }

					Transform item = Instantiate(this.listItemSinglePackagePrefab);
					item.GetComponent<ListItemSinglePackage>().UpdateEntity(vipPackage.Id, vipPackage.IsSpecial, vipPackage.IsNew, vipPackage.IsAvailable, vipPackage.PackageName, vipPackage.Price);
					item.SetParent(this.packageSandboxListParentTransform, false);
					isExistSinglePackage = true;
				}
                else if (vipPackage.Id == "fps_collabo_heropack_1_tier6")
                {
                    if (ServerNetworkManager.Instance.UserInventory.PurchasedNormalPackageList.Exists(n => n == "fps_kollabo_hero_1_tier2"))
                    {
                        continue;
                    }

                    if (ServerNetworkManager.Instance.UserInventory.PurchasedNormalPackageList.Exists(n => n == "fps_kollabo_hero_2_tier2"))
                    {
                        continue;
                    }

                    if (ServerNetworkManager.Instance.UserInventory.PurchasedNormalPackageList.Exists(n => n == "fps_collabo_hero_3_tier2"))
                    {
                        continue;
                    }

                    Transform item = Instantiate(this.listItemNormalPackagePrefab);
					// Sandbox normal packages pass true as the last argument and 0 as the end
					// time. The main package list passes false.
					item.GetComponent<ListItemNormalPackage>().UpdateEntity(vipPackage.Id, vipPackage.IsSpecial, vipPackage.IsNew, vipPackage.IsAvailable, vipPackage.PackageName, vipPackage.Price, vipPackage.PackageValue, 0, true);
					item.SetParent(this.packageSandboxListParentTransform, false);
					isExistSinglePackage = true;
                }
				else
				{
					Transform item = Instantiate(this.listItemNormalPackagePrefab);
					item.GetComponent<ListItemNormalPackage>().UpdateEntity(vipPackage.Id, vipPackage.IsSpecial, vipPackage.IsNew, vipPackage.IsAvailable, vipPackage.PackageName, vipPackage.Price, vipPackage.PackageValue, 0, true);
					item.SetParent(this.packageSandboxListParentTransform, false);
					isExistSinglePackage = true;
				}
			}

			this.noItemTextList[2].gameObject.SetActive(false);
		}    
		else
		{
			this.noItemTextList[2].gameObject.SetActive(true);
			this.noItemTextList[2].text = LanguageManager.Instance.GetTextValue("UI.Message.no_item_avail");
		}

		if (isExistSinglePackage == false)
		{
			this.noItemTextList[2].gameObject.SetActive(true);
			this.noItemTextList[2].text = LanguageManager.Instance.GetTextValue("UI.Message.no_item_avail");
		}
    }

    /// <summary>
    /// Fills the booster tab's status texts. Each timer is the inventory end time minus current
    /// Unix seconds, formatted by ConvertToTimeFormat, shown grey when the result is "00:00" and
    /// green otherwise.
    /// </summary>
    private void RefreshBoosterTime()
    {
        DateTime startDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        TimeSpan span = DateTime.Now.ToLocalTime() - startDateTime.ToLocalTime();

        this.respawnTicketText.text = " x " + ServerNetworkManager.Instance.UserInventory.RespawnTicket.ToString();

        // Grey when no respawn tickets are left, green when there is at least one.
        if (ServerNetworkManager.Instance.UserInventory.RespawnTicket == 0)
        {
            this.respawnTicketText.color = new Color(0.4f, 0.4f, 0.4f, 1f);
        }
        else
        { 
            this.respawnTicketText.color = new Color(0f, 1f, 0f, 1f);
        }

        int adsSecondLeft = (int)((ServerNetworkManager.Instance.UserInventory.RemoveAdsEndTime) - span.TotalSeconds);
        this.adsLeftTimeText.text = this.ConvertToTimeFormat(adsSecondLeft);

        // Colour is chosen from the formatted text, so every expired, zero or under-one-second
        // timer shows grey.
        if (this.adsLeftTimeText.text == "00:00")
        {
            this.adsLeftTimeText.color = new Color(0.4f, 0.4f, 0.4f, 1f);
        }
        else
        {
            this.adsLeftTimeText.color = new Color(0f, 1f, 0f, 1f);
        }

        int unlimitedolTimeCal = (int)((ServerNetworkManager.Instance.UserInventory.InfiniteRespawnEndTime) - span.TotalSeconds);
        this.unlimitedRespawnText.text = this.ConvertToTimeFormat(unlimitedolTimeCal);

        if (this.unlimitedRespawnText.text == "00:00")
        {
            this.unlimitedRespawnText.color = new Color(0.4f, 0.4f, 0.4f, 1f);
        }
        else
        {
            this.unlimitedRespawnText.color = new Color(0f, 1f, 0f, 1f);
        }

        int x2FigureTimeCal = (int)((ServerNetworkManager.Instance.UserInventory.FigureBoosterEndTime) - span.TotalSeconds);
        this.figure2xText.text = this.ConvertToTimeFormat(x2FigureTimeCal);

        if (this.figure2xText.text == "00:00")
        {
            this.figure2xText.color = new Color(0.4f, 0.4f, 0.4f, 1f);
        }
        else
        {
            this.figure2xText.color = new Color(0f, 1f, 0f, 1f);
        }

        int x2GoldTimeCal = (int)((ServerNetworkManager.Instance.UserInventory.GoldBoosterEndTime) - span.TotalSeconds);
        this.gold2xText.text = this.ConvertToTimeFormat(x2GoldTimeCal);

        if (this.gold2xText.text == "00:00")
        {
            this.gold2xText.color = new Color(0.4f, 0.4f, 0.4f, 1f);
        }
        else
        {
            this.gold2xText.color = new Color(0f, 1f, 0f, 1f);
        }
    }

    /// <summary>
    /// Ticks once a second for as long as the popup's object is active. It does work only on the
    /// figure tab. The loop never exits, and every RefreshFigureTap call replaces the running copy.
    /// </summary>
    private IEnumerator UpdateTimeCoroutine()
    {
        while (true)
        {
            // The null check keeps the loop running before the inventory is loaded. It simply
            // tries again on the next tick.
            if (currentTabId == 1 && ServerNetworkManager.Instance.UserInventory != null)
            {
                DateTime startDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                TimeSpan span = DateTime.Now.ToLocalTime() - startDateTime.ToLocalTime();

                int timeCal = (int)((ServerNetworkManager.Instance.UserInventory.NextRefreshFigureShopTime) - span.TotalSeconds);

                if (timeCal > 0)
                {
                    // Plain HH:MM:SS with zero padding and no day rollover. 3725 seconds shows as
                    // 01:02:05, and 90000 seconds shows as 25:00:00.
                    int hoursLeft = Mathf.FloorToInt(timeCal / 3600);
                    timeCal -= (hoursLeft * 3600);
                    int minutesLeft = Mathf.FloorToInt(timeCal / 60);
                    timeCal -= (minutesLeft * 60);
                    int secondsLeft = Mathf.FloorToInt(timeCal);
                    timeCal -= (secondsLeft);

                    string strHoursLeft = hoursLeft.ToString();
                    string strMinutesLeft = minutesLeft.ToString();
                    string strSecondsLeft = secondsLeft.ToString();

                    if (hoursLeft < 10)
                    {
                        strHoursLeft = "0" + hoursLeft.ToString();
                    }

                    if (minutesLeft < 10)
                    {
                        strMinutesLeft = "0" + minutesLeft.ToString();
                    }

                    if (secondsLeft < 10)
                    {
                        strSecondsLeft = "0" + secondsLeft.ToString();
                    }

                    remainFigureRefreshTimeText.text = strHoursLeft + ":" + strMinutesLeft + ":" + strSecondsLeft;
                }
                else
                {
                    // Only the OnRefreshingFigureShop flag gates this branch. A new request goes
                    // out on each tick while the time is past and the flag is false.
                    if (ServerNetworkManager.Instance.OnRefreshingFigureShop == false)
                    {
                        if (FindObjectOfType<UIPopupFigureShopRefresh>() != null && FindObjectOfType<UIPopupFigureShopRefresh>().gameObject.GetActive())
                        {
                            FindObjectOfType<UIPopupFigureShopRefresh>().Close();
                        }

                        // The old items are cleared and a dash is shown until the callback
                        // rebuilds the list.
                        remainFigureRefreshTimeText.text = "-";

                        foreach (ListItemFigureShop oldFigureShop in this.figureListParentTransform.GetComponentsInChildren<ListItemFigureShop>())
                        {
                            Destroy(oldFigureShop.gameObject);
                        }

                        // RefreshFigureTap is passed as the callback, so the list is rebuilt after
                        // the server refresh. That callback also restarts the countdown
                        // coroutine.
                        FindObjectOfType<OutgameController>().RefreshMyFigureShop(true, RefreshFigureTap);
                    }
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Rebuilds the figure list, ordered by PaymentType and then by Price, and then restarts the
    /// countdown. Refresh calls it on tab 1, and it is also the completion callback for the server
    /// refresh.
    /// </summary>
    public void RefreshFigureTap()
    {
        foreach (ListItemFigureShop oldFigureShop in this.figureListParentTransform.GetComponentsInChildren<ListItemFigureShop>())
        {
            Destroy(oldFigureShop.gameObject);
        }

        foreach (MyFigureShopModel myFigureShop in ServerNetworkManager.Instance.UserInventory.MyFigureShopList.OrderBy(n => n.PaymentType).ThenBy(n => n.Price))
        {
            Transform item = Instantiate(this.listItemFigurePrefab);
            item.GetComponent<ListItemFigureShop>().UpdateEntity(myFigureShop.MyFigureShopId, myFigureShop.FigureId, myFigureShop.IsSoldOut, myFigureShop.PaymentType, myFigureShop.Count, myFigureShop.Price, 600);
            item.SetParent(this.figureListParentTransform, false);
        }

        // Stopping the old handle first keeps a single countdown loop running. Without it, each
        // rebuild would add another loop ticking once a second.
        if (this.updateTimeCoroutine != null)
        {
            StopCoroutine(this.updateTimeCoroutine);
        }

        this.updateTimeCoroutine = StartCoroutine(UpdateTimeCoroutine());
    }

    /// <summary>
    /// Closes the popup, scrolls four lists back to the start and then shows and refreshes the main
    /// view. A UIViewOutgameMain must exist in the scene or these calls throw.
    /// </summary>
    public override void Close()
    {
		base.Close();

        this.gachaRect.horizontalNormalizedPosition = 0;
		this.gemRect.horizontalNormalizedPosition = 0;
		this.packageRect.horizontalNormalizedPosition = 0;
		this.goldRect.horizontalNormalizedPosition = 0;

        FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

    public void OnFigureShopRefresh()
    {
        // The true argument lets FindObjectOfType return an inactive popup, so the refresh dialog
        // can be opened from a hidden state.
        FindObjectOfType<UIPopupFigureShopRefresh>(true).Open();
    }
    
    /// <summary>
    /// The handlers below only forward the button's id and flags to OutgameController, which does
    /// the actual purchase, gacha or ad flow.
    /// </summary>
    public void OnPurchasePackage(string id, string packageName)
    {
        FindObjectOfType<OutgameController>().PurchasePackage(id, packageName);
    }
    
    public void OnPurchaseSubscriptionPackage(string id, string packageName)
    {
        FindObjectOfType<OutgameController>().SubscriptionPurchasePackage(id, packageName);
    }
    
    public void OnPurchaseGoods(string id, bool isCashItem)
    {
        // Goods purchases pass the id and the cash flag, with a fixed third argument.
        FindObjectOfType<OutgameController>().PurchaseItem(id, isCashItem, "");
    }

    public void OnPurchaseFigure(string id, bool isAd)
    {
        FindObjectOfType<OutgameController>().PurchaseFigure(id, isAd);
    }

    public void OnGacha(string id)
    {
        FindObjectOfType<OutgameController>().Gacha(id);
    }

    /// <summary>
    /// Forwards the ad button to OutgameController's ad method.
    /// </summary>
    public void OnAd()
    {
        FindObjectOfType<OutgameController>().ShowTapjoy();
    }
}

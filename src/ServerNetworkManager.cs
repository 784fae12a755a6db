/*
 * Keeps the signed-in player's server-side state and runs every read and write of it against
 * NanooAPIManager, from a single scene object reached through Instance. Login starts a callback
 * chain: NanooInit, an optional re-init with a linked account, then nanoo config, catalog,
 * balance, user data, inventory and season info, and finally package image loading. Each step sets
 * loginChainPhaseText and passes the same onSuccess/onFailure pair on, so a failure at any step
 * ends the chain. The shop, battle, quest, gacha, coupon, mail and ranking methods change userInfo
 * or userInventory in memory first and then upload the whole model. They expect catalogInfo and
 * balanceInfo to be loaded already. Time fields hold seconds since the Unix epoch and are compared
 * with the current time, worked out the same way everywhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Sirenix.OdinInspector;

/// <summary>
/// A MonoBehaviour, so one copy must sit in the loaded scene for Instance to find it; coroutines
/// for image loading run on it through StartCoroutine.
/// </summary>
public class ServerNetworkManager : MonoBehaviour 
{
    #region Fields
    /// <summary>
    /// Filled only by the Instance getter. Methods that write instance.xxx directly depend on that
    /// getter having run at least once.
    /// </summary>
    private static ServerNetworkManager instance;

    /// <summary>
    /// Odin Inspector attribute; it only adds a header to the inspector and has no effect at run
    /// time.
    /// </summary>
    [TitleAttribute("Local Values")]
    public int catalogVersion = 1;
    public int balanceVersion = 1;
    public int nanooInfoVersion = 1;

    [TitleAttribute("Server Values")]
    public string AuthKey = "";

    public string FacebookAccount = "";
    public string SocialAccount = "";

    /// <summary>
    /// Set to true by OnLogin partway through the chain, before catalog, balance, user and
    /// inventory data have arrived. Cleared only by Logout.
    /// </summary>
    private bool isLoggedIn = false;
    [SerializeField]
    private UserModel userInfo;
    [SerializeField]
    private InventoryModel userInventory;

    [SerializeField]
    private List<SubscriptionInfoModel> subscriptionInfoList;

    /// <summary>
    /// The PlayerPrefs key of the current notice, set only when that key is not stored yet.
    /// Whatever marks the notice as seen can write this key so the notice counts as seen next time.
    /// </summary>
    public string AnnouncementKey = "";
    private bool isNewAnnouncement = false;

    /// <summary>
    /// Replaced as a whole by UpdateMail, so any reference taken earlier through MailBox can go
    /// stale.
    /// </summary>
    private List<PostModel> mailBox = new List<PostModel>();
    /// <summary>
    /// Set from the mail count NanooInit reports and reset to zero by UpdateMail.
    /// </summary>
    private int newMailCount = 0;

    [SerializeField]
    private CatalogModel catalogInfo;
    [SerializeField]
    private BalanceInfoModel balanceInfo;
    [SerializeField]
    private NanooInfoModel nanooInfo;
    [SerializeField]
    private RankingModel rankingInfo;

    [SerializeField]
    private DefaultJsonGenerator defaultJsonGenerater;
    #endregion

    #region Properties
    /// <summary>
    /// Lazy singleton: the first read searches the scene with FindObjectOfType and caches the
    /// result. If no such object exists it returns null and searches again on the next read.
    /// </summary>
    public static ServerNetworkManager Instance {
        get 
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ServerNetworkManager>();
            }

            return instance;
        }
    }

    public bool IsLoggedIn {
        get
        {
            return isLoggedIn;
        }
    }

    public UserModel UserInfo {
        get
        {
            return userInfo;
        }
    }

    public InventoryModel UserInventory
    {
        get
        {
            return userInventory;
        }
    }

    public List<SubscriptionInfoModel> SubscriptionInfoList 
    {
        get 
        {
            return subscriptionInfoList;
        }
    }

    /// <summary>
    /// True when any stored subscription has the fixed VIP product id, whatever its EndTime.
    /// PurchaseVIPSubscription uses it to avoid registering that subscription twice.
    /// </summary>
    public bool HasVIPSubscription
    {
        get
        {
            foreach (SubscriptionInfoModel item in subscriptionInfoList)
            {
                if (item.SubscrptionID == "fps-BE59B6A8-20FE8283")
                {
                    return true;
                }
            }

            return false;
        }
    }

	/// <summary>
	/// True while VIPPassEndTime is still ahead of now. Example: end time 5000 and now 4000 gives
	/// 1000 &gt; 0, so true. An end time equal to now gives 0 and counts as expired.
	/// </summary>
	public bool IsVIPPassOwned 
	{
		get 
		{
			if (userInventory == null)
			{
				return false;
			}
			// Subtracting the epoch from the current time, both in local time, gives the seconds
			// since the Unix epoch. This is the clock every end-time field in this class is stored
			// against.
			System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
			if (userInventory.VIPPassEndTime - span.TotalSeconds <= 0) 
			{
				return false;
			} 
			else 
			{
				return true;
			}
		}
	}

    /// <summary>
    /// Uses the same end-time comparison as IsVIPPassOwned, applied to PremiumPassEndTime.
    /// </summary>
    public bool IsPremiumPassOwned
    {
        get
        {
            System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.PremiumPassEndTime - span.TotalSeconds <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Uses the same end-time comparison, applied to BasicPassEndTime.
    /// </summary>
    public bool IsBasicPassOwned
    {
        get
        {
            System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.BasicPassEndTime - span.TotalSeconds <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// True while the gold booster end time is ahead of now. PurchaseNoneCashItem, PurchasePackage,
    /// coupons and mail push this end time forward.
    /// </summary>
    public bool IsGoldBoosterOwned
    {
        get
        {
            if (userInventory == null)
            {
                return false;
            }
            System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.GoldBoosterEndTime - span.TotalSeconds <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// True while the figure booster end time is ahead of now. It is extended by the same sources
    /// as the gold booster.
    /// </summary>
    public bool IsFigureBoosterOwned
    {
        get
        {
            if (userInventory == null)
            {
                return false;
            }
            System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.FigureBoosterEndTime - span.TotalSeconds <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// True while InfiniteRespawnEndTime is ahead of now. It is extended by subscription packages
    /// and by the seven-day ticket goods item in AfterValidate.
    /// </summary>
    public bool IsInfiniteRespawnOwned
    {
        get
        {
            if (userInventory == null)
            {
                return false;
            }
            System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.InfiniteRespawnEndTime - span.TotalSeconds <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// True while RemoveAdsEndTime is ahead of now. It is extended by subscription packages and the
    /// ads-removal goods item.
    /// </summary>
    public bool IsRemoveAdsOwned
    {
        get
        {
            if (userInventory == null)
            {
                return false;
            }
            System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.RemoveAdsEndTime - span.TotalSeconds <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The chosen character id lives only in local PlayerPrefs and is never uploaded. Before
    /// anything is stored, the getter returns a fixed default soldier id.
    /// </summary>
    string SelectedCharacterId
    {
        get
        {
            if(PlayerPrefs.HasKey("selected_character_id"))
            {
                return PlayerPrefs.GetString("selected_character_id");
            }
            else
            {
                return "character_001_soldier";
            }
        }
        set
        {
            PlayerPrefs.SetString("selected_character_id", value);
        }
    }

    /// <summary>
    /// Resolves the stored id against the owned characters. If the id is not owned, the first
    /// purchased character is used instead, so PurchasedCharacterList must not be empty. The setter
    /// likewise stores the first owned id when given a character the player does not own.
    /// </summary>
    public CharacterModel SelectedCharacter
    {
        get
        {
            // characterModel on each instance is set in OnGetUserData or wherever the instance is
            // created, so the model returned here comes from the balance table.
            CharacterInstanceModel tmp = userInventory.PurchasedCharacterList.FirstOrDefault(n => n.Id == SelectedCharacterId);
            if (tmp != null)
            {
                return tmp.characterModel;
            }
            else
            {
                return userInventory.PurchasedCharacterList[0].characterModel;
            }
        }
        set
        {
            if (userInventory.PurchasedCharacterList.FirstOrDefault(n => n.Id == value.Id) != null)
            {
                SelectedCharacterId = value.Id;
            }
            else
            {
                SelectedCharacterId = userInventory.PurchasedCharacterList[0].characterModel.Id;
            }
        }
    }

    /// <summary>
    /// Returns the owned level when the player has the character, otherwise the level from the
    /// balance table, otherwise 1. Gacha and the figure shop compare this against MaxCharacterLevel
    /// to decide whether debris turns into gold.
    /// </summary>
    public int GetCharacterLevellWithId(string characterId)
    {
        if (UserInventory.PurchasedCharacterList.Exists(n => n.Id == characterId))
        {
            return UserInventory.PurchasedCharacterList.First(n => n.Id == characterId).Level;
        }
        else if (balanceInfo.CharacterList.Exists(n => n.Id == characterId))
        {
            return balanceInfo.CharacterList.First(n => n.Id == characterId).Level;
        }

        return 1;
    }

    /// <summary>
    /// Progress label updated at each login step, readable by UI while the chain is running.
    /// </summary>
    public string loginChainPhaseText = "";

    public bool IsNewAnnouncement
    {
        get
        {
            return isNewAnnouncement;
        }
        set
        {
            isNewAnnouncement = value;
        }
    }

    public List<PostModel> MailBox
    {
        get
        {
            return mailBox;
        }
    }

    /// <summary>
    /// Count reported at the last NanooInit, or zero after UpdateMail has run.
    /// </summary>
    public int NewMaiCount
    {
        get
        {
            return newMailCount;
        }
    }

    public CatalogModel CatalogInfo
    {
        get
        {
            return catalogInfo;
        }
    }

    public BalanceInfoModel BalanceInfo 
    {
        get
        {
            return balanceInfo;
        }
    }

    public NanooInfoModel NanooInfo
    {
        get
        {
            return nanooInfo;
        }
    }

    public RankingModel RankingInfo
    {
        get
        {
            return rankingInfo;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Entry point of the login chain. If already logged in it calls onSuccess at once and contacts
    /// nothing. Otherwise it starts NanooInit, and the callback fills announcement, mail and
    /// subscription state before passing control to OnNanooInit.
    /// </summary>
    public void Login(Action onSuccess, Action<string> onFailure)
    {
        if (isLoggedIn)
        {
            if (onSuccess != null)
            {
                onSuccess();
            }

            return;
        }

        // Logs only whether a key is present, as a boolean, not the key itself.
        Debug.Log("ServerNetworkManager.Login: Temp Authkey present: " + !string.IsNullOrEmpty(instance.AuthKey));

        // The first phase label, shown until OnLogin replaces it.
        loginChainPhaseText = "Signing In";

        // The callback receives a dictionary of notice values keyed by language code, the unread
        // mail count and a list of subscription records with "product" and "ttl" entries.
        NanooAPIManager.Instance.NanooInit((notifications, mailCount, subscriptionList) =>
        {
            // Both values are reset first, so an announcement from an earlier init does not carry
            // over when the current language has none.
            isNewAnnouncement = false;
            AnnouncementKey = "";

            if (notifications.ContainsKey(NanooAPIManager.Instance.LanguageCode))
            {
                string noticeValue = notifications[NanooAPIManager.Instance.LanguageCode];
                // Joins language and notice value into the seen-marker key. Example: language "en"
                // and value "12" give "notice_en_12". A new notice value gives a new key, which
                // counts as unseen.
                string noticeKey = "notice" + "_" + NanooAPIManager.Instance.LanguageCode + "_" + noticeValue;

                if(!PlayerPrefs.HasKey(noticeKey))
                {
                    isNewAnnouncement = true;
                    AnnouncementKey = noticeKey;
                }
            }

            newMailCount = mailCount;

            // Cleared before filling, so a null or empty list from the server leaves no
            // subscriptions at all.
            subscriptionInfoList.Clear();
            if (subscriptionList != null && subscriptionList.Count > 0)
            {
                foreach (Dictionary<string, object> item in subscriptionList)
                {
                    SubscriptionInfoModel tmp = new SubscriptionInfoModel();
                    tmp.SubscrptionID = item["product"].ToString();
                    var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                    // ttl is the remaining time, so adding it to now gives an absolute end time.
                    // Example: ttl 3600 at now 1,000,000 gives EndTime 1,003,600. The explicit
                    // double cast requires the boxed value to actually be a double.
                    tmp.EndTime = (double)item["ttl"] + span.TotalSeconds;
                    subscriptionInfoList.Add(tmp);
                }
            }

            // Passes the original callbacks on so the rest of the chain reports to the caller of
            // Login.
            OnNanooInit(onSuccess, onFailure);
        }, onFailure);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Second login step, chosen by OptionManager's login mode. In FACEBOOK or SOCIAL mode it asks
    /// for the key stored for this linked account. If there is one, that key becomes AuthKey and
    /// NanooInit runs again so mail, notices and subscriptions describe that account. If there is
    /// none, a link is created with this device's identifier and login goes on under the current
    /// key. Any other mode goes straight to OnLogin.
    /// </summary>
    void OnNanooInit(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManger.OnNanooInit");

        if (OptionManager.Instance.LoginMode == OptionManager.LoginModeType.FACEBOOK)
        {
            NanooAPIManager.Instance.GetFacebookDataAPI((result) =>
            {
                if (result != null)
                {
                    Debug.Log("ServerNetworkManger.OnNanooInit: Re-init nanoo with linked account");
                    // AuthKey is set before the second NanooInit, which by order suggests the
                    // re-init reads it through Instance. Later steps such as default user creation
                    // use the replaced key.
                    AuthKey = result;
                    // Repeats the same notice, mail and subscription handling as Login, but
                    // continues to OnLogin because this is the account used from now on.
                    NanooAPIManager.Instance.NanooInit((notifications, mailCount, subscriptionList) => {
                        isNewAnnouncement = false;
                        AnnouncementKey = "";

                        if (notifications.ContainsKey(NanooAPIManager.Instance.LanguageCode))
                        {
                            string noticeValue = notifications[NanooAPIManager.Instance.LanguageCode];
                            string noticeKey = "notice" + "_" + NanooAPIManager.Instance.LanguageCode + "_" + noticeValue;
                            if (!PlayerPrefs.HasKey(noticeKey))
                            {
                                isNewAnnouncement = true;
                                AnnouncementKey = noticeKey;
                            }
                        }

                        newMailCount = mailCount;

                        subscriptionInfoList.Clear();
                        if (subscriptionList != null && subscriptionList.Count > 0)
                        {
                            foreach (Dictionary<string, object> item in subscriptionList)
                            {
                                SubscriptionInfoModel tmp = new SubscriptionInfoModel();
                                tmp.SubscrptionID = item["product"].ToString();
                                var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                                tmp.EndTime = (double)item["ttl"] + span.TotalSeconds;
                                subscriptionInfoList.Add(tmp);
                            }
                        }

                        OnLogin(onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    // Create initial link in nanoo
                    NanooAPIManager.Instance.SetFacbookDataAPI(SystemInfo.deviceUniqueIdentifier, () =>
                    {
                        OnLogin(onSuccess, onFailure);
                    }, (setResult) =>
                    {
                        onFailure("Failed to create initial Facebook link.");
                    });
                }
            }, (result) =>
            {
                onFailure("Failed to get facebook related information. " + result);
            });
        }
        else if (OptionManager.Instance.LoginMode == OptionManager.LoginModeType.SOCIAL)
        {
            // Same flow as the FACEBOOK branch, but through the social-data API calls.
            NanooAPIManager.Instance.GetSocialDataAPI((result) => {
                if (result != null)
                {
                    Debug.Log("ServerNetworkManger.OnNanooInit: Re-init nanoo with linked account");
                    AuthKey = result;
                    // Re-init under the linked social account's key, then the same state refresh
                    // as in Login.
                    NanooAPIManager.Instance.NanooInit((notifications, mailCount, subscriptionList) => {
                        isNewAnnouncement = false;
                        AnnouncementKey = "";

                        if (notifications.ContainsKey(NanooAPIManager.Instance.LanguageCode))
                        {
                            string noticeValue = notifications[NanooAPIManager.Instance.LanguageCode];
                            string noticeKey = "notice" + "_" + NanooAPIManager.Instance.LanguageCode + "_" + noticeValue;
                            if (!PlayerPrefs.HasKey(noticeKey))
                            {
                                isNewAnnouncement = true;
                                AnnouncementKey = noticeKey;
                            }
                        }

                        newMailCount = mailCount;

                        subscriptionInfoList.Clear();
                        if (subscriptionList != null && subscriptionList.Count > 0)
                        {
                            foreach (Dictionary<string, object> item in subscriptionList)
                            {
                                SubscriptionInfoModel tmp = new SubscriptionInfoModel();
                                tmp.SubscrptionID = item["product"].ToString();
                                var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                                tmp.EndTime = (double)item["ttl"] + span.TotalSeconds;
                                subscriptionInfoList.Add(tmp);
                            }
                        }

                        OnLogin(onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    // Create initial link in nanoo
                    NanooAPIManager.Instance.SetSocialDataAPI(SystemInfo.deviceUniqueIdentifier, () =>
                    {
                        OnLogin(onSuccess, onFailure);
                    }, (setResult) =>
                    {
                        onFailure("Failed to create initial Social link.");
                    });
                }
            }, (result) =>
            {
                onFailure("Failed to get social information. " + result);
            });
        }
        else
        {
            // Modes other than FACEBOOK and SOCIAL do no linking and go straight to OnLogin.
            OnLogin(onSuccess, onFailure);
        }
    }

    /// <summary>
    /// Marks the session logged in and loads the nanoo config. A null result, a parse that yields
    /// null, or a request error all end the chain through onFailure with their own message.
    /// </summary>
    void OnLogin(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManger.OnLogin");

        // Set before the config request, so IsLoggedIn and Login's early return already count the
        // session as logged in if a later step fails.
        isLoggedIn = true;

        loginChainPhaseText = "Checking Nanoo Config";

        NanooAPIManager.Instance.GetNanooInfoAPI((result) =>
        {
            if (result != null)
            {
                // FromJson returns a base type; the as cast gives null when the result is not a
                // NanooInfoModel, and the check below handles that.
                nanooInfo = new NanooInfoModel().FromJson(result) as NanooInfoModel;
                if (nanooInfo == null)
                {
                    onFailure("Nanoo information is null.");
                    return;
                }
                OnGetNanooInfo(onSuccess, onFailure);
            }
            else
            {
                onFailure("Nanoo info doens't exist.");
            }
        }, (result) =>
        {
            onFailure("Failed to get Nanoo info. " + result);
        });
    }

    /// <summary>
    /// Loads the catalog and blocks play when the app is older than the catalog's MinVersion. The
    /// later steps need catalogInfo, for example to seed initial characters and initialize
    /// purchases.
    /// </summary>
    void OnGetNanooInfo(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManager.OnGetNanooInfo");

        loginChainPhaseText = "Retrieving Catalog Data";

        NanooAPIManager.Instance.GetCatalogAPI((result) =>
        {
            if (result != null)
            {
                catalogInfo = new CatalogModel().FromJson(result) as CatalogModel;
                if (catalogInfo == null)
                {
                    onFailure("Catalog information is null.");
                    return;
                }
                // System.Version compares part by part as numbers, so "1.10.0" is newer than
                // "1.9.0". A string that is not a dotted version number makes the constructor
                // throw instead of reaching onFailure.
                Version minimumVersionToPlay = new Version(catalogInfo.MinVersion);
                Debug.Log("ServerNetworkManger.OnLogin: Minimum version to play: " + minimumVersionToPlay);
                Version currentVersionToPlay = new Version(Application.version);
                Debug.Log("ServerNetworkManger.OnLogin: Current version to play: " + currentVersionToPlay);
                // Example: minimum 1.3.0 and app 1.2.9 calls onFailure with "below_min_version", a
                // fixed key rather than a readable message, which callers can test for.
                if (minimumVersionToPlay > currentVersionToPlay)
                {
                    onFailure("below_min_version");
                    return;
                }
                OnGetCatalog(onSuccess, onFailure);
            }
            else
            {
                onFailure("Catalog doens't exist.");
            }
        }, (result) =>
        {
            onFailure("Failed to get catalog. " + result);
        });
    }

    /// <summary>
    /// Loads balance data; OnGetUserData depends on it for linking characters to their models and
    /// for choosing a starting quest.
    /// </summary>
    void OnGetCatalog(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManager.OnGetCatalog");

        loginChainPhaseText = "Retrieving Balance Data";

        NanooAPIManager.Instance.GetBalanceInfoAPI((result) =>
        {
            if (result != null)
            {
                balanceInfo = new BalanceInfoModel().FromJson(result) as BalanceInfoModel;
                if (balanceInfo == null)
                {
                    onFailure("Balance information is null.");
                    return;
                }

                OnGetBalanceInfo(onSuccess, onFailure);
            }
            else
            {
                onFailure("Balance data doens't exist.");
            }
        }, (result) =>
        {
            onFailure("Failed to get balance data. " + result);
        });
    }

    /// <summary>
    /// Loads the user record. If there is none, or it cannot be parsed, a default built from
    /// AuthKey is uploaded. It becomes userInfo only after the upload succeeds, so a failed upload
    /// leaves userInfo null and reports failure.
    /// </summary>
    void OnGetBalanceInfo(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManager.OnGetBalanceInfo");

        loginChainPhaseText = "User Data Validation";

        NanooAPIManager.Instance.GetUserDataAPI((result) =>
        {
            if (result != null)
            {
                userInfo = new UserModel().FromJson(result) as UserModel;
            }
            else
            {
                userInfo = null;
            }

            // A parse that yields null is handled the same way as a missing record, so bad data is
            // replaced with a fresh default.
            if (userInfo == null)
            {
                Debug.Log("ServerNetworkManager.OnGetBalanceInfo: User data doesn't exist");

                UserModel defaultUserInfo = defaultJsonGenerater.GenerateDefaultUserData(AuthKey);
                Debug.Log("ServerNetworkManager.OnGetBalanceInfo: Create new user data");
                NanooAPIManager.Instance.SetUserDataAPI(defaultUserInfo, () =>
                {
                    userInfo = defaultUserInfo;
                    OnGetUserData(onSuccess, onFailure);
                }, (setResult) =>
                {
                    onFailure("Failed to create initial user data. " + setResult);
                });
            }
            else
            {
                OnGetUserData(onSuccess, onFailure);
            }
        }, (result) =>
        {
            onFailure("Failed to get user data. " + result);
        });
    }

    /// <summary>
    /// Loads the inventory and attaches to each owned character the CharacterModel with the same id
    /// from balanceInfo. An id missing from the balance table leaves characterModel null. If there
    /// is no inventory, a starter one is built, uploaded, and kept only after the upload succeeds.
    /// </summary>
    void OnGetUserData(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManager.OnGetUserData");

        loginChainPhaseText = "Inventory Data Validation";

        NanooAPIManager.Instance.GetInventoryAPI((result) =>
        {
            if (result != null)
            {
                userInventory = new InventoryModel().FromJson(result) as InventoryModel;

                // This has to come after OnGetCatalog because it reads balanceInfo.CharacterList.
                foreach (var item in userInventory.PurchasedCharacterList)
                {
                    item.characterModel = balanceInfo.CharacterList.FirstOrDefault(n => n.Id == item.Id);
                }           
            }
            else
            {
                userInventory = null;
            }
            if (userInventory == null)
            {
                // The starter inventory gets a random quest, plus every balance character whose id
                // is in the catalog's initial list. Each such character starts at level 1 with a
                // debris entry at zero.
                InventoryModel defaultUserInventroy = defaultJsonGenerater.GenerateDefaultInventoryModel();
                
                // The integer Random.Range excludes its maximum, so the index runs from 0 to
                // Count-1. An empty QuestInfoList would make this index fail.
                QuestModel tmpQuest = balanceInfo.QuestInfoList[UnityEngine.Random.Range(0, balanceInfo.QuestInfoList.Count)];
                defaultUserInventroy.CurrentQuest.Type = tmpQuest.Type;
                defaultUserInventroy.CurrentQuest.CurrentValue = 0;
                defaultUserInventroy.CurrentQuest.GoalValue = tmpQuest.GoalValue;
                defaultUserInventroy.CurrentQuest.Reward = tmpQuest.Reward;
                
                // Going through the balance list, not the catalog list, means ids in
                // InitialCharacterIdList with no balance entry are left out.
                foreach (CharacterModel item in balanceInfo.CharacterList)
                {
                    if (catalogInfo.InitialCharacterIdList.Contains(item.Id))
                    {
                        CharacterInstanceModel tmp = new CharacterInstanceModel();
                        tmp.Id = item.Id;
                        tmp.Level = 1;
                        tmp.characterModel = item;
                        defaultUserInventroy.PurchasedCharacterList.Add(tmp);

                        DebrisModel tmpDebrsi = new DebrisModel();
                        tmpDebrsi.Id = item.Id;
                        tmpDebrsi.Count = 0;
                        tmpDebrsi.AccumulateCount = 0;
                        defaultUserInventroy.OwnedDebrisList.Add(tmpDebrsi);
                    }
                }

                NanooAPIManager.Instance.SetInventoryAPI(defaultUserInventroy, () =>
                {
                    userInventory = defaultUserInventroy;
                    OnGetInventoryData(onSuccess, onFailure);
                }, (setResult) =>
                {
                    onFailure("Failed to set initial inventory data.");
                });
            }
            else
            {
                OnGetInventoryData(onSuccess, onFailure);
            }
        }, (result) =>
        {
            onFailure("Failed to get inventory data. " + result);
        });
    }

    /// <summary>
    /// Initializes PurchaseManager from the catalog's goods and package lists, records lifetime VIP
    /// membership, and fetches the current season. The season result is a string "number_expiry".
    /// Example: "12_5000" gives SeasonNumber 12 and ExpireSeasonTime 5000.
    /// </summary>
    void OnGetInventoryData(Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("ServerNetworkManager.OnGetInventoryData");

        PurchaseManager.Instance.Initialize(catalogInfo.GoodsList, catalogInfo.NormalPackageList, catalogInfo.VIPPackageList, catalogInfo.SubscriptionPackageList, catalogInfo.SandboxPackageList, catalogInfo.ResetTicket);

        // Sets the flag only in memory. It reaches the server with the next inventory upload, and
        // nothing in this method clears it.
        if (IsVIPPassOwned)
        {
			userInventory.isVIPMemberEver = true;
        }
            
		loginChainPhaseText = "Receiving Season Play Log";

        NanooAPIManager.Instance.GetRankingSeasonInfo((result) =>
        {
            if (result != null)
            {
                rankingInfo = new RankingModel();

                // int.Parse and double.Parse throw on a part that is not numeric, and a string
                // without "_" makes resultArray[1] go out of range.
                string[] resultArray = result.Split('_');

                rankingInfo.SeasonNumber = int.Parse(resultArray[0]);
                rankingInfo.ExpireSeasonTime = double.Parse(resultArray[1]);
            }
            else
            {
                // rankingInfo ends up null here. ReportGameComplete checks for null and then skips
                // season tagging and ranking uploads.
                rankingInfo = new RankingModel();
                rankingInfo = null;                    
            }

            // OnGetSeasonInfo takes a parameterless failure callback, so onFailure is wrapped with
            // a fixed message.
            OnGetSeasonInfo(onSuccess, () => {
                if (onFailure != null)
                {
                    onFailure("Failed to get season info.");
                }
            });
        }, (result) =>
        {
            onFailure("Failed to get ranking data. " + result);
        });
    }

    /// <summary>
    /// Last gate of login. When the server is marked under construction, the loading canvas is
    /// hidden and a server-check page is opened in the player's language: Korean or Japanese when
    /// set, English otherwise. Otherwise package background images are loaded, and onSuccess runs
    /// only after they have all been handled.
    /// </summary>
    void OnGetSeasonInfo(Action onSuccess, Action onFailure)
    {
        if (nanooInfo.IsUnderContruction)
        {
            UIManager.Instance.HideCanvas("Loading Initial Canvas");

            string serverCheckUrl = nanooInfo.EnServerCheckURL;
            string language = OptionManager.Instance.Language.ToString();
            if (language == "ko")
            {
                serverCheckUrl = nanooInfo.KoServerCheckURL;
            }
            else if (language == "ja")
            {
                serverCheckUrl = nanooInfo.JaServerCheckURL;
            }

            // In the under-construction branch onSuccess is not called, so the login callback does
            // not fire.
            OpenForumView(serverCheckUrl);
        }
        else
        {
            loginChainPhaseText = "Retrieving Resources From CDN";
            GetPackageBackImage(onSuccess);
        }
    }

    /// <summary>
    /// Only clears the flag. Loaded user, inventory and catalog data stay in memory, and the next
    /// Login runs the full chain and replaces them.
    /// </summary>
    public void Logout()
    {
        isLoggedIn = false;
    }

    /// <summary>
    /// If a Facebook link already exists, success depends on whether it points at this AuthKey. A
    /// different key fails with the "already_linked" message key. With no link, one is created to
    /// the current AuthKey, and the Facebook id is saved in the user record only when it differs
    /// from the stored one. Failures report message keys, not readable text.
    /// </summary>
    public void LinkFacebookAccount(string facebookId, Action onSuccess, Action<string> onFailure)
    {
        NanooAPIManager.Instance.GetFacebookDataAPI((result) =>
        {
            if (result != null)
            {
                if (result != AuthKey)
                {
                    onFailure("UI.Message.already_linked");
                }
                else
                {
                    onSuccess();
                }
            }
            else
            {
                NanooAPIManager.Instance.SetFacbookDataAPI(Instance.AuthKey, () =>
                {
                    // Skips a user-data upload when the stored id already matches.
                    if (userInfo.FaceBookId == facebookId)
                    {
                        onSuccess();
                    }
                    else
                    {
                        userInfo.FaceBookId = facebookId;
                        NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
                        {
                            onSuccess();
                        }, (error) =>
                        {
                            onFailure("UI.Message.link_fail");
                        });
                    }
                }, (error) =>
                {
                    onFailure("UI.Message.link_fail");
                });
            }
        }, (result) =>
        {
            onFailure("UI.Message.link_fail");
        });
    }

    /// <summary>
    /// The nickname is assigned in memory before the upload, so the in-memory model holds the new
    /// name whichever callback runs.
    /// </summary>
    public void SetPlayerName(string nickNameToUse, Action onSuccess, Action onFailure)
    {
        this.userInfo.Nickname = nickNameToUse;

        NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
        {
            onSuccess();
        }, (result) =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Same pattern as SetPlayerName, for the flag index. The region ranking calls turn this index
    /// into an ISO code.
    /// </summary>
    public void SetPlayerFlag(int flagId, Action onSuccess, Action onFailure)
    {
        this.userInfo.FlagIndex = flagId;

        NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
        {
            onSuccess();
        }, (result) =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Zeros best score, total score, kills, assists, deaths and play count for every character;
    /// PlayTime and BestRank are left unchanged. The user record is uploaded first. Only after that
    /// succeeds does it take one stat reset ticket, zero TotalGoldCount and upload the inventory,
    /// so a failed first upload spends no ticket on the server.
    /// </summary>
    public void ResetPlayerStat(Action onSuccess, Action onFailure)
    {
        foreach (StatModel item in userInfo.CharacterStatList)
        {
            item.OutgameBestScore = 0;
            item.OutgameTotalScore = 0;
            item.KillCount = 0;
            item.AssistCount = 0;
            item.DeathCount = 0;
            item.PlayCount = 0;
        }

        NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
        {
            userInventory.StatResetTicket -= 1;
            userInventory.TotalGoldCount = 0;
            NanooAPIManager.Instance.SetInventoryAPI(userInventory, () =>
            {
                onSuccess();
            }, (result) =>
            {
                onFailure();
            });
        }, (result) =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Merges PlayerInfoManager's last battle result into the player's data. It updates
    /// per-character stats, gold, free respawn tickets, debris, quest progress, season and newbie
    /// progress, trophies and a ranking entry. It then uploads user data, then inventory, then
    /// season ranking, then total ranking, each step only after the previous one succeeds. With no
    /// rankingInfo it reports success after the inventory upload.
    /// </summary>
    public void ReportGameComplete(Action onSuccess, Action onFailure)
    {
        int killCount = 0;

        foreach (StatModel item in PlayerInfoManager.Instance.lastBattleResult.CharacterStatList)
        {
            // Stats are matched by CharacterId. A character with no stored stats gets a new entry,
            // with PlayCount 1 and BestRank taken from the battle's Rank field.
            StatModel tmpStat = userInfo.CharacterStatList.FirstOrDefault(n => n.CharacterId == item.CharacterId);
            if (tmpStat != null)
            {
                // Add play time
                tmpStat.PlayTime += item.PlayTime;
                // Set kill count
                tmpStat.KillCount += item.KillCount;
                // Set death count
                tmpStat.DeathCount += item.DeathCount;
                // Set assist count
                tmpStat.AssistCount += item.AssistCount;
                // Set total score
                tmpStat.OutgameTotalScore += item.IngameTotalScore;
                // Set playcount
                tmpStat.PlayCount += 1;
                // Set bestscore if its better
                if (tmpStat.OutgameBestScore < item.IngameBestScore)
                {
                    tmpStat.OutgameBestScore = item.IngameBestScore;
                }
                // Set bestrank if its better
                if (tmpStat.BestRank < item.BestRank)
                {
                    tmpStat.BestRank = item.BestRank;
                }
            }
            else
            {
                StatModel tmp = new StatModel();
                tmp.CharacterId = item.CharacterId;
                tmp.PlayTime = item.PlayTime;
                tmp.KillCount = item.KillCount;
                tmp.DeathCount = item.DeathCount;
                tmp.AssistCount = item.AssistCount;
                tmp.OutgameTotalScore = item.IngameTotalScore;
                tmp.PlayCount = 1;
                tmp.OutgameBestScore = item.IngameBestScore;
                tmp.BestRank = item.Rank;

                userInfo.CharacterStatList.Add(tmp);
            }

            // Add to user's kill count for quest reward
            killCount += item.KillCount;

            // Check user's newbiewRoomProgress
            if (item.IngameBestScore >= 500)
            {
                userInfo.newbieRoomProgress = 4;
            }
        }

        // Add to user's goldCount
        userInventory.GoldCount += PlayerInfoManager.Instance.lastBattleResult.TotalGold;
        userInventory.TotalGoldCount += PlayerInfoManager.Instance.lastBattleResult.TotalGold;

        // Recharge user's free respawn ticket
        if (userInventory.FreeRespawnTicket < catalogInfo.MaximumFreeTrialRespawnTicket)
        {
            // The free-ticket recharge is kept in lastBattleResult, so the result screen can show
            // it. Below it is capped at the catalog's reward amount, and only a positive
            // difference against the current RespawnTicket is added, to both RespawnTicket and
            // FreeRespawnTicket.
            PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket = catalogInfo.MaximumFreeTrialRespawnTicket - userInventory.RespawnTicket;
        }

        if (PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket > 0)
        {
            if (PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket > catalogInfo.RewardFreeTrialRespawnTicket)
            {
                PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket = catalogInfo.RewardFreeTrialRespawnTicket;
            }

            int delta = PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket - userInventory.RespawnTicket;
            if (delta > 0)
            {
                userInventory.RespawnTicket += delta;
                userInventory.FreeRespawnTicket += delta;
                PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket = delta;
            }
            else
            {
                PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket = 0;
            }
        }
        else
        {
            PlayerInfoManager.Instance.lastBattleResult.RechargedFreeTicket = 0;
        }
        
        // Add to user's debrisList
        foreach (DebrisModel item in PlayerInfoManager.Instance.lastBattleResult.CollectedDebrisList)
        {
            // For owned debris: if the character is owned and already at MaxCharacterLevel, each
            // piece becomes 100 gold; otherwise the pieces are added to both the current and
            // lifetime counts. Debris with no entry yet gets a new entry.
            DebrisModel owned = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == item.Id);

            if (owned != null)
            {
                CharacterInstanceModel tmpInstance = userInventory.PurchasedCharacterList.FirstOrDefault(n => n.Id == item.Id);
                if (tmpInstance != null)
                {
                    if (tmpInstance.Level >= balanceInfo.MaxCharacterLevel)
                    {
                        // Example: 3 pieces for a maxed character add 300 to GoldCount and to
                        // TotalGoldCount.
                        userInventory.GoldCount += item.Count * 100;
                        userInventory.TotalGoldCount += item.Count * 100;
                    }
                    else
                    {
                        owned.Count += item.Count;
                        owned.AccumulateCount += item.Count;
                    }
                }
                else
                {
                    owned.Count += item.Count;
                    owned.AccumulateCount += item.Count;
                }
            }
            else
            {
                DebrisModel tmp = new DebrisModel();
                tmp.Id = item.Id;
                tmp.Count = item.Count;
                tmp.AccumulateCount = item.Count;

                userInventory.OwnedDebrisList.Add(tmp);
            }
        }

        // Check quest achievemnt
        if (userInventory.IsQuestActive)
        {
            // KILL adds the kills summed over all characters in this battle. WIN adds 1 only for a
            // team deathmatch on the winning side. TROPHY adds only positive team-deathmatch
            // trophy gains. PLAY adds 1 for any battle. Quest progress only grows while
            // IsQuestActive; CompleteDailyQuest compares it with GoalValue.
            switch (userInventory.CurrentQuest.Type)
            {
                case QuestType.KILL:
                    userInventory.CurrentQuest.CurrentValue += killCount;
                    break;
                case QuestType.WIN:
                    if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
                    {
                        if (PlayerInfoManager.Instance.lastBattleResult.belongsToWinnerTeam)
                        {
                            userInventory.CurrentQuest.CurrentValue += 1;
                        }
                    }
                    break;
                case QuestType.TROPHY:
                    if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
                    {
                        if (PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement > 0)
                        {
                            userInventory.CurrentQuest.CurrentValue += PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement;
                        }
                    }
                    break;
                case QuestType.PLAY:
                    userInventory.CurrentQuest.CurrentValue += 1;
                    break;
            }
        }

        // Check season update
        if (rankingInfo != null)
        {
            // Records the season this battle counted toward. GetRankingReward later asks for the
            // world rank of that season.
            userInfo.LastParticipatedSeason = rankingInfo.SeasonNumber;
        }

        // Advances onboarding by one battle at a time until it reaches 4.
        if (userInfo.newbieRoomProgress < 4)
        {
            userInfo.newbieRoomProgress++;
        }

        // Counts battles, without limit, for ad pacing elsewhere.
        userInfo.playCountForAds++;

        int myBestScore = 0;
        // The ranking entry's character is the one with the highest best score in this battle. The
        // check is strictly greater, so on a tie the first wins, and if every score is 0 or less
        // the selected character is kept.
        string characterWithMyBestScoreId = SelectedCharacterId;
        foreach (StatModel item in PlayerInfoManager.Instance.lastBattleResult.CharacterStatList)
        {
            if (item.IngameBestScore > myBestScore)
            {
                myBestScore = item.IngameBestScore;
                characterWithMyBestScoreId = item.CharacterId;
            }
        }

        if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            // Trophy changes apply only to team deathmatch and never go below zero. Example: 3
            // trophies with an increment of -5 gives 0.
            userInfo.trophyCount += PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement;
            if (userInfo.trophyCount < 0)
            {
                userInfo.trophyCount = 0;
            }
        }

        RankingUserModel rankingUserModel = new RankingUserModel();
        rankingUserModel.BestScoreCharacterID = characterWithMyBestScoreId;
        rankingUserModel.FlagIndex = userInfo.FlagIndex;
        rankingUserModel.Level = userInfo.Level;
        rankingUserModel.CharacterStatList = new List<StatModel>();

        if (userInfo != null)
        {
            float sumKillCount = 0f;
            float sumDeathCount = 0f;

            foreach (StatModel item in userInfo.CharacterStatList)
            {
                sumKillCount += item.KillCount;
                sumDeathCount += item.DeathCount;
            }

            // Ratio of all-time kills to deaths, with deaths floored at 1 so zero deaths does not
            // divide by zero; assists are not part of it. Example: 10 kills and 0 deaths gives 10;
            // 10 kills and 4 deaths gives 2.5.
            rankingUserModel.KDA = sumKillCount / Mathf.Max(sumDeathCount, 1f);
        }
        
        // Every upload sends the whole model. Any failure calls onFailure, but the in-memory
        // changes made above are kept.
        NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
        {
            Debug.Log("ServerNetworkManager.ReportGameComplete: Set user data");
            NanooAPIManager.Instance.SetInventoryAPI(userInventory, () =>
            {
                Debug.Log("ServerNetworkManager.ReportGameComplete: Set inventory data");
                if (rankingInfo != null)
                {
                    // The season and total ranking records both use the trophy count as the score
                    // and carry the same rankingUserModel.
                    NanooAPIManager.Instance.SetSeasonRankingRecordInfo(userInfo.trophyCount, rankingUserModel, () =>
                    {
                        Debug.Log("ServerNetworkManager.ReportGameComplete: Set season ranking");
                        NanooAPIManager.Instance.SetTotalRankingRecordInfo(userInfo.trophyCount, rankingUserModel, () =>
                        {
                            Debug.Log("ServerNetworkManager.ReportGameComplete: Set total ranking record");
                            onSuccess();
                        }, (totalRankingUploadResult) =>
                        {
                            Debug.Log("ServerNetworkManager.ReportGameComplete: Failed to set season ranking");
                            onFailure();
                        });
                    }, (seasonRankingUploadResult) =>
                    {
                        Debug.Log("ServerNetworkManager.ReportGameComplete: Failed to set season ranking");
                        onFailure();
                    });
                }
                else
                {
                    onSuccess();
                }
            }, (setResult) =>
            {
                Debug.Log("ServerNetworkManager.ReportGameComplete: Failed to set inventory data");
                onFailure();
            });
        }, (Result) =>
        {
            Debug.Log("ServerNetworkManager.ReportGameComplete: Failed to set user data");
            onFailure();
        });
    }

    /// <summary>
    /// Unlocks a character for gold or gem. It fails early if the balance is short. It adds an
    /// owned instance, deducts the cost, uploads the inventory, and then gives the player
    /// experience. A premium unlock starts the character at CatalogInfo.PremiumUnlockLevelValue and
    /// grants the sum of that many leading RewardExpList entries; a normal unlock starts at level 1
    /// with the first entry.
    /// </summary>
    public void RequestUnlock(CharacterModel targetCharacter, int requiredResourceCount, PaymentMethodType requiredResourceType, bool isPremiumUnlock, Action<int> onSuccess, Action onFailure)
    {
        // First throws when no growth table matches the character's GrowthType.
        ExpModel expModel = balanceInfo.GrowthTableList.First(n => n.GrowthType == targetCharacter.GrowthType);

        if (requiredResourceType == PaymentMethodType.GOLD)
        {
            if (userInventory.GoldCount < requiredResourceCount)
            {
                onFailure();
                return;
            }
        }
        else if (requiredResourceType == PaymentMethodType.GEM)
        {
            if (userInventory.GemCount < requiredResourceCount)
            {
                onFailure();
                return;
            }
        }

        int rewardExp = 0;
        CharacterInstanceModel tmp = new CharacterInstanceModel();
        tmp.Id = targetCharacter.Id;

        if (isPremiumUnlock)
        {
            // Example: PremiumUnlockLevelValue 3 with RewardExpList [10, 20, 30, ...] gives level
            // 3 and 60 experience.
            tmp.Level = CatalogInfo.PremiumUnlockLevelValue;

            for (int i = 0; i < CatalogInfo.PremiumUnlockLevelValue; i++)
            {
                rewardExp += expModel.RewardExpList[i];
            }
        }
        else
        {
            tmp.Level = 1;
            rewardExp = expModel.RewardExpList[0];
        }

        tmp.characterModel = targetCharacter;
        // Nothing checks whether the character is already owned, so callers must only offer
        // unlocks for characters the player does not have.
        userInventory.PurchasedCharacterList.Add(tmp);
        if (requiredResourceType == PaymentMethodType.GOLD)
        {
            userInventory.GoldCount -= requiredResourceCount;
        }
        else if (requiredResourceType == PaymentMethodType.GEM)
        {
            userInventory.GemCount -= requiredResourceCount;
        }
        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            if (userInfo.Level < balanceInfo.MaxUserLevel)
            {
                // UserRequiredExpList is indexed by the current user level. The loop levels up
                // while experience covers the cost, carrying the remainder. Example: level 2, exp
                // 5, need[2] = 20, reward 30 gives exp 35, then level 3 with exp 15; if need[3] =
                // 25 it stops there.
                int currentNeedExp = balanceInfo.UserRequiredExpList[userInfo.Level];
                userInfo.Exp += rewardExp;

                while (userInfo.Exp >= currentNeedExp)
                {
                    userInfo.Level++;
                    userInfo.Exp -= currentNeedExp;

                    currentNeedExp = balanceInfo.UserRequiredExpList[userInfo.Level];
                }

                NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
                {
                    onSuccess(rewardExp);
                }, (result) =>
                {
                    onFailure();
                });
            }
        }, (result) =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Raises an owned character by one level. ELITE characters pay gold from RequireGoldList, kept
    /// in debrisCount. Other characters pay requiredGold plus RequireDebrisList[level] of their own
    /// debris. All checks happen before anything changes, apart from the level-up itself, which is
    /// applied before the cost is deducted. Experience is granted after the inventory upload, in
    /// the same way as RequestUnlock.
    /// </summary>
    public void RequestLevelup(CharacterModel targetCharacter, int targetCharacterLevel, int requiredGold, Action<int> onSuccess, Action onFailure)
    {
        ExpModel expModel = balanceInfo.GrowthTableList.First(n => n.GrowthType == targetCharacter.GrowthType);
        int debrisCount = 0;
        if (targetCharacter.RankType == CharacterType.ELITE)
        {
            // For ELITE ranks the amount from the growth table is gold, not debris; both lists are
            // indexed by the level the character currently has.
            debrisCount = expModel.RequireGoldList[targetCharacterLevel];
        }
        else
        {
            debrisCount = expModel.RequireDebrisList[targetCharacterLevel];
        }

        CharacterInstanceModel tmpInstance;
        if (targetCharacter.RankType  == CharacterType.ELITE)
        {
            if (userInventory.GoldCount < debrisCount)
            {
                onFailure();
                return;
            }
        }
        else
        {
            if (userInventory.GoldCount < requiredGold)
            {
                onFailure();
                return;
            }

            DebrisModel debrisToUse = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == targetCharacter.Id);
            if (debrisToUse != null)
            {
                // Having fewer debris pieces than required, or no debris entry at all, fails
                // before anything changes.
                if (debrisToUse.Count < debrisCount)
                {
                    onFailure();
                    return;
                }
            }
            else
            {
                onFailure();
                return;
            }
        }

        // Experience comes from the same level index as the cost, so it is the reward for leaving
        // targetCharacterLevel.
        int rewardExp = expModel.RewardExpList[targetCharacterLevel];

        tmpInstance = userInventory.PurchasedCharacterList.FirstOrDefault(n => n.Id == targetCharacter.Id);

        if (tmpInstance != null)
        {
            tmpInstance.Level += 1;
        }
        else
        {
            onFailure();
            return;
        }

        if (targetCharacter.RankType == CharacterType.ELITE)
        {
            userInventory.GoldCount -= debrisCount;
        }
        else
        {
            userInventory.GoldCount -= requiredGold;
            DebrisModel tmpDebris = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == targetCharacter.Id);
            if (tmpDebris != null)
            {
                tmpDebris.Count -= debrisCount;
                // Once the new level reaches MaxCharacterLevel, leftover debris becomes gold at
                // 100 each and the count is zeroed. Example: 7 left gives 700 gold.
                // AccumulateCount is kept, because gacha weighting reads it.
                if (tmpInstance.Level >= balanceInfo.MaxCharacterLevel)
                {
                    userInventory.GoldCount += tmpDebris.Count * 100;
                    userInventory.TotalGoldCount += tmpDebris.Count * 100;
                    tmpDebris.Count = 0;
                }
            }
        }

        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            if (userInfo.Level < balanceInfo.MaxUserLevel)
            {
                int currentNeedExp = balanceInfo.UserRequiredExpList[userInfo.Level];
                userInfo.Exp += rewardExp;

                while (userInfo.Exp >= currentNeedExp)
                {
                    userInfo.Level++;
                    userInfo.Exp -= currentNeedExp;

                    currentNeedExp = balanceInfo.UserRequiredExpList[userInfo.Level];
                }

                NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
                {
                    onSuccess(rewardExp);
                }, (result) =>
                {
                    onFailure();
                });
            }
        }, (result) =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Adds the given amount to gems and uploads. A failure reports the fixed string "network".
    /// </summary>
    public void ExchangeToGameMoney(int balance, Action onSuccess, Action<string> onFailure)
    {
        userInventory.GemCount += balance;

        NanooAPIManager.Instance.SetInventoryAPI(userInventory, () =>
        {
            onSuccess();
        }, (result) =>
        {
            onFailure("network");
        });
    }

    /// <summary>
    /// Grants the catalog's free gem reward and stores the claim time in epoch seconds, which
    /// callers can compare with now to enforce a cooldown.
    /// </summary>
    public void RequestFreeGem(Action onSuccess, Action onFailure)
    {
        userInventory.GemCount += catalogInfo.FreeGemReward;
        var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
        userInventory.LastFreeGemOpenTime = span.TotalSeconds;

        NanooAPIManager.Instance.SetInventoryAPI(userInventory, () =>
        {
            onSuccess();
        }, (result) =>
        {
            onFailure();
        });
    }

    #region Purchase
    /// <summary>
    /// Buys a catalog goods item with in-game currency. The Price string is parsed with int.Parse
    /// and checked against gems or gold, depending on PriceType. The item code "gold" adds gold
    /// directly. The two fixed booster ids add GivingAmount minutes to their booster. If the price
    /// is not affordable, nothing changes and onFailure runs.
    /// </summary>
    public void PurchaseNoneCashItem(string id, Action onSuccess, Action onFailure)
    {
        // First throws for an id not in the catalog, so callers pass ids taken from GoodsList.
        GoodsModel tmp = Instance.CatalogInfo.GoodsList.First(n => n.Id == id);

        int hadCount = 0;
        switch (tmp.PriceType)
        {
            case GoodsPriceType.GEM:
                hadCount = userInventory.GemCount;
                break;
            case GoodsPriceType.GOLD:
                hadCount = userInventory.GoldCount;
                break;
        }

        if (int.Parse(tmp.Price) <= hadCount)
        {
            if (tmp.ItemCode == "gold")
            {
                userInventory.GoldCount += tmp.GivingAmount;
            }
            else if (tmp.ItemCode == "booster")
            {
                if (tmp.Id == "item_boost_gold_180")
                {
                    // An expired booster restarts from now, and an active one is extended.
                    // Example: end 1000, now 2000 and 180 minutes gives 2000 + 10800 = 12800; with
                    // end 5000 and now 2000 it gives 5000 + 10800 = 15800.
                    System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
					if (userInventory.GoldBoosterEndTime < span.TotalSeconds)
					{
						userInventory.GoldBoosterEndTime = span.TotalSeconds + tmp.GivingAmount * 60;
					}
					else
					{
						userInventory.GoldBoosterEndTime += tmp.GivingAmount * 60;
					}
                }
                else if (tmp.Id == "item_boost_figure_180")
                {
                    System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
					if (userInventory.FigureBoosterEndTime < span.TotalSeconds)
					{
						userInventory.FigureBoosterEndTime = span.TotalSeconds + tmp.GivingAmount * 60;
					}
					else
					{
						userInventory.FigureBoosterEndTime += tmp.GivingAmount * 60;
					}
                }
            }

            userInventory.GemCount -= int.Parse(tmp.Price);
            NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
            {
                onSuccess();
            }, (result) =>
            {
                onFailure();
            });
        }
        else
        {
            onFailure();
        }
    }

    /// <summary>
    /// Buys one slot of the personal figure shop. The debris goes to the player, or becomes 100
    /// gold per piece if the figure's character is maxed. The slot's price is deducted, the slot is
    /// marked sold out, and the result is returned as a GachaRewardModel with a single entry, so
    /// the gacha result UI can show it.
    /// </summary>
    public void PurchaseFigureItem(string id, Action<GachaRewardModel> onSuccess, Action onFailure)
    {
        // Looks up the slot by the "shop_N" id made in CreateMyFigureShopList; First throws for an
        // unknown id.
        MyFigureShopModel targetItem = Instance.userInventory.MyFigureShopList.First(n => n.MyFigureShopId == id);

        int hadCount = 0;
        switch (targetItem.PaymentType)
        {
            case PaymentMethodType.GOLD:
                hadCount = userInventory.GoldCount;
                break;
            case PaymentMethodType.GEM:
                hadCount = userInventory.GemCount;
                break;
        }

        if (targetItem.Price <= hadCount)
        {
            GachaRewardModel tmpGachaRewardModel = new GachaRewardModel();
            tmpGachaRewardModel.PickedCharacterDebrisList = new List<PickedCharacterDebris>();

            // PickedCharacterDebris is started with default(...) and filled field by field before
            // it is added to the list, which is how RunGachaLogic handles the same type.
            PickedCharacterDebris tmpDebris = default(PickedCharacterDebris);
            tmpDebris.ChracterId = targetItem.FigureId;
            tmpDebris.Count = targetItem.Count;

            tmpGachaRewardModel.Gem = 0;
            tmpGachaRewardModel.Gold = 0;

            DebrisModel tmpDebrisModel = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == targetItem.FigureId);

            // The maxed check uses GetCharacterLevellWithId, which falls back to the balance table
            // level for characters the player does not own.
            if (GetCharacterLevellWithId(targetItem.FigureId) >= balanceInfo.MaxCharacterLevel)
            {
                userInventory.GoldCount += targetItem.Count * 100;
                tmpDebris.shouldConvertToGold = true;
            }
            else
            {
                tmpDebris.shouldConvertToGold = false;

                if (tmpDebrisModel != null)
                {
                    tmpDebrisModel.Count += targetItem.Count;
                    tmpDebrisModel.AccumulateCount += targetItem.Count;
                }
                else
                {
                    DebrisModel newDebris = new DebrisModel();
                    newDebris.Id = targetItem.FigureId;
                    newDebris.Count = targetItem.Count;
                    newDebris.AccumulateCount = targetItem.Count;

                    Instance.UserInventory.OwnedDebrisList.Add(newDebris);
                }
            }

            tmpGachaRewardModel.PickedCharacterDebrisList.Add(tmpDebris);


            switch (targetItem.PaymentType)
            {
                case PaymentMethodType.GOLD:
                    userInventory.GoldCount -= targetItem.Price;
                    break;
                case PaymentMethodType.GEM:
                    userInventory.GemCount -= targetItem.Price;
                    break;
            }
            targetItem.IsSoldOut = true;

            NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
            {
                onSuccess(tmpGachaRewardModel);
            }, (result) =>
            {
                onFailure();
            });
        }
        else
        {
            onFailure();
        }
    }

    /// <summary>
    /// Handles only the fixed 30-day VIP item id; any other id does nothing and calls neither
    /// callback. It raises VIPPassEndTime to the latest expiry PurchaseManager knows for that item,
    /// never lowering it. It registers the VIP postbox subscription if the pass is active and not
    /// yet registered. Then it uploads and refreshes state through NanooInitAfterPurchase, on
    /// upload success and on upload failure alike.
    /// </summary>
    public void PurchaseVIPSubscription(string itemId, Action onSuccess, Action onFailure)
    {
        if (itemId == "fps_vip_pack_30day_tier8")
        {
            if (userInventory.VIPPassEndTime < PurchaseManager.Instance.GetMostRecentSubscriptionInfoExpireDate(itemId))
            {
                userInventory.VIPPassEndTime = PurchaseManager.Instance.GetMostRecentSubscriptionInfoExpireDate(itemId);
            }

            if (IsVIPPassOwned && !HasVIPSubscription)
            {
                NanooAPIManager.Instance.PostboxSubscriptionRegister("fps-BE59B6A8-20FE8283", () =>
                {
                    NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
                    {
                        NanooInitAfterPurchase(onSuccess, onFailure);
                    }, (result) =>
                    {
                        NanooInitAfterPurchase(onSuccess, onFailure);
                    });
                }, () =>
                {
                    onFailure();
                });
            }
            else
            {
                NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
                {
                    NanooInitAfterPurchase(onSuccess, onFailure);
                }, (result) =>
                {
                    NanooInitAfterPurchase(onSuccess, onFailure);
                });
            }
        }
    }

    /// <summary>
    /// Applies a normal or sandbox package: it records the purchase id, unlocks any listed
    /// characters not yet owned at level 1, adds debris, gems and gold, and extends the boosters by
    /// the package's minutes. An unknown id fails before anything changes. Both upload outcomes go
    /// on to the refresh step.
    /// </summary>
    public void PurchasePackage(string itemId, Action onSuccess, Action onFailure)
    {
        PackageModel tmp = instance.catalogInfo.NormalPackageList.Union(instance.catalogInfo.SandboxPackageList).FirstOrDefault(n => n.Id == itemId);
        if (tmp == null)
        {
            onFailure();
            return;
        }

        // The id is added every time, so buying again adds it again.
        userInventory.PurchasedNormalPackageList.Add(tmp.Id);
        foreach (string tmpUnlockCharacterId in tmp.UnlockCharacterIdList)
        {
            // Unlock ids missing from the balance table are skipped.
            CharacterModel unlockCharacter = balanceInfo.CharacterList.FirstOrDefault(n => n.Id == tmpUnlockCharacterId);
            if (unlockCharacter != null)
            {
                if (!userInventory.PurchasedCharacterList.Exists(n => n.Id == unlockCharacter.Id))
                {
                    CharacterInstanceModel tmpInstance = new CharacterInstanceModel();
                    tmpInstance.Id = unlockCharacter.Id;
                    tmpInstance.Level = 1;
                    tmpInstance.characterModel = unlockCharacter;
                    userInventory.PurchasedCharacterList.Add(tmpInstance);
                }
            }
        }

        foreach (DebrisModel tmpDebrisReward in tmp.DebrisRewards)
        {
            DebrisModel owned = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == tmpDebrisReward.Id);

            if (owned != null)
            {
                owned.Count += tmpDebrisReward.Count;
                owned.AccumulateCount += tmpDebrisReward.Count;
            }
            else
            {
                DebrisModel tmpDebris = new DebrisModel();
                tmpDebris.Id = tmpDebrisReward.Id;
                tmpDebris.Count = tmpDebrisReward.Count;
                tmpDebris.AccumulateCount = tmpDebrisReward.Count;

                Instance.UserInventory.OwnedDebrisList.Add(tmpDebris);
            }
        }

        userInventory.GemCount += tmp.GemReward;
        userInventory.GoldCount += tmp.GoldReward;
        userInventory.TotalGoldCount += tmp.GoldReward;

        // A zero booster reward leaves the end time untouched. A non-zero reward uses the same
        // expired-restart and active-extend rule as the goods boosters.
        if (tmp.GoldBoosterReward != 0)
        {
            var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.GoldBoosterEndTime < span.TotalSeconds)
            {
                userInventory.GoldBoosterEndTime = span.TotalSeconds + tmp.GoldBoosterReward * 60;
            }
            else
            {
                userInventory.GoldBoosterEndTime += tmp.GoldBoosterReward * 60;
            }
        }
        if (tmp.FigureBoosterReward != 0)
        {
            var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
            if (userInventory.FigureBoosterEndTime < span.TotalSeconds)
            {
                userInventory.FigureBoosterEndTime = span.TotalSeconds + tmp.FigureBoosterReward * 60;
            }
            else
            {
                userInventory.FigureBoosterEndTime += tmp.FigureBoosterReward * 60;
            }
        }

        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            NanooInitAfterPurchase(onSuccess, onFailure);
        }, (result) =>
        {
            NanooInitAfterPurchase(onSuccess, onFailure);
        });
    }

    /// <summary>
    /// Applies a subscription package. The fixed premium or basic pass id extends that pass by
    /// Period. Every package adds its gem reward and extends infinite respawn, the figure booster,
    /// the gold booster and ads removal by its own amounts. These amounts are added to epoch
    /// seconds, so they are in seconds. It then registers the package's postbox subscription and
    /// uploads.
    /// </summary>
    public void PurchaseSubscriptionPackage(string itemId, Action onSuccess, Action onFailure)
    {
        SubscriptionPackageModel tmp = Instance.CatalogInfo.SubscriptionPackageList.FirstOrDefault(n => n.Id == itemId);

        if (tmp == null)
        {
            onFailure();
            return;
        }

        // One current time is shared by all the extensions below, so they all start from the same
        // instant.
        System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
        if (itemId == "fps_premium_pass_tier25")
        {
            if (userInventory.PremiumPassEndTime < span.TotalSeconds)
            {
                userInventory.PremiumPassEndTime = span.TotalSeconds + tmp.Period;
            }
            else
            {
                userInventory.PremiumPassEndTime += tmp.Period;
            }

        }
        else if (itemId == "fps_basic_pass_tier5")
        {
            if (userInventory.BasicPassEndTime < span.TotalSeconds)
            {
                userInventory.BasicPassEndTime = span.TotalSeconds + tmp.Period;
            }
            else
            {
                userInventory.BasicPassEndTime += tmp.Period;
            }
        }

        userInventory.GemCount += tmp.GemReward;

        if (userInventory.InfiniteRespawnEndTime < span.TotalSeconds)
        {
            userInventory.InfiniteRespawnEndTime = span.TotalSeconds + tmp.UnlimitedRespawnTime;
        }
        else
        {
            userInventory.InfiniteRespawnEndTime += tmp.UnlimitedRespawnTime;
        }

        if (userInventory.FigureBoosterEndTime < span.TotalSeconds)
        {
            userInventory.FigureBoosterEndTime = span.TotalSeconds + tmp.FigureBoosterTime;
        }
        else
        {
            userInventory.FigureBoosterEndTime += tmp.FigureBoosterTime;
        }

        if (userInventory.GoldBoosterEndTime < span.TotalSeconds)
        {
            userInventory.GoldBoosterEndTime = span.TotalSeconds + tmp.GoldBoosterTime;
        }
        else
        {
            userInventory.GoldBoosterEndTime += tmp.GoldBoosterTime;
        }

        if (userInventory.RemoveAdsEndTime < span.TotalSeconds)
        {
            userInventory.RemoveAdsEndTime = span.TotalSeconds + tmp.RemovingAdsTime;
        }
        else
        {
            userInventory.RemoveAdsEndTime += tmp.RemovingAdsTime;
        }

        // Registration comes before the upload. If registration fails, onFailure runs and the
        // inventory changes above stay only in memory.
        NanooAPIManager.Instance.PostboxSubscriptionRegister(tmp.SubscriptionItemId, () =>
        {
            NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
            {
                NanooInitAfterPurchase(onSuccess, onFailure);
            }, (result) =>
            {
                NanooInitAfterPurchase(onSuccess, onFailure);
            });
        }, () =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Registers the fixed VIP postbox subscription and then refreshes, so HasVIPSubscription
    /// reflects the change.
    /// </summary>
    public void RegisterNanooVIPSubscription(Action onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.PostboxSubscriptionRegister("fps-BE59B6A8-20FE8283", () =>
        {
            NanooInitAfterPurchase(onSuccess, onFailure);
        }, () =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Cancels the same fixed subscription and then refreshes subscriptionInfoList through
    /// NanooInitAfterPurchase.
    /// </summary>
    public void CancelNanooVIPSubscription(Action onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.PostboxSubscriptionCancel("fps-BE59B6A8-20FE8283", () =>
        {
            NanooInitAfterPurchase(onSuccess, onFailure);
        }, () =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Runs NanooInit again after a purchase or subscription change, to refresh notices, mail count
    /// and subscriptionInfoList. The steps match the Login callback, but it ends in onSuccess
    /// instead of going on with the login chain. Any init failure reason is replaced by a
    /// parameterless onFailure.
    /// </summary>
    private void NanooInitAfterPurchase(Action onSuccess, Action onFailure)
    {
		NanooAPIManager.Instance.NanooInit((notifications, mailCount, subscriptionList) =>
        {
            isNewAnnouncement = false;
            AnnouncementKey = "";

            if (notifications.ContainsKey(NanooAPIManager.Instance.LanguageCode))
            {
                string noticeValue = notifications[NanooAPIManager.Instance.LanguageCode];
                string noticeKey = "notice" + "_" + NanooAPIManager.Instance.LanguageCode + "_" + noticeValue;
                if (!PlayerPrefs.HasKey(noticeKey))
                {
                    isNewAnnouncement = true;
                    AnnouncementKey = noticeKey;
                }
            }

            newMailCount = mailCount;

            subscriptionInfoList.Clear();
            if (subscriptionList != null && subscriptionList.Count > 0)
            {
                foreach (Dictionary<string, object> item in subscriptionList)
                {
                    SubscriptionInfoModel tmp = new SubscriptionInfoModel();
                    tmp.SubscrptionID = item["product"].ToString();
                    var span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                    tmp.EndTime = (double)item["ttl"] + span.TotalSeconds;
                    subscriptionInfoList.Add(tmp);
                }
            }

            onSuccess();
		}, (reason) =>
		{
			onFailure();
		});
    }

    #endregion

    #region Gacha
    /// <summary>
    /// Opens the catalog gacha box with the given id. RunGachaLogic has already added the rewards
    /// to the inventory before payment is applied here. FREE records the open time in epoch
    /// seconds; GEM and FRIEND_POINT subtract the price. The upload outcome decides which callback
    /// runs. First throws for an unknown id.
    /// </summary>
    public void Gacha(string itemId, Action<GachaRewardModel> onSuccess, Action onFailure)
    {
        GachaModel tmp = catalogInfo.GachaList.First(n => n.Id == itemId);

        GachaRewardModel gachaRewardInfo = RunGachaLogic(tmp.GachaBox);

        switch (tmp.PaymentMethod)
        {
            case PaymentMethodType.FREE:
                System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                userInventory.LastOpenTime = span.TotalSeconds;
                break;
            case PaymentMethodType.GEM:
                userInventory.GemCount = userInventory.GemCount - tmp.Price;
                break;
            case PaymentMethodType.FRIEND_POINT:
                userInventory.FriendPoint = userInventory.FriendPoint - tmp.Price;
                break;
        }

        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            onSuccess(gachaRewardInfo);
        }, (result) =>
        {
            onFailure();
        });
    }
    #endregion

    #region Validation
    public void ValidateiOSPurchase(string productId, string receipt, string currencyCode, double purchasePrice, Action onSuccess, Action onFailure)
    {
    }

    /// <summary>
    /// Passes the receipt and signature to the backend for validation. On success the backend
    /// returns the purchased item id, which AfterValidate turns into an inventory grant.
    /// </summary>
    public void ValidateAndroidPurchase(string productId, string receipt, string signature, string currencyCode, double purchasePrice, Action onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.ValidateAndroidPurchase(productId, receipt, signature, currencyCode, purchasePrice, (purchasedItemId) =>
        {
            AfterValidate(purchasedItemId, onSuccess, onFailure);
        }, () =>
        {
            onFailure();
        });
    }
    #endregion

    #region Validation Common
    /// <summary>
    /// Grants whatever the validated product id maps to. Goods with code "gem" add gems. The two
    /// booster goods add GivingAmount days, at 86400 seconds each, to ads removal or infinite
    /// respawn. The ticket goods add respawn tickets. Normal, sandbox, VIP and subscription
    /// packages are passed to their purchase methods, which upload on their own, so this method
    /// returns at once for them. The catalog reset ticket adds one stat reset ticket.
    /// </summary>
    private void AfterValidate(string purchasedItemId, Action onSuccess, Action onFailure)
    {
        Debug.Log("SeverNetworkManager.AfterValidate: " + purchasedItemId);

        if (catalogInfo.GoodsList.Exists(n => n.Id == purchasedItemId))
        {
            GoodsModel tmp = Instance.CatalogInfo.GoodsList.First(n => n.Id == purchasedItemId);
            if (tmp.ItemCode == "gem")
            {
                userInventory.GemCount += tmp.GivingAmount;
            }
            else if (tmp.ItemCode == "booster")
            {
                if (tmp.Id == "fps_remove_ads_30days_tier3")
                {
                    System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
					if (userInventory.RemoveAdsEndTime < span.TotalSeconds)
					{
						userInventory.RemoveAdsEndTime = span.TotalSeconds + tmp.GivingAmount * 86400;
					}
					else
					{
						userInventory.RemoveAdsEndTime += tmp.GivingAmount * 86400;
					}
                }
                else if (tmp.Id == "fps_reticket_7days_tier4")
                {
                    System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
					if (userInventory.InfiniteRespawnEndTime < span.TotalSeconds)
					{
						userInventory.InfiniteRespawnEndTime = span.TotalSeconds + tmp.GivingAmount * 86400;
					}
					else
					{
						userInventory.InfiniteRespawnEndTime += tmp.GivingAmount * 86400;
					}
                }
                else if (tmp.Id == "fps_reticket_x30_tier2")
                {
                    userInventory.RespawnTicket += tmp.GivingAmount;
                }
            }
        }
        else
        {
            if (catalogInfo.NormalPackageList.Exists(n => n.Id == purchasedItemId))
            {
                PurchasePackage(purchasedItemId, onSuccess, onFailure);
                return;
            }
            else if (catalogInfo.SandboxPackageList.Exists(n => n.Id == purchasedItemId))
            {
                PurchasePackage(purchasedItemId, onSuccess, onFailure);
                return;
            }
            else if (catalogInfo.VIPPackageList.Exists(n => n.Id == purchasedItemId))
            {
                // Any VIP package id is mapped to the single fixed VIP item that
                // PurchaseVIPSubscription accepts.
                PurchaseVIPSubscription("fps_vip_pack_30day_tier8", onSuccess, onFailure);
                return;
            }
            else if (catalogInfo.SubscriptionPackageList.Exists(n => n.Id == purchasedItemId))
            {
                PurchaseSubscriptionPackage(purchasedItemId, onSuccess, onFailure);
                return;
            }
            else if (purchasedItemId == catalogInfo.ResetTicket.Id)
            {
                userInventory.StatResetTicket += 1;
            }
        }

        // Both upload outcomes call onSuccess, so a validated purchase is reported as granted even
        // if saving the inventory failed.
        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            onSuccess();
        }, (result) =>
        {
            onSuccess();
        });     
    }
    #endregion

    /// <summary>
    /// Thin pass-throughs to NanooAPIManager's help, forum and screenshot views.
    /// </summary>
    public void OpenHelp()
    {
        NanooAPIManager.Instance.OpenHelp();
    }

    public void OpenForum()
    {
        NanooAPIManager.Instance.OpenForum();
    }

    public void OpenScreenshot()
    {
        NanooAPIManager.Instance.OpenScreenshot();
    }

    /// <summary>
    /// Opens a given forum URL; OnGetSeasonInfo uses it for the server-check page.
    /// </summary>
    public void OpenForumView(string url)
    {
        NanooAPIManager.Instance.OpenForumView(url);
    }

    public void GetForumThread(Action<List<NewsModel>> onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.ForumThread(onSuccess, onFailure);
    }

    /// <summary>
    /// Redeems a coupon and applies the returned item code and count. "pre_order" unlocks one fixed
    /// character if not owned, plus a flat 30000 gold. "gold", "gem" and "respawn_ticket" add the
    /// count. The booster codes add minutes. Codes starting with "debris" add debris, and codes
    /// starting with "character" unlock that character id. Both upload outcomes call onSuccess;
    /// only a failed redeem calls onFailure.
    /// </summary>
    public void RedeemCoupon(string code, Action onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.RedeemCoupon(code, (itemCode, itemCount) => {
            if (itemCode == "pre_order")
            {
                CharacterModel unlockCharacter = balanceInfo.CharacterList.FirstOrDefault(n => n.Id == "character_005_jumper");
                if (unlockCharacter != null)
                {
                    if (!userInventory.PurchasedCharacterList.Exists(n => n.Id == unlockCharacter.Id))
                    {
                        CharacterInstanceModel tmpInstance = new CharacterInstanceModel();
                        tmpInstance.Id = unlockCharacter.Id;
                        tmpInstance.Level = 1;
                        tmpInstance.characterModel = unlockCharacter;
                        userInventory.PurchasedCharacterList.Add(tmpInstance);
                    }
                }

                userInventory.GoldCount += 30000;
            }
            else if (itemCode == "gold")
            {
                userInventory.GoldCount += itemCount;
            }
            else if (itemCode == "gem")
            {
                userInventory.GemCount += itemCount;
            }
            else if (itemCode == "boost_gold_mins")
            {
                System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                if (userInventory.GoldBoosterEndTime < span.TotalSeconds)
                {
                    userInventory.GoldBoosterEndTime = span.TotalSeconds + itemCount * 60;
                }
                else
                {
                    userInventory.GoldBoosterEndTime += itemCount * 60;
                }
            }
            else if (itemCode == "boost_figure_mins")
            {
                System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                if (userInventory.FigureBoosterEndTime < span.TotalSeconds)
                {
                    userInventory.FigureBoosterEndTime = span.TotalSeconds + itemCount * 60;
                }
                else
                {
                    userInventory.FigureBoosterEndTime += itemCount * 60;
                }
            }
            else if (itemCode == "respawn_ticket")
            {
                userInventory.RespawnTicket += itemCount;
            }
            else if (itemCode.Substring(0, 6) == "debris")
            {
                // Skips the six letters of "debris" and one separator. Example:
                // "debris_character_002" gives debris id "character_002".
                string debrisId = itemCode.Substring(7);

                DebrisModel tmpDebrisModel = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == debrisId);

                if (tmpDebrisModel != null)
                {
                    tmpDebrisModel.Count += itemCount;
                    tmpDebrisModel.AccumulateCount += itemCount;
                }
                else
                {
                    DebrisModel newDebris = new DebrisModel();
                    newDebris.Id = debrisId;
                    newDebris.Count = itemCount;
                    newDebris.AccumulateCount = itemCount;

                    Instance.UserInventory.OwnedDebrisList.Add(newDebris);
                }
            }
            else if (itemCode.Substring(0, 9) == "character")
            {
                // For this prefix the whole item code is the character id; unknown ids and
                // characters already owned are ignored.
                CharacterModel unlockCharacter = balanceInfo.CharacterList.FirstOrDefault(n => n.Id == itemCode);
                if (unlockCharacter != null)
                {
                    if (!userInventory.PurchasedCharacterList.Exists(n => n.Id == unlockCharacter.Id))
                    {
                        CharacterInstanceModel tmpInstance = new CharacterInstanceModel();
                        tmpInstance.Id = unlockCharacter.Id;
                        tmpInstance.Level = 1;
                        tmpInstance.characterModel = unlockCharacter;
                        userInventory.PurchasedCharacterList.Add(tmpInstance);
                    }
                }
            }

            NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
            {
                onSuccess();
            }, (result) =>
            {
                onSuccess();
            });
        }, () =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Loads the post list. It clears the unread count and the current list, then uses the new list
    /// whenever it is not null. A null result leaves the mailbox empty, not unchanged.
    /// </summary>
    public void UpdateMail(Action onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.GetPostList((recentPostList) =>
        {
            newMailCount = 0;
            mailBox.Clear();

            if (recentPostList != null)
            {
                // Holds the server's list object itself, so MailBox returns that same list.
                mailBox = recentPostList;
            }

            onSuccess();
        }, () =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// Claims one post item by its UID and applies the returned code and count with the same rules
    /// as RedeemCoupon, leaving out the pre-order and character unlocks. Both upload outcomes call
    /// onSuccess.
    /// </summary>
    public void ReceiveMail(string itemUID, Action onSuccess, Action onFailure)
    {
        NanooAPIManager.Instance.GetPostItem(itemUID, (itemCode, itemCount) =>
        {
            if (itemCode == "gold")
            {
                userInventory.GoldCount += itemCount;
            }
            else if (itemCode == "gem")
            {
                userInventory.GemCount += itemCount;
            }
            else if (itemCode == "boost_gold_mins")
            {
                System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                if (userInventory.GoldBoosterEndTime < span.TotalSeconds)
                {
                    userInventory.GoldBoosterEndTime = span.TotalSeconds + itemCount * 60;
                }
                else
                {
                    userInventory.GoldBoosterEndTime += itemCount * 60;
                }
            }
            else if (itemCode == "boost_figure_mins")
            {
                System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                if (userInventory.FigureBoosterEndTime < span.TotalSeconds)
                {
                    userInventory.FigureBoosterEndTime = span.TotalSeconds + itemCount * 60;
                }
                else
                {
                    userInventory.FigureBoosterEndTime += itemCount * 60;
                }
            }
            else if (itemCode == "respawn_ticket")
            {
                userInventory.RespawnTicket += itemCount;
            }
            else if (itemCode.Substring(0, 6) == "debris")
            {
                string debrisId = itemCode.Substring(7);

                DebrisModel tmpDebrisModel = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == debrisId);

                if (tmpDebrisModel != null)
                {
                    tmpDebrisModel.Count += itemCount;
                    tmpDebrisModel.AccumulateCount += itemCount;
                }
                else
                {
                    DebrisModel newDebris = new DebrisModel();
                    newDebris.Id = debrisId;
                    newDebris.Count = itemCount;
                    newDebris.AccumulateCount = itemCount;

                    Instance.UserInventory.OwnedDebrisList.Add(newDebris);
                }
            }
            NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
            {
                onSuccess();
            }, (result) =>
            {
                onSuccess();
            });
        }, () =>
        {
            onFailure();
        });
    }

    /// <summary>
    /// These ranking wrappers forward to NanooAPIManager and replace any server error with a fixed
    /// readable message.
    /// </summary>
    public void GetMyBestScore(Action<MyRankingDataModel> onSuccess, Action<string> onFailure)
    {
        NanooAPIManager.Instance.GetMyBestRankingInfo((result) =>
        {
            onSuccess(result);
        }, (result) =>
        {
            onFailure("Failed to get my best score.");
        });
    }

    public void GetMySeasonWorldRankingScore(int seasonNumber, Action<MyRankingDataModel, int> onSuccess, Action<string> onFailure)
    {
        NanooAPIManager.Instance.GetMySeasonWorldRankingInfo(seasonNumber, (result, totalPlayerCount) =>
        {
            onSuccess(result, totalPlayerCount);
        }, (result) =>
        {
            onFailure("Failed to get my season world ranking score.");
        });
    }

    public void GetMySeasonRegionRankingScore(int seasonNumber, Action<MyRankingDataModel> onSuccess, Action<string> onFailure)
    {
        // The region is the ISO code FlagDataManager gives for the player's flag index, so
        // changing the flag changes which region board is queried.
        NanooAPIManager.Instance.GetMySeasonRegionRankingInfo(seasonNumber, FlagDataManager.Instance.GetISOCode(instance.userInfo.FlagIndex), (result) =>
         {
             onSuccess(result);
         }, (result) =>
         {
             onFailure("Failed to get my season region ranking score.");
         });
    }

    public void GetWorldRankingTable(int SeasonNumber, int limit, Action<ArrayList> onSuccess, Action<string> onFailure)
    {
        NanooAPIManager.Instance.SeasonWorldRanking(SeasonNumber, limit, (result) =>
        {
            onSuccess(result);
        }, (result) =>
        {
            onFailure("Failed to get world ranking table.");
        });
    }

    public void GetRegionRankingTable(int SeasonNumber, int limit, Action<ArrayList> onSuccess, Action<string> onFailure)
    {
        NanooAPIManager.Instance.SeasonRegionRanking(SeasonNumber, FlagDataManager.Instance.GetISOCode(instance.userInfo.FlagIndex), limit, (result) =>
        {
            onSuccess(result);
        }, (result) =>
        {
            onFailure("Failed to get region ranking table.");
        });
    }

    /// <summary>
    /// Works out the season reward tier for the season last played. The player's best score and
    /// world rank come from two chained requests. When a rank is found, trophies above 100 are
    /// halved in the excess, and the tier follows from rank 1 or from the rank's percentile among
    /// all players. The tier, best score and rank go to onSuccess. With no rank, onFailure runs.
    /// </summary>
    public void GetRankingReward(Action<int, int, int> onSuccess, Action<string> onFailure) // int out param is rewardType
    {
        // Get best ranking info
        int myBestScore = 0;
        int myWorldRank = -1;

        GetMyBestScore((myBestScoreResult) =>
        {
            // A Ranking of -1 means no entry, so the score stays 0.
            if (myBestScoreResult.Ranking != -1)
            {
                myBestScore = myBestScoreResult.Score;
            }

            GetMySeasonWorldRankingScore(userInfo.LastParticipatedSeason, (mySeasonWorldrankingScoreResult, totalPlayerCount) =>
            {
                if (mySeasonWorldrankingScoreResult.Ranking != -1)
                {
                    myWorldRank = mySeasonWorldrankingScoreResult.Ranking;
                }

                if (myWorldRank != -1)
                {
                    int rewardType = -1;

                    if (userInfo.trophyCount >= 100)
                    {
                        // Example: 180 trophies becomes (80 / 2) + 100 = 140, while 100 or fewer
                        // stay as they are. This changes userInfo only in memory;
                        // ReceiveRankingReward's upload saves it.
                        userInfo.trophyCount = ((userInfo.trophyCount - 100) / 2) + 100;
                    }
                        
                    if (myWorldRank == 1)
                    {
                        rewardType = 0;
                    }
                    else
                    {
                        // The percentile of the rank among all players. Example: rank 5 of 1000 is
                        // 0.5, giving tier 1; rank 150 of 1000 is 15, giving tier 3; anything
                        // above 50 gives tier 7. Rank 1 is tier 0 whatever the player count.
                        float nFRank = ((float)myWorldRank / (float)totalPlayerCount) * 100f;

                        if (nFRank <= 1f)
                        {
                            rewardType = 1;
                        }
                        else if (nFRank <= 10f)
                        {
                            rewardType = 2;
                        }
                        else if (nFRank <= 20f)
                        {
                            rewardType = 3;
                        }
                        else if (nFRank <= 30f)
                        {
                            rewardType = 4;
                        }
                        else if (nFRank <= 40f)
                        {
                            rewardType = 5;
                        }
                        else if (nFRank <= 50f)
                        {
                            rewardType = 6;
                        }
                        else
                        {
                            rewardType = 7;
                        }

                    }

                        
                    onSuccess(rewardType, myBestScore, myWorldRank);
                }
                else
                {
                    onFailure("Failed to find season ranking.");
                }

            }, (mySeasonWorldrankingScoreErrorCode) =>
            {
                onFailure(mySeasonWorldrankingScoreErrorCode);
            });
        }, (myBestScoreErrorCode) =>
        {
            onFailure(myBestScoreErrorCode);
        });
    }

    /// <summary>
    /// Claims a tier's reward. It first sets LastParticipatedSeason to the current season and
    /// uploads the user record. Then it adds the tier's items: "gem" and "gold" codes add currency,
    /// and codes containing "character" add debris under that code as id. Last it uploads the
    /// inventory. First throws if the balance table has no such tier, and rankingInfo must not be
    /// null.
    /// </summary>
    public void ReceiveRankingReward(int rewardTier, Action onSuccess, Action<string> onFailure)
    {
        userInfo.LastParticipatedSeason = rankingInfo.SeasonNumber;
        NanooAPIManager.Instance.SetUserDataAPI(userInfo, () =>
        {
            RankingRewardModel targetRankingRewardModel = balanceInfo.RankingRewardList.First(n => n.RewardTier == rewardTier);

            foreach (RankingRewardItemModel item in targetRankingRewardModel.RewardItems)
            {
                if (item.ItemCode == "gem")
                {
                    userInventory.GemCount += item.Count;
                }
                else if (item.ItemCode == "gold")
                {
                    userInventory.GoldCount += item.Count;
                    userInventory.TotalGoldCount += item.Count;
                }
                else if (item.ItemCode.Contains("character"))
                {
                    DebrisModel ownedDebris = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == item.ItemCode);
                    if (ownedDebris != null)
                    {
                        ownedDebris.Count += item.Count;
                        ownedDebris.AccumulateCount += item.Count;
                    }
                    else
                    {
                        DebrisModel newDebris = new DebrisModel();
                        newDebris.Id = item.ItemCode;
                        newDebris.Count = item.Count;
                        newDebris.AccumulateCount = item.Count;
                        userInventory.OwnedDebrisList.Add(newDebris);
                    }
                }
            }

            NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
            {
                onSuccess();
            }, (SetInventoryErrorCode) =>
            {
                onFailure("Failed to receive ranking reward");
            });
        }, (SetUserDataErrorCode) =>
        {
            onFailure(SetUserDataErrorCode);
        });
    }

    /// <summary>
    /// A busy flag that callers can set before a refresh. RefreshMyFigureShopList clears it after
    /// either upload outcome.
    /// </summary>
    public bool OnRefreshingFigureShop = false;

    /// <summary>
    /// Replaces the personal figure shop with a newly rolled list and schedules the next free
    /// refresh at now plus the catalog's refresh interval in seconds. For a paid refresh the
    /// configured price is subtracted without a balance check, so callers must check first.
    /// </summary>
    public void RefreshMyFigureShopList(bool isFreeRefresh, Action onSuccess, Action<string> onFailure)
    {
        userInventory.MyFigureShopList = null;
        userInventory.MyFigureShopList = CreateMyFigureShopList();

        System.TimeSpan span = System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
        userInventory.NextRefreshFigureShopTime = span.TotalSeconds + catalogInfo.FigureItemShopInfo.ShopRefreshTime;

        if (!isFreeRefresh)
        {
            if (catalogInfo.FigureItemShopInfo.ShopRefreshPaymentType == PaymentMethodType.GOLD)
            {
                userInventory.GoldCount -= catalogInfo.FigureItemShopInfo.ShopRefreshPrice;
            }
            else if (catalogInfo.FigureItemShopInfo.ShopRefreshPaymentType == PaymentMethodType.GEM)
            {
                userInventory.GemCount -= catalogInfo.FigureItemShopInfo.ShopRefreshPrice;
            }
        }

        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            OnRefreshingFigureShop = false;
            onSuccess();
        }, (SetInventoryErrorCode) =>
        {
            OnRefreshingFigureShop = false;
            onFailure("Failed to refresh my figure shop");
        });
    }

    /// <summary>
    /// Builds the shop slots. It draws MaxSlot distinct random figures, then draws bundles in three
    /// groups: FreeSlot free bundles, then GoldSlot gold bundles, then GemSlot gem bundles, joined
    /// in that order. Slot i pairs figure i with bundle i, so the three slot counts together must
    /// reach MaxSlot or the bundle index goes out of range. Slots where either side is null are
    /// skipped, and ids are numbered only for the slots kept.
    /// </summary>
    private List<MyFigureShopModel> CreateMyFigureShopList()
    {
        List<MyFigureShopModel> ret = new List<MyFigureShopModel>();

        int myFigureShopIndex = 0;

        List<FigureBundleModel> figureBundleList = new List<FigureBundleModel>();
        List<FigureItemModel> figureItemList = new List<FigureItemModel>();

        figureItemList = GetRandomFigureList(catalogInfo.FigureItemShopInfo.MaxSlot);

        List<FigureBundleModel> tmpFreeBundleList = GetBundleList(PaymentMethodType.FREE, catalogInfo.FigureItemShopInfo.FreeSlot);
        if (tmpFreeBundleList != null)
        {
            figureBundleList = figureBundleList.Concat(tmpFreeBundleList).ToList();
        }
        List<FigureBundleModel> tmpGoldBundleList = GetBundleList(PaymentMethodType.GOLD, catalogInfo.FigureItemShopInfo.GoldSlot);
        if (tmpGoldBundleList != null)
        {
            figureBundleList = figureBundleList.Concat(tmpGoldBundleList).ToList();
        }
        List<FigureBundleModel> tmpGemBundleList = GetBundleList(PaymentMethodType.GEM, catalogInfo.FigureItemShopInfo.GemSlot);
        if (tmpGemBundleList != null)
        {
            figureBundleList = figureBundleList.Concat(tmpGemBundleList).ToList();
        }

        for (int i = 0; i < catalogInfo.FigureItemShopInfo.MaxSlot; i++)
        {
            MyFigureShopModel tmp = new MyFigureShopModel();

            FigureItemModel figureItem = figureItemList[i];
            FigureBundleModel figureBundle = figureBundleList[i];

            if (figureItem != null && figureBundle != null)
            {
                tmp.MyFigureShopId = "shop_" + myFigureShopIndex;
                tmp.FigureId = figureItem.FigureId;
                tmp.IsSoldOut = false;
                tmp.Count = figureBundle.FigureCount;
                tmp.PaymentType = figureBundle.PaymentMethod;

                switch (figureBundle.PaymentMethod)
                {
                    case PaymentMethodType.FREE:
                        tmp.Price = 0;
                        break;
                    case PaymentMethodType.GEM:
                        // Gem price is per figure and fractional, and the product is cut off
                        // toward zero. Example: 1.5 gems times 3 figures gives 4.5, stored as 4.
                        // Gold price is an integer, so it multiplies exactly.
                        tmp.Price = (int)(figureItem.GemPrice * tmp.Count);
                        break;
                    case PaymentMethodType.GOLD:
                        tmp.Price = figureItem.GoldPrice * tmp.Count;
                        break;
                }

                ret.Add(tmp);

                myFigureShopIndex++;
            }
        }

        return ret;
    }

    /// <summary>
    /// Draws without replacement: every pick removes its row from a copy of the catalog list, so
    /// the same figure cannot appear twice. slotCount must not exceed the number of figure items,
    /// or indexing an empty copy fails.
    /// </summary>
    private List<FigureItemModel> GetRandomFigureList(int slotCount)
    {
        List<FigureItemModel> dataSheet = new List<FigureItemModel>();
        foreach(FigureItemModel item in catalogInfo.FigureItemShopInfo.FigureItemList)
        {
            dataSheet.Add(item);
        }

        List<FigureItemModel> ret = new List<FigureItemModel>();

        for(int i = 0; i < slotCount; i++)
        {
            int randomIdx = UnityEngine.Random.Range(0, dataSheet.Count);
            // Looks the figure up again in the catalog by id, so the list holds the catalog's own
            // objects; with duplicate FigureIds the first match is used.
            FigureItemModel tmp = catalogInfo.FigureItemShopInfo.FigureItemList.FirstOrDefault(n => n.FigureId == dataSheet[randomIdx].FigureId);
            ret.Add(tmp);
            dataSheet.RemoveAt(randomIdx);
        }
        return ret;
    }

    /// <summary>
    /// Picks slotCount bundles of one payment method by weight, without replacement. A cumulative
    /// table of half-open ranges is built from PickedWeight. After each pick the rows after it are
    /// moved down by the picked row's width, so the ranges stay contiguous from 0 and the next draw
    /// covers only the remaining weight. Example: weights A 10, B 30, C 60 give [0,10), [10,40),
    /// [40,100). A draw of 25 picks B, C becomes [10,70), and the next draw is in 0..69.
    /// </summary>
    private List<FigureBundleModel> GetBundleList(PaymentMethodType paymentMethod, int slotCount)
    {
        int totalWeight = 0;
        List<ProbabilityObject> probabilitySheet = new List<ProbabilityObject>();
        int currentWeight = 0;

        foreach (FigureBundleModel item in catalogInfo.FigureItemShopInfo.FigureBundleList)
        {
            if (item.PaymentMethod == paymentMethod)
            {
                totalWeight += item.PickedWeight;
                ProbabilityObject newRow;
                newRow.objectId = item.BundleId;
                newRow.min = currentWeight;
                newRow.max = totalWeight;
                probabilitySheet.Add(newRow);
                currentWeight = newRow.max;
            }
        }

        List<FigureBundleModel> ret = new List<FigureBundleModel>();
        for(int i = 0; i < slotCount; i++)
        {
            // The integer Random.Range excludes the maximum, so the draw runs from 0 to total
            // weight minus one, which always falls in some range. If no bundle has this payment
            // method, the empty table makes this index fail.
            int pickedWeight = UnityEngine.Random.Range(0, probabilitySheet[probabilitySheet.Count - 1].max);
            // A zero-weight row has min equal to max, so no draw ever matches it.
            ProbabilityObject selectedRow = probabilitySheet.First(n => n.min <= pickedWeight && n.max > pickedWeight);
            int index = probabilitySheet.IndexOf(selectedRow);
            int deltaWeight = selectedRow.max - selectedRow.min;

            for (int j = index + 1; j < probabilitySheet.Count; j++)
            {
                ProbabilityObject newRow;
                newRow.objectId = probabilitySheet[j].objectId;
                newRow.min = probabilitySheet[j].min - deltaWeight;
                newRow.max = probabilitySheet[j].max - deltaWeight;
                probabilitySheet[j] = newRow;
            }

            FigureBundleModel tmpModel = new FigureBundleModel();
            tmpModel = catalogInfo.FigureItemShopInfo.FigureBundleList.FirstOrDefault(n => n.BundleId == selectedRow.objectId);
            ret.Add(tmpModel);
            probabilitySheet.Remove(selectedRow);
        }
        return ret;
    }

    /// <summary>
    /// One row of a weighted table, covering the half-open range [min, max) of cumulative weight;
    /// used by GetBundleList and RunGachaLogic.
    /// </summary>
    private struct ProbabilityObject
    {
        public string objectId;
        public int min;
        public int max;
    }

    /// <summary>
    /// Starts a new daily quest. Shortening is turned off, the quest is marked active, the start
    /// time is stored in epoch seconds, a random quest from the balance table is set up at progress
    /// 0, and NextQuestReceiveTime is set to -1 while the quest runs.
    /// </summary>
    public void RenewDailyQuest(Action onSuccess, Action<string> onFailure)
    {
        userInventory.IsAvailableQuestTimeShorten = false;
        userInventory.IsQuestActive = true;
        userInventory.CurrentQuestGetTime = (System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;
        userInventory.CurrentQuest = new QuestModel();
        QuestModel tmpQuest = balanceInfo.QuestInfoList[UnityEngine.Random.Range(0, balanceInfo.QuestInfoList.Count)];
        userInventory.CurrentQuest.Type = tmpQuest.Type;
        userInventory.CurrentQuest.CurrentValue = 0;
        userInventory.CurrentQuest.GoalValue = tmpQuest.GoalValue;
        userInventory.CurrentQuest.Reward = tmpQuest.Reward;
        userInventory.NextQuestReceiveTime = -1;

        NanooAPIManager.Instance.SetInventoryAPI(UserInventory, () =>
        {
            onSuccess();
        }, (SetInventoryErrorCode) =>
        {
            onFailure("Failed to renew daily quest");
        });
    }

    /// <summary>
    /// Pays out a finished quest. If progress is below the goal it returns without calling either
    /// callback. Otherwise it runs the quest's reward box through RunGachaLogic, which applies the
    /// rewards straight to the inventory. It then closes the quest, lets the wait be shortened, and
    /// sets when the next quest becomes available, based on how long this quest took.
    /// </summary>
    public void CompleteDailyQuest(Action<GachaRewardModel> onSuccess, Action<string> onFailure)
    {
        if (userInventory.CurrentQuest.CurrentValue < userInventory.CurrentQuest.GoalValue)
        {
            return;
        }

        GachaRewardModel gachaRewardInfo = RunGachaLogic(userInventory.CurrentQuest.Reward);

        userInventory.IsAvailableQuestTimeShorten = true;
        userInventory.IsQuestActive = false;
        userInventory.CurrentQuest = null;
        userInventory.LastQuestRewardGetTime = (System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;
        // The time between getting the quest and completing it. It is read before
        // CurrentQuestGetTime is reset to -1 on the next line.
        double delta = System.Math.Abs(userInventory.LastQuestRewardGetTime - userInventory.CurrentQuestGetTime);
        userInventory.CurrentQuestGetTime = -1;

        // Two days or more since the quest was taken makes the next one available now. Between one
        // and two days, the player waits out the rest of two days; example: delta 100000 gives now
        // + 72800. One day or less waits a full 86400 seconds.
        if (delta >= 172800)
        {
            userInventory.NextQuestReceiveTime = (System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;
        }
        else if (delta < 172800 && delta > 86400)
        {
            userInventory.NextQuestReceiveTime = 172800 - delta + (System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;
        }
        else
        {
            userInventory.NextQuestReceiveTime = 86400 + (System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;
        }

        NanooAPIManager.Instance.SetInventoryAPI(userInventory, () =>
        {
            onSuccess(gachaRewardInfo);
        }, (SetInventoryErrorCode) =>
        {
            onFailure("Failed to complete daily quest");
        });
    }

    /// <summary>
    /// Spends QuestShortenGemPrice gems to bring NextQuestReceiveTime forward by QuestShortenTime,
    /// not below 0. With too few gems it fails before anything changes. Shortening is then turned
    /// off until the next completion turns it back on.
    /// </summary>
    public void TimeShortenDailyQuest(Action onSuccess, Action<string> onFailure)
    {
        if (userInventory.GemCount < balanceInfo.QuestShortenGemPrice)
        {
            onFailure("Failed to quest time shorten");
            return;
        }

        userInventory.GemCount -= balanceInfo.QuestShortenGemPrice;

        userInventory.IsAvailableQuestTimeShorten = false;
        userInventory.NextQuestReceiveTime -= balanceInfo.QuestShortenTime;

        if (userInventory.NextQuestReceiveTime < 0)
        {
            userInventory.NextQuestReceiveTime = 0;
        }

        NanooAPIManager.Instance.SetInventoryAPI(userInventory, () =>
        {
            onSuccess();
        }, (SetInventoryErrorCode) =>
        {
            onFailure("Failed to quest time shorten");
        });

    }

    /// <summary>
    /// Rolls a gacha box and applies the result to the inventory. Only released, non-ELITE
    /// characters can drop, and their weights favor characters the player has collected less of.
    /// The box's TotalDebrisCount is split among a random number of distinct characters. Debris for
    /// maxed characters becomes 100 gold per piece and is marked shouldConvertToGold. Optional gem
    /// and gold ranges are rolled and added as well.
    /// </summary>
    private GachaRewardModel RunGachaLogic(GachaBoxModel gahcaBox)
    {
        GachaRewardModel gachaRewardInfo = new GachaRewardModel();

        gachaRewardInfo.PickedCharacterDebrisList = new List<PickedCharacterDebris>();

        int debrisCount = gahcaBox.TotalDebrisCount;
        // The integer Random.Range with max + 1 makes both bounds possible. Example: min 2 and max
        // 4 gives 2, 3 or 4 characters.
        int debrisType = UnityEngine.Random.Range(gahcaBox.MinDebrisType, gahcaBox.MaxDebrisType + 1);

        int totalWeight = 0;
        List<ProbabilityObject> probabilitySheet = new List<ProbabilityObject>();
        int currentWeight = 0;

        int accumulateDebrisCount = 0;
        int ownedCharacterCount = 0;
        foreach(DebrisModel item in userInventory.OwnedDebrisList)
        {
            CharacterModel tmpCharacter = balanceInfo.CharacterList.FirstOrDefault(n => n.Id == item.Id);
            if (tmpCharacter != null && tmpCharacter.RankType != CharacterType.ELITE && tmpCharacter.IsReleased)
            {
                ownedCharacterCount++;
                accumulateDebrisCount += item.AccumulateCount;
            }
        }

        // The average lifetime debris per counted character. It is only used when
        // accumulateDebrisCount is non-zero, which means at least one character was counted, so a
        // zero count never reaches the weight formula.
        float deviation = (float)accumulateDebrisCount / ownedCharacterCount;

        foreach (CharacterModel character in balanceInfo.CharacterList)
        {
            if (character.RankType != CharacterType.ELITE && character.IsReleased)
            {
                // Weight is 100 times the average divided by this character's lifetime debris, so
                // under-collected characters weigh more. Unowned characters get 1000, and owned
                // ones with no lifetime debris stay at 100. Example: A has 10 and B has 30,
                // average 20, so A gets 200 and B gets 66.
                int weight = 100;

                DebrisModel tmpDebris = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == character.Id);
                if (tmpDebris != null)
                {
                    if (accumulateDebrisCount != 0 && tmpDebris.AccumulateCount != 0)
                    {
                        weight = (int)(100f * deviation / tmpDebris.AccumulateCount);
                    }
                }
                else
                {
                    weight = 1000;
                }

                ProbabilityObject newRow;
                newRow.objectId = character.Id;
                newRow.min = currentWeight;
                newRow.max = weight + currentWeight;
                probabilitySheet.Add(newRow);
                currentWeight = newRow.max;
            }
        }

        List<int> countByRow = new List<int>();
        int remainder = debrisCount;

        for (int i = 0; i < debrisType - 1; i++)
        {
            // The first debrisType-1 characters each get about an even share, scaled by a random
            // factor in [1-1/t, 1+1/t] (float Random.Range includes both ends) and rounded. The
            // last gets whatever is left. Example: 30 pieces over 3 characters, expected 10, could
            // give 12 and 9, then a remainder of 9.
            float expectedValue = (float)debrisCount / debrisType;
            float random = UnityEngine.Random.Range(1f - 1f / debrisType, 1f + 1f / debrisType);
            int count = Mathf.RoundToInt(expectedValue * random);
            remainder -= count;
            countByRow.Add(count);
        }

        countByRow.Add(remainder);

        for (int i = 0; i < debrisType; i++)
        {
            // Same weighted draw without replacement as GetBundleList. debrisType must not exceed
            // the number of eligible characters, or the table runs empty.
            int pickedWeight = UnityEngine.Random.Range(0, probabilitySheet[probabilitySheet.Count - 1].max);
            ProbabilityObject selectedRow = probabilitySheet.First(n => n.min <= pickedWeight && n.max > pickedWeight);
            int index = probabilitySheet.IndexOf(selectedRow);
            int deltaWeight = selectedRow.max - selectedRow.min;

            for (int j = index + 1; j < probabilitySheet.Count; j++)
            {
                ProbabilityObject newRow;
                newRow.objectId = probabilitySheet[j].objectId;
                newRow.min = probabilitySheet[j].min - deltaWeight;
                newRow.max = probabilitySheet[j].max - deltaWeight;
                probabilitySheet[j] = newRow;
            }

            PickedCharacterDebris tmpDebris = default(PickedCharacterDebris);
            tmpDebris.ChracterId = selectedRow.objectId;
            tmpDebris.Count = countByRow[i];

            gachaRewardInfo.PickedCharacterDebrisList.Add(tmpDebris);
            probabilitySheet.Remove(selectedRow);
        }

        for (int i = 0; i < gachaRewardInfo.PickedCharacterDebrisList.Count; i++)
        {
            DebrisModel tmpDebrisModel = userInventory.OwnedDebrisList.FirstOrDefault(n => n.Id == gachaRewardInfo.PickedCharacterDebrisList[i].ChracterId);

            if (GetCharacterLevellWithId(gachaRewardInfo.PickedCharacterDebrisList[i].ChracterId) >= balanceInfo.MaxCharacterLevel)
            {
                userInventory.GoldCount += gachaRewardInfo.PickedCharacterDebrisList[i].Count * 100;
                // The list element is copied out, changed and written back, because editing the
                // copy alone would not change the stored entry.
                PickedCharacterDebris tmpDebris = gachaRewardInfo.PickedCharacterDebrisList[i];
                tmpDebris.shouldConvertToGold = true;
                gachaRewardInfo.PickedCharacterDebrisList[i] = tmpDebris;
            }
            else if (tmpDebrisModel != null)
            {
                tmpDebrisModel.Count += gachaRewardInfo.PickedCharacterDebrisList[i].Count;
                tmpDebrisModel.AccumulateCount += gachaRewardInfo.PickedCharacterDebrisList[i].Count;
            }
            else
            {
                DebrisModel newDebris = new DebrisModel();
                newDebris.Id = gachaRewardInfo.PickedCharacterDebrisList[i].ChracterId;
                newDebris.Count = gachaRewardInfo.PickedCharacterDebrisList[i].Count;
                newDebris.AccumulateCount = gachaRewardInfo.PickedCharacterDebrisList[i].Count;

                userInventory.OwnedDebrisList.Add(newDebris);
            }
        }

        // A gem or gold reward is rolled only when both of its bounds are non-zero, and the max +
        // 1 makes the upper bound reachable.
        if (gahcaBox.MinGem != 0 && gahcaBox.MaxGem != 0)
        {
            gachaRewardInfo.Gem = UnityEngine.Random.Range(gahcaBox.MinGem, gahcaBox.MaxGem + 1);
            userInventory.GemCount += gachaRewardInfo.Gem;
        }

        if (gahcaBox.MinGold != 0 && gahcaBox.MaxGold != 0)
        {
            gachaRewardInfo.Gold += UnityEngine.Random.Range(gahcaBox.MinGold, gahcaBox.MaxGold + 1);
            userInventory.GoldCount += gachaRewardInfo.Gold;
        }

        return gachaRewardInfo;
    }

    /// <summary>
    /// Loads every configured banner image in a coroutine and then hands back the finished list.
    /// </summary>
    public void GetBannerImage(Action<List<BannerWithImageModel>> onSuccess)
    {
        StartCoroutine(GetBannerImageCoroutine((bannerList) =>
        {
            onSuccess(bannerList);
        }));
    }

    /// <summary>
    /// Works through nanooInfo.BannerList one banner at a time, picking the Korean, Japanese or
    /// English file name, URL and forum link. The image is read from a file cache in
    /// persistentDataPath when it exists; otherwise it is downloaded from its CDN URL and the raw
    /// bytes are written to that cache path. The list comes out in the same order as BannerList.
    /// </summary>
    private IEnumerator GetBannerImageCoroutine(Action<List<BannerWithImageModel>> onSuccess)
    {
        string CDNFileName;
        string CDNURL;
        string NanooForumURL;
        List<BannerWithImageModel> bannerList = new List<BannerWithImageModel>();

        foreach (BannerModel item in nanooInfo.BannerList)
        {
            CDNFileName = item.EnCDNFileName;
            CDNURL = item.EnCDNURL;
            NanooForumURL = item.EnNanooForumURL;

            string language = OptionManager.Instance.Language.ToString();
            if (language == "ko")
            {
                CDNFileName = item.KoCDNFileName;
                CDNURL = item.KoCDNURL;
                NanooForumURL = item.KoNanooForumURL;
            }
            else if (language == "ja")
            {
                CDNFileName = item.JaCDNFileName;
                CDNURL = item.JaCDNURL;
                NanooForumURL = item.JaNanooForumURL;
            }

            Debug.Log("ServerNetworkManager.GetBannerImageCoroutine: " + CDNFileName);

            // The cache file name comes from the language-specific CDN file name, so each language
            // keeps its own cached copy.
            UnityWebRequest www = UnityWebRequestTexture.GetTexture("file:///" + Application.persistentDataPath + "/banner_" + CDNFileName + ".png");

            yield return www.SendWebRequest();

            Texture2D downloadedImage = null;
            // An empty error means the cached file was read, so no download happens.
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("ServerNetworkManager.GetBannerImageCoroutine: Cache exists");
                downloadedImage = DownloadHandlerTexture.GetContent(www);
            }
            else
            {
                Debug.Log("ServerNetworkManager.GetBannerImageCoroutine: Cache does not exist");
                Debug.Log("ServerNetworkManager.GetBannerImageCoroutine: Download image from: " + CDNURL);
                www = UnityWebRequestTexture.GetTexture(CDNURL);

                yield return www.SendWebRequest();

                downloadedImage = DownloadHandlerTexture.GetContent(www);
                if (www.downloadHandler.data != null)
                {
                    File.WriteAllBytes(Application.persistentDataPath + "/banner_" + CDNFileName + ".png", www.downloadHandler.data);
                }
            }

            BannerWithImageModel bannerWithImageInfo = new BannerWithImageModel();

            bannerWithImageInfo.BannerImage = downloadedImage;
            bannerWithImageInfo.NanooForumURL = NanooForumURL;

            bannerList.Add(bannerWithImageInfo);
        }

        if (onSuccess != null)
        {
            onSuccess(bannerList);
        }
    }

    /// <summary>
    /// Loads one cross-promotion image in a coroutine and passes the texture to onSuccess.
    /// </summary>
    public void GetCrossBannerImage(CrossBannerModel ModelToUse, Action<Texture2D> onSuccess)
    {
        StartCoroutine(GetCrossBannerImageCoroutine(ModelToUse, (texture) =>
        {
            onSuccess(texture);
        }));
    }

    /// <summary>
    /// Uses the same cache-or-download flow as the banners, with a cross_banner_ prefix and a .jpg
    /// cache file; the texture comes from the cache or from the CDN response.
    /// </summary>
    private IEnumerator GetCrossBannerImageCoroutine(CrossBannerModel ModelToUse, Action<Texture2D> onSuccess)
    {
        Texture2D ret = null;
        string CDNFileName = ModelToUse.EnCDNFileName;
        string CDNURL = ModelToUse.EnCDNURL;

        string language = OptionManager.Instance.Language.ToString();
        if (language == "ko")
        {
            CDNFileName = ModelToUse.KoCDNFileName;
            CDNURL = ModelToUse.KoCDNURL;
        }
        else if (language == "ja")
        {
            CDNFileName = ModelToUse.JaCDNFileName;
            CDNURL = ModelToUse.JaCDNURL;
        }

        Debug.Log("ServerNetworkManager.GetCrossBannerImageCoroutine: " + CDNFileName);

        UnityWebRequest www = UnityWebRequestTexture.GetTexture("file:///" + Application.persistentDataPath + "/cross_banner_" + CDNFileName + ".jpg");

        yield return www.SendWebRequest();

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("ServerNetworkManager.GetCrossBannerImageCoroutine: Cache exists");
            ret = DownloadHandlerTexture.GetContent(www);
        }
        else
        {
            Debug.Log("ServerNetworkManager.GetCrossBannerImageCoroutine: Cache does not exist");
            Debug.Log("ServerNetworkManager.GetCrossBannerImageCoroutine: Download image from: " + CDNURL);
            www = UnityWebRequestTexture.GetTexture(CDNURL);

            yield return www.SendWebRequest();

            ret = DownloadHandlerTexture.GetContent(www);
            if (www.downloadHandler.data != null)
            {
                File.WriteAllBytes(Application.persistentDataPath + "/cross_banner_" + CDNFileName + ".jpg", www.downloadHandler.data);
            }
        }

        if (onSuccess != null)
        {
            onSuccess(ret);
        }
    }

    /// <summary>
    /// The last login step: turns every package's background image URLs into sprites, then calls
    /// onSuccess.
    /// </summary>
    public void GetPackageBackImage(Action onSuccess)
    {
        StartCoroutine(GetPackageBackImageCoroutine(() =>
        {
            onSuccess();
        }));
    }

    /// <summary>
    /// For each normal and sandbox package, each background URL that has no sprite yet is loaded
    /// from a cache file or downloaded and saved. The sprite is centered at 100 pixels per unit.
    /// Comparing BackgroundImageSprites.Count with the index means images already turned into
    /// sprites are skipped, so running this again only loads what is missing.
    /// </summary>
    private IEnumerator GetPackageBackImageCoroutine(Action onSuccess)
    {
        foreach (PackageModel tmp in catalogInfo.NormalPackageList.Union(catalogInfo.SandboxPackageList))
        {
            for (int i = 0; i < tmp.BackgroundImages.Count; ++i)
            {
                if (tmp.BackgroundImageSprites.Count <= i)
                {
                    Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: " + tmp.Id);

                    // The cache name uses the last ten characters of the Base64 form of the URL,
                    // together with the package id, so a URL keeps the same file name across runs.
                    string fileName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tmp.BackgroundImages[i]));
                    fileName = fileName.Substring(fileName.Length - 10);
                    fileName = Application.persistentDataPath + "/package_" + tmp.Id + "_" + fileName + ".png";
                    UnityWebRequest www = UnityWebRequestTexture.GetTexture("file:///" + fileName);
                    yield return www.SendWebRequest();

                    if (string.IsNullOrEmpty(www.error))
                    {
                        Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: Cache exists (" + fileName + ")");
                        Texture2D texture = DownloadHandlerTexture.GetContent(www);
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                        tmp.BackgroundImageSprites.Add(sprite);
                    }
                    else
                    {
                        Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: Cache does not exist (" + fileName + ")");
                        Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: Download image from: " + tmp.BackgroundImages[i]);
                        www = UnityWebRequestTexture.GetTexture(tmp.BackgroundImages[i]);
                        yield return www.SendWebRequest();

                        Texture2D texture = DownloadHandlerTexture.GetContent(www);
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                        tmp.BackgroundImageSprites.Add(sprite);

                        if (www.downloadHandler.data != null)
                        {
                            File.WriteAllBytes(fileName, www.downloadHandler.data);
                        }
                    }
                }
            }

            // This loop sits inside the package loop, so it runs once per package. The
            // sprite-count check leaves nothing to load after the first pass.
            foreach (SubscriptionPackageModel tmp2 in catalogInfo.SubscriptionPackageList)
            {
                for (int i = 0; i < tmp2.BackgroundImages.Count; ++i)
                {
                    if (tmp2.BackgroundImageSprites.Count <= i)
                    {
                        Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: " + tmp2.Id);

                        string fileName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tmp2.BackgroundImages[i]));
                        fileName = fileName.Substring(fileName.Length - 10);
                        fileName = Application.persistentDataPath + "/package_" + tmp2.Id + "_" + fileName + ".png";
                        UnityWebRequest www = UnityWebRequestTexture.GetTexture("file:///" + fileName);
                        yield return www.SendWebRequest();

                        if (string.IsNullOrEmpty(www.error))
                        {
                            Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: Cache exists (" + fileName + ")");
                            Texture2D texture = DownloadHandlerTexture.GetContent(www);
                            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                            tmp2.BackgroundImageSprites.Add(sprite);
                        }
                        else
                        {
                            Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: Cache does not exist (" + fileName + ")");
                            Debug.Log("ServerNetworkManager.GetPackageBackImageCoroutine: Download image from: " + tmp2.BackgroundImages[i]);
                            www = UnityWebRequestTexture.GetTexture(tmp2.BackgroundImages[i]);
                            yield return www.SendWebRequest();

                            Texture2D texture = DownloadHandlerTexture.GetContent(www);
                            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                            tmp2.BackgroundImageSprites.Add(sprite);

                            if (www.downloadHandler.data != null)
                            {
                                File.WriteAllBytes(fileName, www.downloadHandler.data);
                            }
                        }
                    }
                }
            }
        }

        if (onSuccess != null)
        {
            onSuccess();
        }
    }
    #endregion
}

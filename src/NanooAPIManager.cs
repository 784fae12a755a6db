/*
 * Wraps the PlayNANOO plugin in a scene singleton, so the rest of the game calls one method per
 * backend feature and gets plain callbacks back. The request methods first run SetInfo. It reloads
 * the player's auth key and nickname from ServerNetworkManager into the plugin and the realtime
 * layer. Then each method issues one plugin call and sorts the dictionary reply by its status
 * field into onSuccess or onFailure. Storage keys are built from version numbers, linked account
 * names or the auth key, and where a getter has a matching setter both use the same key. Ranking,
 * postbox, coupon, purchase and forum replies are turned into the game's models or simple values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayNANOO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The scene must also hold an active GameObject named PlayNANOO that carries the Plugin component,
/// because Awake looks it up by that name. Other code reaches this component through the static
/// Instance property.
/// </summary>
public class NanooAPIManager : MonoBehaviour
{
    #region variables
    //Plugin
    private Plugin _playNANOO;

    //ForumThread
    private string UUID;
    /// <summary>
    /// SetInfo rewrites UUID and nickName before each request. UUID also forms the user-data and
    /// inventory storage keys, so those keys follow whichever auth key was current at call time.
    /// </summary>
    private string nickName;

    //Ranking    
    private string totalRankingID = "fps-RANK-0997E62D-A6698CE7";
    /// <summary>
    /// These are two ranking table identifiers. The season one backs the season record, season info
    /// and season list calls. The total one backs the all-time record and GetMyBestRankingInfo.
    /// </summary>
    private string seasonRankingID = "fps-RANK-74891A09-18E3882C";

    /// <summary>
    /// Instance fills this cache on its first successful lookup. It stays null until a
    /// NanooAPIManager exists in a loaded scene.
    /// </summary>
    private static NanooAPIManager instance;

    /// <summary>
    /// Maps the option language to the locale string that ForumThread sends. For example, ja
    /// becomes ja_JP, and any language other than ko, en or ja, such as fr, falls back to en_US.
    /// </summary>
    public string LanguageCode
    {
        get
        {
            string languageCode = "en_US";
            // The switch matches on the ToString text of the language setting, so each case label
            // must equal that text exactly, including letter case.
            string curLanguage = OptionManager.Instance.Language.ToString();

            switch (curLanguage)
            {
                case "ko":
                    languageCode = "ko_KR";
                    break;
                case "en":
                    languageCode = "en_US";;
                    break;
                case "ja":
                    languageCode = "ja_JP";;
                    break;
                default:
                    languageCode = "en_US";;
                    break;
            }

            return languageCode;
        }
    }
    #endregion Variables

    /// <summary>
    /// The first read scans loaded objects with FindObjectOfType and caches the hit. While no
    /// instance exists it returns null and searches again on the next read.
    /// </summary>
    public static NanooAPIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<NanooAPIManager>();
            }

            return instance;
        }
    }    
    #region Unity Events
    /// <summary>
    /// Binds the plugin by name. GameObject.Find returns null when no active object is called
    /// PlayNANOO, and GetComponent on that null throws, so the plugin object must be present when
    /// this Awake runs.
    /// </summary>
    private void Awake()
    {
        _playNANOO = GameObject.Find("PlayNANOO").GetComponent<Plugin>();
    }
    #endregion Unity Events
    
    #region util
    /// <summary>
    /// Refreshes the identity the plugin sends with each request. The server auth key becomes UUID,
    /// the nickname comes from UserInfo or is Default when no user info has loaded yet, and the
    /// realtime layer's version goes along. Because the request methods call this first, a login or
    /// nickname change takes effect on the next request without re-initialising the plugin.
    /// </summary>
    private void SetInfo()
    {
        UUID = ServerNetworkManager.Instance.AuthKey;

        if (ServerNetworkManager.Instance.UserInfo != null)
        {
            nickName = ServerNetworkManager.Instance.UserInfo.Nickname;
        }
        else
        {
            nickName = "Default";
        }
                
        _playNANOO.SetInfo(UUID, nickName, RealtimeNetworkManager.Instance.Version);
        // Gives the realtime layer the same identity. Its first argument is UUID plus _UserData,
        // the same string that GetUserDataAPI and SetUserDataAPI use as their storage key.
        RealtimeNetworkManager.Instance.SetPhotonAuthInfo(UUID + "_UserData", UUID, nickName);
    }
    #endregion util

    #region PlayNANOO - Init
    /// <summary>
    /// Starts the plugin session and unpacks the init reply. On success the caller gets a
    /// language-to-id map of forum notifications, the postbox count and the subscription list.
    /// UPDATE, ERROR and INTERNET replies reach onFailure as text of the form status: message.
    /// </summary>
    public void NanooInit(Action<Dictionary<string, string>, int, ArrayList> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.NanooInit");

        SetInfo();

        _playNANOO.Init(true, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                Debug.Log($@"token => {dic["token"]}");
                Debug.Log($@"time => {dic["time"]}");

                #region Forum Notification
                // Keys are languages and values are notification ids. An absent or empty
                // forum_notification list leaves the map empty rather than null, and
                // Dictionary.Add throws ArgumentException if the reply lists the same language
                // twice.
                Dictionary<string, string> forumNotificationDic = new Dictionary<string, string>();

                if (dic.ContainsKey("forum_notification"))
                {
                    ArrayList forumNotifications = (ArrayList)dic["forum_notification"];

                    if (forumNotifications.Count > 0)
                    {
                        foreach (Dictionary<string, object> dicForumNotification in forumNotifications)
                        {
                            Debug.Log($@"language => {dicForumNotification["language"]}");
                            Debug.Log($@"id => {dicForumNotification["id"]}");

                            // Both values pass through ToString, so a numeric id is stored as its
                            // decimal text. For example, id 12 for language ko stores the entry ko
                            // to 12.
                            forumNotificationDic.Add(dicForumNotification["language"].ToString(), dicForumNotification["id"].ToString());
                        }
                    }
                }
                #endregion Forum Notification

                #region postbox count
                // Stays 0 when the key is missing or the count is not positive. The (int) casts
                // are unboxing casts, so the reply must carry the count as a boxed int rather than
                // a long or a string.
                int postboxCount = 0;

                if(dic.ContainsKey("postbox_count"))
                {
                    Debug.Log($@"postbox count => {dic["postbox_count"]}");

                    if((int)dic["postbox_count"] > 0)
                    {
                        postboxCount = (int)dic["postbox_count"];
                    }
                }
                #endregion postbox count

                // The third success argument distinguishes absent from empty. A present
                // postbox_subscription key passes its list even when it has no entries, and only a
                // missing key passes null.
                if (dic.ContainsKey("postbox_subscription"))
                {
                    ArrayList postSubscriptions = (ArrayList)dic["postbox_subscription"];

                    if(postSubscriptions.Count > 0)
                    {
                        Debug.Log("postbox subscription exists");
                        
                        foreach (Dictionary<string, object> subscription in postSubscriptions)
                        {
                            Debug.Log($@"product => {subscription["product"]}");
                            Debug.Log($@"ttl => {subscription["ttl"]}");
                        }
                    }

                    // Callbacks are invoked with the null-conditional operator here and
                    // throughout, so a null callback simply drops the result.
                    onSuccess?.Invoke(forumNotificationDic, postboxCount, postSubscriptions);
                }
                else
                {
                    onSuccess?.Invoke(forumNotificationDic, postboxCount, null);
                }
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
        });
    }
    #endregion PlayNANOO - Init

	#region PlayNANOO - Storage
	/// <summary>
	/// Loads the catalog JSON text stored under _catalog_ver_ plus the server's catalogVersion; for
	/// example, version 3 reads the key _catalog_ver_3. A successful reply with no value goes to
	/// onFailure with a null message, which callers must tell apart from the status: message text
	/// of a failed request.
	/// </summary>
	public void GetCatalogAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetCatalogAPI");

        SetInfo();

        _playNANOO.StorageLoad("_catalog_ver_" + ServerNetworkManager.Instance.catalogVersion, (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    Debug.Log($@"catalog => {dic["value"]}");

                    if (dic["value"] == null)
                    {
                        onFailure?.Invoke(null);
                    }
                    else
                    {
                        onSuccess?.Invoke(dic["value"].ToString());
                    }

                }
                else
                {
                    onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }

    /// <summary>
    /// Same pattern as GetCatalogAPI, using the _balance_ver_ prefix and balanceVersion. It also
    /// calls onFailure(null) when the stored value is empty.
    /// </summary>
    public void GetBalanceInfoAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetBalanceInfoAPI");

        SetInfo();

        _playNANOO.StorageLoad("_balance_ver_" + ServerNetworkManager.Instance.balanceVersion, (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    Debug.Log($@"balance => {dic["value"]}");

                    if (dic["value"] == null)
                    {
                        onFailure?.Invoke(null);
                    }
                    else
                    {
                        onSuccess?.Invoke(dic["value"].ToString());
                    }
                }
                else
                {
                    onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }

    /// <summary>
    /// Same pattern again, using the _nanoo_info_ver_ prefix and nanooInfoVersion, with the same
    /// null-value handling.
    /// </summary>
    public void GetNanooInfoAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetNanooInfoAPI");

        SetInfo();

        _playNANOO.StorageLoad("_nanoo_info_ver_" + ServerNetworkManager.Instance.nanooInfoVersion, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                Debug.Log($@"nanoo info => {dic["value"]}");

                if (dic["value"] == null)
                {
                    onFailure?.Invoke(null);
                }
                else
                {
                    onSuccess?.Invoke(dic["value"].ToString());
                }
            }
            else
            {
                onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
            }
        }
    );
    }

    /// <summary>
    /// Reads the device ID linked to the Facebook account, keyed by FacebookAccount plus
    /// _FacebookLink. Unlike the versioned loads, a missing link is not an error. A null value and
    /// a failure whose message text is exactly 10006 both reach onSuccess with null, so callers
    /// read null as no link stored.
    /// </summary>
    public void GetFacebookDataAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetFacebookDataAPI");

        SetInfo();

        _playNANOO.StorageLoad(ServerNetworkManager.Instance.FacebookAccount + "_FacebookLink", (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    Debug.Log($@"FacebookLink => {dic["value"]}");

                    if(dic["value"] == null)
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onSuccess?.Invoke(dic["value"].ToString());
                    }
                }
                else
                {
                    // Only this exact message string is turned into a success. Any other failure
                    // still goes to onFailure with status: message text.
                    if (dic["message"].ToString() == "10006")
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                    }
                }
            }
        );
    }

    /// <summary>
    /// Writes deviceID under the same FacebookAccount plus _FacebookLink key that
    /// GetFacebookDataAPI reads, so FacebookAccount must already hold the account value when this
    /// runs. Success gives a bare onSuccess, and failure gives status: message text.
    /// </summary>
    public void SetFacbookDataAPI(string deviceID, Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SetFacbookDataAPI");

        SetInfo();

        _playNANOO.StorageSave(ServerNetworkManager.Instance.FacebookAccount + "_FacebookLink", deviceID, false, (Dictionary<string, object> dic) =>
            {
                Debug.Log(dic);

                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }

    /// <summary>
    /// Social-account counterpart of GetFacebookDataAPI, keyed by SocialAccount plus _SocialLink.
    /// It has the same handling for a null value and the 10006 message.
    /// </summary>
    public void GetSocialDataAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetSocialDataAPI");

        SetInfo();

        _playNANOO.StorageLoad(ServerNetworkManager.Instance.SocialAccount + "_SocialLink", (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    Debug.Log($@"SocialLink => {dic["value"]}");

                    if(dic["value"] == null)
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onSuccess?.Invoke(dic["value"].ToString());
                    }
                }
                else
                {
                    if (dic["message"].ToString() == "10006")
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                    }
                }
            }
        );
    }

    /// <summary>
    /// Counterpart of GetSocialDataAPI. It stores deviceID under the SocialAccount plus _SocialLink
    /// key that the getter reads.
    /// </summary>
    public void SetSocialDataAPI(string deviceID, Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SetSocialDataAPI");

        SetInfo();

        _playNANOO.StorageSave(ServerNetworkManager.Instance.SocialAccount + "_SocialLink", deviceID, false, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                onSuccess?.Invoke();
            }
            else
            {
                onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
            }
        }
    );
    }

    /// <summary>
    /// Loads the player's saved data under UUID plus _UserData, with UUID refreshed by SetInfo just
    /// before. Besides a real null, the literal text null counts as no data, and so does a 10006
    /// failure. In all three cases onSuccess receives null.
    /// </summary>
    public void GetUserDataAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetUserDataAPI");

        SetInfo();

        _playNANOO.StorageLoad(UUID + "_UserData", (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    Debug.Log($@"UserData => {dic["value"]}");

                    // The null check comes first so ToString is never called on a null value.
                    if(dic["value"] == null || dic["value"].ToString() == "null")
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onSuccess?.Invoke(dic["value"].ToString());
                    }
                }
                else
                {
                    if (dic["message"].ToString() == "10006")
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                    }
                }
            }
        );
    }

    /// <summary>
    /// Serialises the model with ToJson and overwrites the UUID plus _UserData slot that
    /// GetUserDataAPI reads. The callbacks report only whether the save succeeded.
    /// </summary>
    public void SetUserDataAPI(UserModel userModel, Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SetUserDataAPI");

        SetInfo();

        _playNANOO.StorageSave(UUID + "_UserData", userModel.ToJson(), false, (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }

    /// <summary>
    /// Inventory counterpart of GetUserDataAPI, keyed by UUID plus _InventoryData. It has the same
    /// handling for null, the text null and the 10006 message.
    /// </summary>
    public void GetInventoryAPI(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetInventoryAPI");

        SetInfo();

        _playNANOO.StorageLoad(UUID + "_InventoryData", (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    Debug.Log($@"InventoryData => {dic["value"]}");

                    if(dic["value"] == null || dic["value"].ToString() == "null")
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onSuccess?.Invoke(dic["value"].ToString());
                    }
                }
                else
                {
                    if (dic["message"].ToString() == "10006")
                    {
                        onSuccess?.Invoke(null);
                    }
                    else
                    {
                        onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                    }
                }
            }
        );
    }

    /// <summary>
    /// Saves the inventory JSON under the key that GetInventoryAPI reads. It passes true as the
    /// plugin's third argument, where the other saves here pass false.
    /// </summary>
    public void SetInventoryAPI(InventoryModel inventoryModel, Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SetInventoryAPI");

        SetInfo();

        _playNANOO.StorageSave(UUID + "_InventoryData", inventoryModel.ToJson(), true, (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    onSuccess?.Invoke();
                }
                else
                {                
                    onFailure?.Invoke($@"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }

    #endregion PlayNANOO - Storage
    
    #region PlayNANOO - Postbox Subscription
    /// <summary>
    /// Registers a postbox subscription for productUID. Replies collapse to a bare onSuccess or
    /// onFailure, so the reply's status and message are not passed to the caller.
    /// </summary>
    public void PostboxSubscriptionRegister(string productUID, Action onSuccess, Action onFailure)
    {
        Debug.Log("NanooAPIManager.PostboxSubscriptionRegister");

        SetInfo();

        _playNANOO.PostboxSubscriptionRegister(productUID, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                onSuccess?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke();
            }
        });
    }
    #endregion PlayNANOO - Postbox Subscription
# region PlayNANOO - Postbox Subscription
    /// <summary>
    /// Cancels the subscription for productUID, with the same bare success and failure callbacks as
    /// PostboxSubscriptionRegister.
    /// </summary>
    public void PostboxSubscriptionCancel(string productUID, Action onSuccess, Action onFailure)
    {
        Debug.Log("NanooAPIManager.PostboxSubscriptionCancel");

        SetInfo();

        _playNANOO.PostboxSubscriptionCancel(productUID, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                onSuccess?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke();
            }
        });
    }
    #endregion PlayNANOO - Postbox Subscription

    #region PlayNANOO - Ranking

    #region GetRankingSeasonInfo
    /// <summary>
    /// Fetches the current season of the season ranking and packs it into one string: season, an
    /// underscore, then expire_sec. For example, season 4 with 3600 seconds left yields 4_3600,
    /// which the caller has to split. The final else sends any status other than SUCCESS to
    /// onFailure.
    /// </summary>
    public void GetRankingSeasonInfo(Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetRankingSeasonInfo");

        SetInfo();

        _playNANOO.RankingSeasonInfo(seasonRankingID, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                Debug.Log($@"season => {dic["season"]}");
                Debug.Log($@"expire_sec => {dic["expire_sec"]}");

                // This is plain string concatenation, so a null part becomes empty text. For
                // example, a null season with 3600 gives _3600.
                onSuccess?.Invoke(dic["season"] + "_" + dic["expire_sec"]);
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else
            {                
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
        });
    }
    #endregion GetRankingSeasonInfo

    #region SetRankingRecordInfo
    /// <summary>
    /// Submits score to the season ranking, along with the player's country ISO code and the
    /// RankingUserModel serialised to JSON as player data. The ISO lookup runs before SetInfo and
    /// reads UserInfo.FlagIndex directly, so user info must already be loaded when this is called.
    /// </summary>
    public void SetSeasonRankingRecordInfo(int score, RankingUserModel userData, Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SetSeasonRankingRecordInfo");
        var iso = FlagDataManager.Instance.GetISOCode(ServerNetworkManager.Instance.UserInfo.FlagIndex);
        SetInfo();

        _playNANOO.RankingRecord(seasonRankingID, iso, score, userData.ToJson(),
            (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    onSuccess?.Invoke();
                }
                else if (dic["status"].Equals(ResultType.UPDATE))
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
                else if (dic["status"].Equals(ResultType.ERROR))
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
                else if (dic["status"].Equals(ResultType.INTERNET))
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
                else
                {                    
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }

    /// <summary>
    /// Identical to SetSeasonRankingRecordInfo, except that it writes to the total ranking that
    /// GetMyBestRankingInfo reads.
    /// </summary>
    public void SetTotalRankingRecordInfo(int score, RankingUserModel userData, Action onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SetTotalRankingRecordInfo");
        var iso = FlagDataManager.Instance.GetISOCode(ServerNetworkManager.Instance.UserInfo.FlagIndex);
        SetInfo();

        _playNANOO.RankingRecord(totalRankingID, iso, score, userData.ToJson(),
            (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    onSuccess?.Invoke();
                }
                else if (dic["status"].Equals(ResultType.UPDATE))
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
                else if (dic["status"].Equals(ResultType.ERROR))
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
                else if (dic["status"].Equals(ResultType.INTERNET))
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
                else
                {
                    onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
                }
            }
        );
    }
    #endregion SetRankingRecordInfo

    #region SeasonRanking
    /// <summary>
    /// Lists up to limit entries of the given season's worldwide ranking. A non-empty order list is
    /// passed on as the raw ArrayList of dictionaries with uuid, score, nickname, country and
    /// player_data. An empty list reaches onSuccess as null, so callers check for null rather than
    /// Count.
    /// </summary>
    public void SeasonWorldRanking(int seasonNumber, int limit, Action<ArrayList> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SeasonWorldRanking");

        SetInfo();

        _playNANOO.Ranking(seasonRankingID, seasonNumber, limit, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                if(dic.ContainsKey("order"))
                {
                    ArrayList rankingList = (ArrayList)dic["order"];

                    if (rankingList.Count > 0)
                    {
                        foreach (Dictionary<string, object> dicOrder in rankingList)
                        {
                            Debug.Log($@"uuid => {dicOrder["uuid"]}");
                            Debug.Log($@"score => {dicOrder["score"]}");
                            Debug.Log($@"nickname => {dicOrder["nickname"]}");
                            Debug.Log($@"country => {dicOrder["country"]}");
                            Debug.Log($@"player_data => {dicOrder["player_data"]}");
                        }

                        // The ArrayList is handed over unchanged, so callers cast each element to
                        // Dictionary<string, object>, as the logging loop above does.
                        onSuccess?.Invoke(rankingList);
                    }
                    else
                    {
                        onSuccess?.Invoke(null);
                    }
                }
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else
            {                
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
        });
    }
    /// <summary>
    /// Same as SeasonWorldRanking, but the plugin's region overload filters the list by isoCode.
    /// </summary>
    public void SeasonRegionRanking(int seasonNumber, string isoCode, int limit, Action<ArrayList> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.SeasonRegionRanking");

        SetInfo();

        _playNANOO.Ranking(seasonRankingID, seasonNumber, isoCode, limit, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                if(dic.ContainsKey("order"))
                {
                    ArrayList rankingList = (ArrayList)dic["order"];

                    if (rankingList.Count > 0)
                    {
                        foreach (Dictionary<string, object> dicOrder in rankingList)
                        {
                            Debug.Log($@"uuid => {dicOrder["uuid"]}");
                            Debug.Log($@"score => {dicOrder["score"]}");
            			    Debug.Log($@"nickname => {dicOrder["nickname"]}");
                            Debug.Log($@"country => {dicOrder["country"]}");
                            Debug.Log($@"player_data => {dicOrder["player_data"]}");
                        }

                        onSuccess?.Invoke(rankingList);
                    }
                    else
                    {
                        onSuccess?.Invoke(null);
                    }
                }
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
            else
            {                
                onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
            }
        });
    }
    #endregion SeasonRanking

    #region GetMyRankingInfo
    /// <summary>
    /// Reads the player's own entry in the total ranking, passing no season number.
    /// OnReceiveMyRankingData turns the reply into a MyRankingDataModel.
    /// </summary>
    public void GetMyBestRankingInfo(Action<MyRankingDataModel> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetMyBestRankingInfo");

        SetInfo();

        _playNANOO.RankingMy(totalRankingID,
            (Dictionary<string, object> dic) =>
            {
                OnReceiveMyRankingData(dic, onSuccess, onFailure);
            }
        );
    }

    /// <summary>
    /// Reads the player's own entry in one season's world ranking. It uses the WithTotalPlayer
    /// parser, so the caller also receives total_player, or 0 when the reply lacks it.
    /// </summary>
    public void GetMySeasonWorldRankingInfo(int seasonNumber, Action<MyRankingDataModel, int> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetMySeasonWorldRankingInfo");

        SetInfo();

        _playNANOO.RankingMy(seasonRankingID, seasonNumber,
            (Dictionary<string, object> dic) =>
            {
                OnReceiveMyRankingDataWithTotalPlayer(dic, onSuccess, onFailure);
            }
        );
    }

    /// <summary>
    /// Reads the player's own entry for a season, filtered by region. This reply is parsed without
    /// a total player count.
    /// </summary>
    public void GetMySeasonRegionRankingInfo(int seasonNumber, string isoCode, Action<MyRankingDataModel> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.GetMySeasonRegionRankingInfo");

        SetInfo();

        _playNANOO.RankingMy(seasonRankingID, seasonNumber, isoCode, 
            (Dictionary<string, object> dic) =>
            {
                OnReceiveMyRankingData(dic, onSuccess, onFailure);
            }
        );
    }

    /// <summary>
    /// Success parser for the season world lookup. ranking is parsed without a key check, so a
    /// success reply without it throws from the dictionary indexer. nickname, country, score and
    /// player_data are optional and leave the model's defaults when absent. player_data holds the
    /// JSON written by the record calls and is turned back into a RankingUserModel.
    /// </summary>
    private void OnReceiveMyRankingDataWithTotalPlayer(Dictionary<string, object> dic, Action<MyRankingDataModel, int> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.OnReceiveMyRankingDataWithTotalPlayer");

        if (dic["status"].Equals(ResultType.SUCCESS))
        {
            MyRankingDataModel model = new MyRankingDataModel();
            int totalPlayer = 0;

            model.Ranking = int.Parse(dic["ranking"].ToString());

            if(dic.ContainsKey("nickname"))
            {
                model.Nickname = dic["nickname"].ToString();
            }

            if(dic.ContainsKey("country"))
            {
                model.Country = dic["country"].ToString();
            }

            if(dic.ContainsKey("score"))
            {
                model.Score = int.Parse(dic["score"].ToString());
            }

            if(dic.ContainsKey("player_data"))
            {
                // FromJson's result is converted with as, so if it is not a RankingUserModel,
                // PlayerData becomes null instead of throwing.
                model.PlayerData = new RankingUserModel().FromJson(dic["player_data"].ToString()) as RankingUserModel;
            }

            if(dic.ContainsKey("total_player"))
            {
                totalPlayer = int.Parse(dic["total_player"].ToString());
            }

            onSuccess?.Invoke(model, totalPlayer);
        }
        else if (dic["status"].Equals(ResultType.UPDATE))
        {
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
        else if (dic["status"].Equals(ResultType.ERROR))
        {
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
        else if (dic["status"].Equals(ResultType.INTERNET))
        {
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
        else
        {            
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
    }

    /// <summary>
    /// Same parsing as OnReceiveMyRankingDataWithTotalPlayer without total_player, used by the
    /// best-ranking and region lookups. Numbers go through ToString and int.Parse, so a score of
    /// 1200 is read whether the plugin boxed it as a number or as text.
    /// </summary>
    private void OnReceiveMyRankingData(Dictionary<string, object> dic, Action<MyRankingDataModel> onSuccess, Action<string> onFailure)
    {
        Debug.Log("NanooAPIManager.OnReceiveMyRankingData");

        if (dic["status"].Equals(ResultType.SUCCESS))
        {
            MyRankingDataModel model = new MyRankingDataModel();

            model.Ranking = int.Parse(dic["ranking"].ToString());

            if(dic.ContainsKey("nickname"))
            {
                model.Nickname = dic["nickname"].ToString();
            }

            if(dic.ContainsKey("country"))
            {
                model.Country = dic["country"].ToString();
            }

            if(dic.ContainsKey("score"))
            {
                model.Score = int.Parse(dic["score"].ToString());
            }

            if(dic.ContainsKey("player_data"))
            {
                Debug.Log(dic["player_data"].ToString());
                model.PlayerData = new RankingUserModel().FromJson(dic["player_data"].ToString()) as RankingUserModel;
            }

            onSuccess?.Invoke(model);
        }
        else if (dic["status"].Equals(ResultType.UPDATE))
        {
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
        else if (dic["status"].Equals(ResultType.ERROR))
        {
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
        else if (dic["status"].Equals(ResultType.INTERNET))
        {
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
        else
        {            
            onFailure?.Invoke($"{dic["status"]}: {dic["message"]}");
        }
    }
    #endregion GetMyRankingInfo
    #endregion PlayNANOO - Ranking

    #region PlayNANOO - Purchase
    public void ValidateiOSPurchase(string productId, string receipt, string currencyCode, double purchasePrice, Action<string> onSuccess, Action onFailure)
    {
    }

    /// <summary>
    /// Sends a Google Play purchase to the plugin's receipt verification, with the receipt, its
    /// signature, the currency and the price. On success it passes on the product_id from the
    /// verification reply, not the productId argument. Every failure gives a bare onFailure.
    /// </summary>
    public void ValidateAndroidPurchase(string productId, string receipt, string signature, string currencyCode, double price, Action<string> onSuccess, Action onFailure)
    {
        Debug.Log("NanooAPIManager.ValidateAndroidPurchase");

        SetInfo();

        _playNANOO.ReceiptVerification(productId, receipt, signature, currencyCode, price, (Dictionary<string, object> dic) =>
            {
                if (dic["status"].Equals(ResultType.SUCCESS))
                {
                    // The log line indexes package, product_id and order_id, so a success reply
                    // missing any of them throws before onSuccess runs.
                    Debug.Log(string.Format("package=>{0} product_id=>{1} order_id=>{2}", dic["package"].ToString(), dic["product_id"].ToString(), dic["order_id"].ToString()));
                    string productID = dic["product_id"].ToString();

                    onSuccess?.Invoke(productID);
                }
                else if (dic["status"].Equals(ResultType.UPDATE))
                {
                    onFailure?.Invoke();
                }
                else if (dic["status"].Equals(ResultType.ERROR))
                {

                    onFailure?.Invoke();
                }
                else if (dic["status"].Equals(ResultType.INTERNET))
                {
                    onFailure?.Invoke();
                }
            }
        );
    }


    #endregion PlayNANOO - Purchase

    #region PlayNANOO - Postbox       
    /// <summary>
    /// Fetches the postbox and converts each entry to a PostModel: uid, item_code, item_count as an
    /// int, expire_sec as float seconds, and message. An empty item list gives onSuccess(null), not
    /// an empty list. A success reply with no item key goes to onFailure.
    /// </summary>
    public void GetPostList(Action<List<PostModel>> onSuccess, Action onFailure)
    {
        Debug.Log("NanooAPIManager.GetPostList");

        SetInfo();

        _playNANOO.PostboxItem((Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                if(dic.ContainsKey("item"))
                {
                    ArrayList itemsDic = (ArrayList)dic["item"];

                    List<PostModel> postList = new List<PostModel>();

                    if (itemsDic.Count > 0)
                    {
                        foreach (Dictionary<string, object> item in itemsDic)
                        {
                            Debug.Log($@"item_uid => {item["uid"]}, item_code => {item["item_code"]}, item_count => {item["item_count"]}, expire_sec => {item["expire_sec"]}");
                            PostModel model = new PostModel();
                            model.UUId = item["uid"].ToString();
                            model.ItemCode = item["item_code"].ToString();
                            model.ItemCount = int.Parse(item["item_count"].ToString());

                            // Parsing the ToString text accepts the value whether the plugin boxed
                            // it as a number or as a string.
                            model.ExpiredTime = float.Parse(item["expire_sec"].ToString());

                            // The message key is indexed directly, so it must be present in every
                            // item even when its value is null. Only a null value gets the
                            // empty-string fallback.
                            if (item["message"] != null)
                            {
                                Debug.Log($@"message => {item["message"]}");
                                model.Message = item["message"].ToString();
                            }
                            else
                            {
                                model.Message = "";
                            }

                            postList.Add(model);
                        }

                        onSuccess?.Invoke(postList);
                    }
                    else
                    {
                        // Null here follows the same convention for an empty list as
                        // SeasonWorldRanking, whereas ForumThread returns an empty list.
                        onSuccess?.Invoke(null);
                    }
                }
                else
                {
                    onFailure?.Invoke();
                }
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {                
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke();
            }
        });
    }

    /// <summary>
    /// Claims one postbox entry by its uid and returns the granted item code and count. The count
    /// uses an unboxing cast, so it must arrive as a boxed int, unlike GetPostList, which parses
    /// the text.
    /// </summary>
    public void GetPostItem(string itemUID, Action<string, int> onSuccess, Action onFailure)
    {
        Debug.Log("NanooAPIManager.GetPostItem");

        SetInfo();

        _playNANOO.PostboxItemUse(itemUID, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                Debug.Log(string.Format("item_code=>{0} item_count=>{1}", dic["item_code"].ToString(), dic["item_count"].ToString()));
                onSuccess?.Invoke(dic["item_code"].ToString(), (int)dic["item_count"]);
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {               
                onFailure?.Invoke();
            }
        });
    }
    #endregion PlayNANOO - Postbox

    #region PlayNANOO - Coupon

    /// <summary>
    /// Checks a coupon code and passes the rewarded item code and count to onSuccess. It uses the
    /// same unboxing cast on item_count as GetPostItem, and reports every failure without detail.
    /// </summary>
    public void RedeemCoupon(string code, Action<string, int> onSuccess, Action onFailure)
    {              
        SetInfo();

        _playNANOO.CouponCheck(code, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {               
                Debug.Log($@"item_code => {dic["item_code"]} item_count => {dic["item_count"]}");

                onSuccess?.Invoke(dic["item_code"].ToString(), (int)dic["item_count"]);                
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke();
            }
        });
    }
    #endregion PlayNANOO - Coupon

    #region PlayNANOO - UserBlock
    /// <summary>
    /// Forwards a block report for uuid and nickname, with blockReason, to the plugin's UserBlock.
    /// The plugin receives the reporter's identity that SetInfo has just loaded.
    /// </summary>
    public void ReportCheater(string uuid, string nickname, string blockReason, Action onSuccess, Action onFailure)
    {
        SetInfo();

        _playNANOO.UserBlock(uuid, nickname, blockReason, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                onSuccess?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke();
            }
        });
    }
    #endregion PlayNANOO - UserBlock


    #region PlayNANOO - Open
    /// <summary>
    /// The Open methods refresh the identity with SetInfo, then hand off to the plugin's own
    /// screens. They take no callbacks, so nothing here learns when the screen closes.
    /// </summary>
    public void OpenHelp()
    {
        SetInfo();

        _playNANOO.OpenHelp();
    }

    public void OpenForum()
    {
        SetInfo();

        _playNANOO.OpenForum();
    }

    public void OpenScreenshot()
    {
        SetInfo();

        _playNANOO.OpenScreenshot();
    }

    /// <summary>
    /// Same as the other Open methods, but passes url through to the plugin's forum view.
    /// </summary>
    public void OpenForumView(string url)
    {
        SetInfo();

        _playNANOO.OpenForumView(url);
    }
    #endregion PlayNANOO - Open

    #region PlayNANOO - Forum Thread
    /// <summary>
    /// Loads sticky forum threads in the current LanguageCode, passing 5 as the plugin's thread
    /// index argument, and maps each thread to a NewsModel with its title and url. The thread field
    /// is a SimpleJSON JSONArray rather than the ArrayList used elsewhere, so fields are read
    /// through Value. An empty thread list yields an empty list, not null.
    /// </summary>
    public void ForumThread(Action<List<NewsModel>> onSuccess, Action onFailure)
    {
        string labelName = "sticky";
        short threadIndex = 5;

        SetInfo();

        _playNANOO.ForumThread(LanguageCode, labelName, threadIndex, (Dictionary<string, object> dic) =>
        {
            if (dic["status"].Equals(ResultType.SUCCESS))
            {
                List<NewsModel> newsList = new List<NewsModel>();

                JSONArray threadList = (JSONArray)dic["thread"];

                if (threadList.Count > 0)
                {
                    for (int i = 0; i < threadList.Count; i++)
                    {
                        var thread = threadList[i];

                        NewsModel model = new NewsModel();
                        model.Title = thread["title"].Value;
                        model.NewsURL = thread["url"].Value;

                        newsList.Add(model);
                    }
                }

                onSuccess?.Invoke(newsList);
            }
            else if (dic["status"].Equals(ResultType.UPDATE))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.ERROR))
            {
                onFailure?.Invoke();
            }
            else if (dic["status"].Equals(ResultType.INTERNET))
            {
                onFailure?.Invoke();
            }

        });
    }
    #endregion PlayNANOO - Forum Thread
}

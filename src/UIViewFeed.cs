/*
 * Runs the in-game HUD feed and the announcement panel. Kill entries and text entries go into a
 * queue of at most four, and the queue is redrawn onto the fixed rows of feedList after every
 * change. Each entry added also starts a timer that later drops the oldest entry. Announcements
 * are queued as AnnounceData and shown one at a time by ShowNextAnnounce, which re-arms itself
 * through a timed coroutine until the queue is empty. Kill announcements also track multi-kill
 * streaks on network time and award gold for them, and a separate start message is shown for five
 * seconds on request.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using System;
using SmartLocalization;
using Random = UnityEngine.Random;

public class UIViewFeed : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static UIViewFeed Instance;
    //=======================================================================
    // VARIABLES
    //=======================================================================
    //--Feeds
    [SerializeField]
    private float feedShowTime = 5f;

    /// <summary>
    /// Rows are addressed by index 0 to 3, so at least four entries must be assigned.
    /// </summary>
    [SerializeField]
    private List<ListItemFeed> feedList;
    /// <summary>
    /// Holds the oldest entry first and maps in order onto the rows of feedList, so row 0 shows the
    /// oldest entry.
    /// </summary>
    private Queue<ListItemFeed.FeedItem> feedQueue = new Queue<ListItemFeed.FeedItem>();

    //--Announce
    [SerializeField]
    private RectTransform announceKDA;
    [SerializeField]
    private RectTransform announce1KillIcon;
    [SerializeField]
    private RectTransform announce2KillIcon;
    [SerializeField]
    private RectTransform announce3KillIcon;
    [SerializeField]
    private RectTransform announce4KillIcon;
    [SerializeField]
    private RectTransform announce5KillIcon;
    [SerializeField]
    private RectTransform announceDeathIcon;
    [SerializeField]
    private RectTransform announceStarIcon;
    [SerializeField]
    private Text announceDefaultText;
    private Queue<AnnounceData> announceDataList = new Queue<AnnounceData>();
    /// <summary>
    /// The wait before the next announcement. ShowNextAnnounceAfter reads it every frame, so
    /// lowering it shortens a wait that is already running.
    /// </summary>
    private float currentAfter = 2.5f;
    private bool isAnnounceShowing;

    /// <summary>
    /// Network time of the first kill in the current streak, or -1 when no streak is running.
    /// </summary>
    private double recentKillTime = -1f;
    /// <summary>
    /// Number of kills in the streak beyond the first, kept between 0 and 4.
    /// </summary>
    private int recentKillCount = 0;

    //--Start Announce
    [SerializeField]
    private Text announceStartText;

    //--Cache
    IngameController ingameController;

    //=======================================================================
    // MONOBEHAVIOUR METHODS
    //=======================================================================
    void Awake()
    {
        // The controller singleton is read only once, here, so it has to be assigned before this
        // Awake runs.
        ingameController = IngameController.Instance;
        foreach (var feedItem in feedList)
        {
            feedItem.HideEntity();
        }

        Instance = this;
    }

    void Start()
    {
        announceStartText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.announce_start");

        // With nothing queued yet, this hides the announcement panel and leaves isAnnounceShowing
        // false.
        ShowNextAnnounce();
    }

    //=======================================================================
    // PRIVATE METHODS
    //=======================================================================

    #region Feeds
    private void PutFeed(ListItemFeed.FeedItem feedItem)
    {
        // Dropping the oldest entry before adding keeps the queue at four entries at most,
        // matching the four rows.
        if (feedQueue.Count >= 4)
        {
            RemoveRecentFeed();
        }

        feedQueue.Enqueue(feedItem);

        // Rows are refilled starting from the oldest entry, and rows past the queue length are
        // hidden.
        int i = 0;
        foreach (ListItemFeed.FeedItem item in feedQueue)
        {
            feedList[i].UpdateEntity(item);
            i++;
        }
        while (i < 4)
        {
            feedList[i].HideEntity();
            i++;
        }

        // The timer is not tied to this entry: when it fires, it removes whatever entry is oldest
        // at that moment.
        StartCoroutine(RemoveRecentFeedAfter(feedShowTime));
    }

    private IEnumerator RemoveRecentFeedAfter(float after)
    {
        yield return new WaitForSeconds(after);

        RemoveRecentFeed();
    }

    private void RemoveRecentFeed()
    {
        // An empty queue is left alone, so a timer that fires after entries were already trimmed
        // does nothing.
        if (feedQueue.Count < 1)
            return;

        feedQueue.Dequeue();

        int i = 0;
        foreach (ListItemFeed.FeedItem item in feedQueue)
        {
            feedList[i].UpdateEntity(item);
            i++;
        }
        while (i < 4)
        {
            feedList[i].HideEntity();
            i++;
        }
    }

    public void AddKillFeed(string killer, string victim, string weaponName, AttackMethod attackMethod, bool isKillerMine, bool isKillerAlly, bool isVictimMine, bool isVictimAlly)
    {
        ListItemFeed.FeedItem item = new ListItemFeedKill.KillFeedItem(
            killer, victim,
            weaponName, attackMethod,
            isKillerMine, isKillerAlly,
            isVictimMine, isVictimAlly);
        PutFeed(item);
    }

    public void AddFeed(string text)
    {
        ListItemFeed.FeedItem item = new ListItemFeed.FeedItem(text);
        PutFeed(item);
    }
    #endregion

    #region Announces
    /// <summary>
    /// If an announcement is already showing, this cuts its remaining wait to 1 s; otherwise the
    /// new one appears at once.
    /// </summary>
    public void AddAnnounce(int starNumber)
    {
        AnnounceData data = new AnnounceData();
        data.type = AnnounceType.STAR;
        announceDataList.Enqueue(data);

        if (!isAnnounceShowing)
            ShowNextAnnounce();
        else
            currentAfter = 1f;
    }

    public void AddAnnounce(string other, bool isMine)
    {
        if (!isMine)
        {
            // The 5 s window counts from the first kill of the streak, because recentKillTime is
            // set only when a streak starts. For example, kills at 100, 103 and 104.5 give counts
            // 0, 1 and 2, while a kill at 106 starts a new streak with count 0.
            if (recentKillTime != -1 && PhotonNetwork.time - recentKillTime < 5f)
            {
                recentKillCount = Mathf.Clamp(recentKillCount + 1, 0, 4);
            }
            else
            {
                recentKillTime = PhotonNetwork.time;
                recentKillCount = 0;
            }
        }
        else
        {
            // An isMine announcement ends any running streak.
            recentKillTime = -1f;
            recentKillCount = 0;
        }

        if (recentKillCount > 0)
        {
            // Gold grows with the streak: 10 for the second kill and 20 for the third, up to 40 at
            // the clamp.
            ingameController.IncrementGoldCount(GoldAcquireReasonType.FROM_MULTI_KILL, recentKillCount * 10);
        }

        AnnounceData data = new AnnounceData();
        data.type = AnnounceType.KDA;
        data.isMine = isMine;
        data.other = other;
        // killCount runs from 1 to 5 and picks which kill icon ShowNextAnnounce turns on.
        data.killCount = recentKillCount + 1;
        announceDataList.Enqueue(data);

        if (!isAnnounceShowing)
            ShowNextAnnounce();
        else
            currentAfter = 1f;
    }

    /// <summary>
    /// Adds up deltaTime itself instead of using WaitForSeconds, so a change to currentAfter takes
    /// effect during the wait.
    /// </summary>
    private IEnumerator ShowNextAnnounceAfter(float after)
    {
        float passed = 0f;
        currentAfter = after;
        while (passed < currentAfter)
        {
            passed += Time.deltaTime;
            yield return -1;
        }

        ShowNextAnnounce();
    }

    private void ShowNextAnnounce()
    {
        // An empty queue ends the chain: the panel is hidden, and the next AddAnnounce starts the
        // chain again directly.
        if (announceDataList.Count == 0)
        {
            HideAnnounceDefault();
            return;
        }

        ShowAnnounceDefault();
        AnnounceData nextData = announceDataList.Dequeue();

        // Every icon except the one for this announcement is switched off, so an icon left over
        // from the previous announcement never shows.
        if (nextData.type == AnnounceType.STAR)
        {
            announceDeathIcon.gameObject.SetActive(false);
            announce1KillIcon.gameObject.SetActive(false);
            announce2KillIcon.gameObject.SetActive(false);
            announce3KillIcon.gameObject.SetActive(false);
            announce4KillIcon.gameObject.SetActive(false);
            announce5KillIcon.gameObject.SetActive(false);
            announceStarIcon.gameObject.SetActive(true);

            announceDefaultText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.announce_star_up"), nextData.other);
        }
        else
        {
            // isMine entries use the death icon and the death text.
            if (nextData.isMine)
            {
                announceDeathIcon.gameObject.SetActive(true);
                announce1KillIcon.gameObject.SetActive(false);
                announce2KillIcon.gameObject.SetActive(false);
                announce3KillIcon.gameObject.SetActive(false);
                announce4KillIcon.gameObject.SetActive(false);
                announce5KillIcon.gameObject.SetActive(false);
                announceStarIcon.gameObject.SetActive(false);

                announceDefaultText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.announce_death"), nextData.other);
            }
            else
            {
                announceDeathIcon.gameObject.SetActive(false);
                announce1KillIcon.gameObject.SetActive(false);
                announce2KillIcon.gameObject.SetActive(false);
                announce3KillIcon.gameObject.SetActive(false);
                announce4KillIcon.gameObject.SetActive(false);
                announce5KillIcon.gameObject.SetActive(false);
                announceStarIcon.gameObject.SetActive(false);

                if (nextData.killCount == 1)
                    announce1KillIcon.gameObject.SetActive(true);
                else if (nextData.killCount == 2)
                    announce2KillIcon.gameObject.SetActive(true);
                else if (nextData.killCount == 3)
                    announce3KillIcon.gameObject.SetActive(true);
                else if (nextData.killCount == 4)
                    announce4KillIcon.gameObject.SetActive(true);
                else if (nextData.killCount == 5)
                    announce5KillIcon.gameObject.SetActive(true);

                announceDefaultText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.announce_kill"), nextData.other);
            }
        }

        // While more announcements are waiting, each one gets 1 s; the last one stays up for 2.5 s
        // before the queue is checked again.
        if (announceDataList.Count >= 1)
            StartCoroutine(ShowNextAnnounceAfter(1f));
        else
            StartCoroutine(ShowNextAnnounceAfter(2.5f));
    }

    /// <summary>
    /// One queued announcement. STAR entries set only type, so isMine, other and killCount keep
    /// their defaults.
    /// </summary>
    private class AnnounceData
    {
        public AnnounceType type;
        public bool isMine;
        public string other;
        public int killCount;
    }

    private void HideAnnounceDefault()
    {
        announceKDA.gameObject.SetActive(false);
        isAnnounceShowing = false;
    }

    private void ShowAnnounceDefault()
    {
        announceKDA.gameObject.SetActive(true);
        isAnnounceShowing = true;
    }
    #endregion

    #region Start Announce
    /// <summary>
    /// Shows the localized start text, which is set in Start, and hides it after a fixed 5 s.
    /// Calling this again while the text is shown starts a second timer, and the first timer to
    /// fire hides the text.
    /// </summary>
    public void ShowStartAnnounce()
    {
        announceStartText.gameObject.SetActive(true);
        StartCoroutine(HideStartAnnounceCoroutine());
    }

    private IEnumerator HideStartAnnounceCoroutine()
    {
        yield return new WaitForSeconds(5f);
        HideStartAnnounce();
    }

    private void HideStartAnnounce()
    {
        announceStartText.gameObject.SetActive(false);
    }
    #endregion
}

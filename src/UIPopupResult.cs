/*
 * Presents the end-of-battle summary: four best-of cards picked from the per-character stats, the
 * total play time and kill count, and the rewards earned. OpenWithValues stores the BattleResult,
 * hides both reward panels and calls Refresh. Refresh empties every list it fills before
 * instantiating new entries, so repeated refreshes do not stack items. Close returns to the
 * out-game main view and reopens the screen recorded by one of three PlayerInfoManager flags, then
 * clears all three flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class UIPopupResult : UIPopup
{
    [SerializeField, Title("UI")]
    private Text titleText;
    [SerializeField]
    private Text totalGameResultInfo;
    [SerializeField]
    private Text bestRankText;
    [SerializeField]
    private Text bestKillText;
    [SerializeField]
    private Text bestStarText;
    [SerializeField]
    private Text bestScoreText;
    [SerializeField]
    private Text rewardText;
    [SerializeField]
    private Text okButtonText;

    [SerializeField, Title("Prefab and List Parnet")]
    private RectTransform bestRankListParentTransform;
    [SerializeField]
    private RectTransform bestKillListParentTransform;
    [SerializeField]
    private RectTransform bestStarListParentTransform;
    [SerializeField]
    private RectTransform bestScoreListParentTransform;
    [SerializeField]
    private Transform resultItemPrefab;

    [SerializeField]
    private Transform withReward;
    [SerializeField]
    private Transform withoutReward;
    [SerializeField]
    private RectTransform rewardListParentTransform;
    [SerializeField]
    private Transform rewardPrefab;

    private BattleResult currentBattleResult;

    /// <summary>
    /// A battle result is required, so opening without one only logs a warning and does not call
    /// base.Open.
    /// </summary>
    public override void Open() {
        Debug.LogWarning("UIPopupResult shouldn't be open without parameters");
    }

    public void OpenWithValues(BattleResult battleResult) {

        base.Open();
        currentBattleResult = null;
        currentBattleResult = battleResult;

        // Both reward panels start hidden; Refresh later turns on exactly one of them.
        withReward.gameObject.SetActive(false);
        withoutReward.gameObject.SetActive(false);

        Refresh();
    }

    public override void Refresh() {

        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.title");
        bestRankText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.stat_best_rank");
        bestKillText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.stat_best_kill");
        bestStarText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.stat_best_star");
        bestScoreText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.stat_best_score");
        rewardText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.total_rewards");
        okButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.GameResult.ok_button");


        #region 게임결과 보여주기

        // All four card lists are collected before any new card is created, so the destroy loops
        // only remove cards left from a previous refresh.
        var bestRankItemList = bestRankListParentTransform.GetComponentsInChildren<ListItemResultCard> ();
        var bestKillItemList = bestKillListParentTransform.GetComponentsInChildren<ListItemResultCard> ();
        var bestStarItemList = bestStarListParentTransform.GetComponentsInChildren<ListItemResultCard> ();
        var bestScoreItemList = bestScoreListParentTransform.GetComponentsInChildren<ListItemResultCard> ();

        foreach(var bestRankItem in bestRankItemList) {
            Destroy(bestRankItem.gameObject);
        }

        foreach (var bestKillItem in bestKillItemList) {
            Destroy (bestKillItem.gameObject);
        }

        foreach (var bestStarnItem in bestStarItemList) {
            Destroy (bestStarnItem.gameObject);
        }

        foreach (var bestScoreItem in bestScoreItemList) {
            Destroy (bestScoreItem.gameObject);
        }

        // Enumerable.OrderBy is a stable sort, so ordering by Score descending and then by Rank
        // picks the lowest rank, with ties on rank broken by the higher score. For example, ranks
        // 1, 1 and 3 with scores 50, 80 and 90 pick the rank-1 entry with 80. First throws if
        // CharacterStatList is empty, and the same holds for the three picks below.
        var bestRankData = currentBattleResult.CharacterStatList.OrderByDescending(n => n.Score).OrderBy(n => n.Rank).First();

        var tempBestRankPrefab = Instantiate(resultItemPrefab);
        // The rank card prefixes its value with "#", while the other three cards show the bare
        // number.
        tempBestRankPrefab.GetComponent<ListItemResultCard> ().UpdateEntity ("#" + bestRankData.Rank.ToString(), bestRankData.CharacterId);
        tempBestRankPrefab.SetParent (bestRankListParentTransform, false);

        // OrderByDescending is stable, so when several characters tie, the earliest entry in
        // CharacterStatList wins; the star and score picks behave the same way.
        var bestKillData = currentBattleResult.CharacterStatList.OrderByDescending(n => n.KillCount).First();

        var tempBestKillPrefab = Instantiate(resultItemPrefab);
        tempBestKillPrefab.GetComponent<ListItemResultCard> ().UpdateEntity (bestKillData.KillCount.ToString(), bestKillData.CharacterId);
        tempBestKillPrefab.SetParent (bestKillListParentTransform, false);

        var bestStarData = currentBattleResult.CharacterStatList.OrderByDescending(n => n.Star).First();

        var tempBestStarPrefab = Instantiate(resultItemPrefab);
        tempBestStarPrefab.GetComponent<ListItemResultCard> ().UpdateEntity (bestStarData.Star.ToString(), bestStarData.CharacterId);
        tempBestStarPrefab.SetParent (bestStarListParentTransform, false);

        var bestScoreData = currentBattleResult.CharacterStatList.OrderByDescending(n => n.Score).First();

        var tempBestScorePrefab = Instantiate(resultItemPrefab);
        tempBestScorePrefab.GetComponent<ListItemResultCard> ().UpdateEntity (bestScoreData.Score.ToString(), bestScoreData.CharacterId);
        tempBestScorePrefab.SetParent (bestScoreListParentTransform, false);

        #endregion

        double totalTime = currentBattleResult.TotalPlayTime;
        // The play time in seconds is split into hours, minutes and seconds by flooring. For
        // 3725.4 seconds, hour is 1, the remainder of 125.4 gives minute 2, and second is
        // floor(5.4), which is 5.
        int hour = Mathf.FloorToInt((float)(totalTime / 3600.0));
        double modPlayTime = totalTime - (hour * 3600);
        int minute = Mathf.FloorToInt((float)modPlayTime / 60);
        int second = Mathf.FloorToInt((float)(modPlayTime - (minute * 60)));

        string hourStr = hour.ToString();
        string minuteStr = minute.ToString();
        string secondStr = second.ToString();

        // Values below 10 get a leading zero, so the example above becomes 01, 02 and 05; hours of
        // 100 or more keep all their digits.
        if(hour < 10) {
            hourStr = "0" + hour.ToString();
        }

        if(minute < 10) {
            minuteStr = "0" + minute.ToString();
        }

        if(second < 10) {
            secondStr = "0" + second.ToString();
        }

        // The localized format string receives hours, minutes, seconds and total kills as
        // arguments 0 to 3.
        totalGameResultInfo.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.GameResult.best_record"), hourStr, minuteStr, secondStr, currentBattleResult.TotalKills);

        #region 획득한 보상 보여주기

        // The panel is chosen by gold and debris alone. A battle with neither shows the no-reward
        // panel even if tickets were recharged, because ticket rows are only added inside the
        // reward branch.
        if (currentBattleResult.TotalGold == 0 && currentBattleResult.CollectedDebrisList.Count == 0) {
            withReward.gameObject.SetActive (false);
            withoutReward.gameObject.SetActive (true);
        }
        else {
            withReward.gameObject.SetActive (true);
            withoutReward.gameObject.SetActive (false);

            // Existing reward rows are gathered before new ones are added, so only rows from a
            // previous refresh are destroyed.
            var rewardItemList = rewardListParentTransform.GetComponentsInChildren<ListItemGameResultReward> ();
        
            foreach(var rewardItem in rewardItemList) {
                Destroy(rewardItem.gameObject);
            }

            // Gold and recharged tickets each add one row under a fixed id when positive; then
            // each collected debris entry adds a row with its own id and count.
            if (currentBattleResult.TotalGold > 0) {
                var tempRewardPrefab = Instantiate(rewardPrefab);
                tempRewardPrefab.GetComponent<ListItemGameResultReward> ().UpdateEntity ("gold", currentBattleResult.TotalGold);
                tempRewardPrefab.SetParent (rewardListParentTransform, false);
            }
            if (currentBattleResult.RechargedFreeTicket > 0) {
                var tempRewardPrefab = Instantiate(rewardPrefab);
                tempRewardPrefab.GetComponent<ListItemGameResultReward> ().UpdateEntity ("respawn_ticket", currentBattleResult.RechargedFreeTicket);
                tempRewardPrefab.SetParent (rewardListParentTransform, false);
            }
            foreach (var debrisItem in currentBattleResult.CollectedDebrisList) {
                var tempRewardPrefab = Instantiate(rewardPrefab);
                tempRewardPrefab.GetComponent<ListItemGameResultReward>().UpdateEntity(debrisItem.Id, debrisItem.Count);
                tempRewardPrefab.SetParent (rewardListParentTransform, false);
            }
        }
        #endregion

    }
		
    /// <summary>
    /// base.Close runs first. In every branch the main view is then restored, shown and redrawn,
    /// and at most one further screen is opened.
    /// </summary>
    public override void Close() {

        base.Close();

        // The flags are checked in this order, so if several are set only the first match is
        // reopened: the package shop uses shop tab 0, hero info opens the character info, and the
        // booster shop uses shop tab 2.
        if (PlayerInfoManager.Instance.IsPackageShopOpen) {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(0);
        }
        else if (PlayerInfoManager.Instance.IsHeroInfoOpen) {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            FindObjectOfType<UIViewOutgameMain>().OnCharacterInfoButtonClick();
        }
        else if (PlayerInfoManager.Instance.IsBoosterShopOpen) {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(2);
        }
        else {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
        }

        // All three flags are cleared whichever branch ran, so a later close returns only to the
        // main view unless a flag is set again.
        PlayerInfoManager.Instance.IsPackageShopOpen = false;
        PlayerInfoManager.Instance.IsHeroInfoOpen = false;
        PlayerInfoManager.Instance.IsBoosterShopOpen = false;
    }
}

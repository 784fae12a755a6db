/*
 * Shows the result of a ranking season: the player's best score, world rank and the reward list
 * for one reward tier, and it claims that reward when dismissed. OpenWithValues stores the three
 * values, hides both reward panels and calls Refresh. Refresh fills the texts and then shows
 * either the no-reward panel or a rebuilt reward list. Both the receive button and Close go
 * through OnRecevieButtonClicked, which shows the loading canvas and asks the OutgameController to
 * claim the tier. The popup itself closes only in the success or failure callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupRankingResultPopup : UIPopup {

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text myBestRankingText;
    [SerializeField]
    private Text myBestRankingScoreText;
    [SerializeField]
    private Text myWorldRankingText;
    [SerializeField]
    private Text myWorldRankingScoreText;
    [SerializeField]
    private Text rewardInfoTitleText;
    [SerializeField]
    private Text receiveButtonText;
    [SerializeField]
    private Transform noRankingReward;
    [SerializeField]
    private RectTransform rewardListParentTransform;
    [SerializeField]
    private Transform rewardPrefab;

    private RankingRewardModel rankingReward;
    private int myBestScore;
    private int myWorldRank;
		
    /// <summary>
    /// Opening needs the reward and score data, so this override only logs a warning and does not
    /// call base.Open; callers use OpenWithValues instead.
    /// </summary>
    public override void Open() {
        Debug.LogWarning("UIPopupRankingResultPopup shouldn't be open without parameters");
    }
    /// <summary>
    /// Closing is turned into a reward claim: base.Close is not called here but later, from
    /// OnRecevieReward or OnRecevieRewardFailed once the request answers.
    /// </summary>
    public override void Close() {
        OnRecevieButtonClicked ();
    }

    public void OpenWithValues(RankingRewardModel rankingReward, int myBestScore, int myWorldRank) {

        base.Open();

        this.rankingReward = rankingReward;
        this.myBestScore = myBestScore;
        this.myWorldRank = myWorldRank;

        // Both panels start hidden so that Refresh turns on at most one of them; with tier 8 the
        // reward list stays hidden.
        noRankingReward.gameObject.SetActive(false);
        rewardListParentTransform.gameObject.SetActive(false);
        
        Refresh();
    }

    public override void Refresh() {

        titleText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Ranking.Result.title"), ServerNetworkManager.Instance.UserInfo.LastParticipatedSeason);
        receiveButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Ranking.Result.confirm");
        myWorldRankingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Ranking.my_ranking_title");
        myBestRankingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Ranking.Result.my_best_ranking");
        rewardInfoTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("UI.Ranking.Result.reward");

        myBestRankingScoreText.text = myBestScore.ToString();
        // A world rank of 12 is shown as "#12".
        myWorldRankingScoreText.text = "#" + myWorldRank.ToString();

        // Tier 8 shows the no-reward panel and returns before any reward entries are built.
        if (rankingReward.RewardTier == 8) {
            noRankingReward.gameObject.SetActive(true);
            return;
        }

        rewardListParentTransform.gameObject.SetActive (true);

        // Old entries are collected before any new ones are instantiated, so the destroy loop only
        // removes rows from a previous refresh.
        var rewardItemList = rewardListParentTransform.GetComponentsInChildren<ListItemRankingReward> ();
        
        foreach(var rewardItem in rewardItemList) {
            Destroy(rewardItem.gameObject);
        }

        foreach (var rewardItem in rankingReward.RewardItems) {
            var tempRewardPrefab = Instantiate(rewardPrefab);
            tempRewardPrefab.GetComponent<ListItemRankingReward>().UpdateEntity(rewardItem.ItemCode, rewardItem.Count);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent instead of preserving its world placement.
            tempRewardPrefab.SetParent (rewardListParentTransform, false);
        }
    }

    public void OnRecevieButtonClicked() {
        UIManager.Instance.ShowCanvas("Loading Canvas");
        var controller = FindObjectOfType<OutgameController>();
        // The tier stored by OpenWithValues identifies which reward is claimed; the two callbacks
        // below finish the flow.
        controller.ReceiveRankingReward(rankingReward.RewardTier, OnRecevieReward, OnRecevieRewardFailed);
    }

    private void OnRecevieReward() {
        UIManager.Instance.HideCanvas("Loading Canvas");

        // The main out-game view is redrawn before the popup closes.
        var rankingView = FindObjectOfType<UIViewOutgameMain>();
        
        rankingView.Refresh();
        base.Close();
    }
    
    private void OnRecevieRewardFailed(string errorCode) {
        UIManager.Instance.HideCanvas("Loading Canvas");
        // The error code is appended in parentheses after the localized network message, and the
        // popup still closes, so a failed claim is not retried from this popup.
        UIManager.Instance.ShowAlert(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")", null, null, false);
        base.Close();
    }

}

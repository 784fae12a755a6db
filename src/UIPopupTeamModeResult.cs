/*
 * Shows the end-of-match summary: trophy change, ranking change, play time with kills, and
 * rewards. OpenWithValues stores the battle result and trophy increment, hides both reward panels
 * and the ranking info, and disables the OK button before calling Refresh. Refresh fills the
 * texts, builds reward rows and starts a ranking request; its success or error callback re-enables
 * OK. Close returns to the main outgame view, reopens a shop tab or character info according to
 * PlayerInfoManager flags, and then clears those flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Sirenix.OdinInspector;
public class UIPopupTeamModeResult : UIPopup
{

    [TitleAttribute("UI","Common")]
    [SerializeField] private Text titleText;
    [SerializeField] private Text totalGameResultInfo;
    [SerializeField] private Text rewardText;
    [SerializeField] private Text okButtonText;
    [SerializeField] private Button okButton;

    [SerializeField]
    [TitleAttribute("UI","Trophy")]
    private Text myTropyInfoText;
    [SerializeField]
    private Text myCurrentTropyCountText;
    [SerializeField]
    private Text myTropyChangeCountText;
    [SerializeField]
    private Transform tropyUpIcon;
    [SerializeField]
    private Transform tropyDownIcon;

    [SerializeField]
    [TitleAttribute("UI", "Ranking")]
    private Text myRankingInfoText;
    [SerializeField]
    private Text myCurrentRankingValueText;
    [SerializeField]
    private Text myRankingChangeValueText;
    [SerializeField]
    private Transform rankingUpIcon;
    [SerializeField]
    private Transform rankingDownIcon;
    [SerializeField]
    private Text myRankingInfoLoadingText;
    [SerializeField]
    private Transform myRankingInfo;
    [SerializeField]
    private Transform myRankingLoading;


    [SerializeField]
    [TitleAttribute("Prefab and List Parnet")]
    private Transform withReward;
    [SerializeField]
    private Transform withoutReward;
    [SerializeField]
    private RectTransform rewardListParentTransform;
    [SerializeField]
    private Transform rewardPrefab;

    /// <summary>
    /// Set by OpenWithValues and read by Refresh, so Refresh must not run before the first
    /// OpenWithValues.
    /// </summary>
    private BattleResult currentBattleResult;
    /// <summary>
    /// Signed change in trophies: its sign picks the arrow icon, and its magnitude is what the
    /// label shows.
    /// </summary>
    private int trophyIncrement;

    public override void Open()
    {
        Debug.LogWarning("UIPopupTeamModeResult shouldn't be open without parameters");
    }

    public void OpenWithValues(BattleResult battleResult,int trophyIncrement)
    {
        base.Open();

        currentBattleResult = null;
        currentBattleResult = battleResult;
        this.trophyIncrement = trophyIncrement;

        withReward.gameObject.SetActive(false);
        withoutReward.gameObject.SetActive(false);

        myRankingInfo.gameObject.SetActive(false);

        // OK stays disabled until the request started in RefeshRankingInfo answers, through either
        // of its callbacks.
        okButton.interactable = false;

        Refresh();
    }

    public override void Refresh()
    {
        titleText.text = LanguageManager.Instance.GetTextValue("UI.GameResult.title");

        myTropyInfoText.text = LanguageManager.Instance.GetTextValue("UI.GameResult.stat_trophy");
        myRankingInfoText.text = LanguageManager.Instance.GetTextValue("UI.GameResult.stat_ranking");
        myRankingInfoLoadingText.text = LanguageManager.Instance.GetTextValue("UI.GameResult.stat_loading");

        rewardText.text = LanguageManager.Instance.GetTextValue("UI.GameResult.total_rewards");
        okButtonText.text = LanguageManager.Instance.GetTextValue("UI.GameResult.ok_button");

        // The current count is read from the server user info, not computed from trophyIncrement.
        myCurrentTropyCountText.text = ServerNetworkManager.Instance.UserInfo.trophyCount.ToString();

        // The text shows only the magnitude: -5 becomes "5", and the up or down icon carries the
        // direction.
        if (trophyIncrement < 0)
        {
            myTropyChangeCountText.text = (trophyIncrement * -1).ToString();
        }
        else
        {
            myTropyChangeCountText.text = trophyIncrement.ToString();
        }
        

        // A change of zero hides both icons.
        if (trophyIncrement > 0)
        {
            tropyUpIcon.gameObject.SetActive(true);
            tropyDownIcon.gameObject.SetActive(false);
        }
        else if (trophyIncrement < 0)
        {
            tropyUpIcon.gameObject.SetActive(false);
            tropyDownIcon.gameObject.SetActive(true);
        }
        else
        {
            tropyUpIcon.gameObject.SetActive(false);
            tropyDownIcon.gameObject.SetActive(false);
        }
        
        RefeshRankingInfo();

		//플레이타임: PlayTime(hh:mm:ss) - 시,분,초를 HH:MM:SS
		double time = currentBattleResult.TotalPlayTime;

		// Example: 3725 seconds gives hour 1 and remainder 125, then min 2 and remainder 5, then
		// sec 5.
		int hour = Mathf.FloorToInt((float)(time/3600));
		double remain = time - hour*3600;

		int min = Mathf.FloorToInt((float)remain/60f);
		remain = remain - min*60;

		int sec = Mathf.FloorToInt((float)remain);

		// Values under ten get a leading zero, so 1, 2 and 5 become 01, 02 and 05; hours of 100 or
		// more keep all their digits.
		string strHour = hour.ToString();
		if(hour < 10)
			strHour = "0" + hour;

		string strMin = min.ToString();
		if(min < 10)
			strMin = "0"+min;

		string strSec = sec.ToString();
		if(sec < 10)
			strSec = "0"+sec;

		// The localized format takes hours, minutes, seconds and the total kill count as arguments
		// 0 to 3.
		totalGameResultInfo.text = string.Format(LanguageManager.Instance.GetTextValue("UI.GameResult.best_record"), strHour, strMin, strSec, currentBattleResult.TotalKills);

		// The panel choice depends only on gold and debris, so a result with nothing but recharged
		// tickets shows the no-reward panel.
		if (currentBattleResult.TotalGold == 0  && currentBattleResult.CollectedDebrisList.Count == 0)
        {
            withReward.gameObject.SetActive(false);
            withoutReward.gameObject.SetActive(true);
        }
        else
        {
            withReward.gameObject.SetActive(true);
            withoutReward.gameObject.SetActive(false);

            // Rows from an earlier result are destroyed only in this branch, before the new ones
            // are added.
            foreach (ListItemGameResultReward rewardItem in rewardListParentTransform.GetComponentsInChildren<ListItemGameResultReward>())
            {
                Destroy(rewardItem.gameObject);
            }

            // Gold and ticket rows appear only for positive amounts. Gold comes first, then
            // tickets, then one row per collected debris in list order.
            if (currentBattleResult.TotalGold > 0)
            {
                Transform goldTransform = Instantiate(rewardPrefab);
                goldTransform.GetComponent<ListItemGameResultReward>().UpdateEntity("gold", currentBattleResult.TotalGold);
                goldTransform.SetParent(rewardListParentTransform, false);
            }

            if (currentBattleResult.RechargedFreeTicket > 0)
            {
                Transform ticketTransform = Instantiate(rewardPrefab);
                ticketTransform.GetComponent<ListItemGameResultReward>().UpdateEntity("respawn_ticket", currentBattleResult.RechargedFreeTicket);
                ticketTransform.SetParent(rewardListParentTransform, false);
            }

            foreach(DebrisModel debris in currentBattleResult.CollectedDebrisList)
            {
                Transform debrisTransform = Instantiate(rewardPrefab);
                debrisTransform.GetComponent<ListItemGameResultReward>().UpdateEntity(debris.Id, debris.Count);
                debrisTransform.SetParent(rewardListParentTransform, false);
            }
        }
    }

    private void RefeshRankingInfo()
    {
        // -1 marks that no earlier ranking was stored in PlayerPrefs under last_my_ranking_score.
        int previousRankScore = -1;
        
        if (PlayerPrefs.HasKey("last_my_ranking_score"))
        {
            previousRankScore = PlayerPrefs.GetInt("last_my_ranking_score");
        }

        // The request answers through callbacks; until one runs, the loading object is left as it
        // is and the ranking info stays hidden.
        FindObjectOfType<OutgameController>().GetMyCurrentRankingInfo((ranking) =>
        {
            myRankingLoading.gameObject.SetActive(false);
            myRankingInfo.gameObject.SetActive(true);
            // Rankings are shown with a leading #, so 12 reads "#12".
            myCurrentRankingValueText.text = "#" + ranking.ToString();
            
            if (previousRankScore == -1)
            {
                rankingUpIcon.gameObject.SetActive(false);
                rankingDownIcon.gameObject.SetActive(false);
                myRankingChangeValueText.text = "-";
            }
            else if (ranking > previousRankScore)
            {
                // A larger number is a worse place, so moving from 10 to 15 shows the down icon
                // and "5".
                rankingUpIcon.gameObject.SetActive(false);
                rankingDownIcon.gameObject.SetActive(true);
                myRankingChangeValueText.text = Mathf.Abs(ranking - previousRankScore).ToString();
            }
            else if(ranking < previousRankScore)
            {
                // A smaller number is a better place, so moving from 15 to 10 shows the up icon
                // and "5".
                rankingUpIcon.gameObject.SetActive(true);
                rankingDownIcon.gameObject.SetActive(false);
                myRankingChangeValueText.text = Mathf.Abs(ranking - previousRankScore).ToString();
            }
            else
            {
                rankingUpIcon.gameObject.SetActive(false);
                rankingDownIcon.gameObject.SetActive(false);
                myRankingChangeValueText.text = "-";
            }

            okButton.interactable = true;
        },
        (errorCode) => {
            // On error the loading label shows the network message followed by the error code in
            // parentheses. The ranking info stays hidden and OK is still enabled.
            myRankingInfoLoadingText.text = LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + errorCode + ")";
            okButton.interactable = true;
        });
    }

    public override void Close()
    {
        base.Close();

        // Only the first flag that is set is honored, in the order package shop, hero info,
        // booster shop. Each branch first restores the main view the same way.
        if(PlayerInfoManager.Instance.IsPackageShopOpen)
        {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            // The package shop returns to shop tab 0, and the booster shop below returns to tab 2.
            FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(0);
        }
        else if (PlayerInfoManager.Instance.IsHeroInfoOpen)
        {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            FindObjectOfType<UIViewOutgameMain>().OnCharacterInfoButtonClick();
        }
        else if(PlayerInfoManager.Instance.IsBoosterShopOpen)
        {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
            FindObjectOfType<UIViewOutgameMain>().OnShopButtonClick(2);
        }
        else
        {
            FindObjectOfType<UIViewOutgameMain>().RestoreHiddenObjects();
            FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
            FindObjectOfType<UIViewOutgameMain>().Refresh();
        }

        
        // The flags are cleared after use, so a later close with no new flags returns to the plain
        // main menu.
        PlayerInfoManager.Instance.IsPackageShopOpen = false;
        PlayerInfoManager.Instance.IsHeroInfoOpen = false;
        PlayerInfoManager.Instance.IsBoosterShopOpen = false;
    }
}

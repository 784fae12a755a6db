/*
 * Shows last season's ranking: OpenWithValues stores the player's own ranking model and a list of
 * ranking entries, hides both "my ranking" layouts and calls Refresh. Refresh shows the no-data
 * layout when the player's rank is -1, or fills rank, nickname, score, KDA, portrait and rank
 * background. It then rebuilds the ranking table from the entry list, numbering rows from 1. Exit
 * closes this popup and the ranking popup together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupLastRanking : UIPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text backButtonText;

    [Title("My Ranking"), SerializeField]
    private GameObject withDataFormat;

    [SerializeField] private GameObject withoutDataFormat;
    [SerializeField] private Text rankNumber;
    [SerializeField] private Text nickname;
    [SerializeField] private Text kdaInfo;
    [SerializeField] private Text score;
    [SerializeField] private Image usedCharacter;
    [SerializeField] private Image usedCharacterBackgroundImage;
    [SerializeField] private List<Sprite> backgroundColorList;

    [Title("Ranking Table"), SerializeField]
    private RectTransform lastRankingProfileListParentTransform;

    [SerializeField] private Transform lastRankingProfilePrefab;

    private ArrayList lastRankingItemList;
    private MyRankingDataModel lastMyRankingData;

    public override void Open()
    {
        // A bare Open only logs a warning, since Refresh needs the ranking data.
        Debug.LogWarning("UIPopupLastRanking shouldn't be open without parameters");
    }

    public override void Close()
    {
        // Close acts only while the popup is active, so repeated calls do nothing.
        if (this.gameObject.GetActive())
        {
            this.withDataFormat.SetActive(false);
            this.withoutDataFormat.SetActive(false);

            base.Close();
        }
    }

    public void OpenWithValues(MyRankingDataModel myRankingData, ArrayList lastRankingItemList)
    {
        base.Open();

        this.lastRankingItemList = lastRankingItemList;
        this.lastMyRankingData = myRankingData;

        // Both layouts are hidden first, so Refresh turns on exactly one of them.
        this.withDataFormat.SetActive(false);
        this.withoutDataFormat.SetActive(false);

        this.Refresh();
    }

    public override void Refresh()
    {
        this.titleText.text = LanguageManager.Instance.GetTextValue("UI.LastRanking.title");
        this.backButtonText.text = LanguageManager.Instance.GetTextValue("UI.LastRanking.back");

        // A rank of -1 means the player has no entry, so only the no-data layout is shown and its
        // fields stay untouched.
        if (this.lastMyRankingData.Ranking == -1)
        {
            this.withoutDataFormat.SetActive(true);
        }
        else
        {
            this.withDataFormat.SetActive(true);

            this.rankNumber.text = this.lastMyRankingData.Ranking.ToString();
            this.nickname.text = this.lastMyRankingData.Nickname;
            this.score.text = this.lastMyRankingData.Score.ToString();

            // When the stored KDA is 0 the ratio is rebuilt from per-character stats as kills over
            // deaths, with deaths floored at 1: 7 kills and 0 deaths give "7.00", 9 kills and 4
            // deaths give "2.25".
            if (this.lastMyRankingData.PlayerData.KDA == 0)
            {
                var killCount = 0;
                var assistCount = 0;
                var deathCount = 0;

                foreach (var characterStat in this.lastMyRankingData.PlayerData.CharacterStatList)
                {
                    killCount += characterStat.KillCount;
                    assistCount += characterStat.AssistCount;
                    deathCount += characterStat.DeathCount;
                }

                this.kdaInfo.text =
                    ": " + (killCount / Mathf.Max(deathCount, 1f)).ToString("N2"); // kda
            }
            else
            {
                this.kdaInfo.text = ": " + this.lastMyRankingData.PlayerData.KDA.ToString("N2"); // kda
            }


            this.usedCharacter.sprite =
                Resources.Load<Sprite>("portrait_" + this.lastMyRankingData.PlayerData.BestScoreCharacterID.Substring(10));

            var data = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n =>
                n.Id == this.lastMyRankingData.PlayerData.BestScoreCharacterID);

            if (data != null)
            {
                // The rank enum's integer value is used as the index into backgroundColorList, so
                // the list needs an entry for every rank value used.
                this.usedCharacterBackgroundImage.sprite = backgroundColorList[(int)data.RankType];
            }
            else
            {
                // A character ID not found in the balance data falls back to the first background.
                this.usedCharacterBackgroundImage.sprite = backgroundColorList[0];
            }
        }

        var rank = 1;

        var cachedLastRankingList =
            this.lastRankingProfileListParentTransform.GetComponentsInChildren<ListItemRanking>();
        foreach (var item in cachedLastRankingList)
        {
            // Old rows are destroyed before new ones are added; a null entry list leaves the table
            // empty.
            Destroy(item.gameObject);
        }

        if (this.lastRankingItemList != null)
        {
            // Each ArrayList element is cast to Dictionary<string, object>; another element type
            // throws InvalidCastException, and a missing key throws KeyNotFoundException.
            foreach (Dictionary<string, object> tmp in this.lastRankingItemList)
            {
                var item = Instantiate(this.lastRankingProfilePrefab);
                // player_data holds a JSON string that is parsed into a RankingUserModel for the
                // row.
                var playerData = new RankingUserModel().FromJson(tmp["player_data"].ToString()) as RankingUserModel;
                item.GetComponent<ListItemRanking>().UpdateEntity(rank, tmp["uuid"].ToString(),
                    tmp["nickname"].ToString(), tmp["score"].ToString(), playerData);
                item.SetParent(this.lastRankingProfileListParentTransform, false);
                // Rows are numbered by list order, starting at 1, not by any rank field in the
                // data.
                rank++;
            }
        }
    }

    public void OnExitButtonClicked()
    {
        this.Close();
        // Exiting also closes the ranking popup that this one was opened from.
        FindObjectOfType<UIPopupRanking>().Close();
    }
}

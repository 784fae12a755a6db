/*
 * Fills one leaderboard row with rank, nickname, score and flag, plus a highlight color for the
 * top three. It shows a portrait of the player's best-score character on a background chosen by
 * that character's rank type. Its kill/death figure uses the stored KDA, or per-character stats
 * when that value is 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListItemRanking : MonoBehaviour
{
    [SerializeField]
    Text rankNumber;
    [SerializeField]
    Text nickname;
    [SerializeField]
    Text kdaInfo;
    [SerializeField]
    Text score;
    [SerializeField]
    Image rankerlayout;
    [SerializeField]
    Image flag;

    [SerializeField]
    List<Sprite> backgroundColorList;

    [SerializeField]
    Image usedCharacterBackgroundImage;
    [SerializeField]
    Image usedCharacter;

    [SerializeField]
    List<Color> colorList;

    public void UpdateEntity(int rankNumber, string uuid, string nickname, string score, RankingUserModel playerData)
    {
        this.rankNumber.text = rankNumber.ToString();
        this.nickname.text = nickname;
        this.score.text = score;
        flag.sprite = FlagDataManager.Instance.GetFlagResource(playerData.FlagIndex);

        // Ranks 1 to 3 use the first three colors; every other rank, including 0, uses the fourth.
        switch (rankNumber)
        {
            case 1:
                rankerlayout.color = colorList[0];
                break;
            case 2:
                rankerlayout.color = colorList[1];
                break;
            case 3:
                rankerlayout.color = colorList[2];
                break;
            default:
                rankerlayout.color = colorList[3];
                break;
        }
        int killCount = 0;
        int assistCount = 0;
        int deathCount = 0;

        if (playerData != null)
        {
            if (playerData.BestScoreCharacterID != null)
            {
                // Ids of five or fewer characters are replaced with the default soldier id, which
                // also overwrites the value in playerData.
                if(playerData.BestScoreCharacterID.Length <= 5)
                {
                    playerData.BestScoreCharacterID = "character_001_soldier";
                }
                // The portrait name drops the first ten characters, so the default id gives
                // "portrait_001_soldier".
                usedCharacter.sprite = Resources.Load<Sprite>("portrait_" + playerData.BestScoreCharacterID.Substring(10));
                var character = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == playerData.BestScoreCharacterID);
                if(character != null)
                {
                    // RankType is used as an index into backgroundColorList; characters missing
                    // from the balance list get the first entry.
                    usedCharacterBackgroundImage.sprite = backgroundColorList[(int)character.RankType];
                }
                else
                {
                    usedCharacterBackgroundImage.sprite = backgroundColorList[0];
                }
            }
            
            // A stored KDA of 0 means it is recomputed as total kills divided by total deaths,
            // with deaths counted as at least 1: 15 kills and 4 deaths give "3.75", 5 and 0 give
            // "5.00".
            if (playerData.KDA == 0)
            {
                if (playerData.CharacterStatList != null)
                {
                    foreach (var stat in playerData.CharacterStatList)
                    {
                        killCount += stat.KillCount;
                        assistCount += stat.AssistCount;
                        deathCount += stat.DeathCount;
                    }
                }

                kdaInfo.text = ": " + ((float)killCount / Mathf.Max(deathCount, 1)).ToString("N2");
            }
            else
            {
                kdaInfo.text = ": " + (playerData.KDA).ToString("N2");
            }
        }
    }
}

/*
 * Fills a compact ranking row with a flag sprite from FlagDataManager and the rank, nickname and
 * score exactly as passed; the rank gets no offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemSimpleRanking : MonoBehaviour
{
    [SerializeField]
    private Image flag;
    [SerializeField]
    private Text rankNumber;
    [SerializeField]
    private Text nickname;
    [SerializeField]
    private Text score;

    public void UpdateEntity(int flagIdx, int rankNumber, string nickname, string score)
    {
        flag.sprite = FlagDataManager.Instance.GetFlagResource(flagIdx);
        this.rankNumber.text = rankNumber.ToString();
        this.nickname.text = nickname;
        this.score.text = score;
    }
}

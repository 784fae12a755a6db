using System;

/// <summary>
/// 스템차트 1~20 위 랭킹보상 단시간 기간제(상한제)
/// </summary>

[Serializable]
public class RankingRewardItemModel : ModelBase
{
    /// <summary>
    /// ItemCode is a string key, and its meaning is resolved elsewhere.
    /// </summary>
    public string ItemCode;     // 아이템 코드.
    public int Count;           // 아이템 갯수.
}

using System;
using System.Collections.Generic;

[Serializable]
public class RankingRewardModel : ModelBase
{
    /// <summary>
    /// RewardTier is matched against the player's ranking position.
    /// </summary>
    public int RewardTier;                                      // 몇 등의 보상인지 입력해준다.
    public List<RankingRewardItemModel> RewardItems;            // 보상의 리스트
}

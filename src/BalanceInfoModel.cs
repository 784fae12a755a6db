/*
 * Serializable container of game-balance settings: lobby and level caps, quest shortening, quest
 * and ranking reward lists, character, skill and growth tables, user experience and bonus lists,
 * in-game experience goals, a report threshold, and team-mode values. Only the team-mode and
 * IO-mode fields have initial values; every other field starts at its type's default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BalanceInfoModel : ModelBase
{
    public int LobbyTime;
    public int MaxUserLevel;
    public int MaxCharacterLevel;
    
    public bool IsAvailableQuestShortenFunction;
    public double QuestShortenTime;
    public int QuestShortenGemPrice;

    public List<QuestModel> QuestInfoList;
    public List<RankingRewardModel> RankingRewardList;

    public List<CharacterModel> CharacterList;
    public List<SkillModel> SkillList;
    public List<ExpModel> GrowthTableList;
    public List<int> UserRequiredExpList;
    public List<float> UserLevelBonusList;

    public float RespawnBonusExp;
    public List<int> IngameExpGoalList;

    public ReportThresholdModel ReportThreshold;

    public bool AvailableTeamMode = true;
    public int TeamModeGoalValue = 30;
    public int TeamModeUnlockLevel = 1;
    public int TeamModeClosingRoomScore = 15;
    public int TeamModeClosingRoomScoreDifference = 10;
    public float TeamModeRespawnWaitingTime = 10.0f;
    public float TeamModeRespawnShieldTime = 4.0f;
    public float IOModeRespawnShieldTime = 3.0f;
    
}

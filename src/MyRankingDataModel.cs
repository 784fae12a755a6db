/*
 * Serializable ranking row holding rank, nickname, country, score and a RankingUserModel.
 */
using System;
using UnityEngine;

[Serializable]
public class MyRankingDataModel : ModelBase 
{
    public int Ranking;
    public string Nickname;
    public string Country;
    public int Score;
    public RankingUserModel PlayerData;
}

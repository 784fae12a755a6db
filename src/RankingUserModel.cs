/*
 * Serializable ranking profile holding the best-score character, level, flag index, KDA and
 * per-character stats.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RankingUserModel : ModelBase
{
    public string BestScoreCharacterID;
    public int Level;
    public int FlagIndex;
    public float KDA;
    public List<StatModel> CharacterStatList;
}

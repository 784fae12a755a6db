/*
 * Serializable season number together with the season's expiry time, stored as a double.
 */
using System;

[Serializable]
public class RankingModel : ModelBase 
{
    public int SeasonNumber;
    public double ExpireSeasonTime;
}

/*
 * Holds the totals from a finished battle, along with the collected debris and per-character
 * stats. Both lists start empty rather than null.
 */
using System.Collections.Generic;

public class BattleResult
{
    public List<DebrisModel> CollectedDebrisList = new List<DebrisModel>();
    public List<StatModel> CharacterStatList = new List<StatModel>();

    public int TotalKills;
    public int TotalDeaths;
    public int TotalAssists;
    public int TotalScore;
    public double TotalPlayTime;
    public int TotalGold;
    public int RechargedFreeTicket;
    public bool belongsToWinnerTeam;
}

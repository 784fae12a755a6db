/*
 * Balances teams and counts team scores in a Photon room. AssignTeam counts the characters already
 * on TEAM_1 or TEAM_2, then gives each unassigned one whichever team is smaller at that moment. A
 * score is raised by writing it into the room's custom properties. The change comes back through
 * OnPhotonCustomRoomPropertiesChanged, which may close the room and then asks IngameController to
 * check for the end of the match.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Team deathmatch: the master client puts every character without a team into the smaller team
/// (through the owners' player properties); the team scores live in the room's properties.
/// </summary>
public class TeamController : Photon.PunBehaviour
{
    /// <summary>
    /// Found by FindObjectOfType on first use and cached; while no TeamController is in the scene
    /// it stays null and the search repeats on each access.
    /// </summary>
    public static TeamController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TeamController>();
            }
            return instance;
        }
    }
    private static TeamController instance;

    private const string Team1ScoreKey = "team1_score";
    private const string Team2ScoreKey = "team2_score";

    public int Team1Score { get { return GetScore(Team1ScoreKey); } }
    public int Team2Score { get { return GetScore(Team2ScoreKey); } }

    public void AssignTeam()
    {
        if (!PhotonNetwork.inRoom || !PhotonNetwork.isMasterClient)
            return;

        int team1Count = 0;
        int team2Count = 0;
        List<CharacterTeam> unassignedList = new List<CharacterTeam>();
        foreach (CharacterState characterState in CharacterState.CharacterStateList)
        {
            CharacterTeam characterTeam = characterState != null ? characterState.GetComponent<CharacterTeam>() : null;
            // Null entries and characters flagged ShouldNotAssignedToAnyTeam count toward neither
            // team and are never given one.
            if (characterTeam == null || characterTeam.ShouldNotAssignedToAnyTeam)
                continue;

            if (characterTeam.Team == CharacterTeamType.TEAM_1)
                team1Count++;
            else if (characterTeam.Team == CharacterTeamType.TEAM_2)
                team2Count++;
            else
                unassignedList.Add(characterTeam);
        }

        foreach (CharacterTeam characterTeam in unassignedList)
        {
            // Ties go to TEAM_1. With counts 2 and 3 and three unassigned characters: 2<=3 gives
            // TEAM_1 (3,3), 3<=3 gives TEAM_1 (4,3), then TEAM_2 (4,4).
            if (team1Count <= team2Count)
            {
                characterTeam.Team = CharacterTeamType.TEAM_1;
                team1Count++;
            }
            else
            {
                characterTeam.Team = CharacterTeamType.TEAM_2;
                team2Count++;
            }
        }
    }

    public void IncrementScoreForMyTeam(int team)
    {
        if (!PhotonNetwork.inRoom)
            return;

        string key;
        // The argument is a team value cast to int; any other value writes nothing.
        if (team == (int)CharacterTeamType.TEAM_1)
            key = Team1ScoreKey;
        else if (team == (int)CharacterTeamType.TEAM_2)
            key = Team2ScoreKey;
        else
            return;

        // The new value is this client's current view of the score plus one: a stored 4 sends 5,
        // and a missing key sends 1.
        PhotonNetwork.room.SetCustomProperties(new Hashtable() { { key, GetScore(key) + 1 } });
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged == null || !(propertiesThatChanged.ContainsKey(Team1ScoreKey) || propertiesThatChanged.ContainsKey(Team2ScoreKey)))
            return;

        // A room that is nearly decided takes no new players.
        BalanceInfoModel balanceInfo = ServerNetworkManager.Instance.BalanceInfo;
        // Either threshold closes the room. With a closing score of 20 and a difference of 10,
        // scores of 12 to 2 close it by difference, and 20 to 18 close it by score.
        if (Mathf.Max(Team1Score, Team2Score) >= balanceInfo.TeamModeClosingRoomScore
            || Mathf.Abs(Team1Score - Team2Score) >= balanceInfo.TeamModeClosingRoomScoreDifference)
        {
            RealtimeNetworkManager.Instance.CloseRoom();
        }

        IngameController.Instance.CheckTeamModeEnding();
    }

    private int GetScore(string key)
    {
        if (PhotonNetwork.room == null)
            return 0;

        object score;
        // The value is unboxed as int, so the key must hold an int, which is what
        // IncrementScoreForMyTeam writes.
        if (PhotonNetwork.room.CustomProperties.TryGetValue(key, out score))
            return (int)score;
        return 0;
    }
}

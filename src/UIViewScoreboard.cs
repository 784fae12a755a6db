/*
 * Keeps the in-game scoreboard rows in step with player scores. Each frame, CheckScoreChange
 * compares every character's score with a cached snapshot and redraws only on a difference. In
 * team deathmatch it compares kill counts and teams instead. Map load, player joins and leaves,
 * and team destruction also trigger a redraw one frame later through a coroutine. UpdateScoreBoard
 * fills rows in sorted score order and marks the local player's row and enemy rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIViewScoreboard : Photon.PunBehaviour
{
	public static UIViewScoreboard Instance;

	[SerializeField]
	private List<ListItemScoreDetailed> itemList;

	/// <summary>
	/// Per-character values in CharacterStateList order from the last redraw; compared element by
	/// element each frame.
	/// </summary>
	private List<int> previousScoreList = new List<int>();
	private List<CharacterTeamType> previousTeamList = new List<CharacterTeamType>();

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		CheckScoreChange();
	}

	public void InitializeAfterMapLoad()
	{
		StartCoroutine(UpdateScoreBoardCoroutine());
	}

	private IEnumerator UpdateScoreBoardCoroutine()
	{
		// Delays the redraw by one frame.
		yield return 0;

		UpdateScoreBoard();
	}

	private void UpdateScoreBoard()
	{
		// Without a connected local player object no row could be marked as mine, so the board is
		// left unchanged.
		if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
		{
			return;
		}

		// Rows beyond the player count stay hidden; players beyond the row count are cut off by
		// the count check below.
		foreach (var item in itemList)
		{
			item.HideEntity();
		}

		int count = 0;
		foreach (var item in CharacterScore.SortedCharacterScoreList)
		{
			if (count == itemList.Count)
			{
				break;
			}

			bool isMine = (item == ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore>());
			// A character is an ally only when the local team is nonzero and equal to its team;
			// with local team 0 every row, including the local player's, counts as enemy.
			bool isEnemy = !((((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>().Team != 0) && (((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>().Team == item.GetComponent<CharacterTeam>().Team));

			// Team deathmatch displays total kills; other modes display the score.
			if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
			{
				itemList[count].UpdateEntity(
					count,
					item.GetComponent<CharacterName>().Nickname,
					item.GetComponent<CharacterName>().FlagId,
					item.TotalKillCount,
					isMine,
					isEnemy);
			}
			else
			{
				itemList[count].UpdateEntity(
					count,
					item.GetComponent<CharacterName>().Nickname,
					item.GetComponent<CharacterName>().FlagId,
					item.Score,
					isMine,
					isEnemy);
			}
			
			++count;
		}
	}

	private void CheckScoreChange()
	{
		bool isChanged = false;
		// Any difference in character count rebuilds both lists and forces a redraw, including the
		// first frame that has characters.
		if (previousScoreList.Count != CharacterState.CharacterStateList.Count)
		{
			isChanged = true;
			previousScoreList = new List<int>(CharacterState.CharacterStateList.Count);
			previousTeamList = new List<CharacterTeamType>(CharacterState.CharacterStateList.Count);
		}
		else
		{
			for (int i = 0; i < CharacterState.CharacterStateList.Count; ++i)
			{
				if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
				{
					if (previousScoreList[i] != CharacterState.CharacterStateList[i].GetComponent<CharacterScore>().TotalKillCount
						|| previousTeamList[i] != CharacterState.CharacterStateList[i].GetComponent<CharacterTeam>().Team)
					{
						isChanged = true;
						break;
					}
				}
				else
				{
					if (previousScoreList[i] != CharacterState.CharacterStateList[i].GetComponent<CharacterScore>().Score)
					{
						isChanged = true;
						break;
					}
				}
			}
		}

		if (isChanged)
		{
			UpdateScoreBoard();

			previousScoreList.Clear();
			previousTeamList.Clear();
			for (int i = 0; i < CharacterState.CharacterStateList.Count; ++i)
			{
				if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
				{
					previousScoreList.Add(CharacterState.CharacterStateList[i].GetComponent<CharacterScore>().TotalKillCount);
					previousTeamList.Add(CharacterState.CharacterStateList[i].GetComponent<CharacterTeam>().Team);
				}
				else
				{
					previousScoreList.Add(CharacterState.CharacterStateList[i].GetComponent<CharacterScore>().Score);
					// Outside team deathmatch, teams are not tracked; NONE keeps both lists the
					// same length for the index-based comparison.
					previousTeamList.Add(CharacterTeamType.NONE);
				}
			}
		}
	}

	/// <summary>
	/// Joins and leaves redraw even when no score has changed.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		StartCoroutine(UpdateScoreBoardCoroutine());
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		StartCoroutine(UpdateScoreBoardCoroutine());
	}

	public void OnCharacterTeamDestroyed()
	{
		StartCoroutine(UpdateScoreBoardCoroutine());
	}
}

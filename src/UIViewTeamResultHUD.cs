/*
 * Shows the end-of-match team result screen, then leaves the match after a countdown. Start hides
 * the canvas and fills the fixed localized labels. ShowMenu hides the respawn HUD and pauses its
 * countdown, then frees the cursor. It fills the outcome, team scores, per-player stat rows and
 * trophy change from the last results held by PlayerInfoManager. A one-second coroutine counts
 * lobbyTime down and calls QuitIngame, which disconnects from Photon at most once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using SmartLocalization;

public class UIViewTeamResultHUD : MonoBehaviour
{
	public static UIViewTeamResultHUD Instance;

	[SerializeField]
	private Text titleText;

	[TitleAttribute("Match Result")]
	[SerializeField]
	private Text gameResultText;
	[SerializeField]
	private Text allyTeamScoreText;
	[SerializeField]
	private Text enemyTeamScoreText;

	[TitleAttribute("Score Board")]
	[SerializeField]
	private Text allyTeamNameText;
	[SerializeField]
	private Text enemyTeamNameText;
	[SerializeField]
	private List<Text> statTableNameTextList;
	[SerializeField]
	private List<Text> statTableKillTextList;
	[SerializeField]
	private List<Text> statTableDeathTextList;
	[SerializeField]
	private List<ListItemPlayerTotalStat> allyPlayerStatList;
	[SerializeField]
	private List<ListItemPlayerTotalStat> enemyPlayerStatList;

	[TitleAttribute("Trophy Result")]
	[SerializeField]
	private Text trophyResultText;

	/// <summary>
	/// Set by the first QuitIngame call so later countdown ticks or calls return at once.
	/// </summary>
	private bool isQuiting;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
        HideMenu();

		allyTeamNameText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.ally_team_name");
		enemyTeamNameText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.enemy_team_name");

		foreach (var text in statTableNameTextList)
		{
			text.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.stat_name");
		}

		foreach (var text in statTableKillTextList)
		{
			text.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.stat_kill");
		}

		foreach (var text in statTableDeathTextList)
		{
			text.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.stat_death");
		}


	}

	/// <summary>
	/// Not reset anywhere here, so a later ShowMenu continues from whatever value remains.
	/// </summary>
	private float lobbyTime = 5f;
	private IEnumerator UpdateLobbyCountCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			UpdateLobbyCount();
		}
	}

	private void UpdateLobbyCount()
	{
		lobbyTime -= 1f;

		// The check is strictly below zero: from 5, ticks show 4, 3, 2, 1, 0, and the sixth tick,
		// about six seconds after ShowMenu, quits.
		if (lobbyTime < 0)
		{
			QuitIngame();
		}
		else
		{
			int count = Mathf.FloorToInt(lobbyTime);
			titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title"), count);
		}
	}

	public void HideMenu()
	{
		UIManager.Instance.HideCanvas("Team Result HUD Canvas");
	}

	public void ShowMenu(bool isWin)
	{
		UIViewRespawnHUD.Instance.HideMenu();

		// Pauses the respawn HUD's lobby countdown; this screen starts its own countdown below.
		UIViewRespawnHUD.Instance.PauseLobbyCountdown();

		// Shows and unlocks the cursor so the result screen can be clicked.
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;

		UIManager.Instance.ShowCanvas("Team Result HUD Canvas");
		StartCoroutine(UpdateLobbyCountCoroutine());

		if (isWin)
		{
			gameResultText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.victory");
		}
		else
		{
			gameResultText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.defeat");
		}

		allyTeamScoreText.text = PlayerInfoManager.Instance.lastAllyTeamResultScore.ToString();
		enemyTeamScoreText.text = PlayerInfoManager.Instance.lastEnemyTeamResultScore.ToString();

		// All rows are hidden first, then one row is filled per stored stat in list order; stats
		// beyond the row count are dropped.
		foreach (var item in allyPlayerStatList)
		{
			item.HideEntity();
		}

		int count = 0;
		foreach (var item in PlayerInfoManager.Instance.lastAllyPlayerStatList)
		{
			if (count == allyPlayerStatList.Count)
			{
				break;
			}

			allyPlayerStatList[count].UpdateEntity(item.IsMvp, item.FlagIndex, item.Nickname, item.TotalKill, item.TotalDeath, item.isMine);

			++count;
		}

		foreach (var item in enemyPlayerStatList)
		{
			item.HideEntity();
		}

		count = 0;
		foreach (var item in PlayerInfoManager.Instance.lastEenemyPlayerStatList)
		{
			if (count == enemyPlayerStatList.Count)
			{
				break;
			}

			// Enemy rows never mark the local player.
			enemyPlayerStatList[count].UpdateEntity(item.IsMvp, item.FlagIndex, item.Nickname, item.TotalKill, item.TotalDeath, false);

			++count;
		}

		// Positive changes get an explicit plus sign, so 12 shows "+12"; negatives already carry
		// their minus, and zero shows "0".
		if (PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement > 0)
		{
			trophyResultText.text = "+" + PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement.ToString();
		}
		else if (PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement < 0)
		{
			trophyResultText.text = PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement.ToString();
		}
		else
		{
			trophyResultText.text = PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement.ToString();
		}
    }

    public void QuitIngame()
    {
        if (isQuiting)
        {
            return;
        }

        isQuiting = true;

        // Disconnects only while the app is not quitting and still connected, recording NO_PROBLEM
        // as the disconnect reason first.
        if (!PhotonHandler.AppQuits && PhotonNetwork.connected)
        {
            RealtimeNetworkManager.Instance.RecentDisconnectReason = "NO_PROBLEM";
            PhotonNetwork.Disconnect();
        }
    }
}

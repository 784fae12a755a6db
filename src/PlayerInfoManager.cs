/*
 * Scene singleton holding the results of the last battle, such as mode, trophy change, team
 * scores, per-player stats, ping and region, plus shop and hero-info open flags, all as public
 * fields that other code reads and writes. PlayerTotalStat is the per-player summary row kept in
 * the two stat lists.
 */
using System;

using System.Collections.Generic;

using UnityEngine;

public class PlayerInfoManager : MonoBehaviour
{
	static PlayerInfoManager instance;
	public static PlayerInfoManager Instance {
		get {
			if( instance == null )
				instance = GameObject.FindObjectOfType<PlayerInfoManager>();
			return instance;
		}
	}

	// Last Battle Results
    public BattleResult lastBattleResult = null;
    public GameplayModeType lastBattleGameplayMode = GameplayModeType.UNSET;
    public int lastTeamBattleTrophyIncrement = 0;
    public int lastAllyTeamResultScore = 0;
    public int lastEnemyTeamResultScore = 0;
	[SerializeField]
	public List<PlayerTotalStat> lastAllyPlayerStatList = new List<PlayerTotalStat>();
	[SerializeField]
	public List<PlayerTotalStat> lastEenemyPlayerStatList = new List<PlayerTotalStat>();
	public int lastBattleAveragePing = 0;
	public int lastBattleMaxPing = 0;
	public string lastBattleRegion = "";

	// Flags
	public bool IsPackageShopOpen = false;
	public bool IsBoosterShopOpen = false;

	public bool IsHeroInfoOpen = false;
}

/// <summary>
/// Serializable so Unity can show and store the two PlayerTotalStat lists on the component.
/// </summary>
[Serializable]
public class PlayerTotalStat
{
	public bool IsMvp = false;
	public int FlagIndex = 0;
	public string Nickname;
	public int TotalKill = 0;
	public int TotalDeath = 0;
	public bool isAlly = false;
	public bool isMine = false;
}

/*
 * Tracks every live character's score in a shared static list and serves it sorted as a ranking.
 * All counts live on PhotonCharacterView, and this component wraps them. Reading Score,
 * TotalKillCount or TotalDieCount marks the entry dirty when the value differs from the last read,
 * and the sorted list is rebuilt only when some entry is dirty or the cache was cleared. Awake and
 * OnDestroy keep the list and the floating HUD star registry in step with the live components.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public class CharacterScore : MonoBehaviour
{
	public bool isDirty;

	private static List<CharacterScore> cachedCharacterScores = new List<CharacterScore>();		// 현재 캐릭터 스코어 
	private static List<CharacterScore> cachedSortedCharacterScoreList = null;

	private PhotonCharacterView photonCharacterView;

	/// <summary>
	/// Starting at -1 makes the first read of each value count as a change.
	/// </summary>
	private int previousScore = -1;
	private int previousTotalKillCount = -1;
	private int previousTotalDieCount = -1;

	public int Score
	{
		get
		{ 
			if (this.previousScore != this.photonCharacterView.Score)
			{
				this.isDirty = true;
			}
			this.previousScore = this.photonCharacterView.Score;
			return this.photonCharacterView.Score;
		}
		set
		{ 
			this.photonCharacterView.Score = value; 
		}
	}

	public int KillCount		// 캐릭터 마다 각각.
	{
		get
		{
			return this.photonCharacterView.KillCount;
		}
		set
		{
			this.photonCharacterView.KillCount = value;
		}
	}

	public int TotalKillCount		// 캐릭터 마다 각각.
	{
		get
		{ 
			if (this.previousTotalKillCount != this.photonCharacterView.TotalKillCount)
			{
				this.isDirty = true;
			}
			this.previousTotalKillCount = this.photonCharacterView.TotalKillCount;
			return this.photonCharacterView.TotalKillCount;
		}
		set
		{ 
			this.photonCharacterView.TotalKillCount = value;
		}
	}

	public int DieCount
	{
		get
		{
			return this.photonCharacterView.DieCount;
		}
		set
		{
			this.photonCharacterView.DieCount = value;
		}
	}

	public int TotalDieCount		// 캐릭터 마다 각각.
	{
		get
		{
			if (this.previousTotalDieCount != this.photonCharacterView.TotalDieCount)
			{
				this.isDirty = true;
			}
			this.previousTotalDieCount = this.photonCharacterView.TotalDieCount;
			return this.photonCharacterView.TotalDieCount;
		}
		set
		{ 
			this.photonCharacterView.TotalDieCount = value; 
		}
	}

	public int AssistCount		// 캐릭터 마다 각각.
	{
		get
		{ 
			return this.photonCharacterView.AssistCount;
		}
		set
		{ 
			this.photonCharacterView.AssistCount = value; 
		}
	}

	public float Exp
	{
		get
		{
			return this.photonCharacterView.EXP;
		}
		set
		{
			this.photonCharacterView.EXP = value;
		}
	}

	public int Star
	{
		get
		{
			return this.photonCharacterView.Star;
		}
		set
		{
			this.photonCharacterView.Star = value;
		}
	}

	public static List<CharacterScore> CharacterScoreList
	{
		get
		{
			return cachedCharacterScores;
		}
	}

	public static List<CharacterScore> SortedCharacterScoreList
	{
		get
		{
			// Dirty flags are gathered and cleared before sorting. The sort then reads the same
			// getters, so a value first seen during a sort marks its entry dirty again and the
			// next call sorts once more.
			bool isDirty = false;
			foreach(var characterScore in CharacterScoreList)
			{
				if (characterScore.isDirty)
				{
					isDirty = true;
				}
				characterScore.isDirty = false;
			}
			if (isDirty || cachedSortedCharacterScoreList == null)
			{
				if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
				{
					// The second ordering becomes the primary key; because LINQ sorting is stable,
					// ties in kills keep the earlier ascending-deaths order.
					cachedSortedCharacterScoreList = CharacterScoreList.OrderBy(n => n.TotalDieCount).OrderByDescending(n => n.TotalKillCount).ToList();
				}
				else
				{
					// The ranking uses score, then kills, then fewer deaths, then assists.
					cachedSortedCharacterScoreList = CharacterScoreList.OrderByDescending(n => n.Score).ThenByDescending(n => n.KillCount).ThenBy(n => n.DieCount).ThenByDescending(n => n.AssistCount).ToList();
				}
			}
			return cachedSortedCharacterScoreList;
		}
	}

	/// <summary>
	/// Gives a 1-based position in the sorted list, or 0 if this entry is not in it.
	/// </summary>
	public int CurrentRank		// 1등, 2등 정보.
	{
		get
		{
			int rank = 1;
			foreach (CharacterScore characterScore in CharacterScore.SortedCharacterScoreList)
			{
				if (characterScore == this) return rank;
				rank++;
			}
			return 0;
		}
	}

	private void Awake()
	{
		CharacterScore.cachedCharacterScores.Add(this);						// Character Score 추가.
		// Clearing the cache forces a re-sort that includes the new entry.
		CharacterScore.cachedSortedCharacterScoreList = null;				// 수정된 str 에서 소팅을 다시 해야한다.

		this.photonCharacterView = this.GetComponent<PhotonCharacterView>();
	}

	private void Start()
	{
		UIViewFloatingHUD uiViewFloatingHUD = UIViewFloatingHUD.Instance;
		if (uiViewFloatingHUD != null)
		{
			uiViewFloatingHUD.AddHUDStar(this);
		}
	}

	private void OnDestroy()
	{
		if (CharacterScore.cachedCharacterScores.Contains(this))
		{
			CharacterScore.cachedCharacterScores.Remove(this);				// 캐릭터 스코어 삭제
			CharacterScore.cachedSortedCharacterScoreList = null;			// 사라진 str에서 다시 소팅을 다시 해야한다.
		}

		UIViewFloatingHUD uiViewFloatingHUD = UIViewFloatingHUD.Instance;
		if (uiViewFloatingHUD != null)
		{
			uiViewFloatingHUD.RemoveHUDStar(this);
		}
	}

	/// <summary>
	/// Empties the registry without touching the components, so surviving instances stay unlisted
	/// until Awake runs again.
	/// </summary>
	public static void ClearCachedCharacterScores()
	{
		CharacterScore.cachedCharacterScores.Clear();
		CharacterScore.cachedSortedCharacterScoreList = null;
	}

	/// <summary>
	/// Zeroes the per-round counts, EXP and Star; the total kill and death counts are kept.
	/// </summary>
	public void Reset()
	{
		this.photonCharacterView.Score = 0;
		this.photonCharacterView.KillCount = 0;
		this.photonCharacterView.DieCount = 0;
		this.photonCharacterView.AssistCount = 0;
		this.photonCharacterView.EXP = 0f;
		this.photonCharacterView.Star = 0;
	}
}

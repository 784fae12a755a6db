/*
 * Shows a ranking popup with three tabs: world ranking, region ranking and hall of fame. Open
 * resets the tab visuals, and UpdateEntity then chains three server requests whose results fill
 * lastRankingItemList, myRankingData and rankingItemList before SetWorldTap renders them. Later
 * tab clicks go through OnTabButton, which records the previously selected tab, hides the contents
 * and lets SetContents fetch fresh data through OutgameController and rebuild the matching tab.
 * Each request shows the "Loading Canvas" first, and its callback hides it again. A coroutine
 * started in Start refreshes the season remaining-time text once per second.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using SmartLocalization;

public class UIPopupRanking : UIPopup
{
	/// <summary>
	/// One entry per tab. Its index in tabButtons matches the index in tabContents and the buttonId
	/// used by OnTabButton and SetContents (0 world, 1 region, 2 hall of fame).
	/// </summary>
	[Serializable]
	public class TabButton
	{
		public Image background;
		public Image icon;
		public Button button;
	}

	[SerializeField] private Text popupTitleText;

	[SerializeField] [Title("Tap")] private Sprite selectedSprite;
	[SerializeField] private Sprite unSelecteedSprite;
	[SerializeField] private Color selectedColor;
	[SerializeField] private Color unSelecteedColor;
	[SerializeField] private List<TabButton> tabButtons;
	[SerializeField] private List<Transform> tabContents;
	[SerializeField] private Text titleText;
	[SerializeField] private Text rakingRemainTimeText;
	[SerializeField] private Text lastSeasonRankingTitleText;
	[SerializeField] private Text lastSeasonRankingShowButtonText;

	[SerializeField] [Title("My Ranking")] private GameObject withoutDataFormat;
	[SerializeField] private Text noMyRankingText;
	[SerializeField] private GameObject withDataFormat;
	[SerializeField] private Text myRankingTitleText;
	[SerializeField] private Text rankNumber;
	[SerializeField] private Text nickname;
	[SerializeField] private Text kdaInfo;
	[SerializeField] private Text score;
	/// <summary>
	/// Indexed by (int)RankType of the best-score character, so it needs an entry for every
	/// RankType value used; index 0 is the fallback when the character is not found.
	/// </summary>
	[SerializeField] private List<Sprite> backgroundColorList;
	[SerializeField] private Image usedCharacterBackgroundImage;
	[SerializeField] private Image usedCharacter;

	[SerializeField] [Title("Ranking")] private Text firstSeasonRankingInfoText;
	[SerializeField] private Text noLastRankingText;
	[SerializeField] private RectTransform lastRankingProfileListParentTransform;
	[SerializeField] private Transform lastRankingProfilePrefab;
	[SerializeField] private RectTransform rankingProfileListParentTransform;
	[SerializeField] private Transform rankingProfilePrefab;
	[SerializeField] private RectTransform top5RankingProfileListParentTransform;
	[SerializeField] private Button lastRankingButton;

	[SerializeField] [Title("Hall Of Fame")] private Text hallOfFameTitleText;
	[SerializeField] private GameObject leftButton;
	[SerializeField] private GameObject rightButton;

	[SerializeField] [Title("Reference")] private UIPopupLastRanking uiPopupLastRanking;

	/// <summary>
	/// Rows from the previous season's table, each a Dictionary with "player_data" (JSON),
	/// "nickname" and "score" keys; SetRegionTap replaces it with a filtered copy.
	/// </summary>
	private ArrayList lastRankingItemList;
	/// <summary>
	/// Must be set before SetWorldTap or SetRegionTap runs, because both read Ranking from it
	/// without a null check.
	/// </summary>
	private MyRankingDataModel myRankingData;
	private ArrayList rankingItemList;
	/// <summary>
	/// Index of the tab that was selected before the current click, found as the one
	/// non-interactable button; used to restore that tab when the season-1 hall-of-fame alert is
	/// dismissed.
	/// </summary>
	private int lastClickedButtonId;
	/// <summary>
	/// Season currently shown in the hall of fame, -1 until SetHallOfFameTap first runs; the left
	/// and right buttons step from this value.
	/// </summary>
	private int selectedHallOfFameSeasonNumber = -1;

	private void Start()
	{
		// The coroutine loops forever, so it runs for as long as this component is enabled.
		StartCoroutine(UpdateTimeCoroutine());
	}

	private IEnumerator UpdateTimeCoroutine()
	{
		while(true)
		{
			// The value is treated as seconds. For example, 90061 gives hour 25, minute 1, second
			// 1, and because 25 / 24 is 1 the "days" text is shown with "1". When the value is
			// zero or below, the text keeps whatever it last showed.
			int time = (int) ServerNetworkManager.Instance.RankingInfo.ExpireSeasonTime;

			if(time > 0)
			{
				//시간 계산하기
				int hour = time / 3600;
				time -= hour * 3600;
				int minute = time / 60;
				time -= minute * 60;
				int second = time;
				time -= second;

				//UI text에 표시해주기
				if(hour / 24 > 0)
				{
					//하루이상 남았으면 하루이상 남았다고 표시
					rakingRemainTimeText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.days"), (hour / 24).ToString());
				}
				else if(hour > 0)
				{
					//한시간 이상 남았으면 한시간 이상 남았다고 표시
					rakingRemainTimeText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.hours"), hour.ToString());
				}
				else if(minute > 0)
				{
					//1분 이상 남았으면 1분 이상 남았다고 표시
					rakingRemainTimeText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.mins"), minute.ToString());
				}
				else
				{
					//1분이 안남았으면 1분 안남았다고 표시
					rakingRemainTimeText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.RemainTime.secs");
				}
			}

			//1초동안 기다리기
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Fills the static localized texts, then resets every tab to unselected and marks tab 0 as
	/// selected. It does not make tab 0 non-interactable, so until a tab is clicked OnTabButton
	/// finds no selected button. Data is loaded last through UpdateEntity.
	/// </summary>
	public override void Open()
	{
		//UIPopup을 오픈한다.
		base.Open();

		popupTitleText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.title");

		myRankingTitleText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.my_ranking_title");
		noMyRankingText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.no_ranking_error");
		noLastRankingText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.no_ranking_error");
		firstSeasonRankingInfoText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.first_season_error");

		//모든 탭을 비활성화 한다.
		foreach(var tabContent in tabContents)
		{
			tabContent.gameObject.SetActive(false);
		}

		//탭 버튼들을 모두 언셀렉트 스프라이트로 변경하고 아이콘의 색을 언셀렉트 컬러로 변경한다.
		for(int i = 0; i < tabButtons.Count; i++)
		{
			tabButtons[i].background.sprite = unSelecteedSprite;

			// The icon of tab 1 is the user's flag sprite (set below), so it keeps its own colors
			// and is never tinted.
			if(i != 1)
			{
				tabButtons[i].icon.color = unSelecteedColor;
			}

			tabButtons[i].button.interactable = true;
		}

		//첫번째 탭 버튼을 셀렉트 스프라이트로 변경하고 아이콘의 색을 셀렉트 컬러로 변경한다.
		tabButtons[0].background.sprite = selectedSprite;
		tabButtons[0].icon.color = selectedColor;

		tabButtons[1].icon.sprite = FlagDataManager.Instance.GetFlagResource(ServerNetworkManager.Instance.UserInfo.FlagIndex);

		UpdateEntity();
	}

	/// <summary>
	/// Hides both my-ranking layouts and the child last-ranking popup, then returns the main view
	/// to its menu before the base close. A UIViewOutgameMain must exist in the scene, or the
	/// FindObjectOfType result is null and the calls below throw.
	/// </summary>
	public override void Close()
	{
		withDataFormat.SetActive(false);
		withoutDataFormat.SetActive(false);

		if(uiPopupLastRanking.gameObject.GetActive())
		{
			uiPopupLastRanking.gameObject.SetActive(false);
		}

		//UIPopup을 클로즈 한다.
		UIViewOutgameMain uiViewOutgameMain = FindObjectOfType<UIViewOutgameMain>();
		uiViewOutgameMain.ShowMainMenu();
		uiViewOutgameMain.Refresh();

		base.Close();
	}

	/// <summary>
	/// Each request starts only after the previous one succeeds: last season's world table
	/// (SeasonNumber - 1), then my current-season score, then the current-season table. Any failure
	/// hides the loading canvas and shows a network alert with the error code. In that case the
	/// three fields keep their old values and SetWorldTap is not called.
	/// </summary>
	public void UpdateEntity()
	{
		//로딩 캔버스를 켠다.
		UIManager.Instance.ShowCanvas("Loading Canvas");

		//서버에 지난 시즌 월드 랭킹테이블을 요청
		ServerNetworkManager.Instance.GetWorldRankingTable(ServerNetworkManager.Instance.RankingInfo.SeasonNumber - 1, OutgameController.RankingTableLimit, lastSeasonRankingData =>
		{
			//서버에 현재 시즌 내 월드 랭킹을 요청
			ServerNetworkManager.Instance.GetMySeasonWorldRankingScore(ServerNetworkManager.Instance.RankingInfo.SeasonNumber, (mySeasonWorldrankingScoreResult, totalPlayerCount) =>
			{
				//서버에 현재 시즌 월드 랭킹테이블을 요청
				ServerNetworkManager.Instance.GetWorldRankingTable(ServerNetworkManager.Instance.RankingInfo.SeasonNumber, OutgameController.RankingTableLimit, rankingData =>
				{
					//로딩 캔버스를 끈다.
					UIManager.Instance.HideCanvas("Loading Canvas");

					// All three fields are assigned together, just before SetWorldTap reads them.
					lastRankingItemList = lastSeasonRankingData;
					myRankingData = mySeasonWorldrankingScoreResult;
					rankingItemList = rankingData;

					SetWorldTap();
				},
				rankingDataErrorCode =>
				{
					//로딩 캔버스를 끈다.
					UIManager.Instance.HideCanvas("Loading Canvas");

					UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + rankingDataErrorCode + ")");
				});
			},
			mySeasonWorldrankingScoreErrorCode =>
			{
				//로딩 캔버스를 끈다.
				UIManager.Instance.HideCanvas("Loading Canvas");

				UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + mySeasonWorldrankingScoreErrorCode + ")");
			});
		},
		lastSeasonRankingDataErrorCode =>
		{
			//로딩 캔버스를 끈다.
			UIManager.Instance.HideCanvas("Loading Canvas");

			UIManager.Instance.ShowAlert(LanguageManager.Instance.GetTextValue("UI.Message.network") + " (" + lastSeasonRankingDataErrorCode + ")");
		});
	}

	/// <summary>
	/// Renders the world tab from the three stored fields, so it must only run after they are set.
	/// It fills the one-row last-season preview, my ranking box and the full current-season list.
	/// </summary>
	public void SetWorldTap()
	{
		//첫번째 탭을 활성화 합니다.
		tabContents[0].gameObject.SetActive(true);

		// Clearing first leaves the last-season button with only the world handler; SetRegionTap
		// rebinds it to the region handler.
		lastRankingButton.onClick.RemoveAllListeners();
		lastRankingButton.onClick.AddListener(OnShowLastSeasonWorldRankingTableButtonClicked);

		titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.WorldRanking.title"), ServerNetworkManager.Instance.RankingInfo.SeasonNumber.ToString());
		lastSeasonRankingTitleText.text = LanguageManager.Instance.GetTextValue("UI.LastRanking.title");
		lastSeasonRankingShowButtonText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.LastSeasonInfo.show");

		//지난 시즌 랭킹 프로필 최초 1개를 리스트로 보여준다.
		int rank = 1;

		//프로필 리스트에 이전 정보를 모두 삭제한다.
		foreach(var item in lastRankingProfileListParentTransform.GetComponentsInChildren<ListItemSimpleRanking>())
		{
			// Old rows are removed first, so the list shows only the rows built below.
			Destroy(item.gameObject);
		}

		// Season 1 has no previous season, so the info text is shown and the last-season button is
		// disabled whatever data arrived.
		if(ServerNetworkManager.Instance.RankingInfo.SeasonNumber == 1)
		{
			//첫 시즌일 경우
			firstSeasonRankingInfoText.gameObject.SetActive(true);
			lastRankingButton.interactable = false;
		}
		else if(lastRankingItemList != null)
		{
			//과거 데이터가 있을 경우
			firstSeasonRankingInfoText.gameObject.SetActive(false);
			lastRankingButton.interactable = true;

			// Each element must be a Dictionary<string, object>, or the foreach cast throws.
			// "player_data" is parsed as JSON into a RankingUserModel to get the flag index.
			foreach(Dictionary<string, object> profileData in lastRankingItemList)
			{
				Transform prefab = Instantiate(lastRankingProfilePrefab);
				ListItemSimpleRanking component = prefab.GetComponent<ListItemSimpleRanking>();
				RankingUserModel lastRankingItemListUserData = new RankingUserModel().FromJson(profileData["player_data"].ToString()) as RankingUserModel;
				component.UpdateEntity(lastRankingItemListUserData.FlagIndex, rank, profileData["nickname"].ToString(), profileData["score"].ToString());
				prefab.SetParent(lastRankingProfileListParentTransform, false);
				rank++;

				// rank becomes 2 right after the first row, so only the top entry of last season
				// is shown here.
				if(rank == 2)
				{
					break;
				}
			}
		}
		else
		{
			//로비로 나가거나 등의 이유로 데이터가 없을 경우
			firstSeasonRankingInfoText.gameObject.SetActive(false);
			lastRankingButton.interactable = false;
		}

		// A Ranking of -1 means the user has no rank this season, so the "no ranking" layout is
		// shown instead of the filled one.
		if(myRankingData.Ranking == -1)
		{
			withoutDataFormat.SetActive(true);
			withDataFormat.SetActive(false);
		}
		else
		{
			withoutDataFormat.SetActive(false);
			withDataFormat.SetActive(true);
			rankNumber.text = myRankingData.Ranking.ToString();
			nickname.text = myRankingData.Nickname;
			score.text = myRankingData.Score.ToString();

			// When the stored KDA is 0, it is recomputed from the summed per-character stats as
			// kills divided by the larger of deaths and 1. For example, 7 kills and 2 deaths show
			// ": 3.50", and 4 kills with 0 deaths show ": 4.00".
			if(myRankingData.PlayerData.KDA == 0)
			{
				int tempKillCount = 0;
				int tempAssistCount = 0;
				int tempDeathCount = 0;

				foreach(StatModel statModel in myRankingData.PlayerData.CharacterStatList)
				{
					tempKillCount += statModel.KillCount;
					tempAssistCount += statModel.AssistCount;
					tempDeathCount += statModel.DeathCount;
				}

				kdaInfo.text = ": " + ((float)tempKillCount / Mathf.Max((float)tempDeathCount, 1)).ToString("N2");
			}
			else
			{
				kdaInfo.text = ": " + myRankingData.PlayerData.KDA.ToString("N2");
			}

			// The portrait resource name is "portrait_" followed by the character ID without its
			// first 10 characters. An ID shorter than 10 characters makes Substring throw.
			usedCharacter.sprite = Resources.Load<Sprite>("portrait_" + myRankingData.PlayerData.BestScoreCharacterID.Substring(10));
			// Looks up the best-score character in the balance data by ID so its RankType can pick
			// the background sprite.
			var tempCharacterModel = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == myRankingData.PlayerData.BestScoreCharacterID);

			if(tempCharacterModel != null)
			{
				usedCharacterBackgroundImage.sprite = backgroundColorList[(int)tempCharacterModel.RankType];
			}
			else
			{
				usedCharacterBackgroundImage.sprite = backgroundColorList[0];
			}
		}

		//랭킹 프로필 최초 1개부터 리스트로 보여준다.
		rank = 1;

		//프로필 리스트에 이전 정보를 모두 삭제한다.
		foreach(var item in rankingProfileListParentTransform.GetComponentsInChildren<ListItemRanking>())
		{
			Destroy(item.gameObject);
		}

		// Current-season rows are numbered from 1 in the order the server returned them.
		if(rankingItemList != null)
		{
			foreach(Dictionary<string, object> profileData in rankingItemList)
			{
				Transform prefab = Instantiate(rankingProfilePrefab);
				ListItemRanking component = prefab.GetComponent<ListItemRanking>();
				RankingUserModel rankingItemListUserData = new RankingUserModel().FromJson(profileData["player_data"].ToString()) as RankingUserModel;
				component.UpdateEntity(rank, profileData["uuid"].ToString(), profileData["nickname"].ToString(), profileData["score"].ToString(), rankingItemListUserData);
				prefab.SetParent(rankingProfileListParentTransform, false);
				rank++;
			}
		}
	}

	/// <summary>
	/// Same layout as SetWorldTap, but every list is restricted to entries whose FlagIndex equals
	/// the user's own. The KDA is always computed from the user's own CharacterStatList.
	/// </summary>
	private void SetRegionTap()
	{
		//두번째 탭을 활성화 합니다.
		tabContents[1].gameObject.SetActive(true);

		lastRankingButton.onClick.RemoveAllListeners();
		lastRankingButton.onClick.AddListener(OnShowLastSeasonRegionRankingTableButtonClicked);

		titleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.RegionRanking.title"), ServerNetworkManager.Instance.RankingInfo.SeasonNumber.ToString());
		lastSeasonRankingTitleText.text = LanguageManager.Instance.GetTextValue("UI.LastRanking.title");
		lastSeasonRankingShowButtonText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.LastSeasonInfo.show");

		//지난 시즌 랭킹 프로필 최초 1개를 리스트로 보여준다.
		int rank = 1;

		//프로필 리스트에 이전 정보를 모두 삭제한다.
		foreach(var item in lastRankingProfileListParentTransform.GetComponentsInChildren<ListItemSimpleRanking>())
		{
			Destroy(item.gameObject);
		}

		if(ServerNetworkManager.Instance.RankingInfo.SeasonNumber == 1)
		{
			//첫 시즌일 경우
			firstSeasonRankingInfoText.gameObject.SetActive(true);
			lastRankingButton.interactable = false;
		}
		else if(lastRankingItemList != null)
		{
			//과거 데이터가 있을 경우
			firstSeasonRankingInfoText.gameObject.SetActive(false);
			lastRankingButton.interactable = true;

			//내 국가 소속 데이터만 남긴다.
			ArrayList newLastRankingItemList = new ArrayList();

			foreach(Dictionary<string, object> profileData in lastRankingItemList)
			{
				RankingUserModel tempUserData = new RankingUserModel().FromJson(profileData["player_data"].ToString()) as RankingUserModel;

				if(tempUserData.FlagIndex == ServerNetworkManager.Instance.UserInfo.FlagIndex)
				{
					newLastRankingItemList.Add(profileData);
				}
			}

			// lastRankingItemList now holds only the user's country.
			// OnShowLastSeasonRegionRankingTableButtonClicked later passes this filtered list to
			// the child popup, and running this method again filters the already-filtered list.
			lastRankingItemList = newLastRankingItemList;

			if(lastRankingItemList != null)
			{
				foreach(Dictionary<string, object> profileData in lastRankingItemList)
				{
					Transform prefab = Instantiate(lastRankingProfilePrefab);
					ListItemSimpleRanking component = prefab.GetComponent<ListItemSimpleRanking>();
					RankingUserModel lastRankingItemListUserData = new RankingUserModel().FromJson(profileData["player_data"].ToString()) as RankingUserModel;
					component.UpdateEntity(lastRankingItemListUserData.FlagIndex, rank, profileData["nickname"].ToString(), profileData["score"].ToString());
					prefab.SetParent(lastRankingProfileListParentTransform, false);
					rank++;

					if(rank == 2)
					{
						break;
					}
				}
			}
		}
		else
		{
			//로비로 나가거나 등의 이유로 데이터가 없을 경우
			firstSeasonRankingInfoText.gameObject.SetActive(false);
			lastRankingButton.interactable = false;
		}

		if(myRankingData.Ranking == -1)
		{
			withoutDataFormat.SetActive(true);
			withDataFormat.SetActive(false);
		}
		else
		{
			withoutDataFormat.SetActive(false);
			withDataFormat.SetActive(true);
			myRankingTitleText.text = LanguageManager.Instance.GetTextValue("UI.Ranking.my_ranking_title");
			rankNumber.text = myRankingData.Ranking.ToString();
			nickname.text = myRankingData.Nickname;
			score.text = myRankingData.Score.ToString();

			int tempKillCount = 0;
			int tempAssistCount = 0;
			int tempDeathCount = 0;

			// Unlike the world tab, this ignores PlayerData.KDA and always sums the stats in
			// ServerNetworkManager's UserInfo. For example, 9 kills and 3 deaths show ": 3.00".
			foreach(StatModel statModel in ServerNetworkManager.Instance.UserInfo.CharacterStatList)
			{
				tempKillCount += statModel.KillCount;
				tempAssistCount += statModel.AssistCount;
				tempDeathCount += statModel.DeathCount;
			}

			kdaInfo.text = ": " + ((float)tempKillCount / Mathf.Max((float)tempDeathCount, 1)).ToString("N2");

			usedCharacter.sprite = Resources.Load<Sprite>("portrait_" + myRankingData.PlayerData.BestScoreCharacterID.Substring(10));
			var tempCharacterModel = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == myRankingData.PlayerData.BestScoreCharacterID);

			if(tempCharacterModel != null)
			{
				usedCharacterBackgroundImage.sprite = backgroundColorList[(int)tempCharacterModel.RankType];
			}
			else
			{
				usedCharacterBackgroundImage.sprite = backgroundColorList[0];
			}
		}

		//랭킹 프로필 최초 1개부터 리스트로 보여준다.
		rank = 1;

		//프로필 리스트에 이전 정보를 모두 삭제한다.
		foreach(var item in rankingProfileListParentTransform.GetComponentsInChildren<ListItemRanking>())
		{
			Destroy(item.gameObject);
		}

		//내 국가 소속 데이터만 사용
		if(rankingItemList != null)
		{
			// rank advances only for matching rows, so region ranks are positions within the
			// filtered list. For example, world rows with flags A, B, A give the user of flag A
			// ranks 1 and 2.
			foreach(Dictionary<string, object> profileData in rankingItemList)
			{
				RankingUserModel rankingItemListUserData = new RankingUserModel().FromJson(profileData["player_data"].ToString()) as RankingUserModel;

				if(rankingItemListUserData.FlagIndex == ServerNetworkManager.Instance.UserInfo.FlagIndex)
				{
					Transform prefab = Instantiate(rankingProfilePrefab);
					ListItemRanking component = prefab.GetComponent<ListItemRanking>();
					component.UpdateEntity(rank, profileData["uuid"].ToString(), profileData["nickname"].ToString(), profileData["score"].ToString(), rankingItemListUserData);
					prefab.SetParent(rankingProfileListParentTransform, false);
					rank++;
				}
			}
		}
	}

	/// <summary>
	/// Shows the top rows of one finished season and stores that season for the arrow buttons. The
	/// left arrow is hidden at season 1 or below, and the right arrow is hidden at the latest
	/// finished season (current minus 1). For example, with current season 5, showing season 4
	/// hides the right arrow and showing season 1 hides the left arrow.
	/// </summary>
	private void SetHallOfFameTap(int seasonNumber, ArrayList lastSeasonTop5RankingData)
	{
		//세번째 탭을 활성화 합니다.
		selectedHallOfFameSeasonNumber = seasonNumber;
		leftButton.SetActive(true);
		rightButton.SetActive(true);
		tabContents[2].gameObject.SetActive(true);

		if(seasonNumber <= 1)
		{
			leftButton.SetActive(false);
		}

		if(seasonNumber == ServerNetworkManager.Instance.RankingInfo.SeasonNumber - 1)
		{
			rightButton.SetActive(false);
		}

		hallOfFameTitleText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ranking.HallOfFame.title"), seasonNumber.ToString());

		//지난 시즌 랭킹 프로필 최초 5개 리스트로 보여준다.
		int rank = 1;

		//프로필 리스트에 이전 정보를 모두 삭제한다.
		foreach(var item in top5RankingProfileListParentTransform.GetComponentsInChildren<ListItemRanking>())
		{
			// Only ListItemRanking rows under the top-5 parent are removed; the rows are built
			// from rankingProfilePrefab below.
			Destroy(item.gameObject);
		}

		if(lastSeasonTop5RankingData != null)
		{
			foreach(Dictionary<string, object> profileData in lastSeasonTop5RankingData)
			{
				Transform prefab = Instantiate(rankingProfilePrefab);
				ListItemRanking component = prefab.GetComponent<ListItemRanking>();
				RankingUserModel lastSeasonTop5RankingDataUserData = new RankingUserModel().FromJson(profileData["player_data"].ToString()) as RankingUserModel;
				component.UpdateEntity(rank, profileData["uuid"].ToString(), profileData["nickname"].ToString(), profileData["score"].ToString(), lastSeasonTop5RankingDataUserData);
				prefab.SetParent(top5RankingProfileListParentTransform, false);
				rank++;
			}
		}
	}

	/// <summary>
	/// Shows the loading canvas, then fetches data for the tab given by buttonId through
	/// OutgameController. The callback stores the results and rebuilds that tab. For buttonId 2 in
	/// season 1, no request is made and an alert is shown instead.
	/// </summary>
	private void SetContents(int buttonId)
	{
		//로딩 캔버스를 켠다.
		UIManager.Instance.ShowCanvas("Loading Canvas");

		if(buttonId == 0)
		{
			//월드 랭킹테이블 요청
			FindObjectOfType<OutgameController>().GetWorldRankingTable((lastSeasonWorldRankingData, mySeasonWorldRankingScoreResult, rankingData) =>
			{
				//로딩 캔버스를 끈다.
				UIManager.Instance.HideCanvas("Loading Canvas");

				//지난 시즌 프로필 데이터 저장
				lastRankingItemList = lastSeasonWorldRankingData;

				//내 랭킹, 프로필 점수 저장
				myRankingData = mySeasonWorldRankingScoreResult;

				//랭킹, 프로필 데이터 저장
				rankingItemList = rankingData;

				//월드 탭 세팅
				SetWorldTap();
			});
		}
		else if(buttonId == 1)
		{
			//지역별 랭킹테이블 요청
			FindObjectOfType<OutgameController>().GetRegionRankingTable((lastSeasonRegionRankingData, mySeasonRegionRankingScoreResult, rankingData) =>
			{
				//로딩 캔버스를 끈다.
				UIManager.Instance.HideCanvas("Loading Canvas");

				//지난 시즌 프로필 데이터 저장
				lastRankingItemList = lastSeasonRegionRankingData;

				//내 랭킹, 프로필 점수 저장
				myRankingData = mySeasonRegionRankingScoreResult;

				//랭킹, 프로필 데이터 저장
				rankingItemList = rankingData;

				//국가별 탭 세팅
				SetRegionTap();
			});
		}
		else if(buttonId == 2)
		{
			//첫 시즌일 경우 명예의 전당 버튼을 누르게 하지 않음
			if(ServerNetworkManager.Instance.RankingInfo.SeasonNumber == 1)
			{
				//로딩 캔버스를 끈다.
				UIManager.Instance.HideCanvas("Loading Canvas");

				// When the alert callback runs, it puts the selected look back on the previously
				// selected tab and unselects tab 2. This overrides the selection that OnTabButton
				// applies after SetContents returns.
				UIManager.Instance.ShowAlertLocalized("UI.Ranking.first_season_error", () =>
				{
					// Tab 1's icon is skipped when tinting because it holds the flag sprite.
					tabButtons[lastClickedButtonId].background.sprite = selectedSprite;

					if(lastClickedButtonId != 1)
					{
						tabButtons[lastClickedButtonId].icon.color = selectedColor;
					}

					tabButtons[lastClickedButtonId].button.interactable = false;

					tabButtons[buttonId].background.sprite = unSelecteedSprite;
					tabButtons[buttonId].icon.color = unSelecteedColor;
					tabButtons[buttonId].button.interactable = true;
				});
			}
			else
			{
				//명예의 전당 최근 시즌의 데이터를 요청
				FindObjectOfType<OutgameController>().GetHellOfFame(ServerNetworkManager.Instance.RankingInfo.SeasonNumber - 1, lastSeasonTop5RankingData =>
				{
					//로딩 캔버스를 끈다.
					UIManager.Instance.HideCanvas("Loading Canvas");

					//명예의 전당 탭 세팅
					SetHallOfFameTap(ServerNetworkManager.Instance.RankingInfo.SeasonNumber - 1, lastSeasonTop5RankingData);
				});
			}
		}
	}

	/// <summary>
	/// Fetches my last-season world score, then opens the child popup with it and the stored
	/// last-season rows.
	/// </summary>
	public void OnShowLastSeasonWorldRankingTableButtonClicked()
	{
		//로딩 캔버스를 켠다.
		UIManager.Instance.ShowCanvas("Loading Canvas");

		//하단의 지난 랭킹보기를 누르면 지난시즌 팝업으로 이동하는 팝업을 연다
		FindObjectOfType<OutgameController>().GetMyLastSeasonWorldRankingScore(myLastSeasonWorldrankingScoreResult =>
		{
			//로딩 캔버스를 끈다.
			UIManager.Instance.HideCanvas("Loading Canvas");

			uiPopupLastRanking.OpenWithValues(myLastSeasonWorldrankingScoreResult, lastRankingItemList);
		});
	}

	/// <summary>
	/// Same as the world handler, but lastRankingItemList here is the country-filtered list left by
	/// SetRegionTap.
	/// </summary>
	public void OnShowLastSeasonRegionRankingTableButtonClicked()
	{
		//로딩 캔버스를 켠다.
		UIManager.Instance.ShowCanvas("Loading Canvas");

		//하단의 지난 랭킹보기를 누르면 지난시즌 팝업으로 이동하는 팝업을 연다
		FindObjectOfType<OutgameController>().GetMyLastSeasonRegionRankingScore(myLastSeasonRegionRankingScoreResult =>
		{
			//로딩 캔버스를 끈다.
			UIManager.Instance.HideCanvas("Loading Canvas");

			uiPopupLastRanking.OpenWithValues(myLastSeasonRegionRankingScoreResult, lastRankingItemList);
		});
	}

	/// <summary>
	/// selectedHallOfFameSeasonNumber changes only inside SetHallOfFameTap, once the response
	/// arrives. A second click before then requests the same season again.
	/// </summary>
	public void OnLeftButtonClicked()
	{
		//로딩 캔버스를 켠다.
		UIManager.Instance.ShowCanvas("Loading Canvas");

		//명예의 전당 지난 시즌의 데이터를 요청
		FindObjectOfType<OutgameController>().GetHellOfFame(selectedHallOfFameSeasonNumber - 1, lastSeasonTop5RankingData =>
		{
			//로딩 캔버스를 끈다.
			UIManager.Instance.HideCanvas("Loading Canvas");

			//명예의 전당 탭 세팅
			SetHallOfFameTap(selectedHallOfFameSeasonNumber - 1, lastSeasonTop5RankingData);
		});
	}

	/// <summary>
	/// Steps one season forward. The right button is hidden at the latest finished season, which
	/// keeps this from requesting the current season from the UI.
	/// </summary>
	public void OnRightButtonClicked()
	{
		//로딩 캔버스를 켠다.
		UIManager.Instance.ShowCanvas("Loading Canvas");

		//명예의 전당 다음 시즌 데이터를 요청
		FindObjectOfType<OutgameController>().GetHellOfFame(selectedHallOfFameSeasonNumber + 1, lastSeasonTop5RankingData =>
		{
			//로딩 캔버스를 끈다.
			UIManager.Instance.HideCanvas("Loading Canvas");

			//명예의 전당 탭 세팅
			SetHallOfFameTap(selectedHallOfFameSeasonNumber + 1, lastSeasonTop5RankingData);
		});
	}

	/// <summary>
	/// The previous tab must be found before the reset loop below makes every button interactable
	/// again. Contents are hidden, except on the season-1 hall-of-fame click, where the current tab
	/// stays visible behind the alert. The child popup is then closed and SetContents called.
	/// Finally, the clicked button becomes the only non-interactable one, which blocks re-clicking
	/// it and marks it for the next lookup.
	/// </summary>
	public void OnTabButton(int buttonId)
	{
		//탭 버튼의 버튼이 언셀렉트일때 예전에 클릭한 버튼번호 교체
		for(int i = 0; i < tabButtons.Count; i++)
		{
			// If no button is non-interactable, as right after Open, lastClickedButtonId keeps its
			// previous value (0 at first).
			if(tabButtons[i].button.interactable == false)
			{
				lastClickedButtonId = i;
				break;
			}
		}

		//첫 시즌에 명예의 전당 버튼을 눌렀을때 모든 탭 비활성화를 하지 않음
		if(buttonId != 2 || ServerNetworkManager.Instance.RankingInfo.SeasonNumber != 1)
		{
			//모든 탭을 비활성화 한다.
			foreach(var tabContent in tabContents)
			{
				tabContent.gameObject.SetActive(false);
			}
		}

		uiPopupLastRanking.Close();

		//컨텐츠 세팅
		SetContents(buttonId);

		//탭 버튼을 모두 언셀렉트 스프라이트로 변경하고 아이콘의 색을 언셀렉트 컬러로 변경한다.
		for(int i = 0; i < tabButtons.Count; i++)
		{
			tabButtons[i].background.sprite = unSelecteedSprite;

			if(i != 1)
			{
				tabButtons[i].icon.color = unSelecteedColor;
			}

			tabButtons[i].button.interactable = true;
		}

		//누른 탭 버튼을 셀렉트 스프라이트로 변경하고 아이콘의 색을 셀렉트 컬러로 변경한다.
		tabButtons[buttonId].background.sprite = selectedSprite;

		if(buttonId != 1)
		{
			tabButtons[buttonId].icon.color = selectedColor;
		}

		tabButtons[buttonId].button.interactable = false;
	}
}

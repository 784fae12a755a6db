/*
 * Holds a character's display nickname and flag id. It takes them from Photon instantiation data,
 * reloads them when the owner's player properties change under keys suffixed with the character
 * index, and marks the floating HUD entry dirty for refresh. It registers with the floating HUD on
 * network instantiation and unregisters on destroy. For AI characters in modes other than team
 * deathmatch, it can generate a new nickname and a flag matching the server region.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using ExitGames.Client.Photon;
using SmartLocalization;

public class CharacterName : Photon.PunBehaviour
{
	[ReadOnlyAttribute]
	[SerializeField]
	private string nickname;
	[ReadOnlyAttribute]
	[SerializeField]
	private int flagId;
	private bool isDirty;

	private CharacterState characterState;

	public string Nickname
	{
		get
		{
			// Read on first use from the owner's properties when instantiation data left it null.
			if (this.nickname == null)
			{
				this.nickname = this.photonView.owner.GetNickname(this.characterState.characterIndex);
			}

			return this.nickname;
		}
	}

	public int FlagId
	{
		get
		{
			// Zero counts as not loaded, so a stored flag id of 0 is fetched again on each read.
			if (this.flagId == 0)
			{
				this.flagId = this.photonView.owner.GetFlag(this.characterState.characterIndex);
			}

			return this.flagId;
		}
	}

	public bool IsDirty
	{
		get
		{
			return this.isDirty;
		}
		set
		{
			this.isDirty = value;
		}
	}

	private void Awake()
	{
		this.characterState = this.GetComponent<CharacterState>();
	}

	private void OnDestroy()
	{
		UIViewFloatingHUD uiViewFloatingHUD = UIViewFloatingHUD.Instance;
		if (uiViewFloatingHUD != null)
		{
			uiViewFloatingHUD.RemoveHUDCharacterName(this);
		}
	}

	/// <summary>
	/// Only the owning client writes the properties; other clients get the change through
	/// OnPhotonPlayerPropertiesChanged.
	/// </summary>
	public void ChooseNewAINickname()
	{
		if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
			return;


		if (this.photonView.isMine)
		{
			this.photonView.owner.SetNickname(this.characterState.characterIndex, NickNameMakerManager.Instance.MakeNickName());

			FlagDataManager.Instance.GetFlagResourceListCount();
			CloudRegionCode cloudRegionCode = RealtimeNetworkManager.Instance.GetRegionCodeFromServerModeType(OptionManager.Instance.Server.ToString());
			// With no region code for the chosen server option, the flag follows the best region
			// stored in preferences.
			if (cloudRegionCode == CloudRegionCode.none)
			{
				this.photonView.owner.SetFlag(this.characterState.characterIndex, FlagDataManager.Instance.GetFlagIdxByServer(PhotonHandler.BestRegionCodeInPreferences));
			}
			else
			{
				this.photonView.owner.SetFlag(this.characterState.characterIndex, FlagDataManager.Instance.GetFlagIdxByServer(cloudRegionCode));
			}
		}
	}

	public void OnNeedRefreshHUD()
	{
		this.isDirty = true;
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		string playerIdString = info.sender.ID.ToString();
		// Instantiation data slots 1, 2 and 4 hold the character index, nickname and flag id; the
		// spawner must use this layout.
		int characterIndex = (int)this.photonView.instantiationData[1];
		this.nickname = (string)this.photonView.instantiationData[2];
		this.flagId = (int)this.photonView.instantiationData[4];

		if (info.sender != PhotonNetwork.player) // 리모트 캐릭터
		{
			if (characterIndex != 0)
			{
				this.gameObject.name = string.Format("Character (Remote AI, {0} (Of player {1}))", characterIndex, playerIdString);
			}
			else
			{
				this.gameObject.name = string.Format("Character (Remote, Player {0})", playerIdString);
			}
		}
		else // 로컬 캐릭터
		{
			if (characterIndex != 0)
			{
				this.gameObject.name = string.Format("Character (Local AI, {0} (Of player {1}))", characterIndex, playerIdString);
			}
			else
			{
				this.gameObject.name = string.Format("Character (Local, Player {0})", playerIdString);
			}
		}

		UIViewFloatingHUD uiViewFloatingHUD = UIViewFloatingHUD.Instance;
		if (uiViewFloatingHUD != null)
		{
			uiViewFloatingHUD.AddHUDCharacterName(this);
		}

		if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
		{
			// Team deathmatch announces each arriving character in the feed, using the localized
			// format with the nickname.
			UIViewFeed.Instance.AddFeed(string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.enter"), this.nickname));
		}

		this.OnNeedRefreshHUD();
	}

	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		PhotonPlayer photonPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
		Hashtable changedProps = playerAndUpdatedProps[1] as Hashtable;

		if ((photonPlayer == null) || (changedProps == null))
		{
			return;
		}

		if (this.photonView.owner == photonPlayer)
		{
			// Property keys are the name plus the character index, so each AI of one player has
			// its own key.
			if (changedProps.ContainsKey("character_name" + this.characterState.characterIndex.ToString()))
			{
				this.nickname = this.photonView.owner.GetNickname(this.characterState.characterIndex);
			}

			if (changedProps.ContainsKey("character_flag" + this.characterState.characterIndex.ToString()))
			{
				this.flagId = this.photonView.owner.GetFlag(this.characterState.characterIndex);
			}
		}
	}
}

/*
 * Keeps a character's team, cached locally and mirrored in the owner's Photon player properties
 * under "team" plus the character index. In team deathmatch, instantiation asks TeamController to
 * assign teams, and CharacterState waits for Team to leave NONE before respawning. Destroying a
 * character notifies the scoreboard.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

public class CharacterTeam : Photon.PunBehaviour
{
    [SerializeField]
    private CharacterTeamType team = CharacterTeamType.NONE;

    public bool ShouldNotAssignedToAnyTeam = false;

    private CharacterState characterState = null;
    
    private bool isInited = false;

    /// <summary>
    /// NONE counts as unknown, so each access reads the properties again until a team arrives; the
    /// setter publishes the new team.
    /// </summary>
    public CharacterTeamType Team
    {
        get
        {
            if (team == CharacterTeamType.NONE)
            {
                team = photonView.owner.GetTeam(characterState.characterIndex);
            }
            return team;
        }
        set
        {
            team = value;
            photonView.owner.SetTeam(characterState.characterIndex, team);
        }
    }

    void Awake()
    {
        characterState = GetComponent<CharacterState>();
    }

    void OnDestroy()
    {
        UIViewScoreboard uiViewScoreboard = UIViewScoreboard.Instance;
        if (uiViewScoreboard != null)
        {
            uiViewScoreboard.OnCharacterTeamDestroyed();
        }
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        InstationLogic(info);

        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            TeamController.Instance.AssignTeam();
        }
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer targetPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
        Hashtable updatedProps = playerAndUpdatedProps[1] as Hashtable;

        if (targetPlayer == null || updatedProps == null)
        {
            return;
        }

        if (photonView.owner == targetPlayer)
        {
            // Each copy updates its cache only for the key of its own character index.
            if (updatedProps.ContainsKey("team" + characterState.characterIndex))
            {
                team = photonView.owner.GetTeam(characterState.characterIndex);
            }
        }
    }

    /// <summary>
    /// Writes the character index from instantiation data slot 1, which every per-character
    /// property key here depends on.
    /// </summary>
    public void InstationLogic(PhotonMessageInfo info)
    {
        if (isInited)
        {
            return;
        }
        characterState.characterIndex = (int)photonView.instantiationData[1];
    }
}

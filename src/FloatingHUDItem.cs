/*
 * Base for screen-space HUD elements tied to one character. Each Update first decides whether the
 * target is on the local player's team, then sets isVisible from the VisibilityChecker, in that
 * order because the visibility step reads the team flag. Subclasses read isVisible, the team flag,
 * cameraToUse and hudOffset in their own LateUpdate to place themselves. The target components are
 * set through the public properties, and the local character's team is fetched lazily from the
 * Photon player's TagObject.
 */
using UnityEngine;

public class FloatingHUDItem : MonoBehaviour
{
    /// <summary>
    /// Cleared the first time a mode other than team deathmatch is seen, so the team comparison
    /// then runs once; in team deathmatch it stays true and the team is rechecked every frame.
    /// </summary>
    bool shouldCheckFurtherForTeamChange = true;

    protected VisibilityChecker visibilityChecker;
    protected CharacterTeam targetTeam;
    protected CharacterState targetState;
    protected CharacterMovement targetMovement;

    /// <summary>
    /// CharacterTeam of the GameObject stored as the local Photon player's TagObject; fetched once
    /// and then cached.
    /// </summary>
    CharacterTeam local0thCharacterTeam;


    protected Camera cameraToUse;

    protected bool isVisible = false;

    protected bool isInSameTeamOfLocal0thCharacter = false;

    /// <summary>
    /// World offset above the VisibilityChecker's transform where subclasses project the HUD;
    /// (0,2,0) places it two units up.
    /// </summary>
    public Vector3 hudOffset = new Vector3(0, 2, 0);

    public VisibilityChecker VisibilityCheker
    {
        get
        {
            return this.visibilityChecker;
        }

        set
        {
            this.visibilityChecker = value;
        }
    }

    public CharacterTeam TargetTeam
    {
        get
        {
            return this.targetTeam;
        }

        set
        {
            this.targetTeam = value;
        }
    }

    public CharacterState TargetState
    {
        get
        {
            return this.targetState;
        }

        set
        {
            this.targetState = value;
        }
    }

    public CharacterMovement TargetMovement
    {
        get
        {
            return this.targetMovement;
        }

        set
        {
            this.targetMovement = value;
        }
    }

    void Awake()
    {
        //Caching Camera

        this.cameraToUse = Camera.main;
    }

    /// <summary>
    /// CheckTeam runs first because CheckVisibility reads the same-team flag it sets.
    /// </summary>
    protected virtual void Update()
    {
        this.CheckTeam();
        this.CheckVisibility();
    }

    void CheckTeam()
    {
        if (!this.shouldCheckFurtherForTeamChange)
        {
            return;
        }

        // Until connected with a TagObject, nothing is decided and both flags keep their previous
        // values.
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (this.local0thCharacterTeam == null)
        {
            this.local0thCharacterTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
        }

        // In team deathmatch, same team only when both sides have a team other than NONE and the
        // teams match; a null or NONE side counts as not the same team.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            if (this.targetTeam != null && this.targetTeam.Team != CharacterTeamType.NONE)
            {
                if (this.local0thCharacterTeam != null && this.local0thCharacterTeam.Team != CharacterTeamType.NONE)
                {
                    if (this.local0thCharacterTeam.Team == this.targetTeam.Team)
                    {
                        // RED vs RED, BLUE vs BLUE

                        this.isInSameTeamOfLocal0thCharacter = true;
                    }
                    else
                    {
                        // RED vs BLUE, BLUE vs RED

                        this.isInSameTeamOfLocal0thCharacter = false;
                    }
                }
                else
                {
                    this.isInSameTeamOfLocal0thCharacter = false;
                }
            }
            else
            {
                this.isInSameTeamOfLocal0thCharacter = false;
            }
        }
        else
        {
            // Outside team deathmatch this compares component references, so the flag is true only
            // when the target's CharacterTeam is the local character's own component, or when both
            // are null.
            this.shouldCheckFurtherForTeamChange = false;

            if (this.targetTeam == this.local0thCharacterTeam)
            {
                this.isInSameTeamOfLocal0thCharacter = true;
            }
            else
            {
                this.isInSameTeamOfLocal0thCharacter = false;
            }
        }
    }

    /// <summary>
    /// The order of checks sets the priority. Being outside the view angle hides even teammates,
    /// and teammates show regardless of stealth or range. A stealthed enemy is hidden even inside
    /// scan range. After that, scan range shows the enemy, and normal range defers to the checker's
    /// own IsVisible. Enemy targets need TargetMovement set before this point.
    /// </summary>
    protected void CheckVisibility()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (this.visibilityChecker == null)
        {
            this.isVisible = false;

            return;
        }

        if (this.visibilityChecker.IsOutsideOfAngle)
        {
            // 내 시야를 벗어난 객체라면 시야 안보이게.

            this.isVisible = false;

            return;
        }

        if (this.isInSameTeamOfLocal0thCharacter)
        {
            // 동료는 조건없이 보인다 (Distance 를 벗어나도 추적)

            this.isVisible = true;

            return;
        }

        if (this.targetMovement.IsInStealth)
        {
            // 적이 스텔스 상태라면 그냥 적을 HUD나 Star 를 표시하지 않는다.

            this.isVisible = false;

            return;
        }

        if (this.visibilityChecker.IsWithinScanRange)
        {
            // 적의 HUD나 Star 를 표시한다.

            this.isVisible = true;

            return;
        }

        if (this.visibilityChecker.IsWithinRange)
        {
            // 적의 HUD나 Star 를 표시한다.

            this.isVisible = this.visibilityChecker.IsVisible;

            return;
        }

        this.isVisible = false;

        return;
    }
}

/*
 * Runs each character's life cycle through RESPAWNING, RESPAWNED, ALIVE, DYING and DEAD. Only the
 * owning client changes state: ChangeState writes the new state into the owner's Photon player
 * properties and schedules timed follow-ups with coroutines. Every client picks up the change in
 * OnPhotonPlayerPropertiesChanged, caches it and runs OnStateChange to drive skin, movement,
 * inventory, effects and UI. The character id is stored the same way, keyed by characterIndex so
 * one player can own several characters; index 0 on the owning client takes the player HUD paths,
 * other indices the AI paths, and a static list registers every instance for lookups.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Analytics;

public class CharacterState : Photon.PunBehaviour
{
    public int characterIndex = 0;

    [ReadOnly]
    [SerializeField]
    private CharacterStateType currentState = CharacterStateType.NONE;
    [ReadOnly]
    [SerializeField]
    private string characterId = "";

    /// <summary>
    /// -1 marks "not alive"; set on ALIVE and reset after DYING has recorded the game result.
    /// </summary>
    private double lastTimeWhenBecomeAlive = -1d;

    /// <summary>
    /// Passed to SaveGameResult when this character dies; set through RevengeTarget.
    /// </summary>
    private CharacterState revengeTarget;
    public static List<CharacterState> CharacterStateList
    {
        get
        {
            return cachedCharacterStates;
        }
    }

    /// <summary>
    /// Layer captured in Awake so ALIVE can restore it after DYING moves the object to layer 0.
    /// </summary>
    private UnityEngine.LayerMask layer;

    [SerializeField]
    private Transform spawnEffectPrefab = null, dyingEffectPrefab = null;
    [SerializeField]
    private AudioSource dyingSound = null;

    private CharacterSkin characterSkin = null;
    private CharacterMovement characterMovement = null;
    private CharacterHealth characterHealth = null;
    private CharacterAnimation characterAnimation = null;
    private CharacterInventory characterInventory = null;
    private CharacterAI characterAI = null;
    private CharacterExp characterExp = null;
    private CharacterStat characterStat = null;
    private CharacterName characterName = null;
    private CharacterScore characterScore = null;
    private CharacterAim characterAim = null;
    private CharacterCC characterCC = null;
    private CharacterTeam characterTeam = null;

    /// <summary>
    /// Filled in Awake, pruned in OnDestroy and emptied by ClearCachedCharacterStates.
    /// </summary>
    private static List<CharacterState> cachedCharacterStates = new List<CharacterState>();

    private IngameController ingameController = null;
    private UIViewRespawnHUD uiViewRespawnHUD = null;
    private UIViewFeed uiViewFeedHUD = null;

    private BeadZone beadZone = null;
    
    /// <summary>
    /// Lets a remote copy skip the catch-up Refresh in OnPhotonInstantiate when its RESPAWNING
    /// handler already ran one.
    /// </summary>
    private bool isRefreshedAtLeastOnce = false;

    /// <summary>
    /// Linear scan returning the first match, or null when no instance has that owner and index.
    /// </summary>
    public static CharacterState GetCharacterWithPlayerAndCharacterIndex(PhotonPlayer player, int characterIndex)
    {
        foreach (CharacterState characterState in cachedCharacterStates)
        {
            if (characterState.characterIndex == characterIndex && characterState.OwnerPhotonPlayer == player)
            {
                return characterState;
            }
        }
        return null;
    }

    /// <summary>
    /// NONE counts as not yet loaded, so the first read pulls the state from the owner's
    /// properties.
    /// </summary>
    public CharacterStateType CurrentState
    {
        get
        {
            if (currentState == CharacterStateType.NONE)
            {
                currentState = photonView.owner.GetState(characterIndex);
            }
            return currentState;
        }
    }

    /// <summary>
    /// An empty string counts as unset; the setter also publishes the id to the owner's properties,
    /// from where other clients read it.
    /// </summary>
    public string CharacterId
    {
        get
        {
            if (characterId == "")
            {
                characterId = photonView.owner.GetCharacterId(characterIndex);
            }
            return characterId;
        }
        set
        {
            characterId = value;
            photonView.owner.SetCharacterId(characterIndex, characterId);
        }
    }

    public PhotonPlayer OwnerPhotonPlayer
    {
        get
        {
            return photonView.owner;
        }
    }

    /// <summary>
    /// Seconds of network time since the last ALIVE, or 0 while not alive.
    /// </summary>
    public double TimeSinceAlive
    {
        get
        {
            if (lastTimeWhenBecomeAlive == -1d)
            {
                return 0d;
            }
            return PhotonNetwork.time - lastTimeWhenBecomeAlive;
        }
    }

    public CharacterState RevengeTarget
    {
        get
        {
            return revengeTarget;
        }
        set
        {
            revengeTarget = value;
        }
    }

    #region ANIMATION PARAMS
    private static string deathText = "Death";
    private static string fireText = "Fire";
    private static string reloadText = "Reload";
    private static string skillHealText = "Skill_Heal";
    private static string skillThrowText = "Skill_Throw";
    private static string skillRadiateText = "Skill_Radiate";
    private static string skillWhirlText = "Skill_Whirl";
    private static string hitText = "Hit";
    private static string jumpText = "Jump";
    #endregion

    void Awake()
    {
        cachedCharacterStates.Add(this);
        characterSkin = GetComponent<CharacterSkin>();
        characterMovement = GetComponent<CharacterMovement>();
        characterHealth = GetComponent<CharacterHealth>();
        characterAnimation = GetComponent<CharacterAnimation>();
        characterInventory = GetComponent<CharacterInventory>();
        characterAI = GetComponent<CharacterAI>();
        characterExp = GetComponent<CharacterExp>();
        characterStat = GetComponent<CharacterStat>();
        characterName = GetComponent<CharacterName>();
        characterScore = GetComponent<CharacterScore>();
        characterAim = GetComponent<CharacterAim>();
        characterCC = GetComponent<CharacterCC>();
        characterTeam = GetComponent<CharacterTeam>();

        ingameController = IngameController.Instance;
        uiViewRespawnHUD = UIViewRespawnHUD.Instance;
        uiViewFeedHUD = UIViewFeed.Instance;

        beadZone = BeadZone.Insatance;

        layer = (UnityEngine.LayerMask)gameObject.layer;

        characterSkin.HideRenderers();
    }

    void Start()
    {
        if (photonView.isMine && characterIndex == 0)
        {
           uiViewFeedHUD.ShowStartAnnounce(); 
        }
    }

    void OnDestroy()
    {
        if (cachedCharacterStates.Contains(this))
        {
            cachedCharacterStates.Remove(this);
        }
    }

    public static void ClearCachedCharacterStates()
    {
        cachedCharacterStates.Clear();
    }

    /// <summary>
    /// A time of -1 waits a single frame before switching.
    /// </summary>
    System.Collections.IEnumerator ChangeStateAfter(CharacterStateType newState, float time = -1f)
    {
        if (time != -1f)
        {
            yield return new WaitForSeconds(time);
        }
        else
        {
            yield return -1;
        }
        ChangeState(newState);
    }

    /// <summary>
    /// Always waits at least one frame; in team deathmatch it keeps waiting until Team reports
    /// something other than NONE, so the character never starts respawning without a team.
    /// </summary>
    System.Collections.IEnumerator ChangeStateAfterTeamAssign(CharacterStateType newState)
    {
        do
        {
            yield return -1;
        }
        while (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH && characterTeam.Team == CharacterTeamType.NONE);
        ChangeState(newState);
    }

    /// <summary>
    /// Does nothing when the state is unchanged or this client is not the owner. Follow-ups are
    /// scheduled here: DYING becomes DEAD after 3 s, RESPAWNING becomes RESPAWNED after 0.5 s and
    /// RESPAWNED becomes ALIVE after another 0.5 s, so a respawn takes one second from RESPAWNING
    /// to ALIVE.
    /// </summary>
    public void ChangeState(CharacterStateType newState)
    {
        if (newState == CurrentState)
        {
            return;
        }

        if (photonView.isMine)
        {
            photonView.owner.SetState(characterIndex, newState);
            if(newState == CharacterStateType.ALIVE)
            {
                // currentState assigned in photon prop change
            }
            else if (newState == CharacterStateType.DYING)
            {
                StartCoroutine(ChangeStateAfter(CharacterStateType.DEAD, 3f));
                // currentState assigned in photon prop change
            }
            else if (newState == CharacterStateType.DEAD)
            {
               // currentState assigned in photon prop change
            }
            else if (newState == CharacterStateType.RESPAWNED)
            {
               StartCoroutine(ChangeStateAfter(CharacterStateType.ALIVE, 0.5f));
               // currentState assigned in photon prop change
            }
            else if(newState == CharacterStateType.RESPAWNING)
            {
               StartCoroutine(ChangeStateAfter(CharacterStateType.RESPAWNED, 0.5f));
               // currentState assigned in photon prop change
            }
        }
    }

    /// <summary>
    /// Runs on every client for each state it receives, including the catch-up call in
    /// OnPhotonInstantiate. Gameplay and UI work is limited to the owner; effects, renderers,
    /// ragdoll and layers are handled on every client.
    /// </summary>
    void OnStateChange(CharacterStateType newState)
    {
        if (newState == CharacterStateType.RESPAWNING)
        {
            if (photonView.isMine)
            {
                if (characterIndex == 0)
                {
                    // With respawn succession the local character keeps loadout, score and
                    // experience and only reloads ammo; otherwise score is reset and experience
                    // re-evaluated before the controller applies its respawn values.
                    Refresh(IngameController.Instance.IsRespawningSuccession);
                    if (!IngameController.Instance.IsRespawningSuccession)
                    {
                        characterScore.Reset();
                        characterExp.EvaluateExp();
                    }
                    ingameController.ApplyValuesForRespawn(characterScore, CharacterId);
                    
                }
                else
                {
                    Refresh();
                    characterScore.Reset();
                    characterExp.EvaluateExp();
                }

                // HP reset and spawn placement happen only on the owner.
                characterHealth.ResetHP();
                SpawnController.Instance.RespawnCharacter(transform, characterIndex);
            }
            else
            {
                // Remote copies refresh so they load the new character's stats, loadout and skin.
                Refresh();
            }
        }
        else if (newState == CharacterStateType.RESPAWNED)
        {
            if (spawnEffectPrefab != null)
            {
                GameObject bigBangObject = QuickPool.PoolsManager.Spawn(spawnEffectPrefab.gameObject, this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(-90, 0, 0));
                bigBangObject.transform.SetParent(this.transform);
                bigBangObject.transform.rotation = Quaternion.Euler(-90, 0, 0);

                // The spawn effect's despawn time is the respawn shield time of the current mode.
                if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
                {
                    bigBangObject.GetComponent<QuickPool.DespawnIn>().time = ServerNetworkManager.Instance.BalanceInfo.TeamModeRespawnShieldTime;
                }
                else
                {
                    bigBangObject.GetComponent<QuickPool.DespawnIn>().time = ServerNetworkManager.Instance.BalanceInfo.IOModeRespawnShieldTime;
                }
            }
        }
        else if (newState == CharacterStateType.ALIVE)
        {
            // Start of the alive interval used by TimeSinceAlive and by the DYING game result.
            lastTimeWhenBecomeAlive = PhotonNetwork.time;

            gameObject.layer = (int)layer;

            characterMovement.UseCollider(true);
            characterSkin.ShowRenderers();
            if (photonView.isMine)
            {
                characterHealth.TurnOnShield();
                characterMovement.SetMovable(true);
                ReportController.Instance.CheckLocalPlayerStat(characterStat, characterName);

                if (characterIndex == 0)
                {
                    UIManager.Instance.ShowCanvas("Fixed HUD Canvas");
                    UIManager.Instance.ShowCanvas("Joystick Container");
                }
            }
            characterInventory.ShowWeaponVisual();
        }
        else if (newState == CharacterStateType.DYING)
        {
            if (dyingEffectPrefab != null)
            {
                GameObject dyingEffectObject = QuickPool.PoolsManager.Spawn(dyingEffectPrefab.gameObject, this.transform.position + new Vector3(0, 1, 0), Quaternion.Euler(-90, 0, 0));
                dyingEffectObject.transform.SetParent(this.transform);
            }
            if (dyingSound != null)
            {
                dyingSound.Play();
            }

            // Layer 0 and the disabled collider take the body out of its normal collisions until
            // ALIVE restores both.
            gameObject.layer = 0;

            characterMovement.UseCollider(false);
            characterAnimation.SetTrigger(deathText);
            characterAnimation.SetRagdollMode(true);

            // Both modes drop one item and beads at the death position; only outside team
            // deathmatch does the bead count depend on the character's stars, with at least 3.
            if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
                beadZone.AddBeadOnCharacterDeath(this.transform.position, 0, UnityEngine.Random.Range(2, 1), UnityEngine.Random.Range(2, 1));
                characterInventory.DropItem(1);
            }
            else
            {
                beadZone.AddBeadOnCharacterDeath(this.transform.position, Mathf.Max(characterScore.Star, 3), UnityEngine.Random.Range(2, 1), UnityEngine.Random.Range(2, 1));
                characterInventory.DropItem(1);
            }
            if (photonView.isMine)
            {
                characterMovement.SetMovable(false);
                if (characterIndex == 0)
                {
                    if (OptionManager.Instance.IsVibrationOn)
                    {
                        Handheld.Vibrate();
                    }
                }

                if (characterIndex != 0)
                {
                    characterAI.StopNav();
                }
                if (characterIndex == 0)
                {
                    ingameController.isDying = true;
                }
                characterInventory.CancelReloadingWeapon();
                characterInventory.CancelUsingActiveSkill();
                characterExp.CancelChoosingSkillSelection();

                if (characterIndex == 0)
                {
                    characterAim.IsZooming = false;
                    // The fourth argument is false only for a suicide and true for any other death
                    // reason.
                    if (characterHealth.LastDeathReason == AttackMethod.SUICIDE)
                    {
                        // The alive time is taken from lastTimeWhenBecomeAlive, so it must be
                        // computed before the reset below.
                        ingameController.SaveGameResult(PhotonNetwork.time - lastTimeWhenBecomeAlive, this, revengeTarget, false, false, false);
                    }
                    else
                    {
                        ingameController.SaveGameResult(PhotonNetwork.time - lastTimeWhenBecomeAlive, this, revengeTarget, true, false, false);
                    }
                }
            }

            // Cleared after the game result so TimeSinceAlive reads 0 until the next ALIVE.
            lastTimeWhenBecomeAlive = -1d;
        }
        else if (newState == CharacterStateType.DEAD)
        {
            // Destroys pooled effects still parented to the character, such as the spawn and dying
            // effects, so they are not carried into the next life.
            foreach (var despawnIn in transform.GetComponentsInChildren<QuickPool.DespawnIn>())
            {
                despawnIn.DestroyImmediate();
            }
            // Clearing every animator trigger keeps one that was set but not consumed from firing
            // after respawn.
            characterAnimation.ResetTrigger(deathText);
            characterAnimation.ResetTrigger(fireText);
            characterAnimation.ResetTrigger(reloadText);
            characterAnimation.ResetTrigger(skillHealText);
            characterAnimation.ResetTrigger(skillThrowText);
            characterAnimation.ResetTrigger(skillRadiateText);
            characterAnimation.ResetTrigger(skillWhirlText);
            characterAnimation.ResetTrigger(hitText);
            characterAnimation.ResetTrigger(jumpText);

            characterAnimation.SetRagdollMode(false);
            characterCC.ClearCCs();
            characterSkin.HideRenderers();
            characterInventory.HideWeaponVisual();

            if (photonView.isMine)
            {
                if (characterIndex == 0)
                {
                    // Outside team deathmatch DPI and framerate are reset here;
                    // ChooseRespawnCharacter adjusts them again for the next life.
                    if(RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
                    {
                        PerformanceManager.Instance.ResetDPIAndFramerate();
                    }

                    // Team deathmatch shows the waiting screen unless the death came from the
                    // suicide button, which calls QuitIngameForButtonSuicide instead; other modes
                    // show the respawn menu.
                    if (GameplayModeType.TEAM_DEATHMATCH == PlayerInfoManager.Instance.lastBattleGameplayMode)
                    {
                        if (ingameController.IsButtonSuicide)
                        {
                            ingameController.QuitIngameForButtonSuicide();
                        }
                        else
                        {
                            UIViewRespawnWaitingHUD.Instance.ShowMenu();
                        }
                    }
                    else
                    {
                        uiViewRespawnHUD.ShowMenu();
                    }

                    Analytics.CustomEvent("game_fragged", new Dictionary<string, object>
                    {
                        { "id", CharacterId}, { "score", characterScore.Score}, { "exp", characterScore.Exp}, {"stars", characterScore.Star},
                        { "kills", characterScore.KillCount }, { "total_kills", characterScore.TotalKillCount }, { "deaths", characterScore.DieCount },
                        { "total_deaths", characterScore.TotalDieCount}, { "assists", characterScore.AssistCount}
                    });

                    UIManager.Instance.HideCanvas("Fixed HUD Canvas");
                    UIManager.Instance.HideCanvas("Joystick Container");
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
                else
                {
                    // AI characters immediately pick a new random character and nickname, which
                    // also schedules their respawn.
                    ChooseAIRespawnCharacter();
                    characterName.ChooseNewAINickname();
                }
            }
        }
    }

    void ChooseAIRespawnCharacter()
    {
        if(!photonView.isMine) return;
        ChooseRespawnCharacter(SpawnController.Instance.GetRandomCharacterId(characterIndex));
    }

    /// <summary>
    /// Owner only: sets the id and level, then schedules RESPAWNING 3 s later.
    /// </summary>
    public void ChooseRespawnCharacter(string characterToUse)
    {
        if(!photonView.isMine) return;
        CharacterId = characterToUse;

        if(characterIndex == 0)
        {
            characterStat.Level = ServerNetworkManager.Instance.GetCharacterLevellWithId(characterId);
        }
        else
        {
            // The integer Random.Range excludes its upper bound, so a stored level of 5 gives an
            // AI level from 1 to 4, and a stored level of 1 gives 1.
            characterStat.Level = UnityEngine.Random.Range(1, ServerNetworkManager.Instance.GetCharacterLevellWithId(characterId));
        }
        
        if (characterIndex == 0)
        {
            PerformanceManager.Instance.AdjustDPIAndFramerate();
        }

        StartCoroutine(ChangeStateAfter(CharacterStateType.RESPAWNING, 3f));
    }

    /// <summary>
    /// A full refresh removes old skill effects, then loads stats, loadout, skill levels and
    /// passives for the current id, then applies the skin and jump buff. A succession refresh skips
    /// all of that and only refills the current weapon's ammo. Both paths clear the pushing
    /// character and flag the name and level HUD for redraw.
    /// </summary>
    void Refresh(bool isSuccession = false)
    {
        isRefreshedAtLeastOnce = true;

        if (!isSuccession)
        {
            characterInventory.RemoveAppliedSkillEffects();

            characterStat.LoadStats(CharacterId);
            characterInventory.LoadLoadout(CharacterId);
            characterInventory.SetSkillLevels();
            characterInventory.TryUsePassiveSkills();
            characterSkin.ApplySkin(CharacterId);

            // Only this character id gets the 1.35 jump buff; every other id has it disabled so a
            // previous character's buff does not carry over.
            if (CharacterId == "character_005_jumper")
            {
                characterMovement.EnableBuffJump(1.35f);
            }
            else
            {
                characterMovement.DisableBuffJump();
            }
        }
        else
        {
            if (characterInventory.CurrentWeapon != null)
            {
                characterInventory.CurrentWeapon.LoadAmmo(false);
            }
        }

        characterHealth.ForgetPushingCharacter();
        characterName.OnNeedRefreshHUD();
        characterStat.OnNeedRefreshHUD();
    }

    /// <summary>
    /// Instantiation data holds the character id at slot 0 and the index at slot 1, with
    /// CharacterStat reading the level at slot 3. CharacterStat's isInited guard turns the second
    /// InstationLogic call, from its own callback, into a no-op.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        characterStat.InstationLogic(info);
        characterInventory.InstationLogic(info);
        characterTeam.InstationLogic(info);

        characterIndex = (int)photonView.instantiationData[1];
        
        // The owner publishes the id and starts respawning once the team check allows; index 0
        // also becomes the local player's TagObject.
        if (photonView.isMine)
        {
            CharacterId = (string)photonView.instantiationData[0];
            StartCoroutine(ChangeStateAfterTeamAssign(CharacterStateType.RESPAWNING));
            if (characterIndex == 0)
            {
                PhotonNetwork.player.TagObject = this.gameObject;
            }
        }
        else
        {
            // Remote copies read id and state straight from the properties and replay the current
            // state so they match a character already in play; if that state was not RESPAWNING,
            // the Refresh below still loads stats, loadout and skin.
            characterId = photonView.owner.GetCharacterId(characterIndex);
            currentState = photonView.owner.GetState(characterIndex);

            OnStateChange(currentState);

            if (isRefreshedAtLeastOnce == false)
            {
                Refresh(false);
            }
        }
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer targetPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
        Hashtable updatedProps = playerAndUpdatedProps[1] as Hashtable;

        if(targetPlayer == null || updatedProps == null)
        {
            return;
        }

        if (photonView.owner == targetPlayer)
        {
            // Keys carry the character index, e.g. "state2" for index 2, so only this character's
            // entries are handled.
            if (updatedProps.ContainsKey("character_id" + characterIndex))
            {
                characterId = photonView.owner.GetCharacterId(characterIndex);
            }

            if(updatedProps.ContainsKey("state" + characterIndex))
            {
                currentState = photonView.owner.GetState(characterIndex);
                
                OnStateChange(currentState);
            }
        }
    }
}

/*
 * Drives a networked, computer-controlled character with a Unity NavMeshAgent, on the client that
 * owns its Photon view. OnPhotonInstantiate starts four endless coroutines: one picks a target and
 * sets the agent's destination and stopping distance, one fires the current weapon when a raycast
 * reaches the target, one triggers active skills whose conditions hold, and one sometimes jumps.
 * Update passes the agent's velocity and the stored target position to the movement component and
 * handles off-mesh-link crossings. The coroutines share currentTarget, its position snapshot and
 * two flags, and StopNav, ResumeNav and StopAICoroutines let other code pause or end the
 * behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.AI;
using Sirenix.OdinInspector;
using Photon;

public class CharacterAI : PunBehaviour
{
    /// <summary>
    /// True until the first TryFindTarget after activation or after ResumeNav; only while it is
    /// true can the team-deathmatch branch send the character to a spawn position.
    /// </summary>
    private bool isRecentlyActivatedAndDidntTryFindTargetYet = true;

    /// <summary>
    /// Read-only in the inspector. It holds whichever loot, turret, character or spawn-point
    /// transform TryFindTarget last chose, and it is null when nothing qualified.
    /// </summary>
    [ReadOnly]
    [SerializeField] private Transform currentTarget;
    public bool IsRecentlyTargetCharacterVisible { get { return isRecentlyTargetCharacterVisible; } }

    /// <summary>
    /// Snapshot of the target position used for rotation. It is refreshed only by
    /// SetPositionOfCurrentTargetThoughtByAI, so facing lags the target between refreshes.
    /// </summary>
    private Vector3 PositionOfcurrentTargetThoughtByAI;
    /// <summary>
    /// Set by TryUseWeaponCoroutine after each line-of-sight check, and read by the skill and evade
    /// coroutines and by the public property.
    /// </summary>
    private bool isRecentlyTargetCharacterVisible = false;
    /// <summary>
    /// True for two seconds after an active skill starts. While it is set, TryFindTarget makes a
    /// ranged character back away.
    /// </summary>
    private bool isRecentlyUsingSkill = false;

    private int layerMaskForCharacter;
    private int layerMaskForLoot;
    /// <summary>
    /// Every layer except Barrier, Loot, Hitbox and Ignore Raycast, so the line-of-sight ray passes
    /// through those layers.
    /// </summary>
    private int layerMaskForFireCheck;

    private CharacterMovement characterMovement;
    private CharacterInventory characterInventory;
    private CharacterState characterState;
    private CharacterTeam characterTeam;
    private CharacterAim characterAim;
    private CharacterHealth characterHealth;
    private CharacterCC characterCC;

    [SerializeField] private NavMeshAgent navAgent;
    /// <summary>
    /// Also true while crossing an off-mesh link, and false whenever StopNav has disabled the
    /// agent.
    /// </summary>
    public bool IsNavOnGround { get { return navAgent.enabled && (navAgent.isOnNavMesh || navAgent.isOnOffMeshLink); } }
    public float SpeedOfNav { get { return navAgent.speed; } set { navAgent.speed = value; } }

    /// <summary>
    /// Caches the sibling components and builds single-bit masks from named layers, so the
    /// coroutines do not look them up again.
    /// </summary>
    void Awake()
    {
        characterMovement = GetComponent<CharacterMovement>();
        characterInventory = GetComponent<CharacterInventory>();
        characterState = GetComponent<CharacterState>();
        characterTeam = GetComponent<CharacterTeam>();
        characterAim = GetComponent<CharacterAim>();
        characterHealth = GetComponent<CharacterHealth>();
        characterCC = GetComponent<CharacterCC>();

        layerMaskForLoot = 1 << LayerMask.NameToLayer("Loot");
        layerMaskForCharacter = 1 << LayerMask.NameToLayer("Character");
        layerMaskForFireCheck = ~((1 << LayerMask.NameToLayer("Barrier")) | (1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Hitbox")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
    }

    /// <summary>
    /// Only the owning client runs the AI. Element 1 of the instantiation data is read as the index
    /// in the team.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (!photonView.isMine)
            return;

        int indexInTeam = (int)photonView.instantiationData[1];
        // Index 0 keeps the agent disabled and starts no coroutines, so such characters are never
        // driven here; Update and StopNav make the same exception.
        if (indexInTeam == 0)
        {
            navAgent.enabled = false;
            return;
        }

        // The agent does not rotate the transform; rotation comes from RotateByNavAgent in Update
        // instead.
        navAgent.updateRotation = false;

        StartCoroutine(TryFindTargetCoroutine());
        StartCoroutine(TryUseWeaponCoroutine());
        StartCoroutine(TryUseActiveSkillCoroutine());
        StartCoroutine(TryEvadeCoroutine());
    }

    void Update()
    {
        if (!PhotonNetwork.connected)
            return;

        if (!photonView.isMine)
            return;

        // Repeats the index-0 exclusion, which prevents Update from driving that character each
        // frame.
        if (characterState.characterIndex == 0)
            return;

        if (characterState.CurrentState != CharacterStateType.ALIVE)
            return;

        // Blocked movement pins the destination to the current position. The next TryFindTarget
        // may set a new one.
        if (characterMovement.IsMovementBlocked)
        {
            if(navAgent.isOnNavMesh)
                navAgent.destination = this.transform.position;

            navAgent.stoppingDistance = 0;
        }
        characterMovement.MoveByNavAgent(IsNavOnGround, navAgent.velocity);

        // With no target, a zero direction is passed to RotateByNavAgent.
        if (currentTarget != null)
            characterMovement.RotateByNavAgent(PositionOfcurrentTargetThoughtByAI - this.transform.position);
        else
            characterMovement.RotateByNavAgent(Vector3.zero);

        // Crossing a link: if its end is more than one unit lower, a force with a fixed upward
        // component is applied; otherwise the character jumps horizontally at 75% of agent speed.
        // For example, a heading of (3, -2, 4) becomes (3, 1.5, 4), normalized and then scaled by
        // speed.
        if (navAgent.isOnOffMeshLink)
        {
            Vector3 heading = navAgent.currentOffMeshLinkData.endPos - this.transform.position;
            if (navAgent.currentOffMeshLinkData.endPos.y < this.transform.position.y - 1f)
                characterMovement.TryGetForce(transform.position, new Vector3(heading.x, 1.5f, heading.z).normalized * navAgent.speed, false);
            else
                characterMovement.Jump(new Vector3(heading.x, 0, heading.z).normalized * navAgent.speed * 0.75f);
        }
    }

    /// <summary>
    /// Stops every coroutine started by this component, including the four loops and any firing
    /// burst; in this class only OnPhotonInstantiate starts the loops.
    /// </summary>
    public void StopAICoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Each pass searches once but refreshes the position snapshot twice, with a wait after each
    /// refresh. The wait is 2.5 s when the target is over 25 units away, 0.5 s with a ranged
    /// weapon, and 0.15 s otherwise.
    /// </summary>
    IEnumerator TryFindTargetCoroutine()
    {
        for (; ; )
        {
            TryFindTarget();
            SetPositionOfCurrentTargetThoughtByAI();

            if (currentTarget != null && Vector3.Distance(transform.position, currentTarget.position) > 25)
                yield return new WaitForSeconds(2.5f);
            else if (characterInventory.CurrentWeapon != null && !(characterInventory.CurrentWeapon is WeaponMelee))
                yield return new WaitForSeconds(0.5f);
            else
                yield return new WaitForSeconds(0.15f);

            // A non-character target gets an extra wait of roughly its travel time, capped at 7.5
            // s, minus 0.5 s. For example, 20 units at speed 5 gives 4 - 0.5 = 3.5 s.
            if (currentTarget != null && currentTarget.GetComponent<CharacterAI>() == null)
                yield return new WaitForSeconds(Mathf.Min(Vector3.Distance(transform.position, currentTarget.position) / navAgent.speed, 7.5f) - 0.5f);

            SetPositionOfCurrentTargetThoughtByAI();

            if (currentTarget != null && Vector3.Distance(transform.position, currentTarget.position) > 25)
                yield return new WaitForSeconds(2.5f);
            else if (characterInventory.CurrentWeapon != null && !(characterInventory.CurrentWeapon is WeaponMelee))
                yield return new WaitForSeconds(0.5f);
            else
                yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Clears the target, then checks candidates in priority order: reachable loot within 10 units,
    /// then enemy turrets within 25, then characters within a weighted 250. A later phase fills the
    /// target only if it is still empty, except that a character under weighted 7.5 overrides. It
    /// then sets the agent's destination, stopping distance and aim for whatever was chosen.
    /// </summary>
    void TryFindTarget()
    {
        if (characterState.CurrentState != CharacterStateType.ALIVE)
            return;

        Transform nearestCharacterTransform = null;
        float nearestCharacterTransformDistance = 1000f;
        currentTarget = null;

        #region pathingOrbFind
        // Loot is only considered on the mesh, because CalculatePath needs it. Large beads,
        // springboards and drop items qualify only if a complete path exists.
        if (navAgent.isOnNavMesh)
        {
            nearestCharacterTransform = null;
            nearestCharacterTransformDistance = 10f;
            Collider[] itemColliders = Physics.OverlapSphere(transform.position, nearestCharacterTransformDistance, layerMaskForLoot);
            foreach (Collider c in itemColliders)
            {
                float dist = Vector3.Distance(transform.position, c.transform.position);
                if (c.GetComponent<Bead>() != null && c.GetComponent<Bead>().IsLargeBead)
                {
                    NavMeshPath path = new NavMeshPath();
                    navAgent.CalculatePath(c.transform.position, path);
                    if (path.status == NavMeshPathStatus.PathComplete && dist <= nearestCharacterTransformDistance)
                    {
                        nearestCharacterTransform = c.transform;
                        nearestCharacterTransformDistance = dist;
                    }
                }
                else if (c.GetComponent<Springboard>() != null)
                {
                    NavMeshPath path = new NavMeshPath();
                    navAgent.CalculatePath(c.transform.position, path);
                    if (path.status == NavMeshPathStatus.PathComplete && dist <= nearestCharacterTransformDistance)
                    {
                        nearestCharacterTransform = c.transform;
                        nearestCharacterTransformDistance = dist;
                    }
                }
                else if (c.GetComponent<DropItem>() != null)
                {
                    NavMeshPath path = new NavMeshPath();
                    navAgent.CalculatePath(c.transform.position, path);
                    if (path.status == NavMeshPathStatus.PathComplete && dist <= nearestCharacterTransformDistance)
                    {
                        nearestCharacterTransform = c.transform;
                        nearestCharacterTransformDistance = dist;
                    }
                }
            }
            if (currentTarget == null)
                currentTarget = nearestCharacterTransform;
        }
        #endregion

        #region turretFind
        nearestCharacterTransform = null;
        nearestCharacterTransformDistance = 25f;
        Collider[] objcolliders = Physics.OverlapSphere(transform.position, nearestCharacterTransformDistance, layerMaskForCharacter);
        foreach (Collider c in objcolliders)
        {
            TurretHealth otherTH = c.GetComponent<TurretHealth>();
            if (otherTH == null)
                continue;

            // Skips a turret owned by this same player and character index while it has more than
            // half its HP left.
            if (otherTH.OwnerPlayer == photonView.owner && otherTH.OwnerCharacterIndex == characterState.characterIndex && otherTH.LeftHPRatio > 0.5f)
                continue;

            float dist = Vector3.Distance(transform.position, otherTH.transform.position);
            if (otherTH.OwnerState.CurrentState != CharacterStateType.ALIVE)
                continue;

            // Team 0 treats every turret as hostile; otherwise only turrets whose owner is on
            // another team qualify.
            if (characterTeam.Team == 0 || characterTeam.Team != otherTH.OwnerState.GetComponent<CharacterTeam>().Team)
            {
                if (dist <= nearestCharacterTransformDistance)
                {
                    nearestCharacterTransform = otherTH.transform;
                    nearestCharacterTransformDistance = dist;
                }
            }
        }
        if(currentTarget == null)
            currentTarget = nearestCharacterTransform;
        #endregion

        #region characterFind
        nearestCharacterTransform = null;
        nearestCharacterTransformDistance = 250f;
        
        foreach(CharacterState c in CharacterState.CharacterStateList)
        {
            CharacterState otherCS = c.GetComponent<CharacterState>();
            if (otherCS == null)
                continue;
            if (otherCS == characterState)
                continue;

            CharacterMovement otherCM = c.GetComponent<CharacterMovement>();
            if (otherCM == null)
                continue;

            if (otherCM.IsInStealth)
                continue;

            // The distance is weighted before the alive check. An index-0 character ranked 1 and
            // at least 7.5 away counts as 10 closer, but never under 7.5: at 20 it counts as 10,
            // and at 14 as 7.5. Any other character with a score of 0 counts as 15 farther.
            float dist = Vector3.Distance(transform.position, otherCS.transform.position);
            if (otherCS.characterIndex == 0)
            {
                if(otherCS.GetComponent<CharacterScore>().CurrentRank == 1 && dist >= 7.5f)
                    dist = Mathf.Max(dist - 10, 7.5f);
            }
            else
            {
                if (otherCS.GetComponent<CharacterScore>().Score == 0)
                    dist += 15f;
            }

            if (otherCS.CurrentState != CharacterStateType.ALIVE)
                continue;

            if(characterTeam.Team == 0 || characterTeam.Team != otherCS.GetComponent<CharacterTeam>().Team)
            {
                if(dist <= nearestCharacterTransformDistance)
                {
                    nearestCharacterTransform = otherCS.transform;
                    nearestCharacterTransformDistance = dist;
                }
            }
        }

        // The weighted character distance stays in nearestCharacterTransformDistance, or stays 250
        // if none qualified. The code below reads it even when the target is loot, a turret or a
        // spawn point.
        if (currentTarget == null || nearestCharacterTransformDistance < 7.5f)
            currentTarget = nearestCharacterTransform;
        #endregion

        // Only on the first search after activation, in team deathmatch, when no character is
        // within a weighted 25. It picks the spawn position between 10 and 35 units away with the
        // lowest usedTime, and OrderBy keeps list order on ties.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH &&
            nearestCharacterTransformDistance > 25 && isRecentlyActivatedAndDidntTryFindTargetYet && SpawnController.Instance.CharacterPositionsForF4A.Count > 0)
        {
            var ordered = SpawnController.Instance.CharacterPositionsForF4A.Where(n => Vector3.Distance(n.characterPosition.position, this.transform.position) > 10 && Vector3.Distance(n.characterPosition.position, this.transform.position) < 35).OrderBy(n => n.usedTime);
            if (ordered.Any())
            {
                SpawnController.PositionAndUsage selectedPositionAndUsage = ordered.First();
                // Adds one to the chosen entry's usedTime, which feeds the lowest-usedTime
                // ordering above.
                selectedPositionAndUsage.usedTime += 1;

                currentTarget = selectedPositionAndUsage.characterPosition;
            }
        }

        #region conditionless speedup
        if (currentTarget != null)
        {
            // Loot and spawn points are walked to with a stopping distance of 1, and aiming is
            // cleared.
            if (currentTarget.GetComponent<CharacterAI>() == null && currentTarget.GetComponent<TurretHealth>() == null)
            {
                if (navAgent.isOnNavMesh)
                    navAgent.destination = currentTarget.transform.position;
                navAgent.stoppingDistance = 1;

                characterAim.SetAIAimingTarget(null);
            }
            else
            {
                // Melee: within 0.25 of the nearest character it steps 2 units backward, otherwise
                // it closes in to 2 units. The 0.25 test uses the weighted character distance, not
                // the distance to this target.
                if (characterInventory.CurrentWeapon != null && characterInventory.CurrentWeapon is WeaponMelee)
                {
                    if (nearestCharacterTransformDistance < 0.25f)
                    {
                        if (navAgent.isOnNavMesh)
                            navAgent.destination = this.transform.position + this.transform.forward * -2f;
                        navAgent.stoppingDistance = 0;
                    }
                    else
                    {
                        if (navAgent.isOnNavMesh)
                            navAgent.destination = currentTarget.transform.position;
                        navAgent.stoppingDistance = 2;
                    }
                }
                else
                {
                    //너무 가까우면
                    if (nearestCharacterTransformDistance < 5 || isRecentlyUsingSkill)
                    {
                        if (navAgent.isOnNavMesh)
                            navAgent.destination = this.transform.position + this.transform.forward * -5f;
                        navAgent.stoppingDistance = 0;
                    }
                    else
                    {
                        if (navAgent.isOnNavMesh)
                            navAgent.destination = currentTarget.transform.position;
                        // The ranged stop is the sight range minus 5, but at least 7.5: a sight
                        // range of 20 stops at 15, and 10 stops at 7.5. With no weapon it stops at
                        // 10.
                        if(characterInventory.CurrentWeapon != null)
                            navAgent.stoppingDistance = Mathf.Max(characterInventory.CurrentWeapon.ResultSightRange - 5, 7.5f);
                        else
                            navAgent.stoppingDistance = 10;
                    }
                }

                characterAim.SetAIAimingTarget(currentTarget);
            }
        }
        else
        {
            if (navAgent.isOnNavMesh)
                navAgent.destination = transform.position;
            navAgent.stoppingDistance = 0;

            characterAim.SetAIAimingTarget(null);
        }

        // Cleared on every call that reaches here, so the spawn-position branch fires at most once
        // per activation.
        isRecentlyActivatedAndDidntTryFindTargetYet = false;
        #endregion
    }

    /// <summary>
    /// With no target, the point one unit ahead makes Update keep the current facing.
    /// </summary>
    void SetPositionOfCurrentTargetThoughtByAI()
    {
        if (currentTarget != null)
            PositionOfcurrentTargetThoughtByAI = currentTarget.position;
        else
            PositionOfcurrentTargetThoughtByAI = this.transform.position + this.transform.forward * 1f;
    }

    /// <summary>
    /// Each cycle with a weapon waits its cooldown, then checks line of sight. With no weapon it
    /// yields a single frame and checks again, and with no target it just waits another cooldown.
    /// </summary>
    IEnumerator TryUseWeaponCoroutine()
    {
        for (; ; )
        {
            if (characterInventory.CurrentWeapon != null)
            {
                yield return new WaitForSeconds(characterInventory.CurrentWeapon.ResultCoolTime);

                if (currentTarget != null)
                {
                    // The ray runs at 1.2 units of height. A miss leaves hit.transform null, which
                    // counts as blocked.
                    Vector3 diff = currentTarget.transform.position - this.transform.position;
                    // This is the height offset divided by the ground length, with the divisor at
                    // least 1. A value above 1 counts as blocked. For example, an offset of (0, 3, 0)
                    // gives 3.
                    float angle = diff.y / Mathf.Clamp(Vector3.Magnitude(new Vector3(diff.x, 0, diff.z)), 1, float.MaxValue);

                    RaycastHit hit; Vector3 startPos = this.transform.position + Vector3.up * 1.2f; Vector3 endPos = currentTarget.transform.position + Vector3.up * 1.2f;
                    Physics.Raycast(startPos, endPos - startPos, out hit, 1000f, layerMaskForFireCheck);

                    // When blocked, the non-deathmatch modes send the agent to the world origin.
                    // Team deathmatch shifts the destination one unit in a random direction with
                    // positive x and z. The next TryFindTarget can overwrite either.
                    if (hit.transform != currentTarget || angle > 1)
                    {
                        isRecentlyTargetCharacterVisible = false;

                        if (IsNavOnGround)
                        {
                            if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
                                navAgent.destination = new Vector3(0, 0, 0);
                            else
                                navAgent.destination = navAgent.destination + new Vector3(UnityEngine.Random.Range(0.1f, 1f), 0, UnityEngine.Random.Range(0.1f, 1f)).normalized;
                        }
                        
                        // The pause after a blocked check is 0.5 to 1 s in team deathmatch or with
                        // a melee weapon, and 1 to 3 s otherwise.
                        if(RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
                            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
                        else if (characterInventory.CurrentWeapon != null && characterInventory.CurrentWeapon is WeaponMelee)
                            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
                        else
                            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
                    }
                    else
                    {
                        isRecentlyTargetCharacterVisible = true;

                        TryUseWeapon();
                    }
                }
            }
            else
            {
                yield return -1;
            }
        }
    }

    /// <summary>
    /// A chain of early exits; reaching the end starts a firing burst. With no ammo left it starts
    /// a reload and does not fire.
    /// </summary>
    void TryUseWeapon()
    {
        if (!PhotonNetwork.connected)
            return;

        if (!photonView.isMine)
            return;

        if (characterState.CurrentState != CharacterStateType.ALIVE)
            return;

        // Only characters with this AI component and turrets are fired at, never loot or spawn
        // points.
        if (currentTarget == null || (currentTarget.GetComponent<CharacterAI>() == null && currentTarget.GetComponent<TurretHealth>() == null))
            return;

        if (characterInventory.CurrentWeapon == null)
            return;

        // Passes when the target lies within 60° of forward. Because of the absolute value, a
        // target within 60° of straight behind also passes.
        if (Mathf.Abs(Vector3.Dot(this.transform.forward, (currentTarget.transform.position - this.transform.position).normalized)) < 0.5f)
            return;

        if (Vector3.Distance(currentTarget.transform.position, this.transform.position) > characterInventory.CurrentWeapon.ResultSightRange)
            return;

        if (characterInventory.IsReloading)
            return;

        if (characterInventory.IsUsingSkill)
            return;

        if (!characterInventory.CurrentWeaponAmmoLeft)
        {
            characterInventory.ReloadWeapon(false);
            return;
        }

        if (characterMovement.IsTrapped)
            return;

        if (characterCC.IsCCEnabled(CCType.CC_FAINT))
            return;

        // Melee weapons also need the target within 2 units, which matches the stopping distance
        // of 2 set in TryFindTarget.
        if (characterInventory.CurrentWeapon is WeaponMelee && Vector3.Distance(currentTarget.transform.position, this.transform.position) > 2)
            return;

        StartCoroutine(PressFireButtonCoroutine());
    }

    /// <summary>
    /// Calls UseWeapon every frame for 90% of the cooldown, so the burst ends before
    /// TryUseWeaponCoroutine finishes its own full-cooldown wait. For example, a 1 s cooldown gives
    /// about 0.9 s of firing. StopNav ends it early by disabling the agent.
    /// </summary>
    IEnumerator PressFireButtonCoroutine()
    {
        float passed = 0;

        while (passed < characterInventory.CurrentWeapon.ResultCoolTime * 0.9f)
        {
            if (!navAgent.enabled)
                break;

            characterInventory.UseWeapon();
            passed += Time.deltaTime;

            yield return -1;
        }
    }

    /// <summary>
    /// Every 5 to 7 seconds, once alive for 10 seconds and facing a character target, it evaluates
    /// the conditions once and tries each skill whose condition holds. Several skills can be tried
    /// in the same pass, and condition types outside the switch are ignored.
    /// </summary>
    IEnumerator TryUseActiveSkillCoroutine()
    {
        for(; ;)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(5.0f, 7.0f));

            if (characterState.CurrentState != CharacterStateType.ALIVE)
                continue;

            if (characterState.TimeSinceAlive < 10)
                continue;

            if (currentTarget == null)
                continue;

            if (currentTarget.GetComponent<CharacterAI>() == null)
                continue;

            // Invisible means within 25 units while the last line-of-sight check failed.
            bool isTargetInvisible = (Vector3.Distance(this.transform.position, currentTarget.position) < 25 && !isRecentlyTargetCharacterVisible);
            bool isTargetVisible = isRecentlyTargetCharacterVisible;
            bool isTargetNear = (Vector3.Distance(this.transform.position, currentTarget.position) < 10);
            bool isSelfLowerHP = (characterHealth.LeftHPRatio < 0.5f);
            bool isSelfLowerAdditionalHP = (characterHealth.LeftAdditionalHPRatio < 0.5f);

            for (int i = 0; i < characterInventory.activeSkillList.Count; i++)
            {
                SkillAIConditionType cType = characterInventory.activeSkillList[i].aiConditionTarget;

                switch (cType)
                {
                    case SkillAIConditionType.INVISIBLE_TARGET:
                        {
                            if (isTargetInvisible)
                                characterInventory.UseActiveSkill(i);
                            break;
                        }
                    case SkillAIConditionType.VISIBLE_TARGET:
                        {
                            if(isTargetVisible)
                                characterInventory.UseActiveSkill(i);
                            break;
                        }
                    case SkillAIConditionType.LOWER_HP:
                        {
                            if(isSelfLowerHP)
                                characterInventory.UseActiveSkill(i);
                            break;
                        }
                    case SkillAIConditionType.LOWER_ADDITIONAL_HP:
                        {
                            if (isSelfLowerAdditionalHP)
                                characterInventory.UseActiveSkill(i);
                            break;
                        }
                    case SkillAIConditionType.NEAR_TARGET:
                        {
                            if(isTargetNear)
                                characterInventory.UseActiveSkill(i);
                            break;
                        }
                }
            }

            // While a skill is in use, isRecentlyUsingSkill is held for 2 s. This also delays this
            // loop's next 5 to 7 s wait.
            if (characterInventory.IsUsingSkill)
            {
                isRecentlyUsingSkill = true;

                yield return new WaitForSeconds(2f);

                isRecentlyUsingSkill = false;
            }
        }
    }

    /// <summary>
    /// Every 1 to 3 seconds it jumps in place with a 1-in-10 chance, since the integer Range(0,10)
    /// returns 0 to 9 and only 0 passes. This needs a visible character target within 10 units.
    /// </summary>
    IEnumerator TryEvadeCoroutine()
    {
        for (; ; )
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));

            if (characterState.CurrentState != CharacterStateType.ALIVE)
                continue;

            if (currentTarget == null)
                continue;

            if (currentTarget.GetComponent<CharacterAI>() == null)
                continue;

            if (!isRecentlyTargetCharacterVisible)
                continue;

            if (Vector3.Distance(currentTarget.transform.position, this.transform.position) > 10f)
                continue;

            if(UnityEngine.Random.Range(0,10) < 1)
                characterMovement.Jump(Vector3.zero);
        }
    }

    /// <summary>
    /// ResetPath and isStopped are only touched on the mesh, where the agent accepts them.
    /// Disabling the agent then makes IsNavOnGround false and ends any firing burst.
    /// </summary>
    public void StopNav()
    {
        if (navAgent.enabled && characterState.characterIndex != 0)
        {
            if(navAgent.isOnNavMesh)
            {
                navAgent.ResetPath();
                navAgent.isStopped = true;
            }

            navAgent.enabled = false;
        }
    }

    /// <summary>
    /// Re-enabling sets the first-search flag again, so the spawn-position branch can run once
    /// more.
    /// </summary>
    public void ResumeNav()
    {
        if (!navAgent.enabled)
        {
            if (characterState.characterIndex != 0)
            {
                isRecentlyActivatedAndDidntTryFindTargetYet = true;
                navAgent.enabled = true;
                NavMeshHit hit;
                // Snaps onto the nearest mesh point within 0.25 units; if none is found, the agent
                // is enabled where it stands.
                if(NavMesh.SamplePosition(transform.position, out hit, 0.25f, NavMesh.AllAreas))
                    navAgent.Warp(hit.position);
            }
        }
    }
}

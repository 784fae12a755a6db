/*
 * Manages a networked character's weapons and skills. On Photon instantiation it loads a loadout
 * prefab chosen from the character id, attaches the weapon visuals to the hands, copies the
 * character's stats into each weapon and collects active and passive skills. The owning client
 * runs reloads, skill use and shooting, and shows the results on every client through RPCs. The
 * weapon index lives in PhotonCharacterView; Update compares it with the index seen last frame and
 * replays the swap animation and visuals when it changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

public class CharacterInventory : Photon.PunBehaviour
{
    /// <summary>
    /// Names passed to photonView.RPC and StartCoroutine/StopCoroutine. They must match the method
    /// names below exactly, or the calls will find nothing to run.
    /// </summary>
    private string rpcReloadAnimation = "RPCReloadAnimation";
    private string rpcUseSkillAnimationAndEffect = "RPCUseSkillAnimationAndEffect";
    private string rpcUseWeaponAnimationAndEffect = "RPCUseWeaponAnimationAndEffect";

    private string reloadCoroutineText = "ReloadCoroutine";
    private string useActiveSkillCoroutineText = "UseActiveSkillCoroutine";
    private string pistolStopUseCoroutineText = "PistolStopUseCoroutine";

    private string reloadText = "Reload";

    private string fireText = "Fire";
    private string pistolFireText = "Mode_Pistol_Fire";
    private string pistolText = "Pistol";

    /// <summary>
    /// Prefix joined with a weapon's AnimationName to name its swap trigger. The named Swap_ fields
    /// list every trigger that OnWeaponIndexChange resets.
    /// </summary>
    private string swapText = "Swap_";
    private string swapPistolText = "Swap_Pistol";
    private string swapRifleText = "Swap_Rifle";
    private string swapShurikenText = "Swap_Shuriken";
    private string swapBowText = "Swap_Bow";
    private string swapSwordText = "Swap_Sword";
    private string swapShieldText = "Swap_Shield";
    private string swapUnarmedText = "Swap_Unarmed";

    [Sirenix.OdinInspector.ReadOnly]
    [Sirenix.OdinInspector.Title("Loadout")]
    public Loadout loadout;
    [SerializeField]
    Transform dropItemPrefab;

    [Sirenix.OdinInspector.Title("Hands")]
    public Transform rightHand;
    public Transform leftHand;

    /// <summary>
    /// Local offsets and Euler rotations given to weapon visuals after they are parented to the
    /// right or left hand in LoadLoadout.
    /// </summary>
    public Vector3 itemPositionForRight = new Vector3(-0.0022f, 0.0058f, 0f);
    public Vector3 itemRotationRight = new Vector3(21.800f, 257.3f, 172.730f);
    public Vector3 itemPositionForLeft = new Vector3(-0.0034f, 0.0025f, -0.0022f);
    public Vector3 itemRotationLeft = new Vector3(-3.341f, 126.770f, 116.450f);


    [Sirenix.OdinInspector.Title("Primary Weapons")]
    [Sirenix.OdinInspector.ReadOnly]
    public List<Weapon> weaponList = new List<Weapon>();

    /// <summary>
    /// Read from PhotonCharacterView. ChangeWeapon writes it, and CheckWeaponChange compares it
    /// with previousWeaponIndex.
    /// </summary>
    public int CurrentWeaponIndex
    {
        get
        {
            return photonCharacterView.WeaponIndex;
        }
    }
    /// <summary>
    /// An index past the end of the list falls back to the first weapon, so a stale or out-of-range
    /// index still picks a weapon. The list must not be empty.
    /// </summary>
    public Weapon CurrentWeapon
    {
        get
        {
            if (weaponList.Count > CurrentWeaponIndex)
            {
                return weaponList[CurrentWeaponIndex];
            }
            else
            {
                return weaponList[0];
            }
        }
    }

    /// <summary>
    /// False when there is no current weapon or the weapon reports no ammo. UseWeapon uses this to
    /// decide whether to reload before or after firing.
    /// </summary>
    public bool CurrentWeaponAmmoLeft
    {
        get
        {
            if (CurrentWeapon == null)
            {
                return false;
            }
            if (CurrentWeapon.CheckAmmoLeft())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    [Sirenix.OdinInspector.ReadOnly]
    [Sirenix.OdinInspector.Title("Skills")]
    public List<Skill> activeSkillList = new List<Skill>();
    [Sirenix.OdinInspector.ReadOnly]
    public List<Skill> passiveSkillList = new List<Skill>();

    /// <summary>
    /// Skills offered when the character stars up. LoadLoadout fills it from the loadout's active
    /// skills and from child skills of passiveSkills that pass the balance filters.
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly]
    public List<Skill> skillsCanBeAddedWhenStarUp = new List<Skill>();

    [SerializeField]
    Transform passiveSkills;

    [Sirenix.OdinInspector.ReadOnly]
    [SerializeField]
    bool isReloading;
    public bool IsReloading
    {
        get
        {
            return isReloading;
        }
    }
    [Sirenix.OdinInspector.ReadOnly]
    [SerializeField]
    Skill currentActiveSkillInUse;
    [Sirenix.OdinInspector.ReadOnly]
    [SerializeField]
    bool isUsingSkill;
    public bool IsUsingSkill
    {
        get
        {
            return isUsingSkill;
        }
    }

    [Sirenix.OdinInspector.Title("Additional Info")]
    public PhotonPlayer OwnerPlayer
    {
        get
        {
            return photonView.owner;
        }
    }

    public CharacterAim AimToUse
    {
        get
        {
            return characterAim;
        }
    }

    CharacterAnimation characterAnimation;
    CharacterState characterState;

    CharacterAim characterAim;
    CharacterStat characterStat;
    CharacterMovement characterMovement;
    CameraModeSelector cameraModeSelector;

    PhotonCharacterView photonCharacterView;

    private void Awake()
    {
        characterAnimation = GetComponent<CharacterAnimation>();
        characterState = GetComponent<CharacterState>();
        characterStat = GetComponent<CharacterStat>();
        characterAim = GetComponent<CharacterAim>();
        characterMovement = GetComponent<CharacterMovement>();
        cameraModeSelector = CameraModeSelector.Instance;
        photonCharacterView = GetComponent<PhotonCharacterView>();
    }

    /// <summary>
    /// Starts at -1 so the first Update always sees a change. ChangeWeapon resets it to -1 to force
    /// a replay even when the new index equals the old one.
    /// </summary>
    int previousWeaponIndex = -1;
    private void Update()
    {
        CheckWeaponChange();
    }

    /// <summary>
    /// Stats are set up first because LoadLoadout, reached through InstationLogic, copies
    /// characterStat values into each weapon.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        characterStat.InstationLogic(info);
        InstationLogic(info);
    }

    bool isInited = false;
    /// <summary>
    /// The isInited flag makes the setup run only once. It reads the character id from the first
    /// instantiation-data entry, then loads the loadout, sets skill levels and starts passive
    /// skills, in that order, so skills are levelled before their first use.
    /// </summary>
    public void InstationLogic(PhotonMessageInfo info)
    {
        if (isInited)
        {
            return;
        }
        isInited = true;
        string characterId = (string)(photonView.instantiationData[0]);
        LoadLoadout(characterId);

        SetSkillLevels();
        TryUsePassiveSkills();
    }

    /// <summary>
    /// Only the owner reacts to a kill. Every weapon gets StartFrenzy and every active skill gets
    /// StartKillingMachine.
    /// </summary>
    public void OnCharacterKill()
    {
        if (!photonView.isMine)
        {
            return;
        }
        foreach (Weapon weaponTemp in weaponList)
        {
            weaponTemp.StartFrenzy();
        }
        foreach (Skill skillTemp in activeSkillList)
        {
            skillTemp.StartKillingMachine();
        }
    }

    /// <summary>
    /// The loadout prefab name comes from the character id. The first nine characters are dropped
    /// and "loadout" is put in front, so "character_103_coa" becomes "loadout_103_coa". The default
    /// character keeps whatever loadout it has.
    /// </summary>
    public void LoadLoadout(string characterId)
    {
        if (characterId == "character_000_default")
        {
            return;
        }
        string loadoutId = "loadout" + characterId.Substring(9);

        // An existing loadout is unloaded first so that its hand visuals and skills do not pile up
        // with the new ones.
        if (loadout != null)
        {
            UnLoadLoadout();
        }
        GameObject loadoutPrefab = Resources.Load<GameObject>(loadoutId);
        if (loadoutPrefab != null)
        {
            loadout = Instantiate(loadoutPrefab).GetComponent<Loadout>();
        }
        else
        {
            // A missing resource falls back to the default loadout prefab.
            loadout = Instantiate(Resources.Load<GameObject>("loadout_000_default")).GetComponent<Loadout>();
        }
        loadout.transform.SetParent(transform);
        loadout.transform.localPosition = Vector3.zero;
        loadout.transform.localRotation = Quaternion.identity;
        // Drops the last seven characters, the "(Clone)" suffix that Instantiate adds. This leaves
        // the resource name, which the Substring(8) calls below rely on.
        loadout.name = loadout.name.Substring(0, loadout.name.Length - 7);

        //Reset
        characterMovement.MoveSpeedMultiplier = loadout.moveSpeed;
        // The list is the loadout's own list, so weapon components stay on the loadout object
        // while their visuals move to the hands.
        weaponList = loadout.weaponList;

        int index = 0;
        //Setup Weapons
        foreach (Weapon weaponTemp in weaponList)
        {
            // Each weapon's index is its position in the list. This is the index that
            // CurrentWeaponIndex and the fire RPC pass around.
            weaponTemp.WeaponIndex = index++;
            weaponTemp.AssignOwner(transform);

            if (weaponTemp.WeaponVisual != null)
            {
                weaponTemp.WeaponVisual.SetParent(rightHand, true);
                weaponTemp.WeaponVisual.transform.localPosition = itemPositionForRight;
                weaponTemp.WeaponVisual.transform.localRotation = Quaternion.Euler(itemRotationRight);
                // Every visual starts hidden. OnWeaponIndexChange shows only the current weapon.
                weaponTemp.WeaponVisual.gameObject.SetActive(false);
            }
            if (weaponTemp.SubWeaponVisual != null)
            {
                weaponTemp.SubWeaponVisual.SetParent(leftHand, true);
                weaponTemp.SubWeaponVisual.transform.localPosition = itemPositionForLeft;
                weaponTemp.SubWeaponVisual.transform.localRotation = Quaternion.Euler(itemRotationLeft);
                weaponTemp.SubWeaponVisual.gameObject.SetActive(false);
            }
        }

        foreach (Weapon weaponTemp in weaponList)
        {
            weaponTemp.Damage = characterStat.attackDamage;
            // Cool time is 60 divided by attack speed, so an attack speed of 120 gives 0.5 and 60
            // gives 1.
            weaponTemp.CoolTime = 60f / characterStat.attackSpeed;
            weaponTemp.CriticalChance = characterStat.criticalChance;
            weaponTemp.SightRange = characterStat.attackRange;
            // A melee weapon in a loadout with two or more weapons gets a fixed sight range of 3
            // instead of attackRange.
            if (weaponTemp is WeaponMelee && weaponList.Count >= 2)
            {
                weaponTemp.SightRange = 3f;
            }
        }
        //Setup Active Skills 
        foreach (Skill tmp in loadout.activeSkillList)
        {
            tmp.Init();
            tmp.AssignOwnerInventory(this);
            activeSkillList.Add(tmp);
            tmp.IsActiveSkill = true;
            // Active skills can be offered for star-up only if the server balance data lists their
            // id and they are not flagged IgnoreWhenStarUp.
            if (ServerNetworkManager.Instance.BalanceInfo.SkillList.Exists(n => n.Id == tmp.SkillId) && tmp.IgnoreWhenStarUp == false)
            {
                skillsCanBeAddedWhenStarUp.Add(tmp);
            }
        }

        //Setup Passive Skills 
        Skill[] passiveSkillsToAdd = passiveSkills.GetComponentsInChildren<Skill>();
        // Every child skill is initialised, but a skill is owned only if its id contains the
        // loadout name after its first eight characters. For "loadout_103_coa" that is "103_coa".
        foreach (Skill tmp in passiveSkillsToAdd)
        {
            tmp.Init();
            if (tmp.SkillId.Contains(loadout.name.Substring(8)))
            {
                tmp.AssignOwnerInventory(this);
                passiveSkillList.Add(tmp);
                tmp.IsActiveSkill = false;
            }
            // Unowned passives can still be offered at star-up if the balance data lists them, the
            // id has no dash, the loadout does not forbid them, the id is not the move-speed buff,
            // and they are not ignored for star-up.
            if (ServerNetworkManager.Instance.BalanceInfo.SkillList.Exists(n => n.Id == tmp.SkillId) &&
                !tmp.SkillId.Contains("-") && !loadout.forbiddenPassiveSkill.Contains(tmp.SkillId) && tmp.SkillId != "passive_buff_move_speed" &&
                tmp.IgnoreWhenStarUp == false)
            {
                skillsCanBeAddedWhenStarUp.Add(tmp);
            }

        }

        //Setup indrectAttack.
        foreach (Skill skill in activeSkillList)
        {
            // Weapons carried by indirect-attack skills get this character as owner and start
            // hidden, like the primary weapons.
            SkillIndirectAttack skillIndirectAttack = skill as SkillIndirectAttack;
            if (skillIndirectAttack != null)
            {
                skillIndirectAttack.CarriedWeapon.AssignOwner(transform);
                if (skillIndirectAttack.CarriedWeapon.WeaponVisual != null)
                {
                    skillIndirectAttack.CarriedWeapon.WeaponVisual.gameObject.SetActive(false);
                }
                if (skillIndirectAttack.CarriedWeapon.SubWeaponVisual != null)
                {
                    skillIndirectAttack.CarriedWeapon.SubWeaponVisual.gameObject.SetActive(false);
                }
            }
        }
        // The owner sets the index through ChangeWeapon, which forces a swap on the next Update.
        // Other clients run the swap logic directly with the index they already have.
        if (photonView.isMine)
        {
            ChangeWeapon(0);
        }
        else
        {
            OnWeaponIndexChange();
        }
        foreach (Weapon weaponTemp in weaponList)
        {
            // Ammo is loaded only after the weapon stats have been set.
            weaponTemp.LoadAmmo(false);
        }
    }
    /// <summary>
    /// Weapon visuals were moved onto the hands, so destroying the loadout object would not remove
    /// them. Each one is destroyed here. Skill lists are cleared, but passive skill objects under
    /// passiveSkills are kept for reuse.
    /// </summary>
    void UnLoadLoadout()
    {
        foreach (Skill skill in activeSkillList)
        {
            SkillIndirectAttack skillIndirectAttack = skill as SkillIndirectAttack;
            if (skillIndirectAttack != null)
            {
                if (skillIndirectAttack.CarriedWeapon.WeaponVisual != null)
                {
                    Destroy(skillIndirectAttack.CarriedWeapon.WeaponVisual.gameObject);
                }
                if (skillIndirectAttack.CarriedWeapon.SubWeaponVisual != null)
                {
                    Destroy(skillIndirectAttack.CarriedWeapon.SubWeaponVisual.gameObject);
                }
            }
        }
        activeSkillList.Clear();
        passiveSkillList.Clear();
        skillsCanBeAddedWhenStarUp.Clear();
        foreach (Weapon weaponTemp in weaponList)
        {
            if (weaponTemp.WeaponVisual != null)
            {
                Destroy(weaponTemp.WeaponVisual.gameObject);
            }
            if (weaponTemp.SubWeaponVisual != null)
            {
                Destroy(weaponTemp.SubWeaponVisual.gameObject);
            }
        }
        weaponList = null;
        Destroy(loadout.gameObject);
        loadout = null;
    }
    /// <summary>
    /// Owner only. Removes every skill's applied effect. Passives that do not belong to the
    /// loadout, found by the same name test as in LoadLoadout, go back to level 1 and leave the
    /// list.
    /// </summary>
    public void RemoveAppliedSkillEffects()
    {
        if (!photonView.isMine)
        {
            return;
        }

        foreach (Skill tmp in activeSkillList)
        {
            tmp.RemoveEffectOfSkillIfApplied();
        }

        // Removals are collected first because removing from passiveSkillList while looping over
        // it with foreach would throw.
        List<Skill> passiveSkillsToRemove = new List<Skill>();
        foreach (Skill tmp in passiveSkillList)
        {
            tmp.RemoveEffectOfSkillIfApplied();

            if (!tmp.SkillId.Contains(loadout.name.Substring(8)))
            {
                tmp.SetLevel(1);
                passiveSkillsToRemove.Add(tmp);
            }
        }
        foreach (Skill skillTemp in passiveSkillsToRemove)
        {
            passiveSkillList.Remove(skillTemp);
        }
    }
    public void TryUsePassiveSkills()
    {
        if (!photonView.isMine)
        {
            return;
        }
        foreach (Skill skillTemp in passiveSkillList)
        {
            skillTemp.TryUseSkill();
        }
    }
    /// <summary>
    /// Owner only. Sets every active and passive skill to the character's level from
    /// ServerNetworkManager. The default character is skipped.
    /// </summary>
    public void SetSkillLevels()
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (characterState.CharacterId == "character_000_default")
        {
            return;
        }

        foreach (Skill skillTemp in activeSkillList)
        {
            skillTemp.SetLevel(ServerNetworkManager.Instance.GetCharacterLevellWithId(characterState.CharacterId));
        }
        foreach (Skill skillTemp in passiveSkillList)
        {
            skillTemp.SetLevel(ServerNetworkManager.Instance.GetCharacterLevellWithId(characterState.CharacterId));
        }
    }
    /// <summary>
    /// Owner only. A skill already in either list goes up one level. A new skill joins the passive
    /// list at level 1. Its effect is removed before the level change, and passives are reapplied
    /// after it with TryUseSkill.
    /// </summary>
    public void AddSkillOrLevelup(Skill target)
    {
        if (!photonView.isMine)
        {
            return;
        }

        target.AssignOwnerInventory(this);
        target.RemoveEffectOfSkillIfApplied();
        if (activeSkillList.Contains(target))
        {
            target.SetLevel(target.Level + 1);
        }
        else if (passiveSkillList.Contains(target))
        {
            target.SetLevel(target.Level + 1);
        }
        else
        {
            passiveSkillList.Add(target);
            target.IsActiveSkill = false;
            target.SetLevel(1);
        }
        if (target.IsActiveSkill == false)
        {
            target.TryUseSkill();
        }
    }

    //Reload Wapons
    public void ReloadWeapon(bool isImmediate = false)
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        if (CurrentWeapon.LoadedAmmo >= CurrentWeapon.AmmoPerMag)
        {
            return;
        }
        if (!isImmediate)
        {
            if (isReloading == true || (isUsingSkill == true && !currentActiveSkillInUse.DontBlockPrimaryAttack))
            {
                return;
            }
            isReloading = true;

        }

        characterAim.IsZooming = false;

        if (!isImmediate)
        {
            // Started by string name so CancelReloadingWeapon can stop it by the same name. The
            // weapon index is captured now, so a swap during the wait still reloads the original
            // weapon.
            StartCoroutine(reloadCoroutineText, CurrentWeaponIndex);
        }
        else
        {
            CurrentWeapon.LoadAmmo(true);
            isReloading = false;
        }

        photonView.RPC(rpcReloadAnimation, PhotonTargets.All);
    }
    /// <summary>
    /// Stops a running reload coroutine without loading ammo, and clears the flag so firing is
    /// allowed again.
    /// </summary>
    public void CancelReloadingWeapon()
    {
        StopCoroutine(reloadCoroutineText);
        isReloading = false;
    }
    [PunRPC]
    void RPCReloadAnimation()
    {
        characterAnimation.SetTrigger(reloadText);
    }
    IEnumerator ReloadCoroutine(int targetID)
    {
        // This one character id waits 1.4 seconds, and every other character waits 2 seconds.
        if (characterState.CharacterId == "character_103_coa")
        {
            yield return new WaitForSeconds(1.4f);
        }
        else
        {
            yield return new WaitForSeconds(2f);
        }

        weaponList[targetID].LoadAmmo(true);

        isReloading = false;
    }

    /// <summary>
    /// Owner only. Refuses when not alive, when a skill is already running, when the slot index is
    /// out of range, or when movement is blocked. The flags are set before the reload check and
    /// cleared again when a reload is running and the chosen skill does not allow primary attacks.
    /// </summary>
    public void UseActiveSkill(int id)
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        if (isUsingSkill == true)
        {
            return;
        }
        if (id >= activeSkillList.Count)
        {
            return;
        }
        if (characterMovement.IsMovementBlocked)
        {
            return;
        }
        currentActiveSkillInUse = activeSkillList[id];
        isUsingSkill = true;
        if (isReloading == true && !currentActiveSkillInUse.DontBlockPrimaryAttack)
        {
            currentActiveSkillInUse = null;
            isUsingSkill = false;
            return;
        }

        // Started by name so CancelUsingActiveSkill can stop it.
        StartCoroutine(useActiveSkillCoroutineText, id);
    }
    public void CancelUsingActiveSkill()
    {
        StopCoroutine(useActiveSkillCoroutineText);
        isUsingSkill = false;
    }
    /// <summary>
    /// TryUseSkill returns success plus a target point and direction. On success every client plays
    /// the effect, and isUsingSkill stays true for the skill's OnTime. On failure the flag clears
    /// at once.
    /// </summary>
    IEnumerator UseActiveSkillCoroutine(int id)
    {
        (bool success, Vector3 targetPosition, Vector3 targetDirection) = activeSkillList[id].TryUseSkill();
        if (success)
        {
            photonView.RPC(rpcUseSkillAnimationAndEffect, PhotonTargets.All, id, targetPosition, targetDirection);
            yield return new WaitForSeconds(activeSkillList[id].OnTime);
            isUsingSkill = false;
        }
        else
        {
            isUsingSkill = false;
        }
    }
    [PunRPC]
    void RPCUseSkillAnimationAndEffect(int id, Vector3 position, Vector3 direction)
    {
        // Guards against an index this client's skill list does not have.
        if (id >= activeSkillList.Count)
        {
            return;
        }
        activeSkillList[id].ShowSkillAnimationEffect(position, direction);
    }

    //Use Primary Weapons
    public void UseWeapon()
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        if (CurrentWeaponAmmoLeft == false)
        {
            ReloadWeapon();
            return;
        }
        if (isReloading == true || (isUsingSkill == true && !currentActiveSkillInUse.DontBlockPrimaryAttack))
        {
            return;
        }
        (bool success, Vector3 targetPosition, Vector3 targetDirection) = CurrentWeapon.TryShoot();
        if (success)
        {
            UseAmmo(CurrentWeapon);
            photonView.RPC(rpcUseWeaponAnimationAndEffect, PhotonTargets.All,
                CurrentWeaponIndex, targetPosition, targetDirection);
            /*
             * weaponIndex, Position, LookAt
             * 
             */
        }
        if (CurrentWeaponAmmoLeft == false)
        {
            ReloadWeapon();
        }
    }
    [PunRPC]
    void RPCUseWeaponAnimationAndEffect(int weaponIndex, Vector3 position, Vector3 direction)
    {
        // Skips fire events for a weapon index this client does not have.
        if (weaponList.Count <= weaponIndex)
        {
            return;
        }
        characterAim.OnFire();

        weaponList[weaponIndex].GenerateProjectile(position, direction);

        // The pistol check reads the current weapon, not weaponList[weaponIndex]. The fire flag is
        // set, and a 0.5 second coroutine is restarted each shot, so rapid shots keep it on until
        // half a second after the last one.
        if (CurrentWeapon.AnimationName == pistolText)
        {
            characterAnimation.SetBool(pistolFireText, true);
            StopCoroutine(pistolStopUseCoroutineText);
            StartCoroutine(pistolStopUseCoroutineText);
        }

        characterAnimation.SetTrigger(fireText);

        // For the owner's character at index 0, the shot is also sent to the first-person camera.
        if (photonView.isMine && characterState.characterIndex == 0)
        {
            cameraModeSelector.FireFPSWeapon();
        }
    }
    /// <summary>
    /// Does nothing when the magazine is already empty.
    /// </summary>
    private void UseAmmo(Weapon weaponToUse)
    {
        if (weaponToUse.LoadedAmmo <= 0)
        {
            return;
        }
        weaponToUse.UseAmmo();
    }
    private IEnumerator PistolStopUseCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        characterAnimation.SetBool(pistolFireText, false);
    }

    //Swap Weapons
    public void ChangeWeapon(int weaponIndex)
    {
        characterAim.IsZooming = false;
        previousWeaponIndex = -1;
        photonCharacterView.WeaponIndex = weaponIndex;
    }

    //Drop Items On Death or FF
    public void DropItem(int amount)
    {
        List<string> items = new List<string>();
        CharacterModel targetCharacter = ServerNetworkManager.Instance.BalanceInfo.CharacterList.First(n => n.Id == characterState.CharacterId);
        if (targetCharacter.IsReleased && targetCharacter.RankType != CharacterType.ELITE && ServerNetworkManager.Instance.GetCharacterLevellWithId(characterState.CharacterId) < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel)
        {
            for (int i = 0; i < amount; i++)
            {
                items.Add(characterState.CharacterId);
            }
        }
        else
        {
            items.Add("gold");
        }

        RaycastHit hit;
        // Casts down up to 100 units from just above the character's position to place the drop on
        // the ground. When nothing is hit, the drop spawns at the character's own position. In
        // both cases it gets a random yaw.
        Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 100f);
        if (hit.transform != null)
        {
            QuickPool.PoolsManager.Spawn(dropItemPrefab.gameObject, hit.point, Quaternion.Euler(0, Random.Range(0f, 360f), 0)).GetComponent<DropItem>().Reset(items);
        }
        else
        {
            QuickPool.PoolsManager.Spawn(dropItemPrefab.gameObject, transform.position, Quaternion.Euler(0, Random.Range(0f, 360f), 0)).GetComponent<DropItem>().Reset(items);
        }
    }

    /// <summary>
    /// Shows only the current weapon's visual and hides the others. When CurrentWeapon is null it
    /// shows the first weapon instead.
    /// </summary>
    public void ShowWeaponVisual()
    {
        if (CurrentWeapon == null)
        {
            weaponList[0].ShowWeaponVisual();
            return;
        }
        foreach (Weapon tmp in weaponList)
        {
            if (tmp != CurrentWeapon)
            {
                tmp.HideWeaponVisual();
            }
            else
            {
                tmp.ShowWeaponVisual();
            }
        }
    }
    public void HideWeaponVisual()
    {
        foreach (Weapon tmp in weaponList)
        {
            tmp.HideWeaponVisual();
        }
    }
    /// <summary>
    /// Hides every weapon except the current one. All swap triggers are reset so no earlier queued
    /// trigger fires, then Swap_ plus the AnimationName is set, for example "Swap_Pistol". The
    /// pistol fire flag is cleared. The visual is shown only while alive.
    /// </summary>
    private void OnWeaponIndexChange()
    {
        if (CurrentWeapon == null)
        {
            return;
        }
        foreach (Weapon tmp in weaponList)
        {
            if (tmp != CurrentWeapon)
            {
                tmp.HideWeaponVisual();
            }
        }

        characterAnimation.ResetTrigger(swapPistolText);
        characterAnimation.ResetTrigger(swapRifleText);
        characterAnimation.ResetTrigger(swapShurikenText);
        characterAnimation.ResetTrigger(swapBowText);
        characterAnimation.ResetTrigger(swapSwordText);
        characterAnimation.ResetTrigger(swapShieldText);
        characterAnimation.ResetTrigger(swapUnarmedText);

        characterAnimation.SetTrigger(swapText + CurrentWeapon.AnimationName);
        characterAnimation.SetBool(pistolFireText, false);

        if (characterState.CurrentState == CharacterStateType.ALIVE)
        {
            CurrentWeapon.ShowWeaponVisual();
        }

        // The first-person camera changes weapon only for the owner's character at index 0, and
        // only for weapons that can aim down sights.
        if (photonView.isMine && characterState.characterIndex == 0 && CurrentWeapon.IsDownSightable)
        {
            cameraModeSelector.ChangeFPSWeapon(CurrentWeapon.WeaponId);
        }
    }
    /// <summary>
    /// Polled every frame. Remote clients see a swap here when the synced index changes, and the
    /// owner sees one after ChangeWeapon.
    /// </summary>
    private void CheckWeaponChange()
    {
        if (photonCharacterView.WeaponIndex != previousWeaponIndex)
        {
            OnWeaponIndexChange();
        }
        previousWeaponIndex = photonCharacterView.WeaponIndex;
    }
}

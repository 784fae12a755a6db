/*
 * Holds the shared state and rules for a character's weapon, with subclasses supplying the actual
 * attack and projectile spawning. AssignOwner must run first: it caches the owner's components,
 * which the aiming, damage and firing code read. A shot goes through TryShoot, which checks the
 * air rule, muzzle occlusion and cooldown before calling the overridable Attack and resetting the
 * cooldown. The returned position and direction can then be fed to GenerateProjectile for sound,
 * shell ejection and the projectile coroutine. Perk and buff methods add and remove percentage
 * modifiers that feed the Result* properties used by attacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using QuickPool;

public class Weapon : MonoBehaviour
{
    [SerializeField]
    private string weaponId = "";
    public string WeaponId
    {
        get
        {
            return weaponId;
        }
    }

    [SerializeField]
    protected string animationName = "Rifle";
    public bool IsDownSightable = true;

    [SerializeField,Title("Visual / Animation / Sound",null, TitleAlignments.Left)]
    protected Transform weaponVisual;
    public Transform WeaponVisual
    {
        get
        {
            return weaponVisual;
        }
    }
    [SerializeField]
    protected Transform subWeaponVisual;
    public Transform SubWeaponVisual
    {
        get
        {
            return subWeaponVisual;
        }
    }
    public string AnimationName
    {
        get
        {
            return animationName;
        }
    }
    protected int barrierLayer;
    protected int hitBoxLayer;
    protected int ignoreLayer;
    protected int layerMaskForOcclusionCheck;
    protected int layerMaskForReachabilityCheck;
    protected int layerMaskForBarrier;
    protected int layerMaskForHitbox;
    protected int layerMaskForCharacterCollider;

    [Title("Identification", null,TitleAlignments.Left)]
    public CrossHairType crossHairType;

    [SerializeField]
    protected AttackMethod attackMethodToShow;

    [ReadOnly]
    public int WeaponIndex;

    [SerializeField, Title("Firing Information", null, TitleAlignments.Left)]
    protected bool overrideDirectionByOwner = true;
    [SerializeField]
    private bool canFireOnAir = true;

    [SerializeField]
    protected List<Transform> weaponMuzzleFlashPrefabs;
    public bool IsSniperWeapon;

    [SerializeField]
    private AudioSource firingAudioSource;
    [SerializeField]
    private AudioSource reloadAudioSource;
    [SerializeField]
    public Transform ejectPosition;
    [SerializeField]
    private Transform ejectedShell;
    [NonSerialized]
    public Transform EjectPositionOverrided = null;

    [SerializeField]
    protected List<Transform> muzzles;
    /// <summary>
    /// When set, replaces the serialized muzzles for occlusion checks and for subclass firing.
    /// </summary>
    public List<Transform> MuzzlesOverrided
    {
        get
        {
            return muzzlesOverrided;
        }
        set
        {
            muzzlesOverrided = value;
        }
    }
    protected List<Transform> muzzlesOverrided = null;

    [SerializeField]
    protected float timeBetweenShotsInBurst = 0.05f;

    [SerializeField]
    protected float coolTime = 0.5f;
    public float CoolTime
    {
        get
        {
            return coolTime;
        }
        set
        {
            coolTime = value;
        }
    }
    /// <summary>
    /// Base cooldown divided by the attack-speed buff: a 0.5 s cooldown with a 1.25 ratio gives 0.4
    /// s between attacks.
    /// </summary>
    public float ResultCoolTime
    {
        get
        {
            return coolTime * 1f / attackSpeedBuffRatio;
        }
    }
    /// <summary>
    /// Seconds since the last attack, clamped by Update to ResultCoolTime; TryShoot fires only when
    /// it has reached that value.
    /// </summary>
    protected float coolTimePassed = 0.0f;

    [SerializeField,Title("Ammo Information", null, TitleAlignments.Left)]
    private int ammoPerMag = -1;
    public int AmmoPerMag
    {
        get
        {
            return ammoPerMag;
        }
        set
        {
            ammoPerMag = value;
        }
    }
    [SerializeField,ReadOnly]
    private int loadedAmmo = 0;
    public int LoadedAmmo
    {
        get
        {
            return loadedAmmo;
        }
    }
    [SerializeField]
    private int ammoUsePerAttack = 1;
    public int AmmoUsePerAttack
    {
        get
        {
            return ammoUsePerAttack;
        }
    }

    [SerializeField,Title("Projectile Information", null, TitleAlignments.Left)]
    protected Transform ProjectilePrefab;
    [SerializeField]
    private float atkToDamageRatio = 1.0f;
    public float ATKToDamageRatio
    {
        get
        {
            return atkToDamageRatio;
        }
    }
    [SerializeField,ReadOnly]
    protected int damage = 10;
    public int Damage
    {
        get
        {
            return damage;
        }
        set
        {
            damage = value;
        }
    }
    public int ResultDamage
    {
        get
        {
            // Base damage scaled by the weapon ratio and the attack-damage buff, plus a berserk
            // bonus growing with the owner's missing health. Example: damage 10, ratios 1, HP 50
            // of 100 and berserk 0.2 give 10 + 10 × 0.5 × 0.2 = 11; with two muzzles each gets
            // (int)5.5 = 5.
            float resultDamage = damage * atkToDamageRatio * attackDamageBuffRatio;

            if (berserkRatio != 0)
            {
                float ownerHealthRatio = 1.0f - ((ownerHealth.Hp * 1f) / ownerHealth.MaxHP);
                if(ownerHealthRatio > 0)
                {
                    resultDamage += resultDamage * ownerHealthRatio * berserkRatio;
                }
            }

            // The split always uses the serialized muzzle count, even when overridden muzzles are
            // in use; the cast truncates toward zero.
            if(muzzles.Count != 0)
            {
                return (int)(resultDamage / muzzles.Count);
            }
            return (int)resultDamage;

        }
    }
    [SerializeField,ReadOnly]
    protected float criticalChance = 0f;
    public float CriticalChance
    {
        get
        {
            return criticalChance;
        }
        set
        {
            criticalChance = value;
        }
    }
    public float ResultCriticalChance
    {
        get
        {
            // Critical chance may grow past 0.75 through buffs, but the value used in attacks is
            // capped there.
            if(criticalChance >= 0.75f)
            {
                return 0.75f;
            }
            return criticalChance;
        }
    }
    [SerializeField]
    protected bool isKnockbackWeapon = false;
    [SerializeField]
    protected bool isPullWeapon = false;
    [SerializeField]
    protected bool pullToProjectile = false;
    [SerializeField]
    protected bool isArmorPenetrateWhenFPS = false;
    [SerializeField]
    protected bool cancelZoomWhenFire = false;
    [SerializeField]
    protected CCType ccToGive = CCType.NONE;
    [SerializeField]
    protected float ccDuration = 0.0f;
    [SerializeField,ReadOnly]
    private float sightRange = 15f;
    public float SightRange
    {
        get
        {
            return sightRange;
        }
        set
        {
            sightRange = value;
        }
    }
    public float ResultSightRange
    {
        get
        {
            // Zooming doubles the buffed sight range: 15 with a 1.2 buff gives 18, or 36 while
            // zoomed.
            if (ownerAim.IsZooming)
            {
                return sightRange * 2f * sightRangeBuffRatio;
            }
            else
            {
                return sightRange * sightRangeBuffRatio;
            }

        }
    }
    protected float ResultPenetrationRatio
    {
        get
        {
            // && binds tighter than ||: penetration applies when the weapon is not zoom-only, or
            // when it is zoom-only and the owner is zooming; otherwise it is 0.
            if (isArmorPenetrateWhenFPS && ownerAim.IsZooming || isArmorPenetrateWhenFPS == false)
            {
                return penetrationRatio;
            }
            return 0;
        }
    }
    [SerializeField]
    protected float range = 1f;
    [SerializeField]
    protected float knockbackHorizontalPower = 5;
    [SerializeField]
    protected float knockbackVerticalPower = 5;

    [SerializeField, Title("Weapon Options And Perks", null, TitleAlignments.Left), ReadOnly]
    protected float berserkRatio = 0f;

    [SerializeField, ReadOnly]
    protected float penetrationRatio = 0f;
    
    [ReadOnly, SerializeField]
    protected int fixTurretPower = 0;
    
    [ReadOnly, SerializeField]
    protected int healAllyPower = 0;
    public int HealAllyPower
    {
        get
        {
            return healAllyPower;
        }
    }
    [SerializeField, ReadOnly]
    protected float frenzyPower = 0f;
    /// <summary>
    /// Handle of the running timer that ends the current frenzy bonus; null when no frenzy is
    /// active.
    /// </summary>
    private Coroutine frenzyStopCoroutine = null;

    /// <summary>
    /// Buff ratios start at 1 and are clamped back to 1 by their matching debuff methods, so
    /// removing buffs never leaves them below neutral.
    /// </summary>
    [SerializeField, ReadOnly]
    private float attackSpeedBuffRatio = 1.0f;
    [ReadOnly, SerializeField]
    private float attackDamageBuffRatio = 1.0f;
    [SerializeField, ReadOnly]
    private float sightRangeBuffRatio = 1.0f;


    protected CharacterInventory ownerInventory = null;
    protected CharacterState ownerState = null;
    public CharacterState OwnerState
    {
        get
        {
            return ownerState;
        }
        set
        {
            ownerState = value;
        }
    }
    protected CharacterTeam ownerTeam = null;
    public CharacterTeam OwnerTeam
    {
        get
        {
            return ownerTeam;
        }
        set
        {
            ownerTeam = value;
        }
    }
    protected CharacterMovement ownerMovement = null;
    protected CharacterAI ownerAI = null;
    protected CharacterHealth ownerHealth = null;
    protected CharacterAim ownerAim = null;

    private void Awake()
    {

        // Each mask is the complement of the listed layers, so raycasts with it hit every layer
        // except those. The occlusion mask also skips characters, so the owner's own body does not
        // block its muzzle.
        layerMaskForOcclusionCheck = ~((1 << LayerMask.NameToLayer("Character")) | (1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Hitbox")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
        layerMaskForReachabilityCheck = ~((1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Hitbox")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
        layerMaskForBarrier = ~((1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
        layerMaskForHitbox = ~((1 << LayerMask.NameToLayer("Barrier")) | (1 << LayerMask.NameToLayer("Character")) | (1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
        layerMaskForCharacterCollider = ~((1 << LayerMask.NameToLayer("Barrier")) | (1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Hitbox")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));

        ignoreLayer = LayerMask.NameToLayer("Ignore Raycast");
        barrierLayer = LayerMask.NameToLayer("Barrier");
        hitBoxLayer = LayerMask.NameToLayer("Hitbox");
    }
    // Use this for initialization
    void Start()
    {
        // Starting with a full cooldown lets the first shot fire at once.
        coolTimePassed = ResultCoolTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (coolTimePassed < ResultCoolTime)
        {
            coolTimePassed += Time.deltaTime;
        }
        else
        {
            // Clamping keeps the timer from growing without bound, so a later drop in
            // ResultCoolTime does not give a backlog of readiness.
            coolTimePassed = ResultCoolTime;
        }
    }

    /// <summary>
    /// Must be called before firing or reading damage, sight range or penetration, as those read
    /// the cached owner components.
    /// </summary>
    public void AssignOwner(Transform ownerTransform)
    {
        ownerInventory = ownerTransform.GetComponent<CharacterInventory>();
        ownerMovement = ownerTransform.GetComponent<CharacterMovement>();
        ownerAI = ownerTransform.GetComponent<CharacterAI>();
        ownerState = ownerTransform.GetComponent<CharacterState>();
        ownerTeam = ownerTransform.GetComponent<CharacterTeam>();
        ownerHealth = ownerTransform.GetComponent<CharacterHealth>();
        ownerAim = ownerTransform.GetComponent<CharacterAim>();

        // With no configured muzzle, the owner's child carrying AdjustRotationWithCharacterAim
        // serves as the single muzzle; this throws if no such child exists.
        if(muzzles.Count == 0)
        {
            muzzles.Add(ownerTransform.GetComponentInChildren<AdjustRotationWithCharacterAim>().transform);
        }
    }

    public void ShowWeaponVisual()
    {
        if (weaponVisual != null)
        {
            weaponVisual.gameObject.SetActive(true);
        }
        if (subWeaponVisual != null)
        {
            subWeaponVisual.gameObject.SetActive(true);
        }
    }

    public void HideWeaponVisual()
    {
        if (weaponVisual != null)
        {
            weaponVisual.gameObject.SetActive(false);
        }
        if (subWeaponVisual != null)
        {
            subWeaponVisual.gameObject.SetActive(false);
        }
    }

    public bool CheckAmmoLeft()
    {
        //가지고 있는 탄약이 없는데 && 장전식 무기
        if (loadedAmmo <= 0 && ammoPerMag != -1)
            return false;
        return true;
    }

    public void UseAmmo()
    {
        if (ammoPerMag == -1)
            return;
        // Floored at zero: 1 round left with 2 used per attack leaves 0, not -1.
        loadedAmmo = Mathf.Max(0, loadedAmmo - ammoUsePerAttack);
    }

    public void LoadAmmo(bool isReload)
    {
        // Refills to a full magazine; for a weapon without a magazine this stores -1, which the
        // ammo checks ignore.
        loadedAmmo = ammoPerMag;
        if(isReload && reloadAudioSource != null)
        {
            reloadAudioSource.Play();
        }
    }

    /// <summary>
    /// Returns whether an attack happened and, if so, the firing position and direction from
    /// Attack. The cheap air check runs first, then occlusion, then cooldown; a rejected attempt
    /// leaves the cooldown untouched.
    /// </summary>
    public (bool,Vector3,Vector3) TryShoot(bool skipOcclusionCheck = false)
    {
        // Firing in the air is blocked only when both the movement and the AI navigation report
        // not being on the ground.
        if (canFireOnAir == false && ownerMovement.IsOnGround == false && ownerAI.IsNavOnGround == false)
            return (false, Vector3.zero, Vector3.zero);

        if (skipOcclusionCheck == false && CheckOccluded() == true)
            return (false, Vector3.zero, Vector3.zero);

        if (ResultCoolTime <= coolTimePassed)
        {

            var attackResult = Attack();
            coolTimePassed = 0;

            return (true, attackResult.Item1, attackResult.Item2);
        }
        else
        {
            return (false, Vector3.zero,Vector3.zero);
        }
    }

    public bool CheckOccluded()
    {

        var muzzlesToUse = muzzles;
        if (muzzlesOverrided != null)
        {
            muzzlesToUse = muzzlesOverrided;
        }
        foreach(Transform eachMuzzle in muzzlesToUse)
        {
            RaycastHit hit;
            // The ray starts on the owner's vertical axis at the muzzle's height and runs
            // horizontally-ish out to the muzzle. Anything in between, such as a wall the barrel
            // pokes through, counts as occlusion.
            Vector3 temperatedLocalPosition = new Vector3(ownerInventory.transform.position.x, eachMuzzle.transform.position.y, ownerInventory.transform.position.z);
            Vector3 direction = (eachMuzzle.transform.position - temperatedLocalPosition);
            // Stopping at 99% of the distance keeps the ray from hitting anything right at the
            // muzzle point itself.
            Physics.Raycast(temperatedLocalPosition, direction, out hit, direction.magnitude * 0.99f, layerMaskForOcclusionCheck);


            if (hit.transform != null)
            {
            
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the first collider hit from the offset start point toward the offset target,
    /// within 100 units, belongs to toTransform itself. Nudging the origin 0.01 along the direction
    /// moves it just off the start point.
    /// </summary>
    public bool CheckReachable(Vector3 fromPosition, Vector3 fromOffset, Transform toTransform, Vector3 toOffset)
    {
        RaycastHit hit;
        var directionVector = (toTransform.position + toOffset - (fromPosition + fromOffset)).normalized;
        Physics.Raycast(fromPosition + fromOffset + directionVector * 0.01f, directionVector, out hit, 100, layerMaskForReachabilityCheck);
        if (hit.transform == toTransform)
        {

            return true;
        }
        return false;


    }


    /// <summary>
    /// The base attack only handles zoom cancelling and reports zero vectors; subclasses override
    /// it, do the real hit logic and call this.
    /// </summary>
    protected virtual (Vector3, Vector3) Attack()
    {
        if (cancelZoomWhenFire == true && ownerAim.IsZooming == true)
        {
            ownerAim.IsZooming = false;
            // Only the first SkillMotion among the owner's active skills gets its zoom-out
            // cooldown started.
            var zoomSkillMotion = ownerInventory.activeSkillList.Where((n) => n is SkillMotion).FirstOrDefault();
            if(zoomSkillMotion != null)
            {
                (zoomSkillMotion as SkillMotion).StartCoolingForZoomout();
            }
        }

        return (Vector3.zero, Vector3.zero);
    }

    public void GenerateProjectile(Vector3 position, Vector3 direction)
    {
        if(firingAudioSource != null)
        {
            // The firing sound plays for the locally owned primary character (index 0)
            // unconditionally; for others it depends on the SoundManager's clip count check.
            if ((ownerState.photonView.isMine && ownerState.characterIndex == 0) ||
           SoundManager.Instance.CountAudioClipPlay(firingAudioSource.clip))
            {
                firingAudioSource.Play();
            }
        }
        

        //Eject Shell
        if(ejectedShell != null)
        {
            // An overridden eject point takes priority over the serialized one; with neither set
            // no shell is spawned.
            if(EjectPositionOverrided != null)
            {
                PoolsManager.Spawn(ejectedShell.gameObject, EjectPositionOverrided.position, EjectPositionOverrided.rotation);
            }
            else if(ejectPosition != null)
            {
                PoolsManager.Spawn(ejectedShell.gameObject, ejectPosition.position, ejectPosition.rotation);
            }
        }
        

        StartCoroutine(GenerateProjectileCoroutine(position, direction));
    }

    protected virtual IEnumerator GenerateProjectileCoroutine(Vector3 position, Vector3 direction)
    {
        yield return null;
    }
    protected virtual void OnProjectileExplode(Vector3 positionOfExplosion)
    {

    }

    public void OnPerkBerserk(float power)
    {
        // Perk power is a percentage: 20 adds 0.2 to the ratio. Removal clamps tiny remainders to
        // 0 to absorb float rounding.
        berserkRatio += power / 100;
    }

    public void OffPerkBerserk(float power)
    {
        berserkRatio -= power / 100;
        if (berserkRatio <= 0.0001)
        {
            berserkRatio = 0;
        }
    }

    public void OnPerkPenetration(float power)
    {
        penetrationRatio += power / 100;
    }

    public void OffPerkPenetration(float power)
    {
        penetrationRatio -= power / 100;
        if (penetrationRatio <= 0.0001)
        {
            penetrationRatio = 0;
        }
    }

    public void OnPerkFixTurret(int power)
    {
        fixTurretPower += power;
    }

    public void OffPerkFixTurret(int power)
    {
        fixTurretPower -= power;
    }

    public void OnPerkHealAlly(int power)
    {
        healAllyPower += power;
    }

    public void OffPerkHealAlly(int power)
    {
        healAllyPower -= power;
    }

    public void OnPerkFrenzy(float power)
    {
        frenzyPower += power;
    }

    /// <summary>
    /// Any running frenzy bonus is removed first, using the frenzy power it was added with, before
    /// the power itself is lowered; reversing the order would subtract the wrong amount. Frenzy
    /// power is then floored at 1.
    /// </summary>
    public void OffPerkFrenzy(float power)
    {
        if (frenzyStopCoroutine != null)
        {
            StopCoroutine(frenzyStopCoroutine);
            frenzyStopCoroutine = null;
            attackDamageBuffRatio -= frenzyPower / 100;
            if (attackDamageBuffRatio <= 1.0001f)
            {
                attackDamageBuffRatio = 1.0f;
            }
        }
        frenzyPower -= power;

        if (frenzyPower <= 1.0001f)
        {
            frenzyPower = 1.0f;
        }
    }

    public void StartFrenzy()
    {
        if(frenzyPower <= 0)
        {
            return;
        }
        // Re-triggering refreshes rather than stacks: the old bonus is removed and its timer
        // stopped before re-adding. Example: power 30 takes the ratio from 1.0 to 1.3; a second
        // trigger returns it to 1.0 and then 1.3 with a new 3-second window.
        if (frenzyStopCoroutine != null)
        {
            StopCoroutine(frenzyStopCoroutine);
            frenzyStopCoroutine = null;
            attackDamageBuffRatio -= frenzyPower / 100;
            if (attackDamageBuffRatio <= 1.0001f)
            {
                attackDamageBuffRatio = 1.0f;
            }
        }
        attackDamageBuffRatio += frenzyPower / 100;

        frenzyStopCoroutine = StartCoroutine(StopFrenzyAfter());
    }

    IEnumerator StopFrenzyAfter()
    {
        // After three seconds the frenzy bonus is removed, unless OffPerkFrenzy or a new
        // StartFrenzy already cleared the handle.
        yield return new WaitForSeconds(3);
        if (frenzyStopCoroutine != null)
        {
            StopCoroutine(frenzyStopCoroutine);
            frenzyStopCoroutine = null;
            attackDamageBuffRatio -= frenzyPower / 100;
            if (attackDamageBuffRatio <= 1.0001f)
            {
                attackDamageBuffRatio = 1.0f;
            }
        }


    }

    public void BuffAttackDamage(int power)
    {
        // Dividing by 100f gives float division for the int power: 25 adds 0.25.
        attackDamageBuffRatio += power / 100f;
    }

    public void DeBuffAttackDamage(int power)
    {
        attackDamageBuffRatio -= power / 100f;
        // Floored at 1, so a debuff can lower the ratio back to neutral but not below it: 1.2
        // minus 30 gives 1.
        if (attackDamageBuffRatio <= 1.0001)
        {
            attackDamageBuffRatio = 1;
        }
    }

    public void BuffAttackSpeed(float power)
    {
        attackSpeedBuffRatio += power / 100;

    }

    public void DeBuffAttackSpeed(float power)
    {
        attackSpeedBuffRatio -= power / 100;
        if (attackSpeedBuffRatio <= 1.0001)
        {
            attackSpeedBuffRatio = 1;
        }

    }

    public void BuffCricitalChance(float power)
    {
        // Critical chance buffs add the raw power, not a percentage, and removal has no floor; the
        // 0.75 cap applies only in ResultCriticalChance.
        criticalChance += power;
    }

    public void DeBuffCricitalChance(float power)
    {
        criticalChance -= power;
    }

    public void BuffSightRange(float power)
    {
        sightRangeBuffRatio += power / 100;

    }

    public void DeBuffSightRange(float power)
    {
        sightRangeBuffRatio -= power / 100;
        if (sightRangeBuffRatio <= 1.0001)
        {
            sightRangeBuffRatio = 1;
        }
    }

    /// <summary>
    /// Drops the pitch and keeps yaw and roll, e.g. to level a rotation.
    /// </summary>
    protected static Quaternion RemoveXAngle(Quaternion original)
    {
        var eulerAngles = original.eulerAngles;
        return Quaternion.Euler(0, eulerAngles.y , eulerAngles.z);
    }

    /// <summary>
    /// Projects a vector onto the horizontal plane by zeroing its height.
    /// </summary>
    protected static Vector3 RemoveYAxis(Vector3 original)
    {
        return new Vector3(original.x, 0, original.z);
    }

}

public enum CrossHairType
{
    Default,
    CircleBounceHalfInPanel,
    ArcsExpandCenter,
    WhiteDotDefault,
    CrosshairTurretArtilleryAccurate
}

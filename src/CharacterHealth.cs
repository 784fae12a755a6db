/*
 * Tracks a networked character's health and armor (the additional HP), both held on a
 * PhotonCharacterView. Heals and hits go through Photon RPCs sent to the owning client, which is
 * the one that applies the change. The public Receive methods can be called on any client and
 * forward to RPCAddHP, RPCReduceHP, RPCReduceHPByDeadZone or RPCReduceHPByButton on the owner.
 * Those handlers apply shield, evade, critical, parry and plate rules, split damage between armor
 * and HP, and on death broadcast RPCLogicOnCharacterDeath and send kill count and experience RPCs
 * to the killer. Perk On/Off methods add up percentage powers in fields that the damage path
 * reads. The last character to push or hook this one is remembered, so a fall out of the level
 * credits them with the kill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class CharacterHealth : Photon.PunBehaviour {
    
    /// <summary>
    /// World height at or below which CheckDeadZone asks the owner for a deadzone kill on every
    /// frame; RPCReduceHPByDeadZone ignores the repeats once HP is zero or the state has left
    /// ALIVE.
    /// </summary>
    [SerializeField]
    [TitleAttribute("Common values")]
    private float deadZoneY = -0.05f;

    /// <summary>
    /// Set by TurnOnShield and cleared by the TurnOffShieldAfter coroutine; while it is true,
    /// RPCReduceHP still applies knockback and records the pusher but skips all damage.
    /// </summary>
    [ReadOnlyAttribute, SerializeField]
    private bool isShielded;
    
    /// <summary>
    /// Owner and character index of the last attacker whose hit carried knockback or was a hook; a
    /// fall credits this pair with the kill, and a null player or index -1 means there is no one to
    /// credit.
    /// </summary>
    private PhotonPlayer lastPushingCharacterPlayer;
    private int lastPushingCharacterIndex = -1;
    /// <summary>
    /// Written by RPCLogicOnCharacterDeath on the victim's component on every client, so it holds
    /// the attack method of this character's most recent death.
    /// </summary>
    private AttackMethod lastDeathReason;
    
    /// <summary>
    /// Respawn shield time from balance data, chosen by gameplay mode; TurnOnShield picks the same
    /// two values when it is called without a duration.
    /// </summary>
    public float ShieldDuration
    {
    	get
    	{
    		if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
    		{
    			return ServerNetworkManager.Instance.BalanceInfo.TeamModeRespawnShieldTime;
    		}
    		return ServerNetworkManager.Instance.BalanceInfo.IOModeRespawnShieldTime;
    	}
    }
       public AttackMethod LastDeathReason
    {
    	get
    	{
    		return lastDeathReason;
    	}
    }

    /// <summary>
    /// Unbuffed maximum HP; BuffMaxHP and DeBuffMaxHP multiply it by maxHPBuffRatio to produce the
    /// synced MaxHP.
    /// </summary>
    public float baseMaxHP;
   
    /// <summary>
    /// HP, MaxHP and both armor values live on the PhotonCharacterView; these properties only read
    /// or write through to it.
    /// </summary>
    public int Hp
    {
        get
        {
            return photonCharacterView.HP;
        }
    }

    public float BaseMaxHP
    {
        get
        {
            return baseMaxHP;
        }
        set
        {
            baseMaxHP = value;
        }
    }

    /// <summary>
    /// One plus every active max-HP bonus as a fraction, for example 1.4 after two +20 bonuses.
    /// </summary>
    [ReadOnlyAttribute, SerializeField]
    private float maxHPBuffRatio = 1f;
    
    public int MaxHP
    {
        get
        {
            return photonCharacterView.MaxHP;
        }
        set
        {
            photonCharacterView.MaxHP = value;
        }
    }

    /// <summary>
    /// Fraction of HP left, used for HUD bars, for example HP 30 of MaxHP 120 gives 0.25; it is 0
    /// while disconnected.
    /// </summary>
    public float LeftHPRatio
    {
        get
        {
            if (PhotonNetwork.connected)
            {
                return (float)photonCharacterView.HP / photonCharacterView.MaxHP;
            }
            return 0;
        }
    }

    /// <summary>
    /// HP healed once a second by the SelfRestoreAfter loop; only BuffHealPerSec and
    /// DeBuffHealPerSec change it, and values of zero or below heal nothing.
    /// </summary>
    [ReadOnlyAttribute, SerializeField]
    private int hpRegenPerSec;
    
    public int AdditionalHp
    {
        get
        {
            return photonCharacterView.AdditionalHP;
        }
    }

    public int MaxAdditionalHP
    {
        get
        {
            return photonCharacterView.MaxAdditionalHP;
        }
        set
        {
            photonCharacterView.MaxAdditionalHP = value;
        }
    }
    

    /// <summary>
    /// Same ratio as LeftHPRatio, but for armor against its maximum.
    /// </summary>
    public float LeftAdditionalHPRatio
    {
        get
        {
            if (PhotonNetwork.connected)
            {
                return (float)photonCharacterView.AdditionalHP / photonCharacterView.MaxAdditionalHP;
            }
            return 0;
        }
    }

    /// <summary>
    /// The flag turns reflection on; reflectionRatio is the fraction of each incoming hit sent back
    /// to the attacker, summed from perk powers given in percent.
    /// </summary>
    [TitleAttribute("CCs && Buffs & Perks")]
    [ReadOnlyAttribute, SerializeField]
    private bool isReflectDamage;
    [ReadOnlyAttribute, SerializeField]
    private float reflectionRatio;
    public float ResultReflectionRatio
    {
        get
        {
            return reflectionRatio;
        }
    }
    
    [ReadOnlyAttribute, SerializeField]
    private bool isEvade;
    [SerializeField, ReadOnlyAttribute]
    private float evadePossibiliity;
    
    /// <summary>
    /// Caps the summed evade chance at 0.75, so perks of 50 and 40 (0.9 in total) still give a 75%
    /// dodge.
    /// </summary>
    public float ResultEvadePossibility
    {
        get
        {
            if (evadePossibiliity >= 0.75f)
            {
                return 0.75f;
            }
            return evadePossibiliity;
        }
    }

    /// <summary>
    /// Set and cleared by OnPerkScan and OffPerkScan and exposed for other components to read; the
    /// distance is in world units, not percent.
    /// </summary>
    [SerializeField, ReadOnlyAttribute]
    private bool isScanOthers;
    [ReadOnlyAttribute, SerializeField]
    private float scanDistance;

    public bool IsScanOthers
    {
        get
        {
            return isScanOthers;
        }
    }

    public float ScanDistance
    {
        get
        {
            return scanDistance;
        }
    }
    
    /// <summary>
    /// While set, RPCReduceHP returns before any damage, in the same way as the shield.
    /// </summary>
    [SerializeField, ReadOnlyAttribute]
    private bool isInvincible;

    /// <summary>
    /// Fraction cut from hits that strike the character's front, summed from perk percentages.
    /// </summary>
    [ReadOnlyAttribute, SerializeField]
    private bool isShieldParrying;
    [SerializeField, ReadOnlyAttribute]
    private float shieldParryingPower;

    /// <summary>
    /// Extra fraction added to heals and armor that come from beads, summed from perk percentages.
    /// </summary>
    [SerializeField, ReadOnlyAttribute]
    private bool isCollector;
    [SerializeField, ReadOnlyAttribute]
    private float collectorPower;
    
    /// <summary>
    /// Fraction cut from headshot damage, summed from perk percentages.
    /// </summary>
    [SerializeField, ReadOnlyAttribute]
    private bool isPlate;
    [ReadOnlyAttribute, SerializeField]
    private float platePower;

    [TitleAttribute("References")]
    [SerializeField]
    private AudioSource blockSound;
    [SerializeField]
    private AudioSource armorHitSound;
    [SerializeField]
    private AudioSource hitSound;
    /// <summary>
    /// Object that RPCOnOffBarrier shows or hides on every client.
    /// </summary>
    [SerializeField] 
    private Barrier barrier;

    public Barrier Barrier
    {
        get { return barrier; }
    }

    [SerializeField]
    private Transform selfExplosionEffect;
    
    /// <summary>
    /// Sibling components and UI singletons cached in Awake; several UI calls check for null first,
    /// since a HUD may be absent.
    /// </summary>
    private CharacterState characterState;
    private CharacterAnimation characterAnimation;
    private CharacterCC characterCC;
    private CharacterStat characterStat;
    private TeamController teamController;

    private UIViewFloatingHUD uiViewFloatingHUD;
    private UIViewFeed uiViewFeedHUD;
    private UIViewFixedHUD uIViewFixedHUD;
    private PhotonCharacterView photonCharacterView;

    /// <summary>
    /// Method names passed to photonView.RPC; Photon resolves a call by name, so each string must
    /// match a [PunRPC] method below.
    /// </summary>
    private string rpcAddHP = "RPCAddHP";
    private string rpcReduceHP = "RPCReduceHP";
    private string rpcReduceHPByDeadZone = "RPCReduceHPByDeadZone";
    private string rpcReduceHPByButton = "RPCReduceHPByButton";
    private string rpcAddHPVisual = "RPCAddHPVisual";
    private string rpcOnReduceHP = "RPCOnReduceHP";
    private string rpcOnEvade = "RPCOnEvade";
    private string rpcLogicOnCharacterDeath = "RPCLogicOnCharacterDeath";
    private string rpcAddExp = "RPCAddExp";
    private string rpcAddKillCount = "RPCAddKillCount";
    private string rpcOnOffBarrier = "RPCOnOffBarrier";

    /// <summary>
    /// Animator trigger fired by CheckDamage when HP drops.
    /// </summary>
    private string hitText = "Hit";
    
    /// <summary>
    /// The UI views are read from their Instance once, here, and are not looked up again later.
    /// </summary>
    void Awake()
    {
        characterState = GetComponent<CharacterState>();
        characterAnimation = GetComponent<CharacterAnimation>();
        characterCC = GetComponent<CharacterCC>();
        characterStat = GetComponent<CharacterStat>();
        teamController = TeamController.Instance;

        uiViewFloatingHUD = UIViewFloatingHUD.Instance;
        uiViewFeedHUD = UIViewFeed.Instance;
        uIViewFixedHUD = UIViewFixedHUD.Instance;
        photonCharacterView = GetComponent<PhotonCharacterView>();
    }

    /// <summary>
    /// Both checks need a live Photon connection. CheckDeadZone only acts on the owner, while
    /// CheckDamage runs on every client so each one plays the hit animation.
    /// </summary>
    void Update()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }
        CheckDeadZone();
        CheckDamage();
    }

    /// <summary>
    /// Removes the health and armor bars that OnPhotonInstantiate registered.
    /// </summary>
    void OnDestroy()
    {
        if (uiViewFloatingHUD != null)
        {
            uiViewFloatingHUD.RemoveHUDHealth(this);
            uiViewFloatingHUD.RemoveHUDAdditionalHealth(this);
        }
    }

    /// <summary>
    /// Starts the regen loop (on the owner only) and registers this character's HUD bars on every
    /// client that instantiates it.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        SelfRestore();
        if (uiViewFloatingHUD != null)
        {
            uiViewFloatingHUD.AddHUDHealth(this);
            uiViewFloatingHUD.AddHUDAdditionalHealth(this);
        }
    }

    /// <summary>
    /// Only the owner writes HP values, so other clients return without refilling.
    /// </summary>
    public void ResetHP()
    {
        if (!photonView.isMine)
        {
            return;
        }
        photonCharacterView.HP = photonCharacterView.MaxHP;
        photonCharacterView.AdditionalHP = photonCharacterView.MaxAdditionalHP;
    }

    /// <summary>
    /// Clears the recorded pusher, so a later fall counts as a self-inflicted death.
    /// </summary>
    public void ForgetPushingCharacter()
    {
        lastPushingCharacterPlayer = null;
        lastPushingCharacterIndex = -1;
    }

    /// <summary>
    /// A call while already shielded is ignored and does not extend the running timer. The default
    /// of -1 selects the respawn shield time for the current gameplay mode; any other value is used
    /// as seconds.
    /// </summary>
    public void TurnOnShield(float duration = -1f)
    {
        if (isShielded)
        {
            return;
        }

        isShielded = true;
        if (duration == -1f)
        {
            if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
            	StartCoroutine(TurnOffShieldAfter(ServerNetworkManager.Instance.BalanceInfo.TeamModeRespawnShieldTime));
       
            }
            else
            {
                StartCoroutine(TurnOffShieldAfter(ServerNetworkManager.Instance.BalanceInfo.IOModeRespawnShieldTime));
                
            }
        }
        else
        {
            StartCoroutine(TurnOffShieldAfter(duration));
        }
    }

    /// <summary>
    /// Clears the shield after the delay; TurnOnShield starts one of these for each shield it
    /// grants.
    /// </summary>
    IEnumerator TurnOffShieldAfter(float after)
    {
        yield return new WaitForSeconds(after);
        isShielded = false;
    }

    /// <summary>
    /// Only the owner runs regen, with heals once a second.
    /// </summary>
    void SelfRestore()
    {
        if (!photonView.isMine)
        {
            return;
        }
        StartCoroutine(SelfRestoreAfter(1f));
    }

    /// <summary>
    /// Endless loop that ends only when the object is deactivated or destroyed. Each heal still
    /// goes through ReceiveHeal and the RPC, so the owner's RPCAddHP applies the alive check and
    /// the clamp.
    /// </summary>
    IEnumerator SelfRestoreAfter(float after)
    {
        while (true)
        {
            yield return new WaitForSeconds(after);
            if (hpRegenPerSec > 0)
            {
                ReceiveHeal(hpRegenPerSec);
            }
        }
    }

    /// <summary>
    /// With the collector perk, heals from beads are boosted and truncated, for example 20 with
    /// collectorPower 0.25 gives 25. The owner applies the heal to HP through RPCAddHP with
    /// isAdditional false.
    /// </summary>
    public void ReceiveHeal(int healAmount, bool isFromBead = false)
    {
        if (isFromBead && isCollector)
        {
            photonView.RPC(rpcAddHP, photonView.owner, (int)(healAmount * (1f + collectorPower)), false);
            return;
        }
        photonView.RPC(rpcAddHP, photonView.owner, healAmount, false);
    }

    /// <summary>
    /// Same as ReceiveHeal, but it sends isAdditional true, so the amount fills armor instead of
    /// HP.
    /// </summary>
    public void ReceiveArmor(int armorAmount, bool isFromBead = false)
    {
        if (isFromBead && isCollector)
        {
            photonView.RPC(rpcAddHP, photonView.owner, (int)(armorAmount * (1f + collectorPower)), true);
            return;
        }
        photonView.RPC(rpcAddHP, photonView.owner, armorAmount, true);
    }

    /// <summary>
    /// Drops a hit the character deals to itself (same owner and same character index) unless it is
    /// an explosion, so a character's own explosions can hurt it. Every other hit is forwarded to
    /// the owner's RPCReduceHP.
    /// </summary>
    public void ReceiveAttack(PhotonPlayer attackerPlayer, int attackerCharacterIndex, int attackWeaponIndex, int damage, float criticalChance, float penetrationRatio, Vector3 attackVector, Vector3 knockbackVector, CCType ccToGive = CCType.NONE, float ccDuration = 0f, AttackMethod attackMethod = AttackMethod.DEFAULT)
    {
        if (photonView.owner == attackerPlayer && characterState.characterIndex == attackerCharacterIndex && attackMethod != AttackMethod.EXPLOSION)
        {
            return;
        }

        photonView.RPC(rpcReduceHP, photonView.owner, attackerPlayer, attackerCharacterIndex, attackWeaponIndex, damage, criticalChance, penetrationRatio, attackVector, knockbackVector, ccToGive, ccDuration, attackMethod);
    }

    /// <summary>
    /// Reflected hits carry no critical chance, penetration or vectors, so they cannot be evaded or
    /// parried. SKILL_REFLECTION makes RPCReduceHP skip reflecting them again, which stops hits
    /// bouncing back and forth.
    /// </summary>
    public void ReceiveAttackByReflection(PhotonPlayer reflectAttackerPlayer, int reflectAttackerCharacterIndex, int attackWeaponIndex, int damage)
    {
        photonView.RPC(rpcReduceHP, photonView.owner, reflectAttackerPlayer, reflectAttackerCharacterIndex, attackWeaponIndex, damage, 0f, 0f, Vector3.zero, Vector3.zero, CCType.NONE, 0f, AttackMethod.SKILL_REFLECTION);
    }

    /// <summary>
    /// Asks the owner for an instant fall death.
    /// </summary>
    public void ReceiveAttackByDeadzone()
    {
        photonView.RPC(rpcReduceHPByDeadZone, photonView.owner);
    }

    /// <summary>
    /// Asks the owner for an instant self-inflicted death.
    /// </summary>
    public void ReceiveAttackByButton()
    {
        photonView.RPC(rpcReduceHPByButton, photonView.owner);
    }

    /// <summary>
    /// Fires on every frame while the character is below deadZoneY; the RPC handler turns the
    /// repeats into no-ops once the character is dead.
    /// </summary>
    void CheckDeadZone()
    {
        if (!photonView.isMine)
        {
            return;
        }
        if (transform.position.y <= deadZoneY)
        {
            ReceiveAttackByDeadzone();
        }
    }

    /// <summary>
    /// Starts at -1, so the first frame never triggers the animation; DeBuffMaxHP resets it to -1
    /// so that clamping HP to a lower maximum does not look like a hit.
    /// </summary>
    private int previousHP = -1;
    void CheckDamage()
    {
        if (previousHP > photonCharacterView.HP)
        {
            characterAnimation.SetTrigger(hitText);
        }
        previousHP = photonCharacterView.HP;
    }

    /// <summary>
    /// bonusAmount is a percent. For example, baseMaxHP 100 with a +25 bonus raises the ratio from
    /// 1 to 1.25, MaxHP becomes 125, and HP is refilled to full.
    /// </summary>
    public void BuffMaxHP(int bonusAmount)
    {
        if (!photonView.isMine)
        {
            return;
        }
        maxHPBuffRatio += (bonusAmount / 100f);
        photonCharacterView.MaxHP = (int)(baseMaxHP * maxHPBuffRatio);
        photonCharacterView.HP = photonCharacterView.MaxHP;
    }

    /// <summary>
    /// The ratio never drops below 1; anything at or below 1.0001 snaps to exactly 1, which absorbs
    /// float drift. HP is clamped to the new maximum, not refilled: at 125/125 with ratio 1.25, a
    /// debuff of 25 gives MaxHP 100 and HP 100.
    /// </summary>
    public void DeBuffMaxHP(int bonusAmount)
    {
        if (!photonView.isMine)
        {
            return;
        }
        maxHPBuffRatio -= (bonusAmount / 100f);
        if (maxHPBuffRatio <= 1.0001f)
        {
            maxHPBuffRatio = 1f;
        }

        photonCharacterView.MaxHP = (int)(baseMaxHP * maxHPBuffRatio);
        photonCharacterView.HP = Mathf.Min(photonCharacterView.HP, photonCharacterView.MaxHP);
        previousHP = -1;
    }

    /// <summary>
    /// Armor bonuses are flat amounts rather than percents, and armor is refilled to the new
    /// maximum.
    /// </summary>
    public void BuffMaxAdditionalHP(int bonusAmount)
    {
        if (!photonView.isMine)
        {
            return;
        }
        photonCharacterView.MaxAdditionalHP = photonCharacterView.MaxAdditionalHP + bonusAmount;
        photonCharacterView.AdditionalHP = photonCharacterView.MaxAdditionalHP;
    }

    /// <summary>
    /// Subtracts the flat amount with no floor, then clamps current armor to the new maximum.
    /// </summary>
    public void DeBuffMaxAdditionalHP(int bonusAmount)
    {
        if (!photonView.isMine)
        {
            return;
        }
        photonCharacterView.MaxAdditionalHP = photonCharacterView.MaxAdditionalHP - bonusAmount;
        photonCharacterView.AdditionalHP = Mathf.Min(photonCharacterView.AdditionalHP, photonCharacterView.MaxAdditionalHP);
    }

    /// <summary>
    /// There is no owner check here, but only the owner's regen loop reads this value.
    /// </summary>
    public void BuffHealPerSec(int bonusAmount)
    {
        hpRegenPerSec = hpRegenPerSec + bonusAmount;
    }

    public void DeBuffHealPerSec(int bonusAmount)
    {
        hpRegenPerSec = hpRegenPerSec - bonusAmount;
    }

    /// <summary>
    /// Powers are percents that accumulate, so perks of 15 and 10 give 0.25. Every Off method in
    /// this group subtracts the same way and, once the value is at or below 0.0001, snaps it to 0
    /// and clears the flag.
    /// </summary>
    public void OnPerkReflectDamage(float power)
    {
        isReflectDamage = true;
        reflectionRatio += (power / 100f);
    }

    public void OffPerkReflectDamage(float power)
    {
        reflectionRatio -= (power / 100f);
        if (reflectionRatio <= 0.0001f)
        {
            reflectionRatio = 0f;
            isReflectDamage = false;
        }
    }

    /// <summary>
    /// Accumulates evade chance; ResultEvadePossibility caps what RPCReduceHP uses.
    /// </summary>
    public void OnPerkEvade(float power)
    {
        isEvade = true;
        evadePossibiliity += (power / 100f);
    }

    public void OffPerkEvade(float power)
    {
        evadePossibiliity -= (power / 100f);
        if (evadePossibiliity <= 0.0001f)
        {
            evadePossibiliity = 0f;
            isEvade = false;
        }
    }

    /// <summary>
    /// Adds the raw power to the distance, unlike the other perks, which divide by 100.
    /// </summary>
    public void OnPerkScan(float power)
    {
        isScanOthers = true;
        scanDistance += power;
    }

    public void OffPerkScan(float power)
    {
        scanDistance -= power;
        if (scanDistance <= 0.0001f)
        {
            scanDistance = 0f;
            isScanOthers = false;
        }
    }

    /// <summary>
    /// A plain flag with no count: a single Off call ends invincibility even if On was called more
    /// than once.
    /// </summary>
    public void OnPerkInvincible()
    {
        isInvincible = true;
    }

    public void OffPerkInvincible()
    {
        isInvincible = false;
    }

    /// <summary>
    /// Parry power is read by RPCReduceHP only for front hits that have an attack vector.
    /// </summary>
    public void OnPerkShieldParrying(float power)
    {
        isShieldParrying = true;
        shieldParryingPower += (power / 100f);
    }

    public void OffPerkShieldParrying(float power)
    {
        shieldParryingPower -= (power / 100f);
        if (shieldParryingPower <= 0.0001f)
        {
            shieldParryingPower = 0f;
            isShieldParrying = false;
        }
    }

    /// <summary>
    /// Collector power is read by ReceiveHeal and ReceiveArmor for heals that come from beads.
    /// </summary>
    public void OnPerkCollector(float power)
    {
        isCollector = true;
        collectorPower += (power / 100f);
    }

    public void OffPerkCollector(float power)
    {
        collectorPower -= (power / 100f);
        if (collectorPower <= 0.0001f)
        {
            collectorPower = 0f;
            isCollector = false;
        }
    }

    /// <summary>
    /// Plate power is read by RPCReduceHP only for DEFAULT_HEADSHOT hits.
    /// </summary>
    public void OnPerkPlate(float power)
    {
        isPlate = true;
        platePower += (power / 100f);
    }

    public void OffPerkPlate(float power)
    {
        platePower -= (power / 100f);
        if (platePower <= 0.0001f)
        {
            platePower = 0f;
            isPlate = false;
        }
    }

    /// <summary>
    /// Writes HP directly, without an RPC, owner check or alive check; the result is clamped at
    /// MaxHP and no heal popup is shown.
    /// </summary>
    public void ChargeHP(int bonusAmount)
    {
        photonCharacterView.HP = Mathf.Min(photonCharacterView.HP + bonusAmount, photonCharacterView.MaxHP);
    }

    public void ChargeAdditionalHP(int bonusAmount)
    {
        photonCharacterView.AdditionalHP = Mathf.Min(photonCharacterView.AdditionalHP + bonusAmount, photonCharacterView.MaxAdditionalHP);
    }

    /// <summary>
    /// PhotonTargets.All includes the sender, so the barrier toggles locally as well.
    /// </summary>
    public void TurnOnBarrier()
    {
        photonView.RPC(rpcOnOffBarrier, PhotonTargets.All, true);
    }

    public void TurnOffBarrier()
    {
        photonView.RPC(rpcOnOffBarrier, PhotonTargets.All, false);
    }

    /// <summary>
    /// Runs on every client. It credits the killer's inventory, records the death reason, throws
    /// the ragdoll and adds the kill feed entry. If the killer's character can no longer be found,
    /// the victim stands in for it, which turns the event into a self kill.
    /// </summary>
    [PunRPC]
    void RPCLogicOnCharacterDeath(PhotonPlayer killer, int killerCharacterIndex, PhotonPlayer victim, int victimCharacterIndex, AttackMethod attackMethod, int attackWeaponIndex, Vector3 knockbackVector)
    {
        if (killer == null || victim == null)
        {
            return;
        }

        var killerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(killer, killerCharacterIndex);
        var victimCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(victim, victimCharacterIndex);
        if (killerCharacter == null)
        {
            killerCharacter = victimCharacter;
        }
        var killerCharacterTeamType = killerCharacter.GetComponent<CharacterTeam>().Team;

        var victimCharacterTeamType = victimCharacter.GetComponent<CharacterTeam>().Team;

        // The local player's index-0 character, used to mark feed entries as the local player's
        // own or as a teammate's.
        var mineCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(PhotonNetwork.player, 0);
        var mineCharacterTeamType = mineCharacter.GetComponent<CharacterTeam>().Team;

        // Self kills do not count toward the killer's inventory kill.
        if (killerCharacter != null && killerCharacter != victimCharacter)
        {
            killerCharacter.GetComponent<CharacterInventory>().OnCharacterKill();
        }

        victimCharacter.GetComponent<CharacterHealth>().lastDeathReason = attackMethod;

        // With no knockback, the ragdoll is pushed away from the killer with a force of 10; in a
        // self kill the two positions are equal, so the direction normalizes to zero.
        if (knockbackVector == Vector3.zero)
        {
            victimCharacter.GetComponent<CharacterAnimation>().ApplyRagdollForce(((victimCharacter.transform.position - killerCharacter.transform.position).normalized * 10f));
        }
        else
        {
            victimCharacter.GetComponent<CharacterAnimation>().ApplyRagdollForce(knockbackVector);
        }

        

        if (uiViewFeedHUD != null)
        {
            var killerName = killerCharacter.GetComponent<CharacterName>().Nickname;
            var victimName = victimCharacter.GetComponent<CharacterName>().Nickname;
            // An empty weapon id is used when the weapon index lies outside the killer's weapon
            // list.
            var killerWeaponId = killerCharacter.GetComponent<CharacterInventory>().weaponList.Count > attackWeaponIndex ? killerCharacter.GetComponent<CharacterInventory>().weaponList[attackWeaponIndex].WeaponId : "";
            // The team flags require a team other than NONE, so in modes without teams no one
            // counts as a teammate.
            uiViewFeedHUD.AddKillFeed(killerName, victimName, killerWeaponId, attackMethod, mineCharacter == killerCharacter, mineCharacterTeamType != CharacterTeamType.NONE && mineCharacterTeamType == killerCharacterTeamType, mineCharacter == victimCharacter,  mineCharacterTeamType != CharacterTeamType.NONE && mineCharacterTeamType == victimCharacterTeamType);

            // Announcements are shown only for the local player's index-0 character. The victim
            // branch is checked first, so a local self kill shows the death announcement and
            // awards no gold; a local kill grants 10 gold.
            if (victim == PhotonNetwork.player && victimCharacterIndex == 0)
            {
                uiViewFeedHUD.AddAnnounce(killerName, true);
            }
            else if (killer == PhotonNetwork.player && killerCharacterIndex == 0)
            {
                uiViewFeedHUD.AddAnnounce(victimName, false);
                
                IngameController.Instance.IncrementGoldCount(GoldAcquireReasonType.FROM_KILL, 10);
            }
        }
    }

    /// <summary>
    /// Sent only to the killer's owner. Self kills and kills of a teammate on the same non-NONE
    /// team add nothing. Team deathmatch also raises the total kill count, the score and the team's
    /// score.
    /// </summary>
    [PunRPC]
    void RPCAddKillCount(PhotonPlayer killerPlayer, int killerCharacterIndex)
    {
        var killerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(killerPlayer, killerCharacterIndex);
        // This victim's own character, looked up by owner and index.
        var myCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex);

        if (killerCharacter != null && killerCharacter != myCharacter)
        {
            if (myCharacter.GetComponent<CharacterTeam>().Team != CharacterTeamType.NONE && myCharacter.GetComponent<CharacterTeam>().Team == killerCharacter.GetComponent<CharacterTeam>().Team)
            {
                return;
            }

            var characterScore = killerCharacter.GetComponent<CharacterScore>(); 
            characterScore.KillCount += 1;
            
            if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
                characterScore.TotalKillCount += 1;
                characterScore.Score += 1;
                teamController.IncrementScoreForMyTeam((int)killerCharacter.GetComponent<CharacterTeam>().Team);
            }
            
        }
    }

    /// <summary>
    /// Only the owner applies heals, and only while the character is alive. The amount is clamped
    /// to the maximum, and the popup is shown only if the value was not already full and this is
    /// the index-0 character. For example, HP 95/100 healed by 20 becomes 100, and the popup shows
    /// 20 (the requested amount, not the 5 applied).
    /// </summary>
    [PunRPC]
    void RPCAddHP(int healAmount, bool isAdditional)
    {
        if (!photonView.isMine)
        {
            return;
        }
        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }

        if (isAdditional)
        {
            var previousFullState = photonCharacterView.MaxAdditionalHP == photonCharacterView.AdditionalHP;
            photonCharacterView.AdditionalHP = Mathf.Min(photonCharacterView.MaxAdditionalHP, photonCharacterView.AdditionalHP + healAmount);

            if (!previousFullState && photonView.isMine && characterState.characterIndex == 0)
            {
                photonView.RPC(rpcAddHPVisual, PhotonNetwork.player, healAmount);
            }
        }
        else
        {
            var previousFullState = photonCharacterView.MaxHP == photonCharacterView.HP;
            photonCharacterView.HP = Mathf.Min(photonCharacterView.MaxHP, photonCharacterView.HP + healAmount);
            if (!previousFullState && photonView.isMine && characterState.characterIndex == 0)
            {
                photonView.RPC(rpcAddHPVisual, PhotonNetwork.player, healAmount);
            }
        }
    }

    /// <summary>
    /// A negated amount makes the damage popup read as a heal.
    /// </summary>
    [PunRPC]
    void RPCAddHPVisual(int healAmount)
    {
        uiViewFloatingHUD.AddHUDDamage(transform, healAmount * -1, false, false);
    }

    /// <summary>
    /// Runs only on the owner of an alive character. Knockback and the pusher are recorded before
    /// the shield and invincibility checks, so a shielded character can still be pushed off the
    /// level and the pusher gets credit.
    /// </summary>
    [PunRPC]
    void RPCReduceHP(PhotonPlayer attackerPlayer, int attackerCharacterIndex, int attackWeaponIndex, int damage, float criticalChance, float penetrationRatio, Vector3 attackVector, Vector3 knockbackVector, CCType ccToGive, float ccDuration, AttackMethod attackMethod)
    {
        if (!photonView.isMine)
        {
            return;
        }
        if (photonCharacterView.HP <= 0)
        {
            return;
        }
        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }

        if (knockbackVector != Vector3.zero)
        {
            var characterMovement = GetComponent<CharacterMovement>();
            if (characterMovement != null)
            {
                characterMovement.TryGetForce(transform.position, knockbackVector);    
            }
            
            lastPushingCharacterPlayer = attackerPlayer;
            lastPushingCharacterIndex = attackerCharacterIndex;
        }

        if (attackMethod == AttackMethod.SKILL_HOOK)
        {
            lastPushingCharacterPlayer = attackerPlayer;
            lastPushingCharacterIndex = attackerCharacterIndex;
        }

        if (isShielded)
        {
            return;
        }
        if (isInvincible)
        {
            return;
        }

        // No damage is applied if the attacker's character cannot be found.
        var attackerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(attackerPlayer, attackerCharacterIndex);
        if (attackerCharacter == null)
        {
            return;
        }

        // Evade needs a nonzero attack vector, so reflected hits are never dodged. The evade
        // notice goes to the attacker's client if the attacker is an index-0 character; otherwise
        // it goes to this client when the victim is index 0.
        if (isEvade && attackVector != Vector3.zero && Random.Range(0f, 1f) < ResultEvadePossibility)
        {
            if (attackerCharacterIndex == 0)
            {
                photonView.RPC(rpcOnEvade, attackerPlayer);
            }
            else
            {
                if (characterState.characterIndex == 0)
                {
                    photonView.RPC(rpcOnEvade, PhotonNetwork.player);
                }
            }
            return;
        }

        // A nonzero chance is rolled for a critical, which deals 15% more with the fraction
        // dropped; a chance of 1 always succeeds, since the roll never exceeds 1.
        var isCritical = false;

        if (criticalChance != 0f)
        {
            if (Random.Range(0f, 1f) <= criticalChance)
            {
                damage = (int)(damage * 1.15f);
                isCritical = true;
            }
        }

        // A negative dot product means the attack direction points against the facing, so the hit
        // lands on the front. The cut is applied as a truncated whole percent with a floor of 1:
        // power 0.25 keeps 75%, so 40 becomes 30, and 1 stays 1.
        if (isShieldParrying && attackVector != Vector3.zero && attackerCharacter != null)
        {
            if (Vector3.Dot(attackVector, transform.forward) < 0)
            {
                damage = Mathf.Max((((int)((1f - shieldParryingPower) * 100)) * damage) / 100, 1);    
            }
        }

        // Same whole-percent formula for headshots: platePower 0.5 cuts 30 to 15.
        if (isPlate && attackMethod == AttackMethod.DEFAULT_HEADSHOT)
        {
            damage = Mathf.Max((((int)((1f - platePower) * 100)) * damage) / 100, 1);
        }

        // Sums the armor and the HP actually removed by this hit; EMP hits give this total to the
        // attacker as armor.
        var finalArmorChange = 0;

        // Fire, poison and bleed hits are handed entirely to CharacterCC along with their damage;
        // every other hit is applied here.
        if (ccToGive != CCType.CC_DOT_FIRE && ccToGive != CCType.CC_DOT_POISON && ccToGive != CCType.CC_DOT_BLEED)
        {
            bool isHPDamage = false;
            // EMP damage removes armor only and never touches HP.
            if (attackMethod == AttackMethod.SKILL_EMP)
            {
                var beforeAdditionalHp = photonCharacterView.AdditionalHP;
                photonCharacterView.AdditionalHP = Mathf.Max(photonCharacterView.AdditionalHP - damage, 0);
                finalArmorChange += beforeAdditionalHp - photonCharacterView.AdditionalHP;
            }
            else
            {
                // armorAlready is true when armor is empty.
                var armorAlready = photonCharacterView.AdditionalHP == 0;
                if (!armorAlready && penetrationRatio == 0f)
                {
                    // Without penetration, armor absorbs the hit first and the overflow goes to
                    // HP. For example, armor 30 and damage 50 leave armor 0, then 20 is taken from
                    // HP, for a total change of 50. isHPDamage is set only when something
                    // overflows.
                    var remain = damage - photonCharacterView.AdditionalHP;    
                    var beforeAdditionalHp = photonCharacterView.AdditionalHP;
                    photonCharacterView.AdditionalHP = Mathf.Max(photonCharacterView.AdditionalHP - damage, 0);
                    finalArmorChange += beforeAdditionalHp - photonCharacterView.AdditionalHP;
                    
                    if (remain > 0)
                    {
                        var beforeHp = photonCharacterView.HP;    
                        photonCharacterView.HP = Mathf.Max(photonCharacterView.HP - remain, 0);
                        finalArmorChange += beforeHp - photonCharacterView.HP;
                        isHPDamage = true;
                    }
                }
                else if (!armorAlready && penetrationRatio != 0f)
                {
                    // With penetration, the damage is split. Damage 50 at ratio 0.2 sends 10
                    // straight to HP and 40 to armor; with armor 30, the extra 10 also reaches HP.
                    var hpDamage = (int)(damage * penetrationRatio);
                    var armorDamage = damage - hpDamage;
                    
                    var beforeHp = photonCharacterView.HP;    
                    photonCharacterView.HP = Mathf.Max(photonCharacterView.HP - hpDamage, 0);
                    finalArmorChange += beforeHp - photonCharacterView.HP;
                    
                    isHPDamage = true;
                    
                    var remain = armorDamage - photonCharacterView.AdditionalHP;
                    var beforeAdditionalHp = photonCharacterView.AdditionalHP;
                    photonCharacterView.AdditionalHP = Mathf.Max(photonCharacterView.AdditionalHP - armorDamage, 0);
                    finalArmorChange += beforeAdditionalHp - photonCharacterView.AdditionalHP;
                    
                    if (remain > 0)
                    {
                        beforeHp = photonCharacterView.HP;    
                        photonCharacterView.HP = Mathf.Max(photonCharacterView.HP - remain, 0);
                        finalArmorChange += beforeHp - photonCharacterView.HP;
                    }
                }
                else
                {
                    // With no armor left, the whole hit goes to HP.
                    var beforeHp = photonCharacterView.HP;    
                    photonCharacterView.HP = Mathf.Max(photonCharacterView.HP - damage, 0);
                    finalArmorChange += beforeHp - photonCharacterView.HP;
                    isHPDamage = true;
                }
            }

            // The damage popup goes to the attacker's client if the attacker is an index-0
            // character; otherwise it goes to this client when the victim is index 0. The value
            // shown is the damage after critical, parry and plate.
            if (attackerCharacterIndex == 0)
            {
                photonView.RPC(rpcOnReduceHP, attackerPlayer, damage, isCritical, isHPDamage, attackMethod);
            }
            else
            {
                if (characterState.characterIndex == 0)
                {
                    photonView.RPC(rpcOnReduceHP, PhotonNetwork.player, damage, isCritical, isHPDamage, attackMethod);
                }
            }

            // The directional damage indicator is shown only for an index-0 victim, pointing
            // toward the attacker.
            if (characterState.characterIndex == 0 && uIViewFixedHUD != null)
            {
                var attackerCharacterState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(attackerPlayer, attackerCharacterIndex);
                if (attackerCharacterState != null)
                {
                    uIViewFixedHUD.ShowDamageIndicator(damage, attackerCharacterState.transform.transform.gameObject);
                }
            }

            
            // Crowd control other than the damage-over-time types is applied after the damage.
            if (ccToGive != CCType.NONE)
            {
                characterCC.ReceiveCC(ccToGive, ccDuration);
            }
        }
        else
        {
            characterCC.ReceiveCC(ccToGive, ccDuration, criticalChance, damage, attackerPlayer, attackerCharacterIndex, attackWeaponIndex, attackMethod);
        }

        // Death handling. The die count is raised, and the total die count too when
        // PlayerInfoManager's last battle mode is team deathmatch. Outside team deathmatch the
        // killer gets 20 × 1.15^(killer level − victim level) experience, for example about 15.1
        // when the killer is two levels lower. With no attacker player, the death is reported as
        // self-inflicted.
        if (photonCharacterView.HP <= 0)
        {
            var victimScore = CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex).GetComponent<CharacterScore>();
            victimScore.DieCount += 1;
            
            if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
                CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex).GetComponent<CharacterScore>().TotalDieCount += 1;
            }
            
            if (attackerPlayer != null)
            {
                photonView.RPC(rpcLogicOnCharacterDeath, PhotonTargets.All, attackerPlayer, attackerCharacterIndex, photonView.owner, characterState.characterIndex, attackMethod, attackWeaponIndex, knockbackVector);
                photonView.RPC(rpcAddKillCount, attackerPlayer, attackerPlayer, attackerCharacterIndex);
                if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
                {
                    photonView.RPC(rpcAddExp, attackerPlayer, attackerPlayer, attackerCharacterIndex, 20f * Mathf.Pow(1.15f, attackerCharacter.GetComponent<CharacterStat>().Level - characterStat.Level));
                }
            }
            else
            {
                photonView.RPC(rpcLogicOnCharacterDeath, PhotonTargets.All, photonView.owner, characterState.characterIndex, photonView.owner, characterState.characterIndex, attackMethod, attackWeaponIndex, knockbackVector);
                
            }

            // The revenge target is the attacker's character, or null if it is not found. The
            // DYING state makes later calls to this RPC return early.
            characterState.RevengeTarget = CharacterState.GetCharacterWithPlayerAndCharacterIndex(attackerPlayer, attackerCharacterIndex);
            characterState.ChangeState(CharacterStateType.DYING);
        }

        // Reflection also runs on a killing blow and on hits forwarded to CharacterCC, and it uses
        // the modified damage with a floor of 1, for example 40 at ratio 0.25 sends back 10.
        // Reflected and EMP hits are never reflected.
        if (isReflectDamage && attackMethod != AttackMethod.SKILL_REFLECTION && attackMethod != AttackMethod.SKILL_EMP)
        {
            var attacker = CharacterState.GetCharacterWithPlayerAndCharacterIndex(attackerPlayer, attackerCharacterIndex);

            if (attacker != null)
            {
                attacker.GetComponent<CharacterHealth>().ReceiveAttackByReflection(photonView.owner, characterState.characterIndex, attackWeaponIndex, (int)Mathf.Max(damage * ResultReflectionRatio, 1));
            }
        }

        // An EMP hit drains armor: whatever it removed is given to the attacker as armor.
        if (attackMethod == AttackMethod.SKILL_EMP)
        {
            CharacterState.GetCharacterWithPlayerAndCharacterIndex(attackerPlayer, attackerCharacterIndex).GetComponent<CharacterHealth>().ReceiveArmor(finalArmorChange);
        }
    }

    /// <summary>
    /// Shows the evade popup and the block sound, except on the owner's client for its own index-0
    /// character.
    /// </summary>
    [PunRPC]
    void RPCOnEvade()
    {
        if (!photonView.isMine || characterState.characterIndex != 0)
        {
            uiViewFloatingHUD.AddHUDEvade(transform);
            if (blockSound != null)
            {
                blockSound.Play();
            }
        }
    }

    /// <summary>
    /// On other clients, or for characters other than index 0, this shows the popup, the fixed-HUD
    /// hit effect and a sound: an armor sound when HP was untouched, a flesh sound otherwise, each
    /// quieter for DEFAULT_CC. The owner's own index-0 character gets only the popup.
    /// </summary>
    [PunRPC]
    void RPCOnReduceHP(int damage, bool isCritcial, bool isHPDamage, AttackMethod attackMethod)
    {
        if (!photonView.isMine || characterState.characterIndex != 0)
        {
            uiViewFloatingHUD.AddHUDDamage(transform, damage, isCritcial, attackMethod == AttackMethod.DEFAULT_HEADSHOT);
            uIViewFixedHUD.OnHit(attackMethod);

            if (!isHPDamage && armorHitSound != null)
            {
                if (attackMethod == AttackMethod.DEFAULT_CC)
                {
                    armorHitSound.volume = 0.2f;
                }
                else
                {
                    armorHitSound.volume = 0.5f;
                }
                armorHitSound.Play();
            }
            else if (isHPDamage && hitSound != null)
            {
                if (attackMethod == AttackMethod.DEFAULT_CC)
                {
                    hitSound.volume = 0.15f;
                }
                else
                {
                    hitSound.volume = 0.4f;
                }
                hitSound.Play();
            }
        }
        else
        {
            uiViewFloatingHUD.AddHUDDamage(transform, damage, isCritcial, attackMethod == AttackMethod.DEFAULT_HEADSHOT);
        }
    }

    /// <summary>
    /// A fall is an instant death that zeroes HP and armor, with the same owner and alive checks as
    /// RPCReduceHP and no shield check. The recorded pusher gets the kill and a flat 20 experience
    /// with no level scaling; with no pusher, it is a self-inflicted FALL death.
    /// </summary>
    [PunRPC]
    void RPCReduceHPByDeadZone()
    {
        if (!photonView.isMine)
        {
            return;
        }
        if (photonCharacterView.HP <= 0)
        {
            return;
        }
        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }

        photonCharacterView.HP = 0;
        photonCharacterView.AdditionalHP = 0;
        var victimScore = CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex).GetComponent<CharacterScore>();
        victimScore.DieCount += 1;
        if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex).GetComponent<CharacterScore>().TotalDieCount += 1;
        }

        if (lastPushingCharacterPlayer != null && lastPushingCharacterIndex != -1)
        {
            photonView.RPC(rpcLogicOnCharacterDeath, PhotonTargets.All, lastPushingCharacterPlayer, lastPushingCharacterIndex, photonView.owner, characterState.characterIndex, AttackMethod.FALL, 0, Vector3.zero);
            photonView.RPC(rpcAddKillCount, lastPushingCharacterPlayer, lastPushingCharacterPlayer, lastPushingCharacterIndex);
            
            if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
            {
                photonView.RPC(rpcAddExp, lastPushingCharacterPlayer, lastPushingCharacterPlayer, lastPushingCharacterIndex, 20f);
            }
            
        }
        else
        {
            photonView.RPC(rpcLogicOnCharacterDeath, PhotonTargets.All, photonView.owner, characterState.characterIndex, photonView.owner, characterState.characterIndex, AttackMethod.FALL, 0, Vector3.zero);
        }

        // A fall always sets the character itself as its revenge target.
        characterState.RevengeTarget = characterState;
        characterState.ChangeState(CharacterStateType.DYING);
    }

    /// <summary>
    /// Same as the deadzone death but reported as SUICIDE, and no one is credited.
    /// </summary>
    [PunRPC]
    void RPCReduceHPByButton()
    {
        if (!photonView.isMine)
        {
            return;
        }
        if (photonCharacterView.HP <= 0)
        {
            return;
        }
        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }

        photonCharacterView.HP = 0;
        photonCharacterView.AdditionalHP = 0;
        var victimScore = CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex).GetComponent<CharacterScore>();
        victimScore.DieCount += 1;
        if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            CharacterState.GetCharacterWithPlayerAndCharacterIndex(photonView.owner, characterState.characterIndex).GetComponent<CharacterScore>().TotalDieCount += 1;
        }
        photonView.RPC(rpcLogicOnCharacterDeath, PhotonTargets.All, photonView.owner, characterState.characterIndex, photonView.owner, characterState.characterIndex, AttackMethod.SUICIDE, 0, Vector3.zero);

        characterState.RevengeTarget = characterState;
        characterState.ChangeState(CharacterStateType.DYING);
    }

    /// <summary>
    /// Experience goes to the killer's CharacterExp only if that character can still be found.
    /// </summary>
    [PunRPC]
    void RPCAddExp(PhotonPlayer killerPlayer, int killerCharacterIndex, float expAmount)
    {
        var killerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterIndex(killerPlayer, killerCharacterIndex);

        if (killerCharacter != null)
        {
            killerCharacter.GetComponent<CharacterExp>().TryAddExp(expAmount);
        }
    }

    /// <summary>
    /// Turning the barrier on only activates it. Turning it off first calls DestroyImmediate on
    /// every DespawnIn component under the barrier, then hides the barrier.
    /// </summary>
    [PunRPC]
    void RPCOnOffBarrier(bool isOn)
    {
        if (isOn)
        {
            barrier.gameObject.SetActive(true);
        }
        else
        {
            var remainingDoEffects = barrier.gameObject.GetComponentsInChildren<QuickPool.DespawnIn>();
            foreach (var remainingDoEffect in remainingDoEffects)
            {
                remainingDoEffect.DestroyImmediate();
            }
            barrier.gameObject.SetActive(false);
        }
    }
}

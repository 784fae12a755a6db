/*
 * Tracks a networked turret's health, which is stored in a PhotonCharacterView, and keeps a static
 * list of live turrets. Hits and heals both enter through ReceiveAttack, which sends an RPC to the
 * turret's owner. Only the owner changes HP, and it then sends visual RPCs for the floating
 * numbers. A hit from the turret's own owner character counts as healing. At zero HP the owner
 * destroys the turret over the network. OnDestroy unregisters it and spawns a pooled death effect
 * unless the app is quitting or disconnected.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class TurretHealth : Photon.PunBehaviour {
    /// <summary>
    /// Shared by every instance. Awake adds to it, OnDestroy removes from it, and
    /// ClearCachedTurretHealths empties it.
    /// </summary>
    static List<TurretHealth> cachedTurretHealths = new List<TurretHealth>();
    public static List<TurretHealth> TurretHealthList => cachedTurretHealths;

    static string rpcAddTurretHP = "RPCAddTurretHP";
    static string rpcAddTurretHPVisual = "RPCAddTurretHPVisual";
    static string rpcReduceTurretHP = "RPCReduceTurretHP";
    static string rpcReduceTurretHPVisual = "RPCReduceTurretHPVisual";

    private PhotonPlayer ownerPlayer;
    private int ownerCharacterIndex;

    [SerializeField] [ReadOnly] private CharacterState ownerState;
    [SerializeField] [ReadOnly] private CharacterHealth ownerHealth;
    [SerializeField] [ReadOnly] private CharacterTeam ownerTeam;

    [SerializeField] protected Transform dieEffectPrefab;

    bool isDestroying;

    UIViewFloatingHUD uiViewFloatingHUD;
    UIViewFixedHUD uIViewFixedHUD;

    PhotonCharacterView photonCharacterView;

    public PhotonPlayer OwnerPlayer => ownerPlayer;
    public int OwnerCharacterIndex => ownerCharacterIndex;
    public CharacterState OwnerState => ownerState;
    public CharacterHealth OwnerHealth => ownerHealth;
    public CharacterTeam OwnerTeam => ownerTeam;
    public bool IsDestroying => isDestroying;

    public int Hp => photonCharacterView.HP;

    public int MaxHP {
        get => photonCharacterView.MaxHP;
        set => photonCharacterView.MaxHP = value;
    }

    /// <summary>
    /// Current over maximum HP, for example 30 / 120 = 0.25. Returns 0 while disconnected.
    /// </summary>
    public float LeftHPRatio {
        get {
            if (PhotonNetwork.connected) {
                return (float) photonCharacterView.HP / photonCharacterView.MaxHP;
            }
            else {
                return 0f;
            }
        }
    }

    void Awake() {
        // Registration happens in Awake, before OnPhotonInstantiate sets the owner fields.
        cachedTurretHealths.Add(this);

        uIViewFixedHUD = UIViewFixedHUD.Instance;
        uiViewFloatingHUD = UIViewFloatingHUD.Instance;

        photonCharacterView = GetComponent<PhotonCharacterView>();
    }

    void OnDestroy() {
        if (uiViewFloatingHUD != null) {
            uiViewFloatingHUD.RemoveHUDTurretHealth(this);
        }

        if (cachedTurretHealths.Contains(this))
            cachedTurretHealths.Remove(this);

        // prevent creating effect only for scene changing
        if (PhotonHandler.AppQuits)
            return;

        // prevent creating effect only for disconnection.
        if (!PhotonNetwork.connected)
            return;

        QuickPool.PoolsManager.Spawn(dieEffectPrefab.gameObject, transform.position, Quaternion.identity);
    }

    public static void ClearCachedTurretHealths() {
        cachedTurretHealths.Clear();
    }

    public void ReceiveAttack(PhotonPlayer attackerPlayer, int attackerCharacterIndex, int attackWeaponIndex,
                              int damage, float criticalChance, AttackMethod attackMethod) {
        // The attacker is compared with the turret's own owner player and character, and in that
        // case the damage value is used as a heal amount.
        if (photonView.owner == attackerPlayer && ownerState.characterIndex == attackerCharacterIndex) {
            // Attack healing skill
            photonView.RPC(rpcAddTurretHP, photonView.owner, damage);

            return;
        }

        // The attack data is forwarded to the turret owner's client, which alone applies damage.
        photonView.RPC(rpcReduceTurretHP, photonView.owner, attackerPlayer, attackerCharacterIndex,
                       attackWeaponIndex, damage, criticalChance, attackMethod);
    }

    [PunRPC]
    void RPCAddTurretHP(int healAmount) {
        if (!photonView.isMine)
            return;

        if (ownerState.CurrentState != CharacterStateType.ALIVE)
            return;

        // Read before the clamp, so a heal on a full turret shows no number. For example, a heal
        // of 20 at 95 of 100 HP sets HP to 100 but still shows 20.
        var wasMaxHP = photonCharacterView.MaxHP == photonCharacterView.HP;

        photonCharacterView.HP = Mathf.Min(photonCharacterView.MaxHP, photonCharacterView.HP + healAmount);

        // To over heal, not show effect
        if (!wasMaxHP && photonView.isMine && ownerState.characterIndex == 0) {
            photonView.RPC(rpcAddTurretHPVisual, PhotonNetwork.player, healAmount);
        }
    }

    [PunRPC]
    void RPCReduceTurretHP(PhotonPlayer attackerPlayer, int attackerCharacterIndex, int attackWeaponIndex,
                           int damage, float criticalChance, AttackMethod attackMethod) {
        if (!photonView.isMine)
            return;

        // Hits after death, or on a dead owner, are ignored.
        if (photonCharacterView.HP <= 0 || ownerState.CurrentState != CharacterStateType.ALIVE)
            return;

        var isCritical = false;

        // A zero chance skips the roll. A critical hit multiplies damage by 1.5 and truncates, so
        // 15 becomes 22.
        if (criticalChance != 0f && Random.Range(0f, 1f) <= criticalChance) {
            damage = (int) (damage * 1.5f);
            isCritical = true;
        }

        // HP is floored at zero.
        photonCharacterView.HP = Mathf.Max(photonCharacterView.HP - damage, 0);

        // The damage number goes only to attackers with character index 0, and it includes any
        // critical bonus.
        if (attackerCharacterIndex == 0) {
            photonView.RPC(rpcReduceTurretHPVisual, attackerPlayer, damage, isCritical);
        }

        if (photonCharacterView.HP <= 0) {
            Die();
        }
    }

    [PunRPC]
    void RPCAddTurretHPVisual(int healAmount) {
        // The amount is negated so the HUD shows it as a heal.
        uiViewFloatingHUD.AddHUDDamage(transform, healAmount * -1, false, false);
    }

    [PunRPC]
    void RPCReduceTurretHPVisual(int damage, bool isCritical) {
        // The client that received this RPC shows normal damage and a hit cue. The turret owner's
        // own index-0 client shows the value negated instead.
        if (!photonView.isMine || ownerState.characterIndex != 0) {
            uiViewFloatingHUD.AddHUDDamage(transform, damage, false, false);
            uIViewFixedHUD.OnHit(AttackMethod.DEFAULT);
        }
        else if (photonView.isMine && ownerState.characterIndex == 0) {
            // Attack healing skill
            uiViewFloatingHUD.AddHUDDamage(transform, damage * -1, false, false);
        }
    }

    // only called by owner
    // set others, only leave most recent one.

    public void CheckCount(int characterIndex, int allowedCount) {
        // Works the same way as Trap.CheckCount, keeping at most allowedCount - 1 other turrets
        // from the same owner player and character.
        var targets = new List<TurretHealth>();

        foreach (GameObject target in PhotonNetwork.SendMonoMessageTargets) {
            if (target.gameObject == null)
                continue;

            if (target.GetComponent<TurretHealth>() != null)
                targets.Add(target.GetComponent<TurretHealth>());
        }

        var currentCount = 0;
        foreach (var n in targets.OrderByDescending(n => n.photonView.viewID)) {
            if (n == this)
                continue;

            if (n.OwnerPlayer == ownerPlayer
                && n.OwnerCharacterIndex == ownerCharacterIndex) {
                currentCount += 1;
                if (currentCount >= allowedCount) {
                    n.Die();
                }
            }
        }
    }

    /// <summary>
    /// The flag keeps a second call from destroying the object again.
    /// </summary>
    public void Die() {
        if (isDestroying)
            return;

        isDestroying = true;

        PhotonNetwork.Destroy(gameObject);
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info) {
        ownerPlayer = photonView.owner;
        ownerCharacterIndex = (int) photonView.instantiationData[0];
        ownerState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(ownerPlayer, ownerCharacterIndex);
        ownerTeam = ownerState.GetComponent<CharacterTeam>();
        ownerHealth = ownerState.GetComponent<CharacterHealth>();

        // instantiationData[0] is the owner's character index and [1] the maximum HP. Every client
        // sets MaxHP, but only the owner sets the starting HP.
        photonCharacterView.MaxHP = (int) photonView.instantiationData[1];

        if (photonView.isMine) {
            photonCharacterView.HP = photonCharacterView.MaxHP;
        }

        if (uiViewFloatingHUD != null) {
            uiViewFloatingHUD.AddHUDTurretHealth(this);
        }
    }
}

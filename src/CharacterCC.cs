/*
 * Tracks timed crowd-control effects for a networked character in seven parallel slots indexed by
 * CCType value, and shows their visual effects on all clients. Only the owner accepts effects and
 * runs the 0.2-second tick loop. Each tick counts down every active slot, deals damage over time
 * for fire, bleed and poison through CharacterHealth, and sends an RPC to switch a slot's visual
 * off when it expires. ReceiveCC records the latest attacker, so tick damage is credited to them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using ExitGames.Client.Photon;
using Facebook.Unity;

public class CharacterCC : Photon.PunBehaviour
{
    private string rpcCCVisual = "RPCCCVisual";


    /// <summary>
    /// Slots are indexed by the integer value of CCType and hold the enabled flag, remaining
    /// seconds and per-tick damage.
    /// </summary>
    private bool[] ccEnabledArray = new bool[7];
    private float[] ccLeftTimeArray = new float[7];
    private float[] ccPowerArray = new float[7];

    /// <summary>
    /// Attacker details from the most recent ReceiveCC that had a non-null attacker, shared by all
    /// damage-over-time slots.
    /// </summary>
    private PhotonPlayer recentAttackerPlayer;
    private int recentAttackerIndex;
    private int recentAttackerWeaponIndex;
    private float recentAttackerWeaponCriticalChance;
    private AttackMethod recentAttackMethod;

    [SerializeField]
    private Transform faintEffect;
    [SerializeField]
    private Transform iceEffect;
    [SerializeField]
    private Transform fireEffect;
    [SerializeField]
    private Transform poisonEffect;


    private CharacterHealth characterHealth;

    public bool IsCCEnabled(CCType value)
    {
        return this.ccEnabledArray[(int)value];
    }
    private void Awake()
    {
        this.characterHealth = base.GetComponent<CharacterHealth>();

        for (int i = 0; i < 7; ++i)
        {
            this.ccEnabledArray[i] = false;
            this.ccLeftTimeArray[i] = 0f;
            this.ccPowerArray[i] = 0f;
        }
    }
    private void Start()
    {
        if (!this.photonView.isMine)
        {
            return;
        }
        // Only the owner ticks effects; other clients just show visuals through the RPC.
        base.StartCoroutine(this.ApplyCCsCoroutine());
    }
    private IEnumerator ApplyCCsCoroutine()
    {
        while (true)
        {
            this.ApplyCCs();
            // This wait matches the 0.2 subtracted from each slot per tick in ApplyCCs.
            yield return new WaitForSeconds(0.2f);
        }
    }
    private void ApplyCCs()
    {
        for (int i = 0; i < 7; ++i)
        {
            bool before = this.ccEnabledArray[i];

            if (this.ccEnabledArray[i])
            {
                // The countdown uses the fixed tick length, not measured time.
                this.ccLeftTimeArray[i] -= 0.2f;

                if (this.ccLeftTimeArray[i] <= 0f)
                {
                    this.ccEnabledArray[i] = false;
                    this.ccLeftTimeArray[i] = 0f;
                }
                else
                {
                    // Apply Damage Over Time

                    if (i == (int)CCType.CC_DOT_FIRE || i == (int)CCType.CC_DOT_BLEED || i == (int)CCType.CC_DOT_POISON)
                    {
                        // Tick damage is the truncated per-tick power, with no further CC; the
                        // attack method is carried over only for poison zones.
                        if (this.recentAttackMethod == AttackMethod.SKILL_POISON_ZONE)
                        {
                            this.characterHealth.ReceiveAttack(this.recentAttackerPlayer, this.recentAttackerIndex, this.recentAttackerWeaponIndex, (int)this.ccPowerArray[i], this.recentAttackerWeaponCriticalChance, 0f, Vector3.zero, Vector3.zero, CCType.NONE, 0f, AttackMethod.SKILL_POISON_ZONE);
                        }
                        else
                        {
                            this.characterHealth.ReceiveAttack(this.recentAttackerPlayer, this.recentAttackerIndex, this.recentAttackerWeaponIndex, (int)this.ccPowerArray[i], this.recentAttackerWeaponCriticalChance, 0f, Vector3.zero, Vector3.zero, CCType.NONE, 0f, AttackMethod.DEFAULT_CC);
                        }
                    }

                }

                // The visual-off RPC is sent only on the tick where a slot expires.
                if (before == true && this.ccEnabledArray[i] == false)
                {
                    this.photonView.RPC(this.rpcCCVisual, PhotonTargets.All, new object[] { i, false });
                }
            }
        }
    }
    public void ClearCCs()
    {
        if (!this.photonView.isMine)
        {
            return;
        }
        for (int i = 0; i < 7; ++i)
        {
            if (this.ccEnabledArray[i])
            {
                this.photonView.RPC(this.rpcCCVisual, PhotonTargets.All, new object[] { i, false });
            }
            this.ccEnabledArray[i] = false;
            this.ccLeftTimeArray[i] = 0f;
            this.ccPowerArray[i] = 0f;
        }
        // Effects that were on send their "off" visual RPC above, before the reset; ApplyCCs
        // then runs on the cleared state.
        this.ApplyCCs();
    }
    public void ReceiveCC(CCType ccType, float duration, float criticalChance = 0f, float power = 0f, PhotonPlayer attackerPlayer = null, int attackerIndex = 0, int attackWeaponIndex = 0, AttackMethod attackMethod = AttackMethod.DEFAULT)
    {
        if (!this.photonView.isMine)
        {
            return;
        }
        int intValue = (int)ccType;

        this.ccEnabledArray[intValue] = true;

        // Overlapping applications keep the longer remaining time and, below, the stronger power,
        // rather than stacking.
        this.ccLeftTimeArray[intValue] = Mathf.Max(this.ccLeftTimeArray[intValue], duration);

        if (attackerPlayer != null)
        {
            // Per-tick power spreads the total over the 0.2-second ticks in the duration: power
            // 100 over 2 seconds gives 100 / 2 / 5 = 10 per tick. Without an attacker, the slot
            // still runs on its previous power and the stored attacker details stay unchanged.
            this.ccPowerArray[intValue] = Mathf.Max(this.ccPowerArray[intValue], power / duration / 5f);

            this.recentAttackerPlayer = attackerPlayer;
            this.recentAttackerIndex = attackerIndex;
            this.recentAttackerWeaponIndex = attackWeaponIndex;
            this.recentAttackMethod = attackMethod;
            this.recentAttackerWeaponCriticalChance = criticalChance;
        }

        // The visual-on RPC is sent on every application, even when the slot is already active.
        this.photonView.RPC(this.rpcCCVisual, PhotonTargets.All, new object[] { intValue, true });
    }
    [PunRPC]
    private void RPCCCVisual(int typeToShow, bool isOn)
    {
        // Only faint and the three damage-over-time types have an effect object here; other types
        // change nothing.
        switch ((CCType)typeToShow)
        {
            case CCType.CC_FAINT:
                this.faintEffect.gameObject.SetActive(isOn);
                break;
            case CCType.CC_DOT_FIRE:
                this.fireEffect.gameObject.SetActive(isOn);
                break;
            case CCType.CC_DOT_BLEED:
                this.iceEffect.gameObject.SetActive(isOn);
                break;
            case CCType.CC_DOT_POISON:
                this.poisonEffect.gameObject.SetActive(isOn);
                break;
            default:
                break;
        }
    }
}

/*
 * A pickup placed by BeadZone that rewards the local character on contact. OnTriggerEnter checks
 * for the Character layer and applies a heal, armor, experience, buff, gold or debris reward
 * according to BeadType. It then spawns a pooled effect and hands itself back to ParentZone to be
 * despawned. DieAfter gives a bead a timed lifetime through the same RemoveBead path, and a debris
 * bead needs SetVisualForLargeDebris before pickup so its reward has an id.
 */
using System.Collections;
using System.Collections.Generic;
using QuickPool;
using UnityEngine;

public class Bead : MonoBehaviour
{
    private int index; // only for large
    [SerializeField]
    private bool isLargeBead;
    [SerializeField]
    private BeadType beadType;
    /// <summary>
    /// Filled in Awake with the Character layer index; triggers from any other layer are ignored.
    /// </summary>
    private int layerToUse = 0;
    [SerializeField]
    private GameObject effectToUse;
    [SerializeField]
    private List<GameObject> effectList;
    [SerializeField]
    private List<GameObject> pillarEffectList;
    [SerializeField]
    private SkinApplier SkinApplier;
    /// <summary>
    /// Assigned by BeadZone on spawn; while null, neither the timer nor a pickup removes the bead.
    /// </summary>
    public BeadZone ParentZone;
    /// <summary>
    /// Item id stored by SetVisualForLargeDebris and passed to IncrementDebrisCount on pickup.
    /// </summary>
    private string rewardId;
    private IngameController ingameController;

    /// <summary>
    /// Set by BeadZone to the large spawn point this bead occupies; RemoveBead uses it to free that
    /// point.
    /// </summary>
    public int Index
    {
        get
        {
            return index;
        }

        set
        {
            index = value;
        }
    }

    public bool IsLargeBead
    {
        get
        {
            return isLargeBead;
        }
    }

    public BeadType BeadType
    {
        get
        {
            return beadType;
        }
    }

    private void Awake()
    {
        this.ingameController = IngameController.Instance;
        this.layerToUse = LayerMask.NameToLayer("Character");
    }
    
    /// <summary>
    /// Applies the skin for the chosen item and turns on the second pillar effect, so
    /// pillarEffectList needs at least two entries.
    /// </summary>
    public void SetVisualForLargeDebris(string itemId)
    {
        this.rewardId = itemId;
        this.SkinApplier.ApplySkin(itemId, false);
        this.pillarEffectList[1].SetActive(true);
    }

    public void DieAfter(float life)
    {
        StartCoroutine(this.DieAfterCoroutine(life));
    }

    /// <summary>
    /// Waits the given seconds, then returns the bead to its zone, which despawns it and lowers the
    /// zone's counts.
    /// </summary>
    IEnumerator DieAfterCoroutine(float life)
    {
        yield return new WaitForSeconds(life);
        if (ParentZone != null)
        {
            ParentZone.RemoveBead(this);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == this.layerToUse)
        {
            // Only the owning client applies the reward, but the effect and removal below run on
            // every client that sees the contact.
            if (other.gameObject.GetComponent<PhotonView>().isMine)
            {
                if (other.gameObject.GetComponent<CharacterHealth>() == null)
                {
                    // On the owning client, a character without CharacterHealth returns here, so
                    // that client neither rewards nor removes the bead.
                    return;
                }
                if (this.BeadType == BeadType.HP)
                {
                    other.gameObject.GetComponent<CharacterHealth>().ReceiveHeal(10, true);
                }
                else if (this.BeadType == BeadType.ARMOR)
                {
                    other.gameObject.GetComponent<CharacterHealth>().ReceiveArmor(10, true);
                }
                else if (this.BeadType == BeadType.EXP)
                {
                    other.gameObject.GetComponent<CharacterExp>().TryAddExp(1f);
                }
                else if (this.BeadType == BeadType.LARGE_ARMOR)
                {
                    other.gameObject.GetComponent<CharacterHealth>().BuffMaxAdditionalHP(0);
                }
                else if (this.BeadType == BeadType.LARGE_DEBRIS)
                {
                    // Debris and gold are credited only when the collector's characterIndex is 0.
                    if (other.gameObject.GetComponent<CharacterState>().characterIndex == 0)
                    {
                        this.ingameController.IncrementDebrisCount(this.rewardId, 1);
                    }
                }
                else if (this.BeadType == BeadType.LARGE_HP)
                {
                    other.gameObject.GetComponent<CharacterHealth>().BuffMaxHP(0);
                }
                else if (this.BeadType == BeadType.LARGE_EXP)
                {
                    other.gameObject.GetComponent<CharacterExp>().TryAddExp(20f);
                }
                else if (this.BeadType == BeadType.LARGE_GOLD)
                {
                    if (other.gameObject.GetComponent<CharacterState>().characterIndex == 0)
                    {
                        this.ingameController.IncrementGoldCount(GoldAcquireReasonType.FROM_BEAD, 30);
                    }
                }
            }

            // Large debris beads always show the second entry of effectList, replacing the
            // serialized effectToUse.
            if (beadType == BeadType.LARGE_DEBRIS)
            {
                effectToUse = effectList[1];
            }

            if (effectToUse != null)
            {
                PoolsManager.Spawn(effectToUse, transform.position, Quaternion.identity);
            }

            if (ParentZone != null)
            {
                ParentZone.RemoveBead(this);
            }

            // Stops any pending DieAfter timer so the bead is not handed to RemoveBead a second
            // time after despawning.
            StopAllCoroutines();
        }
    }
}

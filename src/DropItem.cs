/*
 * A timed pickup taken from the QuickPool pools. Reset loads the item list, picks the gold or skin
 * visual from its first entry and starts a 15 second timer that returns the object to the pool.
 * When a Character-layer collider enters, the client that owns that character credits the items.
 * Every client that sees the contact despawns the drop, spawns the pickup effect if one is set and
 * stops the timer.
 */
using QuickPool;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropItem : MonoBehaviour
{
	private void Awake()
	{
		this.ingameController = IngameController.Instance;
		this.layerToUse = LayerMask.NameToLayer("Character");
	}

    /// <summary>
    /// The list must hold at least one entry, since index 0 chooses the visual: a first entry of
    /// "gold" shows the gold model, and anything else is passed to the skin applier as a skin id.
    /// </summary>
    public void Reset(List<string> items)
    {
        this.itemsToGive = items;
        if (this.itemsToGive[0] == "gold")
        {
            this.skinApplier.gameObject.SetActive(false);
            this.goldVisual.gameObject.SetActive(true);
            this.pillarEffectList[0].SetActive(false);
            this.pillarEffectList[1].SetActive(true);
        }
        else
        {
            this.skinApplier.gameObject.SetActive(true);
            this.goldVisual.gameObject.SetActive(false);
            this.pillarEffectList[0].SetActive(false);
            this.pillarEffectList[1].SetActive(true);
            this.skinApplier.ApplySkin(this.itemsToGive[0], false);
        }
        base.StartCoroutine(this.RemoveAfterCoroutine());
    }

    public IEnumerator RemoveAfterCoroutine()
    {
        // Counts scaled frame time up to 15 seconds; yielding -1 just waits one frame.
        for (float passed = 0f, duration = 15f; passed < duration; passed += Time.deltaTime)
        {
            yield return -1;
        }
        PoolsManager.Despawn(base.gameObject);
        yield break;
    }

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == this.layerToUse)
		{
			if (other.gameObject.GetComponent<PhotonView>().isMine)
			{
				CharacterState otherState = other.GetComponent<CharacterState>();
				if (otherState == null)
				{
					return;
				}
				// Each entry is credited separately, and only when the touching character has
				// index 0. For example, ["gold", "a"] gives 30 gold and one debris of "a".
				for (int i = 0; i < this.itemsToGive.Count; i++)
				{
					if (otherState.characterIndex == 0)
					{
						if (this.itemsToGive[i] != "gold")
						{
							this.ingameController.IncrementDebrisCount(this.itemsToGive[i], 1);
							this.effectToUse = this.effectList[1];
						}
						else
						{
							this.ingameController.IncrementGoldCount(GoldAcquireReasonType.FROM_BEAD, 30);
						}
					}
				}
			}
			// Despawn happens even when the character is not locally owned, so each client removes
			// its own copy on contact. Stopping coroutines cancels the pending 15 second timer.
			PoolsManager.Despawn(base.gameObject);
			if (this.effectToUse != null)
			{
				PoolsManager.Spawn(this.effectToUse, base.transform.position, Quaternion.identity);
			}
			base.StopAllCoroutines();
		}
	}

	public List<string> itemsToGive;

	[SerializeField]
	public SkinApplier skinApplier;

	[SerializeField]
	private Transform goldVisual;

	[SerializeField]
	private GameObject effectToUse;

	[SerializeField]
	private List<GameObject> effectList;

	[SerializeField]
	private List<GameObject> pillarEffectList;

	private int layerToUse;

	private IngameController ingameController;
}

/*
 * A networked poison area owned by one player's character, which is read from instantiation data.
 * Enemies that enter are poisoned, while the owner standing inside is healed in small steps. Its
 * life ends after 30 seconds, when the owner's character stops being ALIVE, or when CheckCount
 * trims surplus zones. Each of these paths goes through Die, which destroys the zone over the
 * network once. Timers and death checks run only on the owning client.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoisonZone : Photon.PunBehaviour
{
	public bool IsDestroying
	{
		get { return this.isDestroying; }
	}

	public PhotonPlayer OwnerPlayer
	{
		get { return this.ownerPlayer; }
	}

	public int OwnerCharacterIndex
	{
		get { return this.ownerCharacterIndex; }
	}

	public CharacterState OwnerState
	{
		get { return this.ownerState; }
	}

	public CharacterTeam OwnerTeam
	{
		get { return this.ownerTeam; }
	}

	private void Awake()
	{
		this.interactingLayer = LayerMask.NameToLayer(this.interactingLayerName);
	}

	/// <summary>
	/// buffPassed only advances here, on the owning client, and stops growing once it reaches 1
	/// second. On other clients it stays at 0, so OnTriggerStay never heals there.
	/// </summary>
	private void Update()
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (this.isDestroying)
		{
			return;
		}
		if (this.ownerState.CurrentState != CharacterStateType.ALIVE)
		{
			this.Die();
		}
		if (this.buffPassed < 1f)
		{
			this.buffPassed += Time.deltaTime;
		}
	}

	private void OnTriggerStay(Collider other)
	{
		// Limits healing to at most once per 0.2 seconds, since buffPassed is reset to 0 after
		// each heal.
		if (this.buffPassed < 0.2f)
		{
			return;
		}
		if (other.gameObject.layer != this.interactingLayer)
		{
			return;
		}
		if (other.gameObject == null)
		{
			return;
		}
		CharacterState otherState = other.transform.GetComponent<CharacterState>();
		CharacterHealth otherHealth = other.transform.GetComponent<CharacterHealth>();
		PhotonView otherView = other.transform.GetComponent<PhotonView>();
		if (otherView == null)
		{
			return;
		}
		if (otherState == null)
		{
			return;
		}
		// Heals only the owner's own character, on the client that controls it. Damage 45 gives 45
		// / 15 = 3 health per tick, truncated to an integer.
		if (otherView.owner == this.ownerPlayer && otherState.characterIndex == this.ownerCharacterIndex && otherView.isMine)
		{
			otherHealth.ReceiveHeal((int)(this.damageToGive / 15f), false);
			this.buffPassed = 0f;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer != this.interactingLayer)
		{
			return;
		}
		if (other.gameObject == null)
		{
			return;
		}
		CharacterState otherState = other.transform.GetComponent<CharacterState>();
		CharacterTeam otherTeam = other.transform.GetComponent<CharacterTeam>();
		CharacterHealth otherHealth = other.transform.GetComponent<CharacterHealth>();
		PhotonView otherView = other.transform.GetComponent<PhotonView>();
		if (otherView == null)
		{
			return;
		}
		if (otherState == null)
		{
			return;
		}
		// Same-team characters are skipped unless the owner has no team (NONE).
		if (this.ownerTeam.Team != CharacterTeamType.NONE && this.ownerTeam.Team == otherTeam.Team)
		{
			return;
		}
		// Any character other than the owner is hit, but only by the client that owns the victim,
		// so the attack is applied once; it carries a 3 second poison effect.
		if (otherView.owner != this.ownerPlayer || otherState.characterIndex != this.ownerCharacterIndex)
		{
			if (otherView.isMine)
			{
				otherHealth.ReceiveAttack(this.ownerPlayer, this.ownerCharacterIndex, 0, this.damageToGive, 0f, 0f, Vector3.zero, Vector3.zero, CCType.CC_DOT_POISON, 3f, AttackMethod.SKILL_POISON_ZONE);
			}
		}
	}

	/// <summary>
	/// Keeps this zone plus allowedCount - 1 other zones of the same owner and character. The
	/// others are ranked by descending view ID, and from the allowedCount-th onward they die. With
	/// allowedCount 3 and others with IDs 9, 7, 5 and 2, zones 5 and 2 are destroyed.
	/// </summary>
	public void CheckCount(int characterIndex, int allowedCount)
	{
		List<PoisonZone> zones = new List<PoisonZone>();
		// Zones are found among the objects registered to receive Photon mono messages.
		foreach (GameObject target in PhotonNetwork.SendMonoMessageTargets)
		{
			if (!(target.gameObject == null))
			{
				if (target.GetComponent<PoisonZone>() != null)
				{
					zones.Add(target.GetComponent<PoisonZone>());
				}
			}
		}
		int ownZoneCount = 0;
		foreach (PoisonZone poisonZone in zones.OrderByDescending((PoisonZone n) => n.photonView.viewID))
		{
			if (!(poisonZone == this))
			{
				if (poisonZone.OwnerPlayer == this.ownerPlayer && poisonZone.OwnerCharacterIndex == this.ownerCharacterIndex)
				{
					ownZoneCount++;
					if (ownZoneCount >= allowedCount)
					{
						poisonZone.Die();
					}
				}
			}
		}
	}

	private IEnumerator DieAfterCoroutine(float after)
	{
		yield return new WaitForSeconds(after);
		this.Die();
		yield break;
	}

	public void Die()
	{
		// The flag makes repeat calls from Update, CheckCount and the timer harmless, and lets
		// Update stop early.
		if (this.isDestroying)
		{
			return;
		}
		this.isDestroying = true;
		PhotonNetwork.Destroy(base.gameObject);
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		this.ownerPlayer = base.photonView.owner;
		// Instantiation data must carry a boxed int character index at 0 and a boxed int damage at
		// 1. The owner's CharacterState and team are looked up from these values.
		this.ownerCharacterIndex = (int)base.photonView.instantiationData[0];
		this.ownerState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(this.ownerPlayer, this.ownerCharacterIndex);
		this.ownerTeam = this.ownerState.GetComponent<CharacterTeam>();
		this.damageToGive = (int)base.photonView.instantiationData[1];
		if (base.photonView.isMine)
		{
			// Started by name, so the string must match the DieAfterCoroutine method; only the
			// owner destroys the zone.
			base.StartCoroutine(PoisonZone.dieAfterCoroutineText, 30f);
		}
	}

	[ReadOnly]
	[SerializeField]
	private int damageToGive;

	private bool isDestroying;

	private float buffPassed;

	private int interactingLayer;

	protected string interactingLayerName = "Character";

	private PhotonPlayer ownerPlayer;

	private int ownerCharacterIndex;

	[ReadOnly]
	[SerializeField]
	private CharacterState ownerState;

	[ReadOnly]
	[SerializeField]
	private CharacterTeam ownerTeam;

	private static string dieAfterCoroutineText = "DieAfterCoroutine";
}

/*
 * Drives a networked character's body and reports whether it is standing on ground. Local input,
 * nav-agent steering, jumps, jetpack bursts, dashes, rolls and traps all pass through owner-only
 * checks and then set the Rigidbody's velocity, position or kinematic state; for AI characters
 * (characterIndex != 0) the Rigidbody is kinematic while the nav agent steers and becomes dynamic
 * while it is airborne. FixedUpdate runs the ground check each step, and a change from airborne to
 * grounded triggers the landing handling. Jump, jetpack and stealth go out as RPCs to every client
 * so that animation and effects play everywhere, but only the owner applies physics.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
	/// <summary>
	/// RPC and coroutine names are passed as strings, so each must match its method name exactly.
	/// </summary>
	private static string rpcReceiveMovementCommand = "RPCReceiveMovementCommand";
	private static string rpcTurnOnOffStealth = "RPCTurnOnOffStealth";
	private static string rpcJump = "RPCJump";
	private static string rpcJetpack = "RPCJetpack";
	private static string trappedForCoroutineText = "TrappedForCoroutine";
	private static string jumpPackEffectCoroutineText = "JumpPackEffectCoroutine";
	private static string jumpText = "Jump";
	private static string landText = "Land";

	[Sirenix.OdinInspector.TitleAttribute("Common values")]
	[SerializeField]
	private float moveSpeedMultiplier = 1f;

	[SerializeField]
	private float groundCheckDistance = 0.1f;

	/// <summary>
	/// Percent-based speed buffs add to this ratio; DeBuffSpeed never lets it fall below 1.
	/// </summary>
	[Sirenix.OdinInspector.TitleAttribute("CCs && Buffs & Perks")]
	[Sirenix.OdinInspector.ReadOnlyAttribute]
	[SerializeField]
	private float movementSpeedBuffRatio = 1f;

	[Sirenix.OdinInspector.ReadOnlyAttribute]
	[SerializeField]
	private float jumpSpeedBuffRatio = 1f;

	[SerializeField]
	private bool isOnGround;
	/// <summary>
	/// Starts true so the first grounded step does not count as a landing.
	/// </summary>
	private bool previousIsOnGround = true;
	/// <summary>
	/// Set by a force given with controllable=true; it lets MoveByControl steer while falling, and
	/// the next landing clears it.
	/// </summary>
	private bool gotForceControllable;
	private Vector3 groundNormal;
	private int layerMask;
	private Vector3 controlDirection;

	[Sirenix.OdinInspector.ReadOnlyAttribute]
	[SerializeField]
	private bool isTrapped;

	[Sirenix.OdinInspector.ReadOnlyAttribute]
	[SerializeField]
	private bool isInStealth;
	/// <summary>
	/// Lets only the first jetpack burst after leaving the ground be steerable; CheckGroundStatus
	/// clears it on ground contact.
	/// </summary>
	private bool isInAirByJetpack;

	[Sirenix.OdinInspector.TitleAttribute("Jumpack Effects")]
	[SerializeField]
	private Transform jumpackEffect;

	[Sirenix.OdinInspector.TitleAttribute("Sounds")]
	[SerializeField]
	private AudioSource jumpSound;
	[SerializeField]
	private AudioSource powerJumpSound;
	[SerializeField]
	private AudioSource landSound;

	private Rigidbody rigidbodyToUse;
	private CapsuleCollider colliderToUse;
	private CharacterAnimation characterAnimation;
	private CharacterAI characterAI;
	private CharacterSkin characterSkin;
	private CharacterState characterState;
	private CharacterCC characterCC;
	private CharacterHealth characterHealth;
	private PhotonTransformView photonTransformView;
	private PhotonView photonView;
	private CameraModeSelector cameraModeSelector;

	/// <summary>
	/// Setting this also pushes the combined speed to the nav agent, so AI speed stays in step.
	/// </summary>
	public float MoveSpeedMultiplier
	{
		get
		{
			return this.moveSpeedMultiplier;
		}
		set
		{
			this.moveSpeedMultiplier = value;
			this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier;
		}
	}

	/// <summary>
	/// Stealth doubles the speed: multiplier 1 and buff ratio 1.2 give 1.2, or 2.4 in stealth.
	/// </summary>
	public float ResultMoveSpeedMultiplier
	{
		get
		{
			if (this.isInStealth)
				return this.moveSpeedMultiplier * this.movementSpeedBuffRatio * 2f;

			return this.moveSpeedMultiplier * this.movementSpeedBuffRatio;
		}
	}

	public bool IsOnGround
	{
		get
		{
			return this.isOnGround;
		}
	}

	public Vector3 CurrentVelocity
	{
		get
		{
			return this.rigidbodyToUse.velocity;
		}
	}

	public bool IsTrapped
	{
		get
		{
			return this.isTrapped;
		}
	}

	/// <summary>
	/// True while trapped or while either the movement-block or faint crowd control is active;
	/// every movement entry point checks it.
	/// </summary>
	public bool IsMovementBlocked
	{
		get
		{
			return this.isTrapped || this.characterCC.IsCCEnabled(CCType.CC_MOVEMENT_BLOCK) || this.characterCC.IsCCEnabled(CCType.CC_FAINT);
		}
	}

	public bool IsInStealth
	{
		get
		{
			return this.isInStealth;
		}
	}

	private void Awake()
	{
		this.rigidbodyToUse = this.GetComponent<Rigidbody>();
		this.colliderToUse = this.GetComponent<CapsuleCollider>();
		this.characterAnimation = this.GetComponent<CharacterAnimation>();
		this.characterAI = this.GetComponent<CharacterAI>();
		this.characterSkin = this.GetComponent<CharacterSkin>();
		this.characterState = this.GetComponent<CharacterState>();
		this.characterCC = this.GetComponent<CharacterCC>();
		this.characterHealth = this.GetComponent<CharacterHealth>();
		this.photonTransformView = this.GetComponent<PhotonTransformView>();
		this.photonView = this.GetComponent<PhotonView>();
		this.cameraModeSelector = CameraModeSelector.Instance;
		// Bitwise NOT of the four named layer bits, so ground casts hit every layer except
		// Barrier, Loot, Hitbox and Ignore Raycast.
		this.layerMask = ~((1 << LayerMask.NameToLayer("Barrier")) | (1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Hitbox")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));

	}

	private void FixedUpdate()
	{
		this.CheckGroundStatus();

		// A landing is the step where the ground check turns true after being false. On the owner
		// it is handled only while the body is dynamic, because a kinematic AI on the nav mesh
		// does not fall.
		if ((this.photonView.isMine == false || this.rigidbodyToUse.isKinematic == false) && this.isOnGround && this.previousIsOnGround == false)
		{
			this.characterAnimation.ResetTrigger(CharacterMovement.jumpText);
			this.characterAnimation.SetTrigger(CharacterMovement.landText);

			this.characterHealth.ForgetPushingCharacter();

			this.gotForceControllable = false;

			this.landSound.Play();

			// A landed AI goes back to nav control and a kinematic body; the player's body stays
			// dynamic.
			if (this.photonView.isMine && this.characterState.characterIndex != 0)
			{
				this.characterAI.ResumeNav();
				this.rigidbodyToUse.isKinematic = true;
			}
		}

		this.previousIsOnGround = this.isOnGround;

		if (this.photonView.isMine && this.rigidbodyToUse.isKinematic == false)
		{
			if (this.IsOnGround == false)
			{
				// An airborne dynamic body that has almost stopped is nudged along a random
				// direction with non-negative x and z, at one unit per second, so it does not stay
				// at rest without ground under it.
				if (this.rigidbodyToUse.velocity.magnitude <= 0.01f)
				{
					Vector2 randomNormalizedVector = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)).normalized;

					this.rigidbodyToUse.MovePosition(this.rigidbodyToUse.position + new Vector3(randomNormalizedVector.x, 0, randomNormalizedVector.y) * Time.fixedDeltaTime);
				}
			}
		}
	}

	/// <summary>
	/// Teleports the owned character and faces it at yaw 45°. Stealth is cleared only on this
	/// client, with no RPC.
	/// </summary>
	public void Reset(Vector3 newPosition)
	{
		if (this.photonView.isMine == false) // 오직 나 (The Local PLAYER) 에 대해서만 동작한다
			return;

		this.rigidbodyToUse.MovePosition(newPosition);
		this.rigidbodyToUse.MoveRotation(Quaternion.Euler(0f, 45f, 0f));

		this.rigidbodyToUse.velocity = Vector3.zero;
		this.rigidbodyToUse.angularVelocity = Vector3.zero;

		if (this.characterState.characterIndex != 0) // AI는 NavMesh 이용해야
		{
			// An AI also sets its transform directly because it is about to become kinematic and
			// the nav agent takes over from here.
			this.transform.position = newPosition;

			this.characterAI.ResumeNav();
			this.rigidbodyToUse.isKinematic = true;
		}

		this.isInStealth = false;
	}

	public void UseCollider(bool isOn)
	{
		this.colliderToUse.enabled = isOn;
	}

	/// <summary>
	/// The amount is a percent: a bonus of 20 adds 0.2 to the ratio.
	/// </summary>
	public void BuffSpeed(float bonusAmount)
	{
		this.movementSpeedBuffRatio += (bonusAmount / 100.0f);

		this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier;
	}

	public void DeBuffSpeed(float bonusAmount)
	{
		this.movementSpeedBuffRatio -= (bonusAmount / 100.0f);
		// Any result at or below 1.0001 snaps to 1. For example, a ratio of 1.2 debuffed by 30
		// gives 0.9, which becomes 1.
		if (this.movementSpeedBuffRatio <= 1.0001f)
		{
			this.movementSpeedBuffRatio = 1f;
		}

		this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier;
	}

	public void EnableBuffJump(float value)
	{
		this.jumpSpeedBuffRatio = value;
	}

	public void DisableBuffJump()
	{
		this.jumpSpeedBuffRatio = 1f;
	}

	public void TurnOnStealth()
	{
		this.photonView.RPC(rpcTurnOnOffStealth, PhotonTargets.All, true);
	}

	public void TurnOffStealth()
	{
		this.photonView.RPC(rpcTurnOnOffStealth, PhotonTargets.All, false);
	}

	/// <summary>
	/// Sends the command only to the character's owner, since only the owner moves the body.
	/// </summary>
	public void ReceiveMovementCommand(Vector3 position, RemoteMovementCommandType type)
	{
		this.photonView.RPC(rpcReceiveMovementCommand, this.photonView.owner, position, type);
	}
	[PunRPC]
	private void RPCReceiveMovementCommand(Vector3 position, RemoteMovementCommandType type)
	{
		if (type == RemoteMovementCommandType.TRAP)
		{
			// Lerps over 0.25 s to the source point plus 2.5 units along the direction from source
			// to character, raised 0.5. With the source at the origin and the character at
			// (5,0,0), the target is (2.5,0.5,0).
			this.TrappedFor(0.25f, true, position + (this.transform.position - position).normalized * 2.5f + Vector3.up * 0.5f, false);
		}
	}

	public void TrappedFor(float duration, bool shouldMove, Vector3 targetPosition, bool isImmediate)
	{
		if (this.photonView.isMine == false)
			return;

		if (this.characterState.CurrentState != CharacterStateType.ALIVE)
			return;

		// Stopping by name first means a new trap replaces a running one instead of running beside
		// it.
		this.StopCoroutine(CharacterMovement.trappedForCoroutineText);
		object[] parms = new object[] { duration, shouldMove, targetPosition, isImmediate };
		this.StartCoroutine(CharacterMovement.trappedForCoroutineText, parms);
	}

	/// <summary>
	/// Holds isTrapped for the duration. When moving, it makes the body a kinematic trigger,
	/// carries it to the target, and then makes it physical again as airborne.
	/// </summary>
	private IEnumerator TrappedForCoroutine(object[] parms)
	{
		float duration = (float)parms[0];
		bool shouldMove = (bool)parms[1];
		Vector3 targetPosition = (Vector3)parms[2];
		bool isImmediate = (bool)parms[3];

		Vector3 originalPosition = this.transform.position;

		this.isTrapped = true;

		if (shouldMove)
		{
			this.SetMovable(false);
			if (this.characterState.characterIndex != 0)
			{
				this.characterAI.StopNav();
				this.rigidbodyToUse.isKinematic = false;
			}

			if (isImmediate)
			{
				this.rigidbodyToUse.MovePosition(targetPosition);
				yield return new WaitForSeconds(duration);
			}
			else
			{
				float passed = 0f;
				while (passed < duration)
				{
					passed += Time.deltaTime;

					// On the last frame passed/duration can go above 1; Vector3.Lerp clamps t, so
					// the body ends exactly at the target.
					this.rigidbodyToUse.MovePosition(Vector3.Lerp(originalPosition, targetPosition, passed / duration));

					yield return -1;
				}
			}

			if (this.characterState.CurrentState == CharacterStateType.ALIVE)
			{
				// Marking the body airborne, with previousIsOnGround false, makes the next
				// grounded FixedUpdate run the landing handling, which for an AI returns it to nav
				// control.
				this.SetMovable(true, true);
				this.previousIsOnGround = false;
			}
		}
		else
		{
			yield return new WaitForSeconds(duration);
		}

		this.isTrapped = false;
	}

	/// <summary>
	/// Applies player input. On the ground it sets horizontal velocity directly. In the air it only
	/// adds steering force, and only after a controllable force.
	/// </summary>
	public void MoveByControl(Vector3 moveDirection)
	{
		if (this.photonView.isMine == false)
			return;
		if (this.colliderToUse.enabled == false)
			return;

		// Input is clamped to length 1, so diagonal input is not faster, and then flattened onto
		// the ground plane.
		Vector3 moveVector = Vector3.ProjectOnPlane(Vector3.ClampMagnitude(moveDirection, 1f), this.groundNormal);
		// The intended direction is stored before blocking zeroes it; Roll reads it.
		this.controlDirection = moveVector;

		if (this.IsMovementBlocked)
			moveVector *= 0;

		if (this.isOnGround)
		{
			float moveSpeed = this.ResultMoveSpeedMultiplier;
			if (this.cameraModeSelector.CurrentCameraMode == CameraModeType.FPS_DOWN_SIGHT)
				moveSpeed = this.ResultMoveSpeedMultiplier / 3f;
			// Slow overrides aiming down sight: with a result speed of 1.5, ADS gives 0.5 and slow
			// gives 0.3.
			if(this.characterCC.IsCCEnabled(CCType.CC_MOVEMENT_SLOW))
				moveSpeed = this.ResultMoveSpeedMultiplier / 5f;
			// Upward speed is capped at 1 while grounded, so running over bumps cannot launch the
			// body; downward speed is kept.
			this.rigidbodyToUse.velocity = new Vector3(moveVector.x * moveSpeed, Mathf.Clamp(this.rigidbodyToUse.velocity.y, float.MinValue, 1f), moveVector.z * moveSpeed);
		}
		else
		{
			// Air steering applies only once the body falls faster than 1 unit per second.
			if (this.rigidbodyToUse.velocity.y < -1f && this.gotForceControllable) // 공중에 있을 때는 Velocity로 이동시키지 말고, Velocity를 한계 범위 내로 조절하는 정도의 힘만 주자
			{
				this.rigidbodyToUse.AddForce(moveVector * 350f * Time.fixedDeltaTime, ForceMode.Acceleration);
			}
		}

		if (this.isOnGround)
		{
			// While grounded, only horizontal velocity is sent to the network view.
			this.photonTransformView.SetSynchronizedValues(new Vector3(this.rigidbodyToUse.velocity.x, 0f, this.rigidbodyToUse.velocity.z), 0f);
		}
		else
		{
			this.photonTransformView.SetSynchronizedValues(this.rigidbodyToUse.velocity, 0f);
		}
	}

	public void RotateByControl(float aimRotation)
	{
		if (this.photonView.isMine == false)
			return;
		if (this.colliderToUse.enabled == false)
			return;

		if (this.IsMovementBlocked)
			return;

		Quaternion newRotation = Quaternion.AngleAxis(aimRotation, Vector3.up);
		this.rigidbodyToUse.MoveRotation(newRotation);
		this.rigidbodyToUse.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Drives nav speed for an AI. Off the nav mesh, the body's own velocity is reported instead of
	/// the agent's velocity.
	/// </summary>
	public void MoveByNavAgent(bool isOnNavMesh, Vector3 moveVelocity)
	{
		if (this.photonView.isMine == false)
			return;
		if (this.colliderToUse.enabled == false)
			return;

		Vector3 navMovement = isOnNavMesh? moveVelocity : this.rigidbodyToUse.velocity;

		if (this.IsMovementBlocked)
			navMovement *= 0;

		if (this.isOnGround)
		{
			// Unlike MoveByControl, aiming down sight takes precedence over slow here because of
			// the else-if chain.
			if (this.cameraModeSelector.CurrentCameraMode == CameraModeType.FPS_DOWN_SIGHT)
				this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier / 3f;
			else if (this.characterCC.IsCCEnabled(CCType.CC_MOVEMENT_SLOW))
				this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier / 5f;
			else
				this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier;
		}

		if (isOnNavMesh)
		{

			this.photonTransformView.SetSynchronizedValues(new Vector3(navMovement.x, 0, navMovement.z), 0f);
		}
		else
		{
			this.photonTransformView.SetSynchronizedValues(navMovement, 0f);
		}
	}

	public void RotateByNavAgent(Vector3 aimDirection)
	{
		if (this.photonView.isMine == false)
			return;
		if (this.colliderToUse.enabled == false)
			return;

		if (this.IsMovementBlocked)
			return;

		Vector3 aimVector = Vector3.ProjectOnPlane(Vector3.ClampMagnitude(aimDirection, 1f), this.groundNormal);
		if (aimVector != Vector3.zero)
		{
			// Used as the Slerp fraction, not as degrees: at a 0.02 s frame it closes 30% of the
			// remaining angle.
			float degreesPerTic = Time.deltaTime * 15f;

			Quaternion navAimRotation = Quaternion.LookRotation(aimVector, this.groundNormal);

			// Turns the transform only while kinematic, under nav control; a dynamic body keeps
			// its rotation.
			if (this.rigidbodyToUse.isKinematic)
			{
				// Within 1° it snaps to the target so the Slerp does not keep closing in without
				// end.
				if (Quaternion.Angle(this.transform.rotation, navAimRotation) <= 1f)
					this.transform.rotation = navAimRotation;
				else
					this.transform.rotation = Quaternion.Slerp(this.transform.rotation, navAimRotation, degreesPerTic);
			}
		}
	}

	private void CheckGroundStatus()
	{
		RaycastHit hitInfo;

		// The capsule is 90% of the collider radius, so walls touching the sides do not count as
		// ground.
		float capsuleCastRadius = this.colliderToUse.radius * 0.9f;
		Vector3 capsuleCastTopPoint = this.rigidbodyToUse.position + new Vector3(0, this.colliderToUse.height - capsuleCastRadius, 0);
		// The cast starts groundCheckDistance above the collider's bottom and travels twice that.
		// With the default 0.1, it finds ground up to 0.1 below the feet.
		Vector3 capsuleCastBottomPoint = this.rigidbodyToUse.position + new Vector3(0, capsuleCastRadius, 0) + new Vector3(0, this.groundCheckDistance, 0);

		if (Physics.CapsuleCast(capsuleCastTopPoint, capsuleCastBottomPoint, capsuleCastRadius, Vector3.down, out hitInfo, this.groundCheckDistance + this.groundCheckDistance, this.layerMask))
		{
			this.isOnGround = true;
			this.isInAirByJetpack = false;


			// Both branches set the normal to world up, so movement and aim projections always
			// flatten onto the horizontal plane.
			this.groundNormal = Vector3.up;
		}
		else
		{
			this.isOnGround = false;
			this.groundNormal = Vector3.up;
		}
	}

	/// <summary>
	/// Owner only. Off makes the body a kinematic trigger. On restores collisions; the player is
	/// always dynamic, and an AI is kinematic only while grounded. Velocities are zeroed either
	/// way.
	/// </summary>
	public void SetMovable(bool isOn, bool forceNotOnGround = false)
	{
		if (this.photonView.isMine == false)
			return;

		// The ground state is refreshed first because the AI branch depends on it.
		this.CheckGroundStatus();

		if (forceNotOnGround)
		{
			this.isOnGround = false;
		}

		if (isOn)
		{
			if (this.characterState.characterIndex == 0)
			{
				this.rigidbodyToUse.isKinematic = false;
			}
			else
			{
				if (this.isOnGround == false)
				{
					this.rigidbodyToUse.isKinematic = false;
				}
				else
				{
					this.rigidbodyToUse.isKinematic = true;
				}
			}
			this.colliderToUse.isTrigger = false;
		}
		else
		{
			this.rigidbodyToUse.isKinematic = true;

			this.colliderToUse.isTrigger = true;
		}

		this.rigidbodyToUse.velocity = Vector3.zero;
		this.rigidbodyToUse.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Gate for external forces: the owner's character must be alive and grounded. The player is
	/// checked by the capsule cast and an AI by its nav agent's ground state. Returns whether the
	/// force was applied.
	/// </summary>
	public bool TryGetForce(Vector3 giverPosition, Vector3 forceVector, bool controllable = false)
	{
		if (this.photonView.isMine == false)
			return false;

		if (this.characterState.CurrentState != CharacterStateType.ALIVE)
			return false;

		if (this.characterState.characterIndex == 0 && this.isOnGround == false)
			return false;

		if (this.characterState.characterIndex != 0 && this.characterAI.IsNavOnGround == false)
			return false;

		this.GetForce(giverPosition, forceVector, controllable);

		return true;
	}

	/// <summary>
	/// Launches the body. It does nothing while trapped, and it moves an AI off nav control onto a
	/// dynamic body.
	/// </summary>
	private void GetForce(Vector3 giverPosition, Vector3 forceVector, bool controllable = false)
	{
		if (this.photonView.isMine == false)
			return;

		if (this.isTrapped)
			return;

		if (this.characterState.characterIndex != 0)
		{
			this.characterAI.StopNav();
			this.rigidbodyToUse.isKinematic = false;
		}

		// Lifts the body to twice groundCheckDistance above whichever is higher, the giver or the
		// body, so the launch starts clear of the ground.
		this.rigidbodyToUse.MovePosition(new Vector3(this.rigidbodyToUse.position.x, Mathf.Max(giverPosition.y, this.rigidbodyToUse.position.y) + this.groundCheckDistance * 2f, this.rigidbodyToUse.position.z));
		this.CheckGroundStatus();
		this.rigidbodyToUse.velocity = forceVector;
		this.rigidbodyToUse.angularVelocity = Vector3.zero;

		if (controllable)
		{
			this.gotForceControllable = true;
		}
		else
		{
			this.gotForceControllable = false;
		}
	}

	/// <summary>
	/// Owner-side check before broadcasting, so blocked characters send no jump.
	/// </summary>
	public void Jump(Vector3 horizontalVelocity)
	{
		if (this.photonView.isMine == false)
			return;

		if (this.IsMovementBlocked)
			return;

		this.photonView.RPC(rpcJump, PhotonTargets.All, horizontalVelocity);
	}

	[PunRPC]
	private void RPCJump(Vector3 horizontalVelocity)
	{
		// Runs on every client for the animation; the physics below runs only on the owner.
		this.characterAnimation.ResetTrigger(CharacterMovement.landText);
		this.characterAnimation.SetTrigger(CharacterMovement.jumpText);

		if (this.photonView.isMine == false)
			return;

		// Without a given direction, 75% of the whole current velocity, its vertical part
		// included, carries into the jump.
		Vector3 addedHorizontalVelocity = this.rigidbodyToUse.velocity * 0.75f;
		if (horizontalVelocity != Vector3.zero)
		{
			addedHorizontalVelocity = horizontalVelocity;
		}
		if (this.jumpSpeedBuffRatio != 1f)
		{
			// A buffed jump scales only the base 6.5 upward speed: a ratio of 1.5 gives 9.75. Its
			// effect and sound play only if the force was applied.
			if (this.TryGetForce(this.transform.position, new Vector3(0f, 6.5f, 0f) * this.jumpSpeedBuffRatio + addedHorizontalVelocity, true) == true)
			{
				this.StopCoroutine(CharacterMovement.jumpPackEffectCoroutineText);
				this.StartCoroutine(CharacterMovement.jumpPackEffectCoroutineText, 0.3f);
				this.powerJumpSound.Play();
			}
		}
		else
		{
			this.TryGetForce(this.transform.position, new Vector3(0f, 6.5f, 0f) + addedHorizontalVelocity, true);
			// The normal jump sound plays even when TryGetForce refuses the jump.
			this.jumpSound.Play();
		}
	}

	public void Jetpack(Vector3 giverPosition, Vector3 forceVector)
	{
		if (this.photonView.isMine == false)
			return;

		if (this.IsMovementBlocked)
			return;

		this.photonView.RPC(rpcJetpack, PhotonTargets.All, giverPosition, forceVector);
	}

	[PunRPC]
	private void RPCJetpack(Vector3 giverPosition, Vector3 forceVector)
	{
		this.characterAnimation.ResetTrigger(CharacterMovement.landText);
		this.characterAnimation.SetTrigger(CharacterMovement.jumpText);

		this.StopCoroutine(CharacterMovement.jumpPackEffectCoroutineText);
		this.StartCoroutine(CharacterMovement.jumpPackEffectCoroutineText, 1.5f);

		if (this.photonView.isMine == false)
			return;

		if (this.isInAirByJetpack == false)
		{
			this.GetForce(giverPosition, forceVector, true);
		}
		else
		{
			this.GetForce(giverPosition, forceVector, false);
		}
		this.isInAirByJetpack = true;
	}

	private IEnumerator JumpPackEffectCoroutine(float time)
	{
		this.jumpackEffect.gameObject.SetActive(true);
		yield return new WaitForSeconds(time);
		this.jumpackEffect.gameObject.SetActive(false);
	}

	public void Dash(Vector3 forceVector)
	{
		if (this.photonView.isMine == false)
			return;

		if (this.IsMovementBlocked)
			return;

		// Applies the force without the ground gate and not controllable, so air steering is off
		// afterwards.
		this.GetForce(this.transform.position, forceVector);
	}

	public void Roll()
	{
		if (this.photonView.isMine == false)
			return;

		if (this.IsMovementBlocked)
			return;

		if (this.controlDirection.magnitude != 0)
		{
			// The roll direction is normalized and raised by 0.25, then scaled by 10: straight
			// forward gives (0, 2.5, 10).
			this.GetForce(this.transform.position, (this.controlDirection.normalized + Vector3.up * 0.25f) * 10, false);
		}
		else
		{
			// With no recent input, the character rolls the way it faces.
			this.GetForce(this.transform.position, (this.transform.forward + Vector3.up * 0.25f) * 10, false);
		}
	}

	[PunRPC]
	private void RPCTurnOnOffStealth(bool isOn)
	{
		this.isInStealth = isOn;
		// Every client updates the flag and the skin; only the owner drives nav speed.
		this.characterSkin.ResetGhostMode();

		if (this.photonView.isMine == false)
			return;

		this.characterAI.SpeedOfNav = this.ResultMoveSpeedMultiplier;
	}
}

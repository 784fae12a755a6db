/*
 * Drives a character's animator blend parameters from its movement and switches it between
 * animated and ragdoll physics. For the owner's player character (index 0), FixedUpdate reads the
 * rigidbody velocity. For remote copies and AI characters, LateUpdate estimates velocity from the
 * change in position. Both paths turn the velocity into local forward and right amounts scaled by
 * the movement speed multiplier. ApplyRagdollForce can queue a force before SetRagdollMode turns
 * physics on, and ReEvaluate forces one pose update after the switch.
 */
using UnityEngine;

public class CharacterAnimation : MonoBehaviour
{
    private static string forwardText = "Forward";
    private static string rightText = "Right";
    private static string speedText = "Speed";

    private void Awake()
    {
        this.animatorToUse = characterAnimator;
        this.characterState = base.GetComponent<CharacterState>();
        this.characterMovement = base.GetComponent<CharacterMovement>();
        this.photonView = base.GetComponent<PhotonView>();
        this.rigidbodyToUse = base.GetComponent<Rigidbody>();
    }
    private void Start()
    {
        this.previousPosition = base.transform.position;
        // Characters start in animated mode, with their ragdoll bodies kinematic.
        this.SetRagdollMode(false);
    }
    private void FixedUpdate()
    {
        // Only the owner's player character uses physics velocity; LateUpdate's condition is the
        // exact opposite, so exactly one of the two paths runs for each character.
        if (this.photonView.isMine && this.characterState.characterIndex == 0)
        {
            Vector3 velocityForAnimation = this.rigidbodyToUse.velocity;

            this.previousPosition = base.transform.position;

            // Assign local velocty on forward.
            float forwardAnimationAmount = Mathf.Clamp(base.transform.InverseTransformDirection(velocityForAnimation / this.characterMovement.MoveSpeedMultiplier).z, -1f, 1f);
            // Dividing by MoveSpeedMultiplier makes full speed read as 1 whatever the multiplier
            // is; readings within 0.01 of zero are set to zero.
            if (-0.01f <= forwardAnimationAmount && forwardAnimationAmount <= 0.01f)
            {
                forwardAnimationAmount = 0f;
            }
            float rightAnimationAmount = Mathf.Clamp(base.transform.InverseTransformDirection(velocityForAnimation / this.characterMovement.MoveSpeedMultiplier).x, -1f, 1f);

            if (-0.01f <= rightAnimationAmount && rightAnimationAmount <= 0.01f)
            {
                rightAnimationAmount = 0f;
            }

            // Parameters are damped over 0.1 s on the fixed step. Speed is the length of the
            // clamped pair, so it can reach about 1.41 on a full diagonal; forward 0.6 and right
            // 0.8 give exactly 1.
            this.animatorToUse.SetFloat(CharacterAnimation.forwardText, forwardAnimationAmount, 0.1f, Time.fixedDeltaTime);
            this.animatorToUse.SetFloat(CharacterAnimation.rightText, rightAnimationAmount, 0.1f, Time.fixedDeltaTime);
            this.animatorToUse.SetFloat(CharacterAnimation.speedText, Mathf.Sqrt(forwardAnimationAmount * forwardAnimationAmount + rightAnimationAmount * rightAnimationAmount), 0.1f, Time.fixedDeltaTime);
        }
    }
    private void LateUpdate()
    {
        if (!this.photonView.isMine || this.characterState.characterIndex != 0)
        {
            // Velocity is estimated from the change in position since the previous LateUpdate; the
            // damping below then uses the frame time.
            Vector3 velocityForAnimation = (base.transform.position - this.previousPosition) / Time.deltaTime;

            this.previousPosition = base.transform.position;

            // Assign local velocty on forward.
            float forwardAnimationAmount = Mathf.Clamp(base.transform.InverseTransformDirection(velocityForAnimation / this.characterMovement.MoveSpeedMultiplier).z, -1f, 1f);
            if (-0.01f <= forwardAnimationAmount && forwardAnimationAmount <= 0.01f)
            {
                forwardAnimationAmount = 0f;
            }
            float rightAnimationAmount = Mathf.Clamp(base.transform.InverseTransformDirection(velocityForAnimation / this.characterMovement.MoveSpeedMultiplier).x, -1f, 1f);

            if (-0.01f <= rightAnimationAmount && rightAnimationAmount <= 0.01f)
            {
                rightAnimationAmount = 0f;
            }

            this.animatorToUse.SetFloat(CharacterAnimation.forwardText, forwardAnimationAmount, 0.1f, Time.deltaTime);
            this.animatorToUse.SetFloat(CharacterAnimation.rightText, rightAnimationAmount, 0.1f, Time.deltaTime);
            this.animatorToUse.SetFloat(CharacterAnimation.speedText, Mathf.Sqrt(forwardAnimationAmount * forwardAnimationAmount + rightAnimationAmount * rightAnimationAmount), 0.1f, Time.deltaTime);
        }
    }

    [SerializeField]
    private Animator characterAnimator;
    [SerializeField]
    private Transform characterTransform;

    private Animator animatorToUse;

    private Vector3 previousPosition;
    private Vector3 ragdollForceCached;

    private CharacterState characterState;
    private CharacterMovement characterMovement;
    private PhotonView photonView;
    private Rigidbody rigidbodyToUse;

    public void SetRagdollMode(bool isOn)
    {
        // Covers every rigidbody under characterTransform. Turning ragdoll off makes them
        // kinematic; turning it on lets them simulate and receive the queued force.
        foreach (Rigidbody childRigidbody in this.characterTransform.GetComponentsInChildren<Rigidbody>())
        {
            childRigidbody.isKinematic = !isOn;
            childRigidbody.AddForce(this.ragdollForceCached, ForceMode.VelocityChange);

            // Colliders on head hitboxes keep their enabled state; all others are enabled only
            // while ragdolled, and every collider is a trigger while animated.
            if (childRigidbody.GetComponent<HeadHitbox>() == null)
            {
                childRigidbody.GetComponent<Collider>().enabled = isOn;
            }
            childRigidbody.GetComponent<Collider>().isTrigger = !isOn;
        }
        // The animator is disabled while ragdolled, and ApplyRagdollForce reads this as the
        // ragdoll flag.
        this.characterAnimator.enabled = !isOn;

        // The queued force is used only once.
        this.ragdollForceCached = Vector3.zero;

        ReEvaluate();
    }
    /// <summary>
    /// Applies the force at once if the character is already ragdolled; otherwise keeps it for the
    /// next SetRagdollMode, where a later call overwrites any force queued earlier.
    /// </summary>
    public void ApplyRagdollForce(Vector3 direction)
    {
        if (this.characterAnimator.enabled == false)
        {
            foreach (Rigidbody childRigidbody in this.characterTransform.GetComponentsInChildren<Rigidbody>())
            {
                childRigidbody.AddForce(direction, ForceMode.VelocityChange);
            }
        }
        else
        {
            this.ragdollForceCached = direction;
        }
    }
    public void ReEvaluate()
    {
        // Switches briefly to AlwaysAnimate so the tiny Update evaluates a pose even when culled,
        // then sets CullUpdateTransforms whatever the mode was before.
        this.characterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        this.characterAnimator.Update(0.0001f);
        this.characterAnimator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
    }
    public void SetTrigger(string id)
    {
        this.animatorToUse.SetTrigger(id);
    }
    public void ResetTrigger(string id)
    {
        this.animatorToUse.ResetTrigger(id);
    }
    public void SetBool(string id, bool value)
    {
        this.animatorToUse.SetBool(id, value);
    }
}

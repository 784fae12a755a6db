/*
 * Keeps an aiming point for a networked character on the owning client and adds decaying random
 * recoil to it. The player character (characterIndex 0) casts a ray along the main camera from the
 * camera pivot. Any other index is treated as AI and aims at a target set by SetAIAimingTarget.
 * Both paths write aimPositionWithoutRecoilOffset first, and Update then places aimingPoint away
 * from it by the recoil that OnFire kicks up and Update shrinks. Zoom state is shared across
 * clients through an RPC that also switches the local player's camera mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Facebook.Unity;

public class CharacterAim : Photon.PunBehaviour
{
    /// <summary>
    /// Changed only inside RPCAimStatus; the IsZooming setter sends the RPC rather than writing
    /// this field.
    /// </summary>
    [ReadOnly, SerializeField]
    private bool isZooming;
    [SerializeField]
    private Transform aimingPoint;
    [ReadOnly, SerializeField]
    private Transform aimingTarget;
    [SerializeField]
    private Transform offsetBone;
    [SerializeField]
    private Transform offsetRoot;
    [SerializeField]
    private Transform rootFollower;

    /// <summary>
    /// Set by SetAIAimingTarget; while null, the AI aims at a fixed point ahead of the character.
    /// </summary>
    [SerializeField, ReadOnly]
    private Transform targetForAIAiming;
    /// <summary>
    /// One unit of height plus a random spread, rolled once per SetAIAimingTarget call and added to
    /// the target position every frame.
    /// </summary>
    private Vector3 offsetForAIAiming;

    private Transform pivotToUse;
    /// <summary>
    /// Bit mask for the player's aim ray; built in Awake.
    /// </summary>
    private int layerMaskForNormal;
    /// <summary>
    /// A layer index, not a mask: it is compared directly with the hit object's layer.
    /// </summary>
    private int layerToUse;

    /// <summary>
    /// Aim position before recoil, written by the two UpdateAim methods and read by Update to place
    /// aimingPoint.
    /// </summary>
    private Vector3 aimPositionWithoutRecoilOffset;

    /// <summary>
    /// Recoil direction scaled to recoilOffsetMagnitude, in view-plane units per unit of distance
    /// to the aim point.
    /// </summary>
    [ReadOnly, SerializeField]
    private Vector2 recoilOffset;
    [ReadOnly, SerializeField]
    private float recoilOffsetMagnitude;

    private static string rpcAimStatus = "RPCAimStatus";

    private CharacterState characterState;

    private CameraModeSelector cameraModeSelector;

    public bool IsZooming
    {
        get
        {
            return this.isZooming;
        }
        set
        {
            if (this.isZooming == value)
            {
                return;
            }
            // Returns early when nothing changes, so no network message is sent; the field itself
            // only changes when the RPC runs on every client, this one included.
            this.photonView.RPC(CharacterAim.rpcAimStatus, PhotonTargets.All, new object[] { value });
        }
    }
    public Transform AimingPoint
    {
        get
        {
            return this.aimingPoint;
        }
    }
    public Vector2 AimingPointRelativeRotation
    {
        get
        {
            // Euler angles come back in 0..360, so values above 180 are mapped to negatives; a
            // pitch of 350 becomes -10, keeping up and down symmetric around zero.
            float pitch = Quaternion.LookRotation(this.aimingPoint.position - this.offsetBone.position).eulerAngles.x;
            if (pitch > 180f)
            {
                pitch -= 360f;
            }
            // Moves rootFollower onto offsetRoot before measuring, so yaw is taken from
            // offsetRoot's position but in rootFollower's own rotation; reading this property
            // therefore moves rootFollower.
            this.rootFollower.position = this.offsetRoot.position;
            float yaw = Quaternion.LookRotation(this.rootFollower.InverseTransformDirection(this.aimingPoint.position - this.rootFollower.position)).eulerAngles.y;
            if (yaw > 180f)
            {
                yaw -= 360f;
            }
            return new Vector2(pitch, yaw);
        }
    }
    public Transform AimingTarget
    {
        get
        {
            return this.aimingTarget;
        }
    }
    public float RecoilOffsetMagnitude
    {
        get
        {
            return this.recoilOffsetMagnitude;
        }
    }

    private void Awake()
    {
        this.characterState = base.GetComponent<CharacterState>();
        this.cameraModeSelector = CameraModeSelector.Instance;

        // Every layer except Hitbox, Barrier, Loot and Ignore Raycast, so the aim ray passes
        // through those.
        this.layerMaskForNormal = ~((1 << LayerMask.NameToLayer("Hitbox")) | (1 << LayerMask.NameToLayer("Barrier")) | (1 << LayerMask.NameToLayer("Loot")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
        this.layerToUse = LayerMask.NameToLayer("Character");
    }
    void Update()
    {
        // Only the owning client computes aim and recoil.
        if (!this.photonView.isMine)
        {
            return;
        }
        // Recoil decays toward zero by a share of 2*deltaTime each frame; at 60 fps that is about
        // 3.3 percent, so 0.04 becomes about 0.0387 after one frame.
        this.recoilOffsetMagnitude = Mathf.Lerp(this.recoilOffsetMagnitude, 0f, 2f * Time.deltaTime);
        // Small remainders snap to zero so recoil stops fully instead of approaching zero forever.
        if (this.recoilOffsetMagnitude < 0.01f)
        {
            this.recoilOffsetMagnitude = 0f;
            this.recoilOffset = Vector2.zero;
        }
        else
        {
            // Keeps the direction rolled in OnFire but rescales it to the decayed magnitude.
            this.recoilOffset = new Vector2(this.recoilOffset.x, this.recoilOffset.y).normalized * this.recoilOffsetMagnitude;

        }
        if (this.characterState.characterIndex == 0)
        {
            this.UpdateAimForLocal0th();

            // Scaling the offset by the distance to the camera keeps the angular spread the same
            // at any range: with magnitude 0.04 and a point 50 units away, aimingPoint moves 2
            // units in the camera's view plane.
            float magnitude = Vector3.Distance(this.aimPositionWithoutRecoilOffset, Camera.main.transform.position);
            if (magnitude != 0f)
            {
                this.aimingPoint.position = this.aimPositionWithoutRecoilOffset + Camera.main.transform.TransformDirection(new Vector3(this.recoilOffset.x, this.recoilOffset.y, 0f)) * magnitude;
            }
            else
            {
                this.aimingPoint.position = this.aimPositionWithoutRecoilOffset;
            }
        }
        else
        {
            this.UpdateAimForLocalAI();
            // AI characters measure the distance and orient the offset from their own transform
            // instead of the camera.
            float magnitude = Vector3.Distance(this.aimPositionWithoutRecoilOffset, base.transform.position);
            if (magnitude != 0f)
            {
                this.aimingPoint.position = this.aimPositionWithoutRecoilOffset + base.transform.TransformDirection(new Vector3(this.recoilOffset.x, this.recoilOffset.y, 0f)) * magnitude;
            }
            else
            {
                this.aimingPoint.position = this.aimPositionWithoutRecoilOffset;
            }
        }
    }
    public void OnFire()
    {
        // Each shot multiplies recoil by 1.75 within 0.025 to 0.04: from rest the first shot gives
        // 0.025, and the second gives 0.04375, clamped to 0.04.
        this.recoilOffsetMagnitude = Mathf.Clamp(this.recoilOffsetMagnitude * 1.75f, 0.025f, 0.04f);
        // This random vector is not normalized, so its length can differ from the magnitude until
        // the next Update rescales it.
        this.recoilOffset = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * this.recoilOffsetMagnitude;
    }
    public void SetAIAimingTarget(Transform target)
    {
        // Stored before the null check so that passing null clears the target; the previous offset
        // is then left as it was.
        this.targetForAIAiming = target;
        if (target == null)
        {
            return;
        }
        // The spread grows with the square root of the distance divided by 10 and is capped at 1:
        // a target 25 units away gives 0.5, and anything 100 units or farther gives 1.
        float magnitude = Mathf.Clamp01(Mathf.Pow(Vector3.Distance(base.transform.position, target.position), 0.5f) / 10f);
        this.offsetForAIAiming = new Vector3(0f, 1f, 0f);
        // Adds random sideways and vertical jitter of up to 1.5 times the spread along the
        // character's local axes, so at 25 units the offset reaches up to 0.75 each way.
        this.offsetForAIAiming += base.transform.TransformDirection(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f), 0f) * magnitude;
    }

    private void UpdateAimForLocal0th()
    {
        // The pivot is looked up on first use and then cached.
        if (this.pivotToUse == null)
        {
            this.pivotToUse = CameraPivot.Instance.transform;
        }

        RaycastHit hit;

        // The ray starts one unit ahead of the pivot along the camera's forward and reaches 1000
        // units. The bool result is ignored and hit.transform is tested instead, which stays null
        // when nothing is hit.
        Physics.Raycast(this.pivotToUse.transform.position + Camera.main.transform.forward * 1f, Camera.main.transform.forward, out hit, 1000f, this.layerMaskForNormal);

        if (hit.transform != null)
        {
            // if hit character
            if (hit.transform.gameObject.layer == this.layerToUse)
            {
                CharacterState characterState = hit.transform.GetComponent<CharacterState>();
                TurretHealth turretHealth = hit.transform.GetComponent<TurretHealth>();
                if (characterState != null)
                {
                    // if it is my character
                    if (characterState.characterIndex == 0 && characterState.OwnerPhotonPlayer == PhotonNetwork.player)
                    {
                        // This is the local player's own character: aim 100 units ahead, as on a
                        // miss, so the player never targets themself.
                        this.aimPositionWithoutRecoilOffset = this.pivotToUse.transform.position + Camera.main.transform.forward * 100f;
                        this.aimingTarget = null;
                        return;
                    }

                    // Any other character becomes the aiming target.
                    this.aimPositionWithoutRecoilOffset = hit.point;
                    this.aimingTarget = hit.transform;
                }
                else if (turretHealth != null)
                {
                    this.aimPositionWithoutRecoilOffset = hit.point;
                    this.aimingTarget = hit.transform;
                }
                else
                {
                    // An object on the character layer with neither component gives an aim point
                    // but no target.
                    this.aimPositionWithoutRecoilOffset = hit.point;
                    this.aimingTarget = null;
                }
            }
            else
            {
                this.aimPositionWithoutRecoilOffset = hit.point;
                this.aimingTarget = null;
            }
        }
        else
        {
            // Nothing was hit within 1000 units, so aim at a point 100 units ahead of the pivot.
            this.aimPositionWithoutRecoilOffset = this.pivotToUse.transform.position + Camera.main.transform.forward * 100f;
            this.aimingTarget = null;
        }
    }
    private void UpdateAimForLocalAI()
    {
        if (this.targetForAIAiming != null)
        {
            // Closes a share of 15*deltaTime of the gap each frame, so AI aim slides rather than
            // snaps; at 60 fps that is a quarter of the gap.
            this.aimPositionWithoutRecoilOffset = Vector3.Lerp(this.aimPositionWithoutRecoilOffset, this.targetForAIAiming.position + this.offsetForAIAiming, 15f * Time.deltaTime);
        }
        else
        {
            // Without a target, aims at a fixed point 1.25 up and 5 forward in the character's
            // local space.
            this.aimPositionWithoutRecoilOffset = base.transform.TransformPoint(0f, 1.25f, 5f);
        }
    }
    [PunRPC]
    private void RPCAimStatus(bool value)
    {
        this.isZooming = value;
        // Every client records the zoom flag, but only the owner's player character changes camera
        // mode: zoom off gives third person, zoom on gives first person down the sight.
        if (this.characterState.photonView.isMine == true && this.characterState.characterIndex == 0)
        {
            if (!this.isZooming)
            {
                this.cameraModeSelector.SetCameraMode(CameraModeType.TPS);
            }
            else
            {
                this.cameraModeSelector.SetCameraMode(CameraModeType.FPS_DOWN_SIGHT);
            }
        }
    }
}

/*
 * Positions and pitches the camera pivot each LateUpdate. Pitch comes from the local character's
 * vertical angle. In TPS the pivot sits at a shoulder offset that drops under low ceilings and
 * moves to the other shoulder beside a wall; in other modes it centers at head height.
 */
using UnityEngine;

public class CameraPivot : MonoBehaviour
{
    public static CameraPivot Instance;

    [SerializeField]
    private Vector3 relativePositionForNormal = new Vector3(0.45f, 1.6f, 0f);
    [SerializeField]
    private CameraModeSelector cameraModeSelector;

    private int layerMask;
    
    private CharacterMovement targetMovement;
    private CharacterControl targetControl;

    private void Awake()
    {
        // Raycasts skip characters and hitboxes, so only the world moves the pivot.
        this.layerMask = ~((1 << LayerMask.NameToLayer("Character")) |
            (1 << LayerMask.NameToLayer("Hitbox")));

        Instance = this;
    }

    private void LateUpdate()
    {
        if (!PhotonNetwork.connected
            || PhotonNetwork.player == null
            || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (this.targetMovement == null)
        {
            this.targetMovement = (PhotonNetwork.player.TagObject as GameObject).GetComponent<CharacterMovement>();
        }
        
        if (this.targetControl == null)
        {
            this.targetControl = (PhotonNetwork.player.TagObject as GameObject).GetComponent<CharacterControl>();
        }

        this.transform.localRotation = Quaternion.AngleAxis(targetControl.VerticalRotationAngle, Vector3.right);
        if (this.targetMovement != null)
        {
            if (this.cameraModeSelector.CurrentCameraMode == CameraModeType.TPS)
            {
                RaycastHit hitInfo;
                // Casts 2 units up from 1 unit below the normal height, which is 0.6 above the
                // parent with the default offset.
                Physics.Raycast((this.transform.parent.position) + (this.relativePositionForNormal.y - 1f) * Vector3.up, Vector3.up, out hitInfo, 2f, this.layerMask);
                if (hitInfo.transform != null)
                {
                    // The pivot drops by however much of the 2-unit ray the ceiling cut off: a hit
                    // 0.5 up leaves 1.5, lowering the default height from 1.6 to 0.1.
                    float currentDistance = 2f - Vector3.Distance(hitInfo.point, (this.transform.parent.position) + (this.relativePositionForNormal.y - 1f) * Vector3.up);
                    // A wall within 1 unit to the right moves the pivot to the left shoulder at x
                    // -0.7; otherwise it sits at 0.7, both 0.25 wider than the 0.45 default.
                    Physics.Raycast((this.transform.parent.position) + (this.relativePositionForNormal.y - 1f) * Vector3.up, this.transform.parent.TransformDirection(Vector3.right), out hitInfo, 1f, this.layerMask);
                    if (hitInfo.transform != null)
                    {
                        this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, new Vector3(this.relativePositionForNormal.x * -1f - 0.25f, this.relativePositionForNormal.y - currentDistance, this.relativePositionForNormal.z), 5f * Time.deltaTime);
                    }
                    else
                    {
                        this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, new Vector3(this.relativePositionForNormal.x + 0.25f, this.relativePositionForNormal.y - currentDistance, this.relativePositionForNormal.z), 5f * Time.deltaTime);
                    }
                }
                else
                {
                    // With no ceiling overhead, eases back to the normal offset at rate
                    // 5·deltaTime.
                    this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, this.relativePositionForNormal, 5f * Time.deltaTime);
                }
            }
            else
            {
                this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, new Vector3(0f, this.relativePositionForNormal.y, 0f), 5f * Time.deltaTime);
            }
        }
    }
}

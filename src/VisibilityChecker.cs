/*
 * Each frame, this tests whether a point yOffset above this object lies on the main camera's
 * forward side and has a clear line of sight from it, and it records the point's distance to the
 * camera. The range properties read that stored distance, so their results lag by up to one Update
 * and compare camera distance, not distance to the local player.
 */
using UnityEngine;

public class VisibilityChecker : MonoBehaviour
{

    [SerializeField] float yOffset = 1f;

    [SerializeField, Sirenix.OdinInspector.ReadOnly] bool isVisible;
    public bool IsVisible { get { return isVisible; } }
    /// <summary>
    /// Stays -1 (every layer) until Awake builds the real mask.
    /// </summary>
    int layerMaskForVisibilityCheck = -1;

    
    [SerializeField, Sirenix.OdinInspector.ReadOnly] bool isOutsideOfAngle = false;
    public bool IsOutsideOfAngle { get { return isOutsideOfAngle; } }

    [SerializeField, Sirenix.OdinInspector.ReadOnly] float cameraDistance;
    public float CameraDistance { get { return cameraDistance; } }

    Transform cameraToUse;

    [SerializeField] float defaultRange = 20f;
    public float DefaultRange
    {
        get { return defaultRange; }
    }

    CharacterHealth local0thCharacterHealth;
    public bool IsWithinScanRange
    {
        get
        {
            // Components are lazily cached from the local Photon player's TagObject; while either
            // lookup yields null the property reports false and retries on the next read.
            if(local0thCharacterMovement == null)
            {
                local0thCharacterMovement = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterMovement>();

            }
            if(local0thCharacterMovement == null)
            {
                return false;
            }

            if(local0thCharacterHealth == null)
            {
                local0thCharacterHealth = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterHealth>();
            }
            if(local0thCharacterHealth == null)
            {
                return false;
            }

            // True only when the local player's health component has scanning on and the camera
            // distance is within ScanDistance, e.g. a distance of 15 passes a ScanDistance of 15.
            if(
                local0thCharacterHealth.IsScanOthers &&
                cameraDistance <= local0thCharacterHealth.ScanDistance 
            )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    CharacterMovement local0thCharacterMovement;
    public bool IsWithinRange
    {
        get
        {
            if(local0thCharacterMovement == null)
            {
                local0thCharacterMovement = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterMovement>();

            }
            if(local0thCharacterMovement == null)
            {
                return false;
            }

            // Only defaultRange decides here; the movement lookup just has to succeed.
            if(cameraDistance <= defaultRange
            )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    void Awake()
    {
        cameraToUse = Camera.main.transform;

        // Inverting the union leaves every layer except these five, so characters, loot and
        // barriers never block the line-of-sight ray.
        layerMaskForVisibilityCheck = ~(
                            (1 << LayerMask.NameToLayer("Barrier"))
                            | (1 << LayerMask.NameToLayer("Character"))
                            | (1 << LayerMask.NameToLayer("Loot"))
                            | (1 << LayerMask.NameToLayer("Hitbox"))
                            | (1 << LayerMask.NameToLayer("Ignore Raycast"))
                        );
    }

    void Update()
    {
        CheckVisibility();
        // Computed after CheckVisibility each frame, so the range checks see this frame's value.
        cameraDistance = Vector3.Distance(transform.position + (Vector3.up * yOffset), cameraToUse.transform.position);
    }

    void CheckVisibility()
    {
         // Visibility Check
        Vector3 toCamera = (transform.position  + (Vector3.up * yOffset)) - cameraToUse.transform.position;

        // Angle
        if(Vector3.Dot(cameraToUse.transform.forward, toCamera) < 0)
        {
            // A negative dot product means the point lies behind the camera, so it is marked
            // hidden without a raycast.
            isVisible = false;
            isOutsideOfAngle = true;
            return;
        }
        else
        {
            isOutsideOfAngle = false;
        }

        RaycastHit hit;
        // The ray runs from the camera exactly to the check point, so anything in the masked
        // layers between them counts as occlusion.
        Physics.Raycast(
            cameraToUse.transform.position, 
            toCamera.normalized, 
            out hit,
            toCamera.magnitude,
            layerMaskForVisibilityCheck
        );

        // When nothing is hit, the struct stays default and its transform is null.
        if(hit.transform != null)
        {
            isVisible = false;
        }
        else
        {
            isVisible = true;
        }
    }
}

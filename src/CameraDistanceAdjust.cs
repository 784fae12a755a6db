/*
 * Sets the camera's distance behind its pivot each LateUpdate. In TPS mode it casts five rays from
 * the pivot toward the camera, one centered and four offset, and uses the closest hit as a
 * distance limit between near and far. It snaps inward at once and eases back outward. In other
 * modes it slides to the pivot, and contact with any trigger forces the near distance.
 */
using UnityEngine;

public class CameraDistanceAdjust : MonoBehaviour
{
    [SerializeField]
    private CameraModeSelector cameraModeSelector;
    [SerializeField]
    private float near = 0.75f;
    [SerializeField]
    private float far = 2.5f;
    [SerializeField]
    private Transform pivot;

    private int layerMask;
    private bool isContactingMesh;
    
    private void Awake()
    {
        // Rays and the overlap test ignore characters, barriers, loot, hitboxes and Ignore
        // Raycast, so only scenery shortens the camera.
        this.layerMask = ~((1 << LayerMask.NameToLayer("Character")) |
            (1 << LayerMask.NameToLayer("Barrier")) |
            (1 << LayerMask.NameToLayer("Loot")) |
            (1 << LayerMask.NameToLayer("Hitbox")) |
            (1 << LayerMask.NameToLayer("Ignore Raycast")));
    }

    private void LateUpdate()
    {
        if (this.cameraModeSelector.CurrentCameraMode == CameraModeType.TPS)
        {
            if (Physics.OverlapSphere(this.transform.position, 0.1f, this.layerMask).Length > 0)
            {
                transform.localPosition = new Vector3(0f, 0f, -1f * this.near);
            }
            else
            {
                float initialFar = this.far;
                RaycastHit hitInfo;
                Physics.Raycast(this.pivot.position, this.transform.position - this.pivot.position, out hitInfo, this.far, this.layerMask);
                
                if (hitInfo.transform != null)
                {
                    // A hit at pivot-local z of -1.5 limits the distance to 1.4; one at -0.5 gives
                    // max(0.75, 0.4) = 0.75 with the default near, so the camera never comes
                    // closer than near.
                    initialFar = Mathf.Min(initialFar, Mathf.Max(this.near, pivot.InverseTransformPoint(hitInfo.point).z * -1f - 0.1f));
                }

                // The four offset rays start 0.1 from the pivot and aim 0.25 past the camera on
                // each side, so edges the center ray misses still pull the camera in.
                Physics.Raycast(this.pivot.position + this.pivot.TransformDirection(Vector3.down * 0.1f), this.transform.position + this.transform.TransformDirection(Vector3.down * 0.25f) - this.pivot.position, out hitInfo, this.far, this.layerMask);

                if (hitInfo.transform != null)
                {
                    initialFar = Mathf.Min(initialFar, Mathf.Max(this.near, pivot.InverseTransformPoint(hitInfo.point).z * -1f - 0.1f));
                }

                Physics.Raycast(this.pivot.position + this.pivot.TransformDirection(Vector3.up * 0.1f), this.transform.position + this.transform.TransformDirection(Vector3.up * 0.25f) - this.pivot.position, out hitInfo, this.far, this.layerMask);

                if (hitInfo.transform != null)
                {
                    initialFar = Mathf.Min(initialFar, Mathf.Max(this.near, pivot.InverseTransformPoint(hitInfo.point).z * -1f - 0.1f));
                }

                Physics.Raycast(this.pivot.position + this.pivot.TransformDirection(Vector3.right * 0.1f), this.transform.position + this.transform.TransformDirection(Vector3.right * 0.25f) - this.pivot.position, out hitInfo, this.far, this.layerMask);

                if (hitInfo.transform != null)
                {
                    initialFar = Mathf.Min(initialFar, Mathf.Max(this.near, pivot.InverseTransformPoint(hitInfo.point).z * -1f - 0.1f));
                }

                Physics.Raycast(this.pivot.position + this.pivot.TransformDirection(Vector3.left * 0.1f), this.transform.position + this.transform.TransformDirection(Vector3.left * 0.25f) - this.pivot.position, out hitInfo, this.far, this.layerMask);

                if (hitInfo.transform != null)
                {
                    initialFar = Mathf.Min(initialFar, Mathf.Max(this.near, pivot.InverseTransformPoint(hitInfo.point).z * -1f - 0.1f));
                }

                // Moving in is immediate; moving out lerps by deltaTime each frame, closing about
                // 63% of the remaining gap per second.
                if (Mathf.Abs(this.transform.localPosition.z) >= initialFar)
                {
                    this.transform.localPosition = new Vector3(0f, 0f, -1f * initialFar);
                }
                else
                {
                    this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, new Vector3(0f, 0f, -1f * initialFar), Time.deltaTime * 1f);
                }
            }
        }
        else
        {
            // Outside TPS the camera eases toward the pivot itself at rate 5·deltaTime.
            this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, Vector3.zero, Time.deltaTime * 5f);
        }
    }

    /// <summary>
    /// Each physics step inside a trigger resets the camera to the near distance, and LateUpdate
    /// then only eases outward from there, so the camera stays close while the contact lasts.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        this.transform.localPosition = new Vector3(0f, 0f, -1f * this.near);
    }
}

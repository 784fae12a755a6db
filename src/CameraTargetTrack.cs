/*
 * Keeps this transform on the local player's character each LateUpdate, following its yaw but not
 * its pitch, once Photon reports the player's TagObject.
 */
using UnityEngine;

public class CameraTargetTrack : MonoBehaviour
{
    public static CameraTargetTrack Instance;

    private CharacterControl targetControl;

    private void Awake()
    {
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

        if (this.targetControl == null)
        {
            this.targetControl = (PhotonNetwork.player.TagObject as GameObject).transform.GetComponent<CharacterControl>();
        }
        
        if (this.targetControl != null)
        {
            // Height is clamped to at least -3, so the camera stops following a character that
            // falls below that.
            this.transform.position = new Vector3(
                this.targetControl.transform.position.x,
                Mathf.Clamp(this.targetControl.transform.position.y, -3f, float.MaxValue),
                this.targetControl.transform.position.z);

            this.transform.rotation = Quaternion.AngleAxis(this.targetControl.HorizontalRotationAngle, Vector3.up);
        }
    }
}

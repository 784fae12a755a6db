/*
 * On the owning client, destroys the turret when anything on layer 0, Unity's Default layer,
 * enters this trigger.
 */
using UnityEngine;

public class TurretInsideCheck : MonoBehaviour {
    [SerializeField] TurretHealth turretHealth;
    [SerializeField] PhotonView photonView;

    void OnTriggerEnter(Collider other) {
        if (!photonView.isMine)
            return;

        if (other.gameObject.layer == 0) {
            turretHealth.Die();
        }
    }
}

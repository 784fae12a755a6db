/*
 * Runs a networked trap that catches the first eligible character to enter it. The spawn data
 * gives the owner's character index and the trap duration. Once sprung, the trap swaps its visuals
 * and plays its sound. The client that owns the victim pins it near the trap, and the trap owner's
 * client destroys the trap after the duration. The owner also destroys the trap once the owner
 * character is no longer ALIVE. CheckCount removes surplus traps placed by the same character.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class Trap : Photon.PunBehaviour {
    private static string dieAfterCoroutineText = "DieAfterCoroutine";
    private static string hideAfterCoroutineText = "HideAfterCoroutine";

    protected string interactingLayerName = "Character";
    bool isDestroying = false;

    int interactingLayer;
    protected int layerMaskForReachabilityCheck;

    bool isTouched = false;

    [SerializeField] private float duration;

    [SerializeField] private Transform readyTransform;
    [SerializeField] private Transform onTransform;

    [SerializeField] private AudioSource audioSource;

    [ReadOnly] public double createTime;

    PhotonPlayer ownerPlayer;
    int ownerCharacterIndex;

    [SerializeField] [ReadOnly] CharacterState ownerState;
    [SerializeField] [ReadOnly] CharacterTeam ownerTeam;

    public bool IsDestroying => isDestroying;

    public float Duration => duration;
    public PhotonPlayer OwnerPlayer => ownerPlayer;
    public int OwnerCharacterIndex => ownerCharacterIndex;

    public CharacterState OwnerState => ownerState;
    public CharacterTeam OwnerTeam => ownerTeam;

    void Awake() {
        interactingLayer = LayerMask.NameToLayer(interactingLayerName);
        // The mask has every layer except Loot, Hitbox and Ignore Raycast, so the reachability ray
        // passes through those layers.
        layerMaskForReachabilityCheck = ~(
                                                    (1 << LayerMask.NameToLayer("Loot"))
                                                    | (1 << LayerMask.NameToLayer("Hitbox"))
                                                    | (1 << LayerMask.NameToLayer("Ignore Raycast"))
                                                );
    }

    void Update() {
        if (!photonView.isMine)
            return;

        if (isDestroying)
            return;

        // Only the owning client checks this. The isDestroying guard above keeps Die from being
        // reached again.
        if (ownerState.CurrentState != CharacterStateType.ALIVE) {
            Die();
        }
    }

    void OnTriggerEnter(Collider other) {
        // Casts a ray from 0.25 above the trap to 1 above the collider's transform. If something
        // else is hit first, the entry is ignored.
        if (!CheckReachable(transform.position, Vector3.up * 0.25f, other.transform, Vector3.up * 1f))
            return;

        if (other.gameObject.layer == interactingLayer && !isTouched && other.gameObject != null) {
            var otherState = other.transform.GetComponent<CharacterState>();
            var otherTeam = other.transform.GetComponent<CharacterTeam>();
            var otherMove = other.transform.GetComponent<CharacterMovement>();
            var otherPV = other.transform.GetComponent<PhotonView>();

            if (otherState == null)
                return;

            // A NONE team skips the friendly check, so every character other than the owner can be
            // caught.
            if (ownerTeam.Team != CharacterTeamType.NONE
                && ownerTeam.Team == otherTeam.Team)
                return;

            // The owner is matched by player and character index together, because one player can
            // control several characters.
            if (otherPV.owner == ownerPlayer && otherState.characterIndex == ownerCharacterIndex)
                return;

            if (otherMove.IsTrapped)
                return;

            // Set before anything else, so the trap springs once and later entries are ignored.
            isTouched = true;

            Show();

            audioSource.Play();

            if (otherPV.isMine) {
                // Pins the victim half a unit from the trap centre toward where it stood,
                // flattened and raised 0.25. For example, a victim at (2,0,0) from a trap at the
                // origin gives a target point of (0.5,0.25,0).
                var direction = (otherMove.transform.position - transform.position).normalized * .5f;
                var to = transform.position + new Vector3(direction.x, 0, direction.z) +
                         Vector3.up * 0.25f;

                otherMove.TrappedFor(duration, true, to, true);
            }

            // The string overload passes duration as the coroutine's single argument.
            if (photonView.isMine)
                StartCoroutine(dieAfterCoroutineText, duration);
        }
    }

    /// <summary>
    /// Collects the Trap components among PhotonNetwork.SendMonoMessageTargets and walks them by
    /// descending viewID, skipping this trap. It counts the traps with the same owner player and
    /// character index and destroys each one whose count reaches allowedCount. For example, with
    /// allowedCount 2 and others with IDs 9, 7 and 5, trap 9 is kept and traps 7 and 5 die.
    /// </summary>
    public void CheckCount(int characterIndex, int allowedCount) {
        var targets = new List<Trap>();

        foreach (GameObject target in PhotonNetwork.SendMonoMessageTargets) {
            if (target.gameObject == null)
                continue;

            if (target.GetComponent<Trap>() != null)
                targets.Add(target.GetComponent<Trap>());
        }

        var currentCount = 0;
        foreach (var n in targets.OrderByDescending(n => n.photonView.viewID)) {
            if (n == this)
                continue;

            if (n.OwnerPlayer == ownerPlayer
                && n.OwnerCharacterIndex == ownerCharacterIndex) {
                currentCount += 1;
                if (currentCount >= allowedCount) {
                    n.Die();
                }
            }
        }
    }

    IEnumerator DieAfterCoroutine(float after) {
        yield return new WaitForSeconds(after);

        Die();
    }

    /// <summary>
    /// The flag keeps PhotonNetwork.Destroy from being called twice on the same object.
    /// </summary>
    public void Die() {
        if (isDestroying)
            return;

        isDestroying = true;

        PhotonNetwork.Destroy(gameObject);
    }

    IEnumerator HideAfterCoroutine(float after) {
        yield return new WaitForSeconds(after);

        Hide();
    }

    void Hide() {
        readyTransform.gameObject.SetActive(false);
        onTransform.gameObject.SetActive(false);
    }

    void Show() {
        // Stops a pending hide so the sprung model stays visible.
        StopCoroutine(hideAfterCoroutineText);

        readyTransform.gameObject.SetActive(false);
        onTransform.gameObject.SetActive(true);
    }

    /// <summary>
    /// instantiationData[0] must be the owner's int character index and [1] a float duration. Any
    /// other boxed type makes the cast throw.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info) {
        ownerPlayer = photonView.owner;
        ownerCharacterIndex = (int) photonView.instantiationData[0];
        ownerState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(ownerPlayer, ownerCharacterIndex);
        ownerTeam = ownerState.GetComponent<CharacterTeam>();

        duration = (float) photonView.instantiationData[1];
        createTime = PhotonNetwork.time;

        // Everyone except the owner's client for character index 0 sees the ready model for one
        // second, after which it is hidden.
        if (!photonView.isMine || ownerState.characterIndex != 0)
            StartCoroutine(hideAfterCoroutineText, 1f);
    }

    /// <summary>
    /// Returns true only if the first collider hit within 100 units belongs to toTransform. The
    /// 0.01 step along the ray moves the start point off the source.
    /// </summary>
    public bool CheckReachable(Vector3 fromPosition, Vector3 fromOffset, Transform toTransform, Vector3 toOffset) {
        RaycastHit hitInfo;
        var fireDirection = (toTransform.position + toOffset - (fromPosition + fromOffset)).normalized;

        Physics.Raycast(fromPosition + fromOffset + fireDirection * 0.01f, // avoid hitting self
                        fireDirection, out hitInfo, 100f, layerMaskForReachabilityCheck);

        if (hitInfo.transform == toTransform)
            return true;
        else {
            return false;
        }
    }
}

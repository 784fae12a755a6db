/*
 * Launches a character that stays in its trigger and plays an expand and contract animation. While
 * the board is not expanded, each character-layer contact tries a push. On success, the board sets
 * isExpanded and the animator bool, and a coroutine clears both half a second later. Until then no
 * second launch can happen.
 */
using System.Collections;
using UnityEngine;

public class Springboard : MonoBehaviour {
    [SerializeField] Vector3 forceVector;

    Animator animator;

    [SerializeField] private string interectingLayerName = "Character";

    [SerializeField] bool isExpanded = false;

    private static string landText = "Land";
    private static string jumpText = "Jump";
    private static string isOnText = "IsOn";

    void Awake() {
        animator = GetComponent<Animator>();
    }

    void OnTriggerStay(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer(interectingLayerName)
            && !isExpanded) {
            // A true result here also covers clients that only show the animation.
            if (TryGiveForce(other)) {
                isExpanded = true;

                ShowExpansion();

                StartCoroutine(CheckContractionCoroutine());
            }
        }
    }

    bool TryGiveForce(Collider other) {
        var target = other.GetComponent<CharacterMovement>();

        if (target != null) {
            // Only the client that owns the character moves it. Other clients return true without
            // pushing, so every client still shows the board expanding.
            if (other.GetComponent<PhotonView>().isMine) {
                // forceVector is in local space. TransformVector turns it into world space using
                // the board's rotation and scale.
                var result = target.TryGetForce(transform.position, transform.TransformVector(forceVector), true);

                if (result) {
                    var targetAnimation = other.GetComponent<CharacterAnimation>();

                    // Clearing a pending Land trigger before setting Jump keeps a queued landing
                    // from firing after the launch.
                    targetAnimation.ResetTrigger(landText);
                    targetAnimation.SetTrigger(jumpText);
                }

                return result;
            }
            else {
                return true;
            }
        }
        else {
            return false;
        }
    }

    IEnumerator CheckContractionCoroutine() {
        yield return new WaitForSeconds(.5f);

        if (isExpanded) {
            isExpanded = false;

            ShowContraction();
        }
    }

    void ShowExpansion() {
        if (animator != null) {
            animator.SetBool(isOnText, true);
        }
    }

    void ShowContraction() {
        if (animator != null) {
            animator.SetBool(isOnText, false);
        }
    }
}

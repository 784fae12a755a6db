/*
 * Shows an image for 0.25 seconds, fades its alpha to zero over one second ignoring timeScale,
 * then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class Whitecard : MonoBehaviour
{
    [SerializeField] Image imageToUse;
    void Start()
    {
        StartCoroutine(DestroyThisAfterCrossFade());
    }

    System.Collections.IEnumerator DestroyThisAfterCrossFade()
    {
        yield return new WaitForSeconds(0.25f);
        imageToUse.CrossFadeAlpha(0,1, true);
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}

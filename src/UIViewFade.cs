/*
 * Drives a full-screen fade overlay made of a black Image and a white Image on the canvas named
 * "Fade Canvas". The cover methods make one image opaque at once and clear the other. FadeOut
 * clears both images and then ramps the chosen one to opaque, while FadeIn makes it opaque and
 * then ramps it to clear. Both ramps run in CrossFade, which hides the canvas only when the target
 * alpha is 0, so the overlay stays up after a fade-out until a fade-in finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using System;
using SmartLocalization;
using Random = UnityEngine.Random;

public class UIViewFade : MonoBehaviour
{
    [SerializeField]
    private bool shouldCoverWhenOpen = true;

    [SerializeField]
    private Image fadeImage;
    [SerializeField]
    private Image fadeImageWhite;
    /// <summary>
    /// Covering here means the scene starts behind opaque black, which a FadeIn call then clears.
    /// </summary>
    void Awake()
    {
        if (shouldCoverWhenOpen)
            CoverBlack();
    }

    public void CoverBlack()
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        // Only alpha changes; the colour set on each Image in the editor is kept.
        fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 1f);
        fadeImageWhite.color = new Color(fadeImageWhite.color.r, fadeImageWhite.color.g, fadeImageWhite.color.b, 0f);
    }

    public void CoverWhite()
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 0f);
        fadeImageWhite.color = new Color(fadeImageWhite.color.r, fadeImageWhite.color.g, fadeImageWhite.color.b, 1f);
    }

    public void FadeOutIn(bool isWhite = false, float duration = 1f, float fadeOutDuration = 0.75f, float fadeInDuration = 0.75f)
    {
        StartCoroutine(FadeOutInCoroutine(isWhite, duration, fadeOutDuration, fadeInDuration));
    }

    /// <summary>
    /// The wait counts from the start of the fade-out, so with the defaults the screen stays fully
    /// covered for 0.25 s (1 - 0.75) before the fade-in starts.
    /// </summary>
    private IEnumerator FadeOutInCoroutine(bool isWhite = false, float duration = 1f, float fadeOutDuration = 0.75f, float fadeInDuration = 0.75f)
    {
        FadeOut(isWhite, fadeOutDuration);

        yield return new WaitForSeconds(duration);

        FadeIn(isWhite, fadeInDuration);
    }

    public void FadeIn(bool isWhite = false, float duration = 0.75f)
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        if (!isWhite)
        {
            // Making the image fully opaque first means the fade-in always starts from alpha 1,
            // whatever the overlay showed before.
            CoverBlack();

            StartCoroutine(CrossFade(fadeImage, 0f, duration));
        }
        else
        {
            CoverWhite();

            StartCoroutine(CrossFade(fadeImageWhite, 0f, duration));
        }
    }



    public void FadeOut(bool isWhite = false, float duration = 0.75f)
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        if (!isWhite)
        {
            // Both images are cleared so the other colour cannot linger under the one being
            // ramped, and the ramp starts from alpha 0.
            fadeImageWhite.color = new Color(fadeImageWhite.color.r, fadeImageWhite.color.g, fadeImageWhite.color.b, 0f);
            fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 0f);
            StartCoroutine(CrossFade(fadeImage, 1f, duration));
        }
        else
        {
            fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 0f);
            fadeImageWhite.color = new Color(fadeImageWhite.color.r, fadeImageWhite.color.g, fadeImageWhite.color.b, 0f);
            StartCoroutine(CrossFade(fadeImageWhite, 1f, duration));
        }

    }

    /// <summary>
    /// Moves alpha in a straight line from its current value to target, once per frame, over
    /// duration seconds. For example, going from 1 to 0 over 0.75 s gives an alpha of 1 - 0.3/0.75
    /// = 0.6 after 0.3 s.
    /// </summary>
    private IEnumerator CrossFade(Image image, float target, float duration)
    {
        float passed = 0;
        float original = image.color.a;

        while (passed < duration)
        {
            // Yielding a plain value waits one frame, and deltaTime is added after that wait, so
            // alpha already changes on the first frame.
            yield return -1;
            passed += Time.deltaTime;
            image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(original, target, passed / duration));
        }

        // Lerp clamps t at 1. This final assignment still sets the exact target when duration is 0
        // or less and the loop never runs.
        image.color = new Color(image.color.r, image.color.g, image.color.b, target);

        // Only a fade to clear hides the canvas; a fade to opaque leaves it shown so the cover
        // stays in place.
        if (target == 0f) //Fade In
        {
            UIManager.Instance.HideCanvas("Fade Canvas");
        }
    }
}

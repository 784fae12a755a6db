/*
 * Two identical coroutines ease a CanvasGroup's alpha from its current value to a target over a
 * duration, stepping once per frame end; run them with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class FadeInOut 
{
    public static IEnumerator FadeIn(CanvasGroup group, float alpha, float duration)
    {
        float time = 0;
        float originalAlpha = group.alpha;
        while(time<duration)
        {
            time+= Time.deltaTime;

            // Lerp clamps time/duration to 1, so with duration 0.5 and 0.2s frames the steps reach
            // 40%, 80%, then exactly the target.
            group.alpha = Mathf.Lerp(originalAlpha , alpha, time/duration);

            yield return new WaitForEndOfFrame();
        }
        // This also sets the target when duration is zero or less and the loop never runs.
        group.alpha =  alpha;
    }

    public static IEnumerator FadeOut(CanvasGroup group, float alpha, float duration)
    {
        float time = 0;
        float originalAlpha = group.alpha;
        while(time<duration)
        {
            time+= Time.deltaTime;

            group.alpha = Mathf.Lerp(originalAlpha , alpha, time/duration);

            yield return new WaitForEndOfFrame();
        }
        group.alpha =  alpha;
    }
}

using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows a rewarded ad for a placement and hands its result to the caller, which grants the reward
/// only for ShowResult.Finished.
/// </summary>
public class InterstitialRewardedManager : Singleton<InterstitialRewardedManager>
{
    public void ShowAds(string placement, Action<ShowResult> onResult)
    {
        Debug.Log("InterstitialRewardedManager.ShowAds: " + placement);

        Advertisement.Show(placement, new ShowOptions
        {
            resultCallback = (result) =>
            {
                if (onResult != null)
                {
                    onResult(result);
                }
            }
        });
    }
}

using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows a rewarded ad for a placement and hands its result to the caller, which grants the reward
/// only for ShowResult.Finished. A placement with no ad ready reports Failed.
/// </summary>
public class InterstitialRewardedManager : Singleton<InterstitialRewardedManager>
{
    [SerializeField]
    private string gameId = "";

    void Awake()
    {
        Advertisement.Initialize(gameId);
    }

    public void ShowAds(string placement, Action<ShowResult> onResult)
    {
        Debug.Log("InterstitialRewardedManager.ShowAds: " + placement);

        if (!Advertisement.IsReady(placement))
        {
            if (onResult != null)
            {
                onResult(ShowResult.Failed);
            }
            return;
        }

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

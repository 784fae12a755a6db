/*
 * Wraps Facebook login and Google Play Games sign-in, achievements and leaderboards behind one
 * scene component reached through Instance. Awake starts the Facebook SDK and activates Play Games
 * as the platform behind Unity's Social API, so the Social calls in the later methods go to it.
 * Facebook login runs as a coroutine and reports the user id. The Social methods check
 * Social.localUser.authenticated and return without doing anything when nobody is signed in, so
 * LoginSocialService must succeed first. The report callbacks ignore their success flag.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;

public class SocialPlatformManager : MonoBehaviour
{
    /// <summary>
    /// Each value maps to one achievement id in CompleteAchievement; a value added here needs a
    /// matching case there, or reporting it does nothing.
    /// </summary>
    public enum AchievemenType { BEST_SCORER_1, BEST_SCORER_2, BEST_SCORER_3, BEST_SCORER_4, BEST_SCORER_5, ACE_SURVIOR_1, ACE_SURVIOR_2, ACE_SURVIOR_3, ACE_SURVIOR_4, ACE_SURVIOR_5 }
    /// <summary>
    /// Each value maps to one leaderboard id in UploadLeaderBoard and needs a matching case there
    /// in the same way.
    /// </summary>
    public enum LeaderBoardType { HIGH_SCORE, TOTAL_KILL, KILL_PER_DEATH, TOTAL_GOLD }
    /// <summary>
    /// Looks up the scene's component on first use and caches it; returns null if no such component
    /// exists in the scene.
    /// </summary>
    public static SocialPlatformManager Instance { get { if (instance == null) { instance = FindObjectOfType<SocialPlatformManager>(); } return instance; } }

    private static SocialPlatformManager instance;

    void Awake()
    {
        // Init is asynchronous, and InitCallback finishes setup once the SDK reports back; an SDK
        // that is already initialized only needs ActivateApp.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }

        // Makes Play Games the active Social platform, so Social.localUser and the report calls
        // below use it.
        PlayGamesPlatform.Activate();
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("SocialPlatformManager.InitCallback: Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// The Facebook SDK calls this when its UI hides or shows the game; a timeScale of 0 pauses
    /// time-scaled updates until the value is set back to 1.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public void LoginFaceBookService(Action<string> onSuccess, Action onFailure)
    {
        // Runs as a coroutine on this component, so it stops if the component's game object is
        // destroyed or deactivated before login ends.
        StartCoroutine(WaitForTokenCoroutine(onSuccess, onFailure));
    }

    private System.Collections.IEnumerator WaitForTokenCoroutine(Action<string> onSuccess, Action onFailure)
    {
        // Only the key's presence is checked; the stored token string is not read back. With the
        // key present, this branch polls each frame until FB.IsLoggedIn turns true instead of
        // opening a login prompt, and it has no failure exit or timeout.
        if(PlayerPrefs.HasKey("facebook_access_token"))
        {
            while (!FB.IsLoggedIn)
            {
                yield return 0;
            }

            onSuccess.Invoke(AccessToken.CurrentAccessToken.UserId);
        }
        else
        {
            // Opens the login prompt; the callback checks FB.IsLoggedIn, not the result object, to
            // choose between success and failure.
            FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, result =>
            {
                if(FB.IsLoggedIn)
                {
                    AccessToken accessToken = AccessToken.CurrentAccessToken;

                    Debug.Log("userId => " + accessToken.UserId);

                    foreach(string permission in accessToken.Permissions)
                    {
                        Debug.Log("permission => " + permission);
                    }

                    // Saving the token creates the key, so later calls take the waiting branch
                    // above.
                    PlayerPrefs.SetString("facebook_access_token", accessToken.TokenString);
                    onSuccess.Invoke(accessToken.UserId);
                }
                else
                {
                    Debug.Log("SocialPlatformManager.WaitForTokenCoroutine: User canceled login");
                    onFailure.Invoke();
                }
            });
        }
        
    }

    public void LoginSocialService(Action onSuccess, Action onFailure)
    {
        // Already signed in: reports success at once without calling Authenticate.
        if (Social.localUser.authenticated)
        {
            onSuccess.Invoke();
        }
        else
        {
            // Only the callback's success flag decides which callback runs; the Debug.Log lines do
            // not affect the outcome.
            Social.localUser.Authenticate(success =>
            {
                Debug.Log("SocialPlatformManager.LoginSocialService");
                Debug.Log("sucesss => " + success);
                Debug.Log("authenticated => " + Social.localUser.authenticated);
                Debug.Log("id => " + Social.localUser.id);
                if (success)
                {
                    onSuccess.Invoke();
                }
                else
                {
                    onFailure.Invoke();
                }
            });
        }
    }

    public void LogoutSocialService()
    {
        // Signs out through the Play Games instance only when someone is signed in; the Facebook
        // login and its stored key are left untouched.
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.SignOut();
        }
    }

    public void CompleteAchievement(AchievemenType achievementType, float progressValue)
    {
        // Calls made while signed out are dropped, not queued, so that progress is not sent.
        if (Social.localUser.authenticated == false)
        {
            return;
        }

        // Scales the input by 100, so 0.4 becomes 40 and 1 becomes 100, the value the Social API
        // treats as complete.
        progressValue *= 100;

        // Each case sends to one fixed achievement id; the empty callbacks discard whether the
        // report succeeded.
        switch (achievementType)
        {
            case AchievemenType.BEST_SCORER_1:
                Social.ReportProgress("YOUR_ACHIEVEMENT_BEST_SCORER_I_ID", progressValue, success => { });
                break;
            case AchievemenType.BEST_SCORER_2:
                Social.ReportProgress("YOUR_ACHIEVEMENT_BEST_SCORER_II_ID", progressValue, success => { });
                break;
            case AchievemenType.BEST_SCORER_3:
                Social.ReportProgress("YOUR_ACHIEVEMENT_BEST_SCORER_III_ID", progressValue, success => { });
                break;
            case AchievemenType.BEST_SCORER_4:
                Social.ReportProgress("YOUR_ACHIEVEMENT_BEST_SCORER_IV_ID", progressValue, success => { });
                break;
            case AchievemenType.BEST_SCORER_5:
                Social.ReportProgress("YOUR_ACHIEVEMENT_BEST_SCORER_V_ID", progressValue, success => { });
                break;
            case AchievemenType.ACE_SURVIOR_1:
                Social.ReportProgress("YOUR_ACHIEVEMENT_ACE_SURVIVOR_I_ID", progressValue, success => { });
                break;
            case AchievemenType.ACE_SURVIOR_2:
                Social.ReportProgress("YOUR_ACHIEVEMENT_ACE_SURVIVOR_II_ID", progressValue, success => { });
                break;
            case AchievemenType.ACE_SURVIOR_3:
                Social.ReportProgress("YOUR_ACHIEVEMENT_ACE_SURVIVOR_III_ID", progressValue, success => { });
                break;
            case AchievemenType.ACE_SURVIOR_4:
                Social.ReportProgress("YOUR_ACHIEVEMENT_ACE_SURVIVOR_IV_ID", progressValue, success => { });
                break;
            case AchievemenType.ACE_SURVIOR_5:
                Social.ReportProgress("YOUR_ACHIEVEMENT_ACE_SURVIVOR_V_ID", progressValue, success => { });
                break;
        }
    }

    public void UploadLeaderBoard(LeaderBoardType leaderBoardType, long value)
    {
        // Scores reported while signed out are dropped silently, the same as achievement reports.
        if (Social.localUser.authenticated == false)
        {
            return;
        }

        // The value is sent as given, with no scaling, to the leaderboard id picked by the case.
        switch (leaderBoardType)
        {
            case LeaderBoardType.HIGH_SCORE:
                Social.ReportScore(value, "YOUR_LEADERBOARD_HIGH_SCORE_ID", success => { });
                break;
            case LeaderBoardType.TOTAL_KILL:
                Social.ReportScore(value, "YOUR_LEADERBOARD_TOTAL_KILL_ID", success => { });
                break;
            case LeaderBoardType.KILL_PER_DEATH:
                Social.ReportScore(value, "YOUR_LEADERBOARD_K_D_ID", success => { });
                break;
            case LeaderBoardType.TOTAL_GOLD:
                Social.ReportScore(value, "YOUR_LEADERBOARD_TOTAL_GOLD_ID", success => { });
                break;
        }
    }

    public void ShowLeaderBoard()
    {
        // Nothing is shown while signed out, and the caller gets no signal.
        if (Social.localUser.authenticated == false)
        {
            return;
        }

        Social.ShowLeaderboardUI();
    }

    public void ShowAchievements()
    {
        // Same rule as ShowLeaderBoard: nothing is shown and nothing is returned when signed out.
        if (Social.localUser.authenticated == false)
        {
            return;
        }

        Social.ShowAchievementsUI();
    }
}

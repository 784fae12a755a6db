// Stand-in for the Facebook SDK (Facebook.Unity): initializes at once and signs in a local user of
// this device ("fb_" + the device id) without a dialog. The session is kept in the data folder, as
// the SDK keeps its token on the device, so a later start is still logged in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToList();
        }

        public static AccessToken CurrentAccessToken
        {
            get { return FB.IsInitialized ? FB.LoadSession() : null; }
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        private sealed class LoginResult : ILoginResult
        {
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Initialization completes synchronously and onHideUnity is never called; the SDK
        /// initializes asynchronously and calls that delegate when its dialogs hide or show the
        /// game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            // Only logs here; the SDK reports an app activation event to Facebook.
            Debug.Log("FB.ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LoginResult result = new LoginResult();
            if (IsInitialized)
            {
                AccessToken token = new AccessToken(Guid.NewGuid().ToString("N"), "fb_" + SystemInfo.deviceUniqueIdentifier, permissions ?? new string[0]);
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllLines(SessionPath, new[] { token.TokenString, token.UserId }.Concat(token.Permissions));
                Debug.Log("FB: logged in " + token.UserId);
            }
            if (callback != null)
                callback(result);
        }

        private static string SessionPath
        {
            get { return Path.Combine(Application.persistentDataPath, "facebook_session"); }
        }

        internal static AccessToken LoadSession()
        {
            if (!File.Exists(SessionPath))
                return null;
            string[] lines = File.ReadAllLines(SessionPath);
            return lines.Length < 2 ? null : new AccessToken(lines[0], lines[1], lines.Skip(2));
        }
    }
}

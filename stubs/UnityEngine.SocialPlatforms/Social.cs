// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active
// platform signs in a local user of this device whose id is a prefix and the device id; achievements
// and scores are kept in memory, and the native UIs log what they would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Active is internal here, while Unity's Social.Active is public, so code that sets the
    /// platform through it elsewhere cannot compile against this stub; until something sets it, the
    /// first use creates a Local platform.
    /// </summary>
    public static class Social
    {
        private static ISocialPlatform active;

        internal static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>A user of this device. Sign-in always succeeds and holds for the data folder it was made in.</summary>
    public class LocalUser : ILocalUser
    {
        private readonly string prefix;
        private string signedInFor;

        internal LocalUser(string prefix)
        {
            this.prefix = prefix;
        }

        public bool authenticated
        {
            get { return signedInFor != null && signedInFor == Engine.DataPath; }
        }

        public string id
        {
            get { return authenticated ? prefix + SystemInfo.deviceUniqueIdentifier : "0"; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate((success, error) =>
            {
                if (callback != null)
                    callback(success);
            });
        }

        private void Authenticate(Action<bool, string> callback)
        {
            signedInFor = Engine.DataPath;
            Debug.Log("Social: signed in " + id);
            if (callback != null)
                callback(true, null);
        }

        internal void SignOut()
        {
            signedInFor = null;
        }
    }

    /// <summary>Unity's default platform, used until another is activated.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user;
        private readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public Local() : this("local_")
        {
        }

        protected Local(string userIdPrefix)
        {
            user = new LocalUser(userIdPrefix);
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        protected LocalUser User
        {
            get { return user; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                double before;
                achievements.TryGetValue(achievementID, out before);
                achievements[achievementID] = Math.Max(before, progress);
            }
            if (callback != null)
                callback(ok);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                long best;
                if (!scores.TryGetValue(board, out best) || score > best)
                    scores[board] = score;
            }
            if (callback != null)
                callback(ok);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements UI: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value.ToString("0.#", CultureInfo.InvariantCulture) + "%").ToArray()));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboard UI: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value).ToArray()));
        }
    }
}

// Stand-in for the Google Play Games plugin: PlayGamesPlatform is a social platform that signs in a
// local user of this device ("gp_" + the device id); the plugin types that the src fragments name
// are plain declarations.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform instance;

        private PlayGamesPlatform() : base("gp_")
        {
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            User.SignOut();
        }
    }

    public class TokenClient
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { Success = 0 }

    public struct PlayGamesClientConfiguration
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

// Stand-in for the Google Mobile Ads plugin types that the src fragments name: plain declarations,
// since the game shows no ads through this SDK.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}

namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Represents a reward from a rewarded ad.
    /// </summary>
    public class Reward : EventArgs
    {
        /// <summary>
        /// Gets or sets the reward type. This describes the currency or virtual good the player
        /// receives.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the amount of the reward.
        /// </summary>
        public double Amount { get; set; }
    }
}

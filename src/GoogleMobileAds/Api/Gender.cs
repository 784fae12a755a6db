namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Gender targeting options.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Enum value for unknown gender.
        /// </summary>
        Unknown,

        /// <summary>
        /// Enum value for male gender.
        /// </summary>
        Male,

        /// <summary>
        /// Enum value for female gender.
        /// </summary>
        Female
    }
}

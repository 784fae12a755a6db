namespace GoogleMobileAds.Api.Mediation
{
    using System.Collections.Generic;

    // Abstract class for networks to inherit from to facilitate sending
    // network-specific extras through the mediation extras API.
    public abstract class MediationExtras
    {
        /// <summary>
        /// Each network subclass supplies the builder class name used on Android and the one used
        /// on iOS.
        /// </summary>
        public abstract string AndroidMediationExtraBuilderClassName { get; }

        public abstract string IOSMediationExtraBuilderClassName { get; }

        // Dictionary containing extras to send as part of an AdRequest
        public Dictionary<string, string> Extras { get; protected set; }

        // Public constructor for the Extras dictionary that other SDKs will inherit
        public MediationExtras()
        {
            // The dictionary is created here, so subclasses can add entries at once. Its setter is
            // protected, so only subclasses can replace it.
            this.Extras = new Dictionary<string, string>();
        }
    }
}

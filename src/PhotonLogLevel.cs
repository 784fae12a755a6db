/// <summary>Defines a few levels for PhotonNetwork.logLevel, which controls how much it will log.</summary>
/// <remarks>The logs of Photon might divert from what is described here. Logging is optimized for the use in Unity.</remarks>
public enum PhotonLogLevel
{
    /// <summary>PUN only logs errors. Something you should always see.</summary>
    ErrorsOnly,

    /// <summary>PUN logs errors and some info. Recommended for development.</summary>
    Informational,

    /// <summary>All PUN calls are logged thoroughly to debug your code.</summary>
    Full

}

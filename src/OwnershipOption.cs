using System;


/// <summary>
/// Enum of ownership options for PhotonViews, e.g. used in PhotonNetwork.Instantiate.
/// </summary>
public enum OwnershipOption
{
    /// <summary>
    /// Fixed is 0, so an unset ownership option defaults to Fixed.
    /// </summary>
    Fixed = 0,
    Takeover = 1,
    Request = 2
}

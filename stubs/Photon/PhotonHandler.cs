// Stand-in for Photon PUN Classic's PhotonHandler: the hidden kept object whose frames deliver the local room's callbacks and observed-view updates.
using UnityEngine;

public class PhotonHandler : UnityEngine.MonoBehaviour
{
    private const string PrefsKey = "PUNCloudBestRegion";
    /// <summary>
    /// Never set here; PUN sets it in OnApplicationQuit.
    /// </summary>
    public static bool AppQuits;
    public static bool IsModifiedLib;

    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get
        {
            string stored = PlayerPrefs.GetString(PrefsKey, "");
            if (string.IsNullOrEmpty(stored))
                return CloudRegionCode.none;
            try
            {
                return (CloudRegionCode)System.Enum.Parse(typeof(CloudRegionCode), stored, true);
            }
            catch (System.ArgumentException)
            {
                return CloudRegionCode.none;
            }
        }
        set
        {
            if (value == CloudRegionCode.none)
                PlayerPrefs.DeleteKey(PrefsKey);
            else
                PlayerPrefs.SetString(PrefsKey, value.ToString());
        }
    }

    private void Update()
    {
        PhotonNetwork.Service();
    }

    private void OnDestroy()
    {
        PhotonNetwork.HandlerGone(this);
    }
}

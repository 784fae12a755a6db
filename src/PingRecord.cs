/*
 * Keeps a running sum, count and maximum of the Photon ping, sampled once per interval by a
 * coroutine that InitializeAfterMapLoad resets and restarts; the properties read these totals for
 * the battle report.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Samples the ping to the room's region during the match, for the battle report.
/// </summary>
public class PingRecord : MonoBehaviour
{
    [SerializeField]
    private float sampleInterval = 1f;

    private string region = "";
    private long pingSum;
    private int pingCount;
    private int pingMax;

    public string Region { get { return region; } }
    /// <summary>
    /// With no samples yet the average is 0; samples of 50, 70 and 90 give 70.
    /// </summary>
    public float PingAverage { get { return pingCount == 0 ? 0f : (float)pingSum / pingCount; } }
    public int PingMax { get { return pingMax; } }

    public void InitializeAfterMapLoad()
    {
        region = PhotonNetwork.networkingPeer.CloudRegion.ToString();
        pingSum = 0;
        pingCount = 0;
        pingMax = 0;
        // Stops an earlier sampling loop, so a second call does not sample twice.
        StopAllCoroutines();
        StartCoroutine(RecordPingCoroutine());
    }

    private IEnumerator RecordPingCoroutine()
    {
        while (true)
        {
            if (PhotonNetwork.connected)
            {
                int ping = PhotonNetwork.GetPing();
                pingSum += ping;
                pingCount++;
                pingMax = Mathf.Max(pingMax, ping);
            }
            yield return new WaitForSecondsRealtime(sampleInterval);
        }
    }
}

using UnityEngine;

/// <summary>
/// The match's timer mode (waiting, playing, ending) and the Photon time at which play began.
/// </summary>
public class TimeController : MonoBehaviour
{
    public enum TimerModeType
    {
        WAITING,
        PLAYING,
        ENDING
    }

    public static TimeController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TimeController>();
            }
            return instance;
        }
    }
    private static TimeController instance;

    public TimerModeType timerMode = TimerModeType.WAITING;

    private double startTime;

    // Photon time when this client's match began; play time is measured from it.
    public double StartTime { get { return startTime; } }

    public void InitializeAfterMapLoad()
    {
        startTime = PhotonNetwork.time;
        timerMode = TimerModeType.PLAYING;
    }
}

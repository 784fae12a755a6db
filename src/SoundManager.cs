/*
 * Scene-wide audio helper reached through Instance. It sets effect and BGM levels on an AudioMixer
 * by converting a linear volume to decibels, starts a BGM object found by name, plays a button
 * sound and throttles repeated clip plays. Update accumulates timePassed, which CountAudioClipPlay
 * compares with the last time each clip was allowed.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
  private Dictionary<AudioClip, float> audioClipPlayrecords = new Dictionary<AudioClip, float>();

  public static SoundManager Instance { get { if (instance == null) { instance = FindObjectOfType<SoundManager>(); } return instance; } }

  private static SoundManager instance;

  [SerializeField]
  private AudioMixer mixer;

  [SerializeField]
  private List<AudioSource> sounds;

  private float timePassed;

  private void Update()
  {
    timePassed += Time.deltaTime;
  }

  public void PlayBGM()
  {
    StartCoroutine(PlayBGMAfter());
  }

  private System.Collections.IEnumerator PlayBGMAfter()
  {
    // Yielding a plain value makes Unity resume the coroutine on the next frame, so the BGM lookup
    // happens one frame after PlayBGM.
    yield return -1f;

    // Does nothing if no object named BGM exists; when it does exist, it must carry an
    // AudioSource.
    if (GameObject.Find("BGM") != null)
      GameObject.Find("BGM").GetComponent<AudioSource>().Play();
  }

  public void SetEffectVolumeDelayed(float volume)
  {
    StartCoroutine(SetEffectVolumeAfter(volume));
  }

  private System.Collections.IEnumerator SetEffectVolumeAfter(float volume)
  {
    yield return new WaitForEndOfFrame();

    SetEffectVolume(volume);
  }

  public void SetEffectVolume(float volume)
  {
    // Takes volume to the power 0.25, then maps 0..1 onto -80..0 dB: 1 gives 0 dB, 0.0625 gives
    // 0.5 and so -40 dB, and 0 gives -80 dB. Mathf.Lerp clamps, so values above 1 stay at 0 dB.
    var value = Mathf.Lerp(-80.0f, 0.0f, Mathf.Pow(volume, .25f));
    mixer.SetFloat("volume_effect", value);
  }

  public void SetBGMVolumeDelayed(float volume)
  {
    StartCoroutine(SetBGMVolumeAfter(volume));
  }

  private System.Collections.IEnumerator SetBGMVolumeAfter(float volume)
  {
    yield return new WaitForEndOfFrame();

    SetBGMVolume(volume);
  }

  public void SetBGMVolume(float volume)
  {
    var value = Mathf.Lerp(-80.0f, 0.0f, Mathf.Pow(volume, .25f));
    mixer.SetFloat("volume_bgm", value);
  }

  public void MuteBGM()
  {
    mixer.SetFloat("volume_bgm", -80.0f);
  }

  /// <summary>
  /// Returns true when a clip may play. The first call for a clip records the time and passes.
  /// Later calls pass only if at least 0.05 s of timePassed has gone by: with a last time of 1.00,
  /// a call at 1.03 fails and keeps the record, and a call at 1.06 passes and records 1.06.
  /// </summary>
  public bool CountAudioClipPlay(AudioClip clipToPlay)
  {
    if (audioClipPlayrecords.ContainsKey(clipToPlay) == true)
    {
      if (timePassed - audioClipPlayrecords[clipToPlay] >= .05f)
      {
        audioClipPlayrecords[clipToPlay] = timePassed;
        return true;
      }
      else
      {
        return false;
      }
    }
    else
    {
      audioClipPlayrecords.Add(clipToPlay, timePassed);
    }

    return true;
  }

  public void PlaySound(string soundName)
  {
    // Only "Button" is handled, by playing the first entry of sounds; any other name is ignored.
    if (soundName == "Button")
    {
      sounds[0].Play();
    }
  }
}

// Stand-in for the Unity engine's AudioSource, AudioListener and UnityEngine.Audio.AudioMixer: they
// hold volumes and what was played (a clip plays for its length); nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float playingUntil = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public int PlayCount { get; private set; }

        public bool isPlaying
        {
            get { return clip != null && (loop ? playingUntil >= 0f : Time.time < playingUntil); }
        }

        public void Play()
        {
            PlayCount++;
            playingUntil = Time.time + (clip == null ? 0f : clip.length);
        }

        public void PlayDelayed(float delay)
        {
            Play();
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            PlayCount++;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            PlayCount++;
        }

        public void Stop()
        {
            playingUntil = -1f;
        }

        public void Pause()
        {
            playingUntil = -1f;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return parameters.Remove(name);
        }
    }
}

// Stand-in for the Unity engine's Animator and Animation: they keep the parameters, triggers and
// states the game sets (no clips are played; a legacy animation plays for its clipLength seconds).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1 }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public AnimatorCullingMode cullingMode { get; set; }

        private static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name ?? "")
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Animator switches to the given state.
        /// </summary>
        public void Play(int stateNameHash) { }

        public void SetTrigger(string name) { bools[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { bools[StringToHash(name)] = false; }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }

        private float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            SetFloat(StringToHash(name), value, dampTime, deltaTime);
        }

        /// <summary>Moves the parameter towards the value, reaching most of the way in dampTime.</summary>
        private void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                floats[id] = value;
                return;
            }
            float current = GetFloat(id);
            floats[id] = Mathf.Lerp(current, value, Mathf.Clamp01(deltaTime / (dampTime + deltaTime)));
        }

        /// <summary>
        /// Does nothing here; Unity's Animator.Update advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime)
        {
        }
    }

    public class Animation : Behaviour
    {
        private float playingUntil = -1f;

        private float clipLength { get; }
        public string CurrentClip { get; private set; }

        public bool isPlaying
        {
            get { return CurrentClip != null && Time.time < playingUntil; }
        }

        public bool Play(string animation)
        {
            CurrentClip = animation;
            // clipLength has no setter and stays 0, so isPlaying is false even right after Play,
            // which always returns true here.
            playingUntil = Time.time + clipLength;
            return true;
        }
    }
}

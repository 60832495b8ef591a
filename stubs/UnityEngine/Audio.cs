// A stand-in for the Unity engine, which cannot run here: audio state only, no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff
    }

    public class AudioSource : Behaviour
    {
        private bool started, paused;
        private float playedBefore, resumedAt;
        private AnimationCurve rolloff = new AnimationCurve();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float spread { get; set; }
        public float maxDistance { get; set; } = 500;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        // True from Play until the clip's length has played, always while looping; false while paused.
        public bool isPlaying => started && !paused && clip != null &&
            (loop || playedBefore + Time.realtimeSinceStartup - resumedAt < clip.length);

        public void Play()
        {
            started = true;
            paused = false;
            playedBefore = 0;
            resumedAt = Time.realtimeSinceStartup;
        }

        public void Stop() => started = paused = false;

        public void Pause()
        {
            if (!started || paused)
                return;
            playedBefore += Time.realtimeSinceStartup - resumedAt;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            resumedAt = Time.realtimeSinceStartup;
        }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => rolloff;
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => rolloff = curve;
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    /// <summary>
    /// Keeps the values of its exposed parameters, in decibels.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

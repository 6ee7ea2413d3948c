// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio): clips, sources that keep time
// while playing, and mixers that keep their exposed parameters. Nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff,
        SpatialBlend,
        ReverbZoneMix,
        Spread
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Holds no samples; channels and stream are ignored.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        float level = 1;

        public AudioClip clip { get; set; }
        // Held in 0..1, as the engine does.
        public float volume { get => level; set => level = Mathf.Clamp(value, 0, 1); }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[type] = curve;

        // Read.
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => curves.TryGetValue(type, out AnimationCurve curve) ? curve : null;

        public void Play()
        {
            time = 0;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        // A source that does not loop stops at the end of its clip.
        internal void Advance(float dt)
        {
            if (!isPlaying || !enabled)
                return;
            // Ignores pitch; in Unity a pitch of 2 plays the clip twice as fast.
            time += dt;
            if (time < clip.length)
                return;
            if (loop && clip.length > 0)
                time %= clip.length;
            else
                Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        // The snapshot last transitioned to (read).
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            // Always true; Unity returns false for a name the mixer does not expose.
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(AudioMixer audioMixer) => this.audioMixer = audioMixer;

        public AudioMixer audioMixer { get; }

        /// <summary>
        /// Switches at once, unlike Unity, which blends over timeToReach seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) => audioMixer.CurrentSnapshot = this;
    }
}

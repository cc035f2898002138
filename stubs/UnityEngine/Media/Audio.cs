// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener, AudioMixer): nothing is heard here; sources keep what they are told and play for their clip's length in real time, as Unity's audio clock does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip source;
        float level = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float endsAt, oneShotsEndAt;

        public AudioClip clip
        {
            get => source;
            set
            {
                if (source != value) playing = false;
                source = value;
            }
        }
        public float volume { get => level; set => level = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>True from Play until the clip's length has passed at this pitch (always while looping), or while a one-shot sounds; false once stopped or disabled.</summary>
        public bool isPlaying => isActiveAndEnabled && ((playing && (loop || Time.unscaledTime < endsAt)) || Time.unscaledTime < oneShotsEndAt);

        float Duration(AudioClip c) => c.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f);

        bool Playable()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (source == null || !Playable()) return;
            playing = true;
            endsAt = Time.unscaledTime + Duration(source);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !Playable()) return;
            oneShotsEndAt = Mathf.Max(oneShotsEndAt, Time.unscaledTime + Duration(clip));
        }

        public void Stop()
        {
            playing = false;
            oneShotsEndAt = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>The master volume of everything heard.</summary>
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

// Stand-in for UnityEngine's Animator and AnimationCurve: no clips run here; the animator keeps its parameters and records the triggers set and the states played.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] readonly List<string> triggerLog = new List<string>(), stateLog = new List<string>();

        /// <summary>Every trigger set, by name, in order (for the host).</summary>
        public IReadOnlyList<string> triggers => triggerLog;
        /// <summary>Every state played or cross-faded to, in order (for the host).</summary>
        public IReadOnlyList<string> playedStates => stateLog;

        /// <summary>The CRC-32 of the name, as Unity hashes parameter and state names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
            }
            int hash = (int)~crc;
            names[hash] = name;
            return hash;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            parameters[id] = true;
            triggerLog.Add(names.TryGetValue(id, out var name) ? name : id.ToString());
        }
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => stateLog.Add(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => stateLog.Add(stateName);
        // Leaves the recorder's playback mode; nothing here enters it (StartPlayback is never called), so there is nothing to undo.
        public void StopPlayback() { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() { keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>The curve's value at the time: linear between keys, held at the first and last key outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time <= b.time) return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
            }
            return keys[keys.Length - 1].value;
        }
    }
}

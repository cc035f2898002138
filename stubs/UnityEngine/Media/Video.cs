// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip): nothing is shown here; a player prepares on the next frame and plays for its video's length in real time, as Unity's video clock does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        VideoClip() { }
        /// <summary>A clip of the given length in seconds, as the imported video file would give it (made by the host).</summary>
        public VideoClip(string name, double length) { this.name = name; this.length = length; }
        public double length { get; private set; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Length in seconds of the video at each url, as the file there would tell (set by the host); a url not listed cannot be opened.</summary>
        public static readonly Dictionary<string, double> urlLengths = new Dictionary<string, double>();

        string address;
        VideoClip video;
        [NonSerialized] int run;
        [NonSerialized] bool preparing, playWhenPrepared;

        public string url { get => address; set { Stop(); address = value; } }
        public VideoClip clip { get => video; set { Stop(); video = value; } }
        public double length => video != null ? video.length : address != null && urlLengths.TryGetValue(address, out double l) ? l : 0d;
        [field: NonSerialized] public bool isPrepared { get; private set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }
        [field: NonSerialized] public event EventHandler prepareCompleted;
        [field: NonSerialized] public event EventHandler loopPointReached;

        public void Prepare()
        {
            if (isPrepared || preparing) return;
            if (length <= 0d)
            {
                Debug.LogError($"VideoPlayer cannot open {(video != null ? video.name : address)}");
                return;
            }
            preparing = true;
            int frame = Time.frameCount;
            When(() => Time.frameCount > frame, () =>
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (playWhenPrepared) Play();
            });
        }

        public void Play()
        {
            if (isPlaying) return;
            if (!isPrepared)
            {
                playWhenPrepared = true;
                Prepare();
                return;
            }
            playWhenPrepared = false;
            isPlaying = true;
            float end = Time.unscaledTime + (float)length;
            When(() => Time.unscaledTime >= end, () =>
            {
                isPlaying = false;
                loopPointReached?.Invoke(this);
            });
        }

        public void Stop()
        {
            run++;
            isPlaying = isPrepared = preparing = playWhenPrepared = false;
        }

        // Checks once a frame until ready; a Stop, or the player going inactive (which stops it, as in Unity), ends the wait.
        void When(Func<bool> ready, Action action)
        {
            int mine = run;
            void Poll()
            {
                if (mine != run || !this) return;
                if (!isActiveAndEnabled) Stop();
                else if (ready()) action();
                else Engine.Delay(0f, Poll);
            }
            Engine.Delay(0f, Poll);
        }
    }
}

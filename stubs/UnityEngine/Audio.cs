// Stand-in for Unity's AudioSource and AudioListener (UnityEngine), written for this game's build;
// not Unity's code. No sound is made: a source keeps its clip, volume and settings and reckons
// its play state from the time that has run (real time, as Unity's audio ignores Time.timeScale,
// stopped while AudioListener.pause is set), so isPlaying ends when the clip's length / pitch has
// run unless it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        private static float listener_volume = 1f;
        private static bool listener_pause;
        private static float paused_since;
        private static float paused_total;

        public static float volume
        {
            get { return listener_volume; }
            set { listener_volume = value; }
        }

        public static bool pause
        {
            set
            {
                if (listener_pause == value)
                {
                    return;
                }
                listener_pause = value;
                if (value)
                {
                    paused_since = Time.realtimeSinceStartup;
                }
                else
                {
                    paused_total += Time.realtimeSinceStartup - paused_since;
                }
            }
        }

        /// <summary>Seconds of audio time: real time without the time spent paused.</summary>
        internal static float Clock(bool ignore_pause)
        {
            float now = Time.realtimeSinceStartup;
            if (ignore_pause)
            {
                return now;
            }
            return now - paused_total - (listener_pause ? now - paused_since : 0f);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Samples per second used for timeSamples.</summary>
        private const int sample_rate = 44100;

        private AudioClip source_clip;
        private float source_volume = 1f;
        private bool playing;
        private bool paused;
        private float base_time;
        private float anchor_clock;
        private float source_pitch = 1f;
        private bool source_loop;

        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public bool ignoreListenerPause;

        /// <summary>The clips given to PlayOneShot, with their volume scale, in order.</summary>
        internal List<KeyValuePair<AudioClip, float>> one_shots = new List<KeyValuePair<AudioClip, float>>();

        public AudioClip clip
        {
            get { return source_clip; }
            set
            {
                if (ReferenceEquals(source_clip, value))
                {
                    return;
                }
                Halt();
                source_clip = value;
            }
        }

        public float volume
        {
            get { return source_volume; }
            set { source_volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return source_pitch; }
            set
            {
                float t = time;
                source_pitch = value;
                Anchor(t);
            }
        }

        public bool loop
        {
            get { return source_loop; }
            set
            {
                float t = time;
                source_loop = value;
                Anchor(t);
            }
        }

        public bool isPlaying
        {
            get
            {
                Refresh();
                return playing;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                Refresh();
                float t = CurrentTime();
                float length = ClipLength;
                if (source_loop && length > 0f)
                {
                    t %= length;
                    if (t < 0f)
                    {
                        t += length;
                    }
                }
                return t;
            }
            set
            {
                Refresh();
                Anchor(value);
            }
        }

        public int timeSamples
        {
            get { return (int)(time * sample_rate); }
            set { time = value / (float)sample_rate; }
        }

        private float ClipLength
        {
            get { return source_clip == null ? 0f : source_clip.length; }
        }

        private float Clock()
        {
            return AudioListener.Clock(ignoreListenerPause);
        }

        private float CurrentTime()
        {
            return playing ? base_time + (Clock() - anchor_clock) * Mathf.Abs(source_pitch) : base_time;
        }

        private void Anchor(float t)
        {
            base_time = t;
            anchor_clock = Clock();
        }

        /// <summary>A source that does not loop stops when its clip has run to the end.</summary>
        private void Refresh()
        {
            if (playing && !source_loop && CurrentTime() >= ClipLength)
            {
                Halt();
            }
        }

        private void Halt()
        {
            playing = false;
            paused = false;
            Anchor(0f);
        }

        /// <summary>Plays the clip from the start, or on from where Pause left it.</summary>
        public void Play()
        {
            Refresh();
            if (source_clip == null)
            {
                return;
            }
            if (paused)
            {
                paused = false;
                playing = true;
                Anchor(base_time);
                return;
            }
            playing = true;
            Anchor(0f);
            Refresh();
        }

        public void Stop()
        {
            Halt();
        }

        public void Pause()
        {
            Refresh();
            if (!playing)
            {
                return;
            }
            float t = CurrentTime();
            playing = false;
            paused = true;
            Anchor(t);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>Recorded only: a one-shot plays beside the source's own clip and does not touch it.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            one_shots.Add(new KeyValuePair<AudioClip, float>(clip, volumeScale));
        }

        /// <summary>A copy starts afresh, as a new instance does in Unity: playing its clip when playOnAwake
        /// is set and its object is active, else silent.</summary>
        internal override void AfterClone(Object original)
        {
            one_shots = new List<KeyValuePair<AudioClip, float>>();
            Halt();
            AudioSource source = (AudioSource)original;
            if (playOnAwake && source.go != null && source.go.active_self && source.is_enabled)
            {
                Play();
            }
        }
    }
}

// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip (UnityEngine), written
// for this game's build; not Unity's code. No art is shipped, so nothing moves: a state keeps its
// clip's name and length and reckons its time from Time.time and its speed. A Once/Clamp state
// stops (and rewinds) when its length has run; ClampForever, Loop and PingPong keep playing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    /// <summary>Unity 3's older play mode of Play(name, mode).</summary>
    public enum AnimationPlayMode
    {
        Stop = 0,
        Queue = 1,
        Mix = 2
    }

    public sealed class AnimationClip : Object
    {
        private float clip_length = 1f;

        public WrapMode wrapMode = WrapMode.Default;

        /// <summary>Not Unity's: a clip without art gets its length from whoever builds it.</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Seconds; 1 unless set by whoever builds the clip (Unity reads it from the art).</summary>
        public float length
        {
            get { return clip_length; }
            set { clip_length = value < 0f ? 0f : value; }
        }
    }

    public sealed class AnimationState
    {
        private bool state_enabled;
        private float base_time;
        private float anchor_time;
        private float state_speed = 1f;
        private WrapMode state_wrap_mode;

        public string name;
        public AnimationClip clip;
        public float weight;
        public int layer;

        internal AnimationState(AnimationClip clip, string name, WrapMode wrap_mode)
        {
            this.clip = clip;
            this.name = name;
            state_wrap_mode = wrap_mode;
        }

        internal AnimationState Copy()
        {
            return (AnimationState)MemberwiseClone();
        }

        public float length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        /// <summary>Playing (or, for a state blended in, taking part).</summary>
        public bool enabled
        {
            get
            {
                Refresh();
                return state_enabled;
            }
        }

        public float time
        {
            get
            {
                Refresh();
                return CurrentTime();
            }
            set
            {
                Refresh();
                base_time = value;
                anchor_time = Time.time;
            }
        }

        public float speed
        {
            get { return state_speed; }
            set
            {
                Refresh();
                base_time = CurrentTime();
                anchor_time = Time.time;
                state_speed = value;
            }
        }

        public WrapMode wrapMode
        {
            set
            {
                Refresh();
                state_wrap_mode = value;
            }
        }

        private float CurrentTime()
        {
            return state_enabled ? base_time + (Time.time - anchor_time) * state_speed : base_time;
        }

        /// <summary>Whether the state stops by itself at the end (Once, Clamp and Default do).</summary>
        private bool Ends
        {
            get { return state_wrap_mode != WrapMode.Loop && state_wrap_mode != WrapMode.PingPong && state_wrap_mode != WrapMode.ClampForever; }
        }

        /// <summary>The Time.time at which this playing state reaches its end, or +infinity.</summary>
        internal float EndTime()
        {
            if (!state_enabled || !Ends || state_speed == 0f)
            {
                return float.PositiveInfinity;
            }
            float target = state_speed > 0f ? length : 0f;
            return anchor_time + (target - base_time) / state_speed;
        }

        /// <summary>Stops a Once/Clamp state whose length has run by now; returns the moment it ended, or -1.</summary>
        internal float Refresh()
        {
            float end = EndTime();
            if (end > Time.time)
            {
                return -1f;
            }
            state_enabled = false;
            base_time = 0f;
            anchor_time = Time.time;
            return end;
        }

        /// <summary>Starts playing from the current time (Unity's Play does not rewind a state).</summary>
        internal void Start(float at_time)
        {
            Refresh();
            if (!state_enabled)
            {
                state_enabled = true;
                anchor_time = at_time;
            }
            weight = 1f;
        }

        internal void Restart(float at_time)
        {
            state_enabled = true;
            base_time = 0f;
            anchor_time = at_time;
            weight = 1f;
        }

        /// <summary>Stops and rewinds, as Unity's Stop does.</summary>
        internal void Stop()
        {
            state_enabled = false;
            base_time = 0f;
            anchor_time = Time.time;
            weight = 0f;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> states = new List<AnimationState>();
        private List<KeyValuePair<string, PlayMode>> queue = new List<KeyValuePair<string, PlayMode>>();
        private AnimationClip default_clip;
        private WrapMode wrap_mode = WrapMode.Default;

        public bool playAutomatically = true;

        /// <summary>The default clip; setting one also adds it as a state, so Play() can play it.</summary>
        public AnimationClip clip
        {
            get { return default_clip; }
            set
            {
                default_clip = value;
                if (value != null && GetState(value.name) == null)
                {
                    AddClip(value, value.name);
                }
            }
        }

        /// <summary>Setting it sets the wrap mode of every state, as Unity does.</summary>
        public WrapMode wrapMode
        {
            set
            {
                wrap_mode = value;
                foreach (AnimationState s in states)
                {
                    s.wrapMode = value;
                }
            }
        }

        public bool isPlaying
        {
            get
            {
                Refresh();
                foreach (AnimationState s in states)
                {
                    if (s.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                Refresh();
                return GetState(name);
            }
        }

        public IEnumerator GetEnumerator()
        {
            Refresh();
            return new List<AnimationState>(states).GetEnumerator();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: the clip is null.");
                return;
            }
            RemoveState(newName);
            WrapMode mode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrap_mode;
            states.Add(new AnimationState(clip, newName, mode));
        }

        private void RemoveState(string name)
        {
            states.RemoveAll(s => s.name == name);
        }

        private AnimationState GetState(string name)
        {
            foreach (AnimationState s in states)
            {
                if (s.name == name)
                {
                    return s;
                }
            }
            return null;
        }

        private AnimationState FindOrWarn(string name)
        {
            AnimationState state = GetState(name);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\n"
                    + "Please attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
            }
            return state;
        }

        /// <summary>Ends the states whose length has run and starts queued ones when their turn came.</summary>
        private void Refresh()
        {
            float last_end = -1f;
            foreach (AnimationState s in states)
            {
                last_end = Mathf.Max(last_end, s.Refresh());
            }
            while (queue.Count > 0 && !AnyPlaying())
            {
                KeyValuePair<string, PlayMode> next = queue[0];
                queue.RemoveAt(0);
                AnimationState state = GetState(next.Key);
                if (state == null)
                {
                    continue;
                }
                StopOthers(state, next.Value);
                state.Restart(last_end >= 0f ? last_end : Time.time);
                foreach (AnimationState s in states)
                {
                    last_end = Mathf.Max(last_end, s.Refresh());
                }
            }
        }

        private bool AnyPlaying()
        {
            foreach (AnimationState s in states)
            {
                if (s.enabled)
                {
                    return true;
                }
            }
            return false;
        }

        private void StopOthers(AnimationState keep, PlayMode mode)
        {
            foreach (AnimationState s in states)
            {
                if (s != keep && (mode == PlayMode.StopAll || s.layer == keep.layer))
                {
                    s.Stop();
                }
            }
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            if (default_clip == null)
            {
                return false;
            }
            return Play(default_clip.name, mode);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>Plays the state, stopping the others of its layer (or all); a playing state is not rewound.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            Refresh();
            AnimationState state = FindOrWarn(animation);
            if (state == null)
            {
                return false;
            }
            StopOthers(state, mode);
            state.Start(Time.time);
            return true;
        }

        /// <summary>Unity 3's older form: Stop plays at once, Queue after the others, Mix alongside them.</summary>
        public bool Play(string animation, AnimationPlayMode mode)
        {
            if (mode == AnimationPlayMode.Queue)
            {
                return PlayQueued(animation, QueueMode.CompleteOthers) != null;
            }
            if (mode == AnimationPlayMode.Mix)
            {
                Refresh();
                AnimationState state = FindOrWarn(animation);
                if (state == null)
                {
                    return false;
                }
                state.Start(Time.time);
                return true;
            }
            return Play(animation, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        /// <summary>As Play: nothing is shown, so the fade takes no time.</summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            Play(animation, mode);
        }

        public void Blend(string animation, float targetWeight)
        {
            Blend(animation, targetWeight, 0.3f);
        }

        /// <summary>Plays the state alongside the others with the weight asked.</summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            Refresh();
            AnimationState state = FindOrWarn(animation);
            if (state == null)
            {
                return;
            }
            state.Start(Time.time);
            state.weight = targetWeight;
        }

        public AnimationState PlayQueued(string animation)
        {
            return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            return PlayQueued(animation, queue, PlayMode.StopSameLayer);
        }

        /// <summary>PlayNow starts the state over at once; CompleteOthers starts it when the playing states have ended.</summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            Refresh();
            AnimationState state = FindOrWarn(animation);
            if (state == null)
            {
                return null;
            }
            if (queue == QueueMode.PlayNow)
            {
                state.Restart(Time.time);
                return state;
            }
            this.queue.Add(new KeyValuePair<string, PlayMode>(animation, mode));
            Refresh();
            return state;
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            return PlayQueued(animation, queue, PlayMode.StopSameLayer);
        }

        public bool IsPlaying(string name)
        {
            Refresh();
            AnimationState state = GetState(name);
            return state != null && state.enabled;
        }

        public void Stop(string name)
        {
            Refresh();
            AnimationState state = GetState(name);
            if (state != null)
            {
                state.Stop();
            }
        }

        /// <summary>A copy gets its own states, all at rest; like a new instance in Unity it then plays its
        /// default clip when playAutomatically is set and its object is active.</summary>
        internal override void AfterClone(Object original)
        {
            List<AnimationState> copies = new List<AnimationState>();
            foreach (AnimationState s in states)
            {
                AnimationState copy = s.Copy();
                copy.Stop();
                copies.Add(copy);
            }
            states = copies;
            queue = new List<KeyValuePair<string, PlayMode>>();
            Animation source = (Animation)original;
            if (playAutomatically && default_clip != null && source.is_enabled && source.go != null && source.go.active_self)
            {
                Play();
            }
        }
    }
}

// Stand-in for Unity's legacy animation (UnityEngine): Animation, AnimationState, AnimationClip,
// AnimationCurve, Keyframe, WrapMode, PlayMode. Nothing is drawn or moved: a state that plays
// counts as playing until its clip length has passed on Time.time (a looping clip until it is
// stopped). Missing art: asking for a state or clip that the component lacks gives a blank one of
// that name with length 0, which stops playing on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animation keeps a list of AnimationState objects found by name; Play stops every other state
    /// and starts the named one. Each state keeps its own clock from the Time.time and
    /// Time.frameCount it started on. IsPlaying both answers and ends a run: once the time passes
    /// the clip's end it calls Stop, which rewinds the state to 0. A clip's length grows to the
    /// last key of any curve set on it, so a state's end follows its curves.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); }
        }

        // Time of the last key (0 without keys).
        internal float EndTime
        {
            get
            {
                float end = 0f;
                for (int i = 0; i < m_Keys.Length; i++)
                    end = Math.Max(end, m_Keys[i].time);
                return end;
            }
        }
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<Curve> curves = new List<Curve>();
        [SerializeField] private float m_Length;
        [SerializeField] private float m_FrameRate = 60f;
        [SerializeField] private bool m_Legacy;
        [SerializeField] private WrapMode m_WrapMode;

        private sealed class Curve
        {
            public string relativePath;
            public Type type;
            public string propertyName;
            public AnimationCurve curve;
        }

        public AnimationClip()
        {
        }

        internal AnimationClip(string name, float length) : this()
        {
            this.name = name;
            m_Length = length;
        }

        // Seconds: the end of the last curve set on it, or the length the clip was made with.
        public float length
        {
            get
            {
                float end = m_Length;
                for (int i = 0; i < curves.Count; i++)
                    end = Math.Max(end, curves[i].curve.EndTime);
                return end;
            }
        }

        public float frameRate
        {
            get { return m_FrameRate; }
            set { m_FrameRate = value; }
        }

        public bool legacy
        {
            get { return m_Legacy; }
            set { m_Legacy = value; }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        // Nothing is posed: there is no skeleton to move.
        public void SampleAnimation(GameObject go, float time)
        {
        }

        // Stores the curve (a null curve removes that property's curve).
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.RemoveAll(c => c.relativePath == relativePath && c.type == type && c.propertyName == propertyName);
            if (curve != null)
            {
                curves.Add(new Curve { relativePath = relativePath, type = type, propertyName = propertyName, curve = curve });
            }
        }
    }

    public sealed class AnimationState
    {
        private float storedTime;
        private float m_Speed = 1f;
        private bool playing;
        private float playStartClock;
        private int playStartFrame;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            wrapMode = clip.wrapMode;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        public float speed
        {
            get { return m_Speed; }
            set
            {
                storedTime = time;
                playStartClock = Time.time;
                m_Speed = value;
            }
        }

        // Seconds into the clip; it runs on while the state plays.
        public float time
        {
            get
            {
                if (!IsPlaying())
                    return storedTime;
                return storedTime + (Time.time - playStartClock) * m_Speed;
            }
            set
            {
                storedTime = value;
                playStartClock = Time.time;
            }
        }

        public float normalizedTime
        {
            get
            {
                float len = length;
                return len > 0f ? time / len : 0f;
            }
            set { time = value * length; }
        }

        private bool Loops
        {
            get
            {
                return (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever)
                    && length > 0f;
            }
        }

        internal void Start()
        {
            if (IsPlaying())
                return;
            playing = true;
            playStartClock = Time.time;
            playStartFrame = Time.frameCount;
        }

        internal void Stop()
        {
            playing = false;
            storedTime = 0f;
        }

        // Playing until the time runs past the clip's end (or back past its start when the
        // speed is negative). A state started this frame still counts as playing.
        internal bool IsPlaying()
        {
            if (!playing)
                return false;
            if (Loops || Time.frameCount == playStartFrame)
                return true;
            float t = storedTime + (Time.time - playStartClock) * m_Speed;
            bool ended = m_Speed >= 0f ? t >= length : t <= 0f;
            if (ended)
            {
                Stop();
                return false;
            }
            return true;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();
        [SerializeField] private AnimationClip m_Clip;
        [SerializeField] private bool m_PlayAutomatically = true;

        // The default clip. Missing art: an Animation with none gets a blank one named after its
        // object.
        public AnimationClip clip
        {
            get
            {
                // Unity leaves clip null when no default is set, and Play() then returns false;
                // here the blank clip is kept in m_Clip, so Play() adds and starts a state for it.
                if (m_Clip == null)
                {
                    m_Clip = new AnimationClip(gameObject != null ? gameObject.name : "", 0f);
                }
                return m_Clip;
            }
            set { m_Clip = value; }
        }

        public bool playAutomatically
        {
            get { return m_PlayAutomatically; }
            set { m_PlayAutomatically = value; }
        }

        public bool isPlaying
        {
            get
            {
                for (int i = 0; i < states.Count; i++)
                    if (states[i].IsPlaying())
                        return true;
                return false;
            }
        }

        public AnimationState this[string name]
        {
            // Unity's indexer returns null for a name with no state; here the blank state is also
            // added to the list, so enumeration and isPlaying see it afterwards.
            get { return GetState(name); }
        }

        public AnimationClip GetClip(string name)
        {
            // Unity gives null for an unknown name; this returns the blank clip of the state that
            // GetState adds.
            return GetState(name).clip;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(newName, clip));
        }

        public bool Play()
        {
            AnimationClip c = clip;
            AnimationState state = FindState(c.name);
            if (state == null || state.clip != c)
            {
                AddClip(c, c.name);
            }
            return Play(c.name, PlayMode.StopSameLayer);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        // Every state is on one layer, so both modes stop the other states.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = GetState(animation);
            for (int i = 0; i < states.Count; i++)
            {
                if (states[i] != state)
                    states[i].Stop();
            }
            state.Start();
            // Unity returns false when there is no clip to play; this stub returns true even for a
            // blank state made just now.
            return true;
        }

        public void Stop()
        {
            for (int i = 0; i < states.Count; i++)
                states[i].Stop();
        }

        public void Stop(string name)
        {
            AnimationState state = FindState(name);
            if (state != null)
                state.Stop();
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToArray().GetEnumerator();
        }

        private AnimationState FindState(string name)
        {
            for (int i = 0; i < states.Count; i++)
                if (states[i].name == name)
                    return states[i];
            return null;
        }

        private AnimationState GetState(string name)
        {
            AnimationState state = FindState(name);
            if (state == null)
            {
                state = new AnimationState(name, new AnimationClip(name, 0f));
                states.Add(state);
            }
            return state;
        }
    }
}

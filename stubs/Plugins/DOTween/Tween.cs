// Stand-in for DOTween's tween types (DG.Tweening): Tween, Tweener, Sequence and the small enums.
// A tween holds a target, a duration, an ease and a completion callback; the manager in
// DOTween.cs advances every running one on the engine clock.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    /// <summary>
    /// Base of every tween. Time runs from 0 to Duration; the tween applies its value for a given
    /// time, fires OnComplete once when it reaches the end, and is then dropped.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal Ease? ease;
        internal TweenCallback onComplete;
        internal bool paused;
        internal bool killed;
        internal bool started;
        internal bool completed;
        internal bool nested;
        internal int createdFrame;
        internal float elapsed;

        internal abstract float Duration { get; }

        // Captures start values; called once, when the tween first runs.
        internal abstract void Startup();

        // Applies the state at time (0..Duration) and fires the callbacks of parts that ended.
        internal abstract void Goto(float time);

        internal void EnsureStarted()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
        }

        // Advances a root tween by dt; returns true once it has finished.
        internal bool Advance(float dt)
        {
            EnsureStarted();
            elapsed += dt;
            if (elapsed >= Duration)
            {
                elapsed = Duration;
                Goto(elapsed);
                FireComplete();
                return true;
            }
            Goto(elapsed);
            return false;
        }

        // Jumps to the end, firing the callbacks not yet fired.
        internal void Complete()
        {
            EnsureStarted();
            elapsed = Duration;
            Goto(elapsed);
            FireComplete();
        }

        internal void FireComplete()
        {
            if (completed)
                return;
            completed = true;
            if (onComplete != null)
                onComplete();
        }

        internal bool TargetDestroyed()
        {
            UnityEngine.Object uo = target as UnityEngine.Object;
            return !ReferenceEquals(uo, null) && uo == null;
        }
    }

    /// <summary>
    /// A tween of one value. The setup delegate runs at startup, reads the start value and
    /// returns the applier, which takes the eased progress (0 at start, 1 at the end).
    /// </summary>
    public class Tweener : Tween
    {
        private readonly float duration;
        private readonly Func<Action<float>> setup;
        private readonly Ease defaultEase;
        private Action<float> apply;

        internal Tweener(object target, float duration, Ease defaultEase, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration < 0f ? 0f : duration;
            this.defaultEase = defaultEase;
            this.setup = setup;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override void Startup()
        {
            apply = setup();
        }

        internal override void Goto(float time)
        {
            if (TargetDestroyed())
                return;
            float ratio = duration > 0f ? time / duration : 1f;
            apply(Easing.Evaluate(ease ?? defaultEase, ratio));
        }
    }

    /// <summary>
    /// Tweens played one after another (Append), after an optional lead-in (PrependInterval).
    /// The sequence's own ease (Linear by default) maps its time.
    /// </summary>
    public class Sequence : Tween
    {
        private struct Entry
        {
            public float start;
            public Tween tween;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float duration;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal void AddLast(Tween t)
        {
            TweenManager.Remove(t);
            t.nested = true;
            if (target == null)
                target = t.target;
            entries.Add(new Entry { start = duration, tween = t });
            duration += t.Duration;
        }

        internal void AddLeadIn(float interval)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                Entry e = entries[i];
                e.start += interval;
                entries[i] = e;
            }
            duration += interval;
        }

        internal override void Startup()
        {
        }

        internal override void Goto(float time)
        {
            if (duration > 0f && ease.HasValue)
            {
                float ratio = Easing.Evaluate(ease.Value, time / duration);
                time = Math.Max(0f, Math.Min(duration, ratio * duration));
            }
            bool atEnd = time >= duration;
            for (int i = 0; i < entries.Count; i++)
            {
                Entry e = entries[i];
                if ((time < e.start && !atEnd) || e.tween.killed)
                    continue;
                e.tween.EnsureStarted();
                float local = atEnd ? e.tween.Duration : Math.Min(time - e.start, e.tween.Duration);
                e.tween.elapsed = local;
                e.tween.Goto(local);
                if (local >= e.tween.Duration)
                    e.tween.FireComplete();
            }
        }
    }
}

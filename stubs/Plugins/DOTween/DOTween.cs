// Stand-in for DOTween's entry class and its update loop (DG.Tweening): DOTween.Sequence, Clear,
// useSmoothDeltaTime, and the hidden "[DOTween]" object whose Update advances every running tween
// on the engine clock (Time.deltaTime, so Time.timeScale applies).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Kept for the caller; the engine clock's steps are already even, so plain deltaTime is used.
        public static bool useSmoothDeltaTime;

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>
        /// Kills every tween without completing it. With destroy the hidden driver object goes too
        /// (it is made again by the next tween).
        /// </summary>
        public static void Clear(bool destroy = false)
        {
            TweenManager.KillAll();
            if (destroy)
                TweenManager.DestroyDriver();
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> running = new List<Tween>();
        private static DOTweenDriver driver;

        internal static void Add(Tween t)
        {
            EnsureDriver();
            t.createdFrame = Time.frameCount;
            running.Add(t);
        }

        internal static void Remove(Tween t)
        {
            running.Remove(t);
        }

        private static void EnsureDriver()
        {
            if (driver != null)
                return;
            GameObject go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenDriver>();
        }

        internal static void DestroyDriver()
        {
            if (driver != null)
                Object.Destroy(driver.gameObject);
            driver = null;
        }

        internal static void KillAll()
        {
            foreach (Tween t in running)
                t.killed = true;
            running.Clear();
        }

        // Tweens whose target is the given object (a sequence takes the target of its first part).
        private static List<Tween> OfTarget(object target)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in running)
            {
                if (!t.killed && ReferenceEquals(t.target, target))
                    found.Add(t);
            }
            return found;
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> found = OfTarget(target);
            foreach (Tween t in found)
            {
                if (t.killed)
                    continue;
                running.Remove(t);
                if (complete)
                    t.Complete();
                t.killed = true;
            }
            return found.Count;
        }

        internal static int Pause(object target)
        {
            List<Tween> found = OfTarget(target);
            foreach (Tween t in found)
                t.paused = true;
            return found.Count;
        }

        // One frame: each running tween made before this frame moves on by dt.
        internal static void Update(float dt)
        {
            if (running.Count == 0)
                return;
            int frame = Time.frameCount;
            Tween[] snapshot = running.ToArray();
            foreach (Tween t in snapshot)
            {
                if (t.killed || t.paused || t.createdFrame == frame)
                    continue;
                if (t.TargetDestroyed())
                {
                    t.killed = true;
                    running.Remove(t);
                    continue;
                }
                bool done = t.Advance(dt);
                if (done)
                {
                    t.killed = true;
                    running.Remove(t);
                }
            }
        }
    }

    /// <summary>
    /// The component on the hidden "[DOTween]" object that drives the tweens each frame.
    /// </summary>
    internal class DOTweenDriver : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}

// Stand-in for Unity's coroutines (UnityEngine): Coroutine, the yield instructions and
// AsyncOperation, and the runner that the player loop (Engine.Step) drives.
// What a coroutine may yield, and when it goes on:
//   null or anything unknown    next frame, after Update
//   WaitForSeconds(t)           once t seconds of scaled time (Time.time) have passed, after Update
//   WaitForFixedUpdate          after the next FixedUpdate
//   WaitForEndOfFrame           at the end of this frame
//   Coroutine                   when that coroutine has finished (or was stopped)
//   AsyncOperation              when its isDone is true
//   CustomYieldInstruction      when its keepWaiting is false
//   IEnumerator                 runs it at once as a nested routine and goes on when it ends
// A coroutine stops when its script is destroyed or its GameObject is deactivated (not when the
// script is only disabled), or when an exception leaves it (the exception is logged).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// A load that finishes over frames. Subclasses either override isDone/progress or set
    /// m_IsDone/m_Progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        protected internal bool m_IsDone;
        protected internal float m_Progress;
        private bool m_AllowSceneActivation = true;

        public virtual bool isDone
        {
            get { return m_IsDone; }
        }

        public virtual float progress
        {
            get { return m_Progress; }
        }

        /// <summary>
        /// Stored only: isDone and progress here do not depend on it. In Unity, false holds a scene
        /// load at 0.9 progress, with isDone staying false.
        /// </summary>
        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        /// <summary>
        /// Stored only; in Unity this orders pending asynchronous loads.
        /// </summary>
        public int priority { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal bool m_Done;
        internal CoroutineRunner.Wait m_Kind;
        internal object m_WaitFor;
        internal float m_Until;
        internal int m_YieldFrame;

        internal Coroutine()
        {
        }
    }

    internal static class CoroutineRunner
    {
        internal enum Wait
        {
            Frame,
            Seconds,
            Fixed,
            EndOfFrame,
            Routine,
            Async,
            Custom,
        }

        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame,
        }

        private static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Root = routine;
            co.m_MethodName = methodName;
            co.m_Stack.Add(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            co.m_Done = true;
        }

        internal static void StopWhere(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_All)
            {
                if (!co.m_Done && ReferenceEquals(co.m_Owner, owner) && match(co))
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void StopOwner(Component owner)
        {
            foreach (Coroutine co in s_All)
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_All)
            {
                co.m_Done = true;
            }
            s_All.Clear();
        }

        internal static void Resume(Phase phase)
        {
            if (s_All.Count == 0)
            {
                return;
            }
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (!Object.IsAlive(co.m_Owner))
                {
                    co.m_Done = true;
                    continue;
                }
                if (Ready(co, phase))
                {
                    co.m_WaitFor = null;
                    Advance(co);
                }
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_Kind)
            {
                case Wait.Fixed:
                    return phase == Phase.Fixed;
                case Wait.EndOfFrame:
                    return phase == Phase.EndOfFrame;
                case Wait.Frame:
                    return phase == Phase.Update && co.m_YieldFrame < Time.frameCount;
                case Wait.Seconds:
                    return phase == Phase.Update && co.m_YieldFrame < Time.frameCount && Time.time >= co.m_Until;
                case Wait.Routine:
                    return phase == Phase.Update && ((Coroutine)co.m_WaitFor).m_Done;
                case Wait.Async:
                    return phase == Phase.Update && IsOpDone((AsyncOperation)co.m_WaitFor);
                case Wait.Custom:
                    return phase == Phase.Update && !KeepWaiting((CustomYieldInstruction)co.m_WaitFor);
            }
            return false;
        }

        private static bool IsOpDone(AsyncOperation op)
        {
            try
            {
                return op.isDone;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
        }

        private static bool KeepWaiting(CustomYieldInstruction y)
        {
            try
            {
                return y.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        // Runs the routine up to its next yield and notes what it waits for.
        private static void Advance(Coroutine co)
        {
            int spins = 0;
            while (!co.m_Done)
            {
                // This step cap belongs to the stub. After 100000 steps in one call without a real
                // wait, the coroutine is stopped with an error.
                if (++spins > 100000)
                {
                    Debug.LogError("Coroutine " + co.m_MethodName + " yields finished work without end; stopped");
                    co.m_Done = true;
                    return;
                }
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                        return;
                    }
                    continue;
                }

                object y = top.Current;
                co.m_YieldFrame = Time.frameCount;
                co.m_WaitFor = y;
                if (y == null)
                {
                    co.m_Kind = Wait.Frame;
                    return;
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    co.m_Kind = Wait.Seconds;
                    co.m_Until = Time.time + seconds.m_Seconds;
                    return;
                }
                if (y is WaitForFixedUpdate)
                {
                    co.m_Kind = Wait.Fixed;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.m_Kind = Wait.EndOfFrame;
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    co.m_Kind = Wait.Routine;
                    return;
                }
                if (y is AsyncOperation)
                {
                    co.m_Kind = Wait.Async;
                    return;
                }
                if (y is CustomYieldInstruction)
                {
                    co.m_Kind = Wait.Custom;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Add(nested);
                    continue;
                }
                co.m_Kind = Wait.Frame;
                return;
            }
        }
    }
}

// Stand-in for Unity's player loop and clock (UnityEngine): the engine's state (scene roots, live
// scripts, queues), the script messages found by reflection, and Time.
//
// Engine.Step(deltaSeconds) runs one frame, in this order:
//   clock forward; scene loads due (SceneManager); Start of scripts not started yet;
//   FixedUpdate (as many fixed steps as the clock allows) and WaitForFixedUpdate coroutines;
//   Update; Invoke timers; coroutines (null, WaitForSeconds, AsyncOperation...); LateUpdate;
//   WaitForEndOfFrame coroutines; Destroy calls of the frame.
// Messages are looked up by name on the script's own methods (any access, base classes too; an
// override is called once). Awake runs once, when the object is first active in a scene; OnEnable
// and OnDisable when a script starts or stops being active and enabled; OnDestroy on destroy of
// an awoken script. An exception in a message is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<Component> s_Live = new List<Component>();
        private static readonly List<Component> s_PendingStart = new List<Component>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static int s_Suspend;
        private static bool s_QuitRequested;
        private static bool s_Quit;
        private static bool s_InStep;

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public int frame;
            public bool done;
        }

        // ---- the host's API ----

        /// <summary>Runs one frame of deltaSeconds (scaled by Time.timeScale for scripts).</summary>
        public static void Step(float deltaSeconds)
        {
            if (s_InStep)
            {
                Debug.LogError("Engine.Step called from inside a frame");
                return;
            }
            s_InStep = true;
            try
            {
                Time.Advance(deltaSeconds < 0f ? 0f : deltaSeconds);
                SceneManager.ProcessLoads();
                RunStarts();

                int fixedSteps = Time.FixedStepsDue();
                for (int i = 0; i < fixedSteps; i++)
                {
                    Time.BeginFixedStep();
                    try
                    {
                        RunMessage(m => m.FixedUpdate);
                        CoroutineRunner.Resume(CoroutineRunner.Phase.Fixed);
                    }
                    finally
                    {
                        Time.EndFixedStep();
                    }
                }

                RunMessage(m => m.Update);
                RunInvokes();
                CoroutineRunner.Resume(CoroutineRunner.Phase.Update);
                RunMessage(m => m.LateUpdate);
                CoroutineRunner.Resume(CoroutineRunner.Phase.EndOfFrame);
                RunDestroys();
                s_Live.RemoveAll(c => c.m_Destroyed);
            }
            finally
            {
                s_InStep = false;
            }
        }

        /// <summary>Application.Quit was called; the host should end the loop and call Quit.</summary>
        public static bool QuitRequested
        {
            get { return s_QuitRequested; }
        }

        public static void RequestQuit()
        {
            s_QuitRequested = true;
        }

        /// <summary>Ends the app: OnApplicationQuit on every script, then every object is destroyed.</summary>
        public static void Quit()
        {
            if (s_Quit)
            {
                return;
            }
            s_Quit = true;
            s_QuitRequested = true;
            foreach (Component c in s_Live.ToArray())
            {
                if (!c.m_Destroyed)
                {
                    EngineMessages.Call(c, EngineMessages.Of(c.GetType()).OnApplicationQuit, null);
                }
            }
            foreach (GameObject root in s_Roots.ToArray())
            {
                DestroyNow(root);
            }
            RunDestroys();
        }

        /// <summary>The app goes to or comes back from the background: OnApplicationPause/Focus.</summary>
        public static void Pause(bool paused)
        {
            foreach (Component c in s_Live.ToArray())
            {
                if (!c.m_Destroyed)
                {
                    EngineMessages.Message m = EngineMessages.Of(c.GetType());
                    EngineMessages.Call(c, m.OnApplicationPause, new object[] { paused });
                    EngineMessages.Call(c, m.OnApplicationFocus, new object[] { !paused });
                }
            }
        }

        /// <summary>The root GameObjects of every loaded scene (DontDestroyOnLoad ones too).</summary>
        public static GameObject[] GetRootObjects()
        {
            return RootsSnapshot();
        }

        /// <summary>Destroys everything and sets the clock, scenes and queues back to the start.</summary>
        public static void Reset()
        {
            // A script's OnDestroy may make a new object (a singleton asked for once more): the
            // roots are destroyed again until none is left, a few rounds at most.
            for (int round = 0; round < 5 && s_Roots.Count > 0; round++)
            {
                foreach (GameObject root in s_Roots.ToArray())
                {
                    DestroyNow(root);
                }
            }
            s_Roots.Clear();
            s_Live.Clear();
            s_PendingStart.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroy.Clear();
            s_Invokes.Clear();
            CoroutineRunner.Clear();
            s_Suspend = 0;
            s_QuitRequested = false;
            s_Quit = false;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
        }

        // ---- scene roots ----

        internal static void AddRoot(GameObject go)
        {
            go.m_Scene = SceneManager.SceneForNewObjects();
            go.m_KeepOnLoad = false;
            if (!s_Roots.Contains(go))
            {
                s_Roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_Roots.Remove(go);
        }

        internal static void MoveRoot(GameObject go, int index)
        {
            if (!s_Roots.Remove(go))
            {
                return;
            }
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
        }

        internal static int RootIndex(GameObject go)
        {
            return s_Roots.IndexOf(go);
        }

        internal static GameObject[] RootsSnapshot()
        {
            return s_Roots.ToArray();
        }

        internal static void KeepOnLoad(GameObject root)
        {
            if (root.m_IsAsset)
            {
                return;
            }
            root.m_KeepOnLoad = true;
            root.m_Scene = "DontDestroyOnLoad";
        }

        /// <summary>Components of the type on objects active in a scene.</summary>
        internal static IEnumerable<Component> LiveComponents(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            if (type == null || !typeof(Component).IsAssignableFrom(type) && !type.IsInterface)
            {
                return found;
            }
            foreach (GameObject root in s_Roots.ToArray())
            {
                Collect(root, type, includeInactive, found);
            }
            return found;
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf))
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.m_GameObject, type, includeInactive, found);
            }
        }

        // ---- components and their life ----

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            Component c;
            Component.s_NextOwner = owner;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                Component.s_NextOwner = null;
            }
            c.m_GameObject = owner;
            return c;
        }

        /// <summary>Calls Awake/OnEnable/OnDisable as the component's state asks.</summary>
        internal static void RefreshState(Component c)
        {
            if (s_Suspend > 0 || c.m_Destroyed || c is Transform)
            {
                return;
            }
            GameObject go = c.m_GameObject;
            if (ReferenceEquals(go, null))
            {
                return;
            }
            bool active = IsActiveForLife(c);
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                s_Live.Add(c);
                EngineMessages.Call(c, EngineMessages.Of(c.GetType()).Awake, null);
                if (c.m_Destroyed)
                {
                    return;
                }
                active = IsActiveForLife(c);
            }
            bool want = active && c.IsEnabledForLife();
            if (want && !c.m_Live)
            {
                c.m_Live = true;
                if (!c.m_Started && !c.m_StartQueued)
                {
                    c.m_StartQueued = true;
                    s_PendingStart.Add(c);
                }
                EngineMessages.Call(c, EngineMessages.Of(c.GetType()).OnEnable, null);
            }
            else if (!want && c.m_Live)
            {
                c.m_Live = false;
                if (!active)
                {
                    CoroutineRunner.StopOwner(c);
                }
                EngineMessages.Call(c, EngineMessages.Of(c.GetType()).OnDisable, null);
            }
        }

        /// <summary>
        /// A component that placeholder art gains when asked for it stands for one its prefab
        /// held: that one woke when the object was first active, even if the game hid it since.
        /// So on an object that has been active in a scene it wakes now, active or not.
        /// </summary>
        internal static void WakeAsPrefabPart(Component c)
        {
            if (s_Suspend > 0 || c.m_Destroyed || c.m_Awoken || c is Transform || !c.m_GameObject.InScene() || !c.m_GameObject.m_WasActive)
            {
                return;
            }
            c.m_Awoken = true;
            s_Live.Add(c);
            EngineMessages.Call(c, EngineMessages.Of(c.GetType()).Awake, null);
        }

        private static bool IsActiveForLife(Component c)
        {
            GameObject go = c.m_GameObject;
            return !c.m_Dying && !go.m_Dying && go.activeInHierarchy;
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_Suspend > 0 || go.m_Destroyed)
            {
                return;
            }
            if (!go.m_WasActive && go.activeInHierarchy && go.InScene())
            {
                go.m_WasActive = true;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                RefreshState(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshTree(child.m_GameObject);
            }
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 100 && s_PendingStart.Count > 0; round++)
            {
                Component[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                List<Component> waiting = new List<Component>();
                bool any = false;
                foreach (Component c in batch)
                {
                    if (c.m_Destroyed)
                    {
                        c.m_StartQueued = false;
                        continue;
                    }
                    if (!c.m_Live)
                    {
                        waiting.Add(c);
                        continue;
                    }
                    c.m_StartQueued = false;
                    c.m_Started = true;
                    any = true;
                    object result = EngineMessages.Call(c, EngineMessages.Of(c.GetType()).Start, null);
                    IEnumerator routine = result as IEnumerator;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (routine != null && mb != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
                s_PendingStart.InsertRange(0, waiting);
                if (!any)
                {
                    break;
                }
            }
        }

        private static void RunMessage(Func<EngineMessages.Message, MethodInfo> pick)
        {
            foreach (Component c in s_Live.ToArray())
            {
                if (!c.m_Live || !c.m_Started || c.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = pick(EngineMessages.Of(c.GetType()));
                if (m != null)
                {
                    EngineMessages.Call(c, m, null);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner;
            e.method = method;
            e.time = Time.time + delay;
            e.frame = Time.frameCount;
            s_Invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
                {
                    e.done = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (!e.done && ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
                {
                    return true;
                }
            }
            return false;
        }

        private static void RunInvokes()
        {
            if (s_Invokes.Count == 0)
            {
                return;
            }
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.done)
                {
                    continue;
                }
                if (!Object.IsAlive(e.owner))
                {
                    e.done = true;
                    continue;
                }
                if (e.frame < Time.frameCount && Time.time >= e.time)
                {
                    e.done = true;
                    MethodInfo m = EngineMessages.FindPlain(e.owner.GetType(), e.method);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                        continue;
                    }
                    EngineMessages.Call(e.owner, m, null);
                }
            }
            s_Invokes.RemoveAll(e => e.done);
        }

        // ---- destroying ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!Object.IsAlive(obj) || obj.m_DestroyQueued)
            {
                return;
            }
            if (delay > 0f)
            {
                s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
                return;
            }
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(obj);
        }

        private static void RunDestroys()
        {
            if (s_DelayedDestroy.Count > 0)
            {
                foreach (KeyValuePair<Object, float> p in s_DelayedDestroy.ToArray())
                {
                    if (Time.time >= p.Value)
                    {
                        s_DelayedDestroy.Remove(p);
                        QueueDestroy(p.Key, 0f);
                    }
                }
            }
            for (int round = 0; round < 20 && s_DestroyQueue.Count > 0; round++)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    obj.m_DestroyQueued = false;
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyTree(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform of " + c.name + " is not allowed; destroy the GameObject instead");
                    return;
                }
                if (c.m_Dying)
                {
                    return;
                }
                c.m_Dying = true;
                DisableForDestroy(c);
                if (c.m_Awoken)
                {
                    EngineMessages.Call(c, EngineMessages.Of(c.GetType()).OnDestroy, null);
                }
                if (!ReferenceEquals(c.m_GameObject, null))
                {
                    c.m_GameObject.m_Components.Remove(c);
                }
                MarkDead(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.m_Dying)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
            {
                g.m_Dying = true;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    DisableForDestroy(c);
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed)
                    {
                        c.m_Dying = true;
                        EngineMessages.Call(c, EngineMessages.Of(c.GetType()).OnDestroy, null);
                    }
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
            }
            else
            {
                s_Roots.Remove(go);
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    MarkDead(c);
                }
                g.m_Destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectTree(child.m_GameObject, all);
            }
        }

        private static void DisableForDestroy(Component c)
        {
            if (c.m_Live && !c.m_Destroyed)
            {
                c.m_Live = false;
                CoroutineRunner.StopOwner(c);
                EngineMessages.Call(c, EngineMessages.Of(c.GetType()).OnDisable, null);
            }
        }

        private static void MarkDead(Component c)
        {
            c.m_Destroyed = true;
            c.m_Live = false;
            CoroutineRunner.StopOwner(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                CancelInvokes(mb, null);
            }
        }
    }

    /// <summary>Finds and calls the script message methods by reflection.</summary>
    internal static class EngineMessages
    {
        internal sealed class Message
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo OnDisable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo FixedUpdate;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationQuit;
            public MethodInfo OnApplicationPause;
            public MethodInfo OnApplicationFocus;
        }

        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, Message> s_Messages = new Dictionary<Type, Message>();
        private static readonly Type[] s_Bool = new Type[] { typeof(bool) };

        internal static Message Of(Type type)
        {
            Message m;
            if (s_Messages.TryGetValue(type, out m))
            {
                return m;
            }
            m = new Message();
            m.Awake = Find(type, "Awake", Type.EmptyTypes);
            m.OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
            m.OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
            m.Start = Find(type, "Start", Type.EmptyTypes);
            m.Update = Find(type, "Update", Type.EmptyTypes);
            m.LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
            m.FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes);
            m.OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
            m.OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
            m.OnApplicationPause = Find(type, "OnApplicationPause", s_Bool);
            m.OnApplicationFocus = Find(type, "OnApplicationFocus", s_Bool);
            s_Messages[type] = m;
            return m;
        }

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        // The most derived declaration with that name and those parameters, private ones too.
        private static MethodInfo Find(Type type, string name, Type[] args)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Declared, null, args, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>A method with no parameters, for Invoke.</summary>
        internal static MethodInfo FindPlain(Type type, string name)
        {
            return Find(type, name, Type.EmptyTypes);
        }

        /// <summary>A method for StartCoroutine(name[, value]): no parameter or one, giving IEnumerator.</summary>
        internal static MethodInfo FindRoutineMethod(Type type, string name, object value)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType) || m.ContainsGenericParameters)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && Accepts(ps[0].ParameterType, value))
                    {
                        return m;
                    }
                    if (ps.Length == 0)
                    {
                        best = m;
                    }
                }
                if (best != null)
                {
                    return best;
                }
            }
            return null;
        }

        private static bool Accepts(Type parameterType, object value)
        {
            if (value == null)
            {
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            }
            return parameterType.IsInstanceOfType(value);
        }

        /// <summary>SendMessage: calls the method of that name taking the value (or nothing).</summary>
        internal static bool SendByName(Component c, string name, object value)
        {
            for (Type t = c.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo plain = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.ContainsGenericParameters)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && Accepts(ps[0].ParameterType, value))
                    {
                        Call(c, m, new object[] { value });
                        return true;
                    }
                    if (ps.Length == 0)
                    {
                        plain = m;
                    }
                }
                if (plain != null)
                {
                    Call(c, plain, null);
                    return true;
                }
            }
            return false;
        }

        internal static object Call(Component c, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }

    /// <summary>The engine clock; Engine.Step moves it on.</summary>
    public static class Time
    {
        private static float s_Time;
        private static float s_DeltaTime;
        private static float s_UnscaledTime;
        private static float s_UnscaledDeltaTime;
        private static float s_FixedTime;
        private static float s_FixedDeltaTime = 0.02f;
        private static float s_TimeScale = 1f;
        private static float s_LevelLoadTime;
        private static int s_FrameCount;
        private static bool s_InFixed;
        private const int MaxFixedStepsPerFrame = 50;

        public static float time
        {
            get { return s_InFixed ? s_FixedTime : s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        /// <summary>Seconds of frames run since the start (the player loop's own clock).</summary>
        public static float realtimeSinceStartup
        {
            // In this stub this is the sum of the frame lengths passed to Engine.Step, so it stays
            // fixed within a frame, unlike Unity, where realtimeSinceStartup reads the real clock
            // and moves on even while one frame runs.
            get { return s_UnscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Advance(float unscaled)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = unscaled;
            s_UnscaledTime += unscaled;
            s_DeltaTime = unscaled * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static int FixedStepsDue()
        {
            int n = 0;
            float t = s_FixedTime;
            // In this stub a long frame is capped only by this count of 50 fixed steps, and
            // Time.time still takes the whole delta, unlike Unity, which first caps the frame's
            // deltaTime at Time.maximumDeltaTime.
            while (t + s_FixedDeltaTime <= s_Time && n < MaxFixedStepsPerFrame)
            {
                t += s_FixedDeltaTime;
                n++;
            }
            if (n == MaxFixedStepsPerFrame)
            {
                // Too far behind: skip the rest rather than run a burst of steps.
                s_FixedTime = s_Time - n * s_FixedDeltaTime;
            }
            return n;
        }

        internal static void BeginFixedStep()
        {
            s_FixedTime += s_FixedDeltaTime;
            s_InFixed = true;
        }

        internal static void EndFixedStep()
        {
            s_InFixed = false;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = s_Time;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedTime = 0f;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
            s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            s_InFixed = false;
        }
    }
}

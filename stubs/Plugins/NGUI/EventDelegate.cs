// Stand-in for NGUI's EventDelegate: a call to a named method on a MonoBehaviour (found by
// reflection, with its parameters' values) or to a plain C# callback, kept in lists that buttons,
// toggles, bars and tweens run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds either a plain callback or a target MonoBehaviour with a method name. Execute looks the
/// method up by reflection on each call, preferring one whose parameter count matches the stored
/// parameters, converts each Parameter's value to the matching argument type, and invokes it. The
/// static Add helpers skip entries that make the same call, and the static Execute runs a list in
/// order.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// One argument of the call: the value set through value, or else the named field/property
    /// of obj, or else obj itself.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        public Type expectedType = typeof(void);

        private object mValue;
        private bool mValueSet;

        public Parameter()
        {
        }

        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        public object value
        {
            get
            {
                if (mValueSet)
                    return mValue;
                if (obj == null)
                    return null;
                if (!string.IsNullOrEmpty(this.field))
                    return ReadMember(obj, this.field);
                return obj;
            }
            set
            {
                mValue = value;
                mValueSet = true;
            }
        }

        private static object ReadMember(object source, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = source.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (fi != null)
                    return fi.GetValue(source);
                PropertyInfo pi = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (pi != null && pi.CanRead)
                    return pi.GetValue(source);
            }
            return null;
        }
    }

    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    [SerializeField] private Parameter[] mParameters;

    private Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        MethodInfo mi = FindMethod();
        int count = mi != null ? mi.GetParameters().Length : 0;
        mParameters = new Parameter[count];
        for (int i = 0; i < count; ++i)
            mParameters[i] = new Parameter();
    }

    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
                mParameters = new Parameter[0];
            return mParameters;
        }
    }

    private MethodInfo FindMethod()
    {
        if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName))
            return null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        int wanted = mParameters != null ? mParameters.Length : -1;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo found = null;
            foreach (MethodInfo mi in t.GetMethods(flags))
            {
                if (mi.Name != mMethodName)
                    continue;
                if (wanted < 0 || mi.GetParameters().Length == wanted)
                    return mi;
                if (found == null)
                    found = mi;
            }
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Calls the method (or callback). False when there is nothing live to call.
    /// </summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }

        if (mTarget == null)
            return false;

        MethodInfo method = FindMethod();
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName);
            return false;
        }

        ParameterInfo[] infos = method.GetParameters();
        object[] args = new object[infos.Length];
        for (int i = 0; i < infos.Length; ++i)
        {
            object v = null;
            if (mParameters != null && i < mParameters.Length && mParameters[i] != null)
                v = mParameters[i].value;
            args[i] = Convert(v, infos[i].ParameterType);
        }

        try
        {
            method.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    /// <summary>
    /// Fits a parameter value to the method's parameter type (GameObject to one of its
    /// components and back, default values for missing arguments).
    /// </summary>
    private static object Convert(object v, Type type)
    {
        if (v == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(v))
            return v;
        if (v is GameObject go && typeof(Component).IsAssignableFrom(type))
            return go.GetComponent(type);
        if (v is Component comp && type == typeof(GameObject))
            return comp.gameObject;
        if (v is Component c2 && typeof(Component).IsAssignableFrom(type))
            return c2.gameObject.GetComponent(type);
        try
        {
            return System.Convert.ChangeType(v, type);
        }
        catch (Exception)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    private bool SameCall(EventDelegate other)
    {
        if (other == null)
            return false;
        if (mCallback != null || other.mCallback != null)
            return mCallback != null && mCallback.Equals(other.mCallback);
        return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
    }

    private bool SameCallback(Callback callback)
    {
        return mCallback != null && mCallback.Equals(callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
            return null;
        foreach (EventDelegate d in list)
        {
            if (d != null && d.SameCallback(callback))
                return d;
        }
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null)
            return;
        foreach (EventDelegate d in list)
        {
            if (d != null && d.SameCall(ev))
                return;
        }
        list.Add(ev);
    }

    /// <summary>
    /// Runs every delegate of the list in order; the list may change while it runs.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        // NGUI's delegates can be marked one-shot and are then removed from the list after they
        // run; this stub has no such flag, so every entry stays in the list.
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate d = list[i];
            if (d != null)
                d.Execute();
        }
    }

    public override string ToString()
    {
        if (mCallback != null)
            return mCallback.Method.Name;
        return (ReferenceEquals(mTarget, null) ? "null" : mTarget.GetType().Name) + "/" + mMethodName;
    }
}

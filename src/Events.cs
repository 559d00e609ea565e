/*
 * Routes game events through a static registry that maps each EventEnum value to a list of
 * handlers taking zero to three typed arguments. Subscribe wraps a delegate in a handler object
 * and appends it. Invoke first sweeps out handlers whose target was destroyed, then hands the
 * arguments to each remaining handler through its SetParam methods and calls it. A handler runs
 * only when it is not blocked, its arguments matched the declared types, and any MonoBehaviour
 * target's GameObject is active. Unsubscribe removes by handler or by delegate, and Block toggles
 * every handler of one event.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Events : MonoBehaviour
{
	/// <summary>
	/// Shared by every caller and never cleared here; an event's list is created on its first
	/// Subscribe and stays even after it empties.
	/// </summary>
	static Dictionary<EventEnum, List<Handler>> mHandlers = new Dictionary<EventEnum, List<Handler>>();

	public abstract class Handler
	{
		/// <summary>
		/// Blocked handlers remain registered and are not swept; Invoke just skips them until Block
		/// clears the flag.
		/// </summary>
		protected bool mBlocked = false;

		public bool blocked
		{
			get { return mBlocked; }
			set { mBlocked = value; }
		}

		public abstract bool valid { get; }
		public abstract void Invoke();

		/// <summary>
		/// Base versions ignore the argument, so a handler with fewer parameters than an Invoke
		/// call still runs and drops the extras; for example, a HandlerImpl0 fires on
		/// Invoke&lt;int&gt;.
		/// </summary>
		public virtual void SetParam1<T>(T param) {}
		public virtual void SetParam2<T>(T param) {}
		public virtual void SetParam3<T>(T param) {}
	}

	public class HandlerImpl0 : Handler
	{
		public delegate void Method();

		public Method method = null;

		public override bool valid
		{
			// A null Target means a static method, which stays valid; for an instance target,
			// Equals(null) is true once a UnityEngine.Object has been destroyed, which makes the
			// handler invalid.
			get	{ return (method != null) && (method.Target == null || !method.Target.Equals(null)); }
		}

		public override void Invoke()
		{
			if (method != null && !mBlocked)
			{
				// Targets that are not MonoBehaviours always run; a MonoBehaviour target runs only
				// while its own GameObject is active (activeSelf, not the parent chain).
				MonoBehaviour script = method.Target as MonoBehaviour;
				if (script == null || script.gameObject.activeSelf)
				{
					method();
				}
			}
		}
	}

	public class HandlerImpl1<T> : Handler
	{
		public delegate void Method(T param);

		public Method method = null;
		/// <summary>
		/// Boxed last argument, kept between calls and replaced on every Invoke&lt;T&gt; just
		/// before this handler is invoked.
		/// </summary>
		object mParam = null;

		public override bool valid
		{
			get	{ return (method != null) && (method.Target == null || !method.Target.Equals(null)); }
		}

		public override void Invoke()
		{
			// Beyond the base checks, this also requires a non-null argument and a non-null
			// Target, so a null argument or a static method is skipped here.
			if (method != null && !mBlocked && mParam != null && method.Target != null && !method.Target.Equals(null))
			{
				MonoBehaviour script = method.Target as MonoBehaviour;
				if (script == null || script.gameObject.activeSelf)
				{
					method((T)mParam);
				}
			}
		}

		public override void SetParam1<P1>(P1 param)
		{
			// A derived type is accepted; any other type, such as int where long is expected,
			// clears the parameter so the handler is skipped.
			if (param is T)
			{
				mParam = param;
			}
			else
			{
				mParam = null;
			}
		}
	}

	public class HandlerImpl2<T1, T2> : Handler
	{
		public delegate void Method(T1 param1, T2 param2);

		public Method method = null;
		object mParam1 = null;
		object mParam2 = null;

		public override bool valid
		{
			get	{ return (method != null) && (method.Target == null || !method.Target.Equals(null)); }
		}
		public override void Invoke()
		{
			if (!mBlocked && method != null && mParam1 != null && mParam2 != null && method.Target != null && !method.Target.Equals(null))
			{
				MonoBehaviour script = method.Target as MonoBehaviour;
				if (script == null || script.gameObject.activeSelf)
				{
					method((T1)mParam1, (T2)mParam2);
				}
			}
		}

		/// <summary>
		/// Same type rule as HandlerImpl1: a mismatched or null argument is stored as null, which
		/// makes Invoke skip the call.
		/// </summary>
		public override void SetParam1<P1>(P1 param)
		{
			if (param is T1)
			{
				mParam1 = param;
			}
			else
			{
				mParam1 = null;
			}
		}

		public override void SetParam2<P2>(P2 param)
		{
			if (param is T2)
			{
				mParam2 = param;
			}
			else
			{
				mParam2 = null;
			}
		}
	}

	public class HandlerImpl3<T1, T2, T3> : Handler
	{
		public delegate void Method(T1 param1, T2 param2, T3 param3);

		public Method method = null;
		object mParam1 = null;
		object mParam2 = null;
		object mParam3 = null;

		public override bool valid
		{
			get	{ return (method != null) && (method.Target == null || !method.Target.Equals(null)); }
		}
		public override void Invoke()
		{
			if (!mBlocked && method != null && mParam1 != null && mParam2 != null && mParam3 != null && method.Target != null && !method.Target.Equals(null))
			{
				MonoBehaviour script = method.Target as MonoBehaviour;
				if (script == null || script.gameObject.activeSelf)
				{
					method((T1)mParam1, (T2)mParam2, (T3)mParam3);
				}
			}
		}

		public override void SetParam1<P1>(P1 param)
		{
			if (param is T1)
			{
				mParam1 = param;
			}
			else
			{
				mParam1 = null;
			}
		}

		public override void SetParam2<P2>(P2 param)
		{
			if (param is T2)
			{
				mParam2 = param;
			}
			else
			{
				mParam2 = null;
			}
		}

		public override void SetParam3<P3>(P3 param)
		{
			if (param is T3)
			{
				mParam3 = param;
			}
			else
			{
				mParam3 = null;
			}
		}
	}

	/// <summary>
	/// Duplicates are allowed: subscribing the same method twice adds two handlers, and it runs
	/// twice per event. The returned handler is the key for Unsubscribe(type, handler) and carries
	/// the blocked flag.
	/// </summary>
	public static Handler Subscribe(EventEnum type, HandlerImpl0.Method method)
	{
		List<Handler> targets = null;

		if (!mHandlers.TryGetValue(type, out targets))
		{
			targets = new List<Handler>();
			mHandlers.Add(type, targets);
		}

		HandlerImpl0 newTarget = new HandlerImpl0();
		newTarget.method = method;
		targets.Add(newTarget);
		return newTarget;
	}

	public static void Unsubscribe(EventEnum type, Handler handler)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			// Removes by reference; an unknown handler or event type is a no-op.
			targets.Remove(handler);
		}
	}

	public static void Unsubscribe(EventEnum type, HandlerImpl0.Method method)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			// Matches the exact handler class and delegate equality (same target and method). Only
			// the first match is removed; when none is found, Find yields null and Remove(null)
			// just returns false.
			Handler find = targets.Find(x => x.GetType() == typeof(HandlerImpl0) && ((HandlerImpl0)x).method == method);
			targets.Remove(find);
		}
	}

	public static void Unsubscribe<T>(EventEnum type, HandlerImpl1<T>.Method method)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			Handler find = targets.Find(x => x.GetType() == typeof(HandlerImpl1<T>) && ((HandlerImpl1<T>)x).method == method);
			targets.Remove(find);
		}
	}

	public static void Unsubscribe<T1, T2>(EventEnum type, HandlerImpl2<T1, T2>.Method method)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			Handler find = targets.Find(x => x.GetType() == typeof(HandlerImpl2<T1, T2>) && ((HandlerImpl2<T1, T2>)x).method == method);
			targets.Remove(find);
		}
	}

	public static void Unsubscribe<T1, T2, T3>(EventEnum type, HandlerImpl3<T1, T2, T3>.Method method)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			Handler find = targets.Find(x => x.GetType() == typeof(HandlerImpl3<T1, T2, T3>) && ((HandlerImpl3<T1, T2, T3>)x).method == method);
			targets.Remove(find);
		}
	}

	public static Handler Subscribe<T>(EventEnum type, HandlerImpl1<T>.Method method)
	{
		List<Handler> targets = null;

		if (!mHandlers.TryGetValue(type, out targets))
		{
			targets = new List<Handler>();
			mHandlers.Add(type, targets);
		}

		HandlerImpl1<T> newTarget = new HandlerImpl1<T>();
		newTarget.method = method;
		targets.Add(newTarget);
		return newTarget;
	}

	public static Handler Subscribe<T1, T2>(EventEnum type, HandlerImpl2<T1, T2>.Method method)
	{
		List<Handler> targets = null;

		if (!mHandlers.TryGetValue(type, out targets))
		{
			targets = new List<Handler>();
			mHandlers.Add(type, targets);
		}

		HandlerImpl2<T1, T2> newTarget = new HandlerImpl2<T1, T2>();
		newTarget.method = method;
		targets.Add(newTarget);
		return newTarget;
	}

	public static Handler Subscribe<T1, T2, T3>(EventEnum type, HandlerImpl3<T1, T2, T3>.Method method)
	{
		List<Handler> targets = null;

		if (!mHandlers.TryGetValue(type, out targets))
		{
			targets = new List<Handler>();
			mHandlers.Add(type, targets);
		}

		HandlerImpl3<T1, T2, T3> newTarget = new HandlerImpl3<T1, T2, T3>();
		newTarget.method = method;
		targets.Add(newTarget);
		return newTarget;
	}

	private static void Sweep(List<Handler> targets)
	{
		// Invalid entries are gathered first and removed afterwards, because removing inside the
		// foreach would throw for a modified collection.
		List<Handler> removed = new List<Handler>();

		foreach(var item in targets)
		{
			if (!item.valid)
			{
				removed.Add(item);
			}
		}

		foreach(var item in removed)
		{
			targets.Remove(item);
		}
	}

	public static void Invoke(EventEnum type)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			Sweep(targets);
			// Runs the newest subscriber first, unlike the parameterized overloads, which go
			// oldest first; walking backwards on the live list lets a handler remove itself
			// without the loop skipping the next one.
			for (int i = targets.Count - 1; i >= 0; --i)
			{
				targets[i].Invoke();
			}
		}
	}

	public static void Invoke<T>(EventEnum type, T param)
	{
		List<Handler> targets = null;
		if (mHandlers.TryGetValue(type, out targets))
		{
			Sweep(targets);
			// Iterates a copy, so a handler that subscribes or unsubscribes on this type during
			// the call does not disturb this pass.
			foreach(var item in targets.ToArray())
			{
				// Each handler keeps these arguments until its next dispatch; a HandlerImpl2 or
				// HandlerImpl3 reached here gets only its first argument updated.
				item.SetParam1<T>(param);
				item.Invoke();
			}
		}
	}

	public static void Invoke<T1, T2>(EventEnum type, T1 param1, T2 param2)
	{
		List<Handler> targets = null;
		if (mHandlers.TryGetValue(type, out targets))
		{
			Sweep(targets);
			foreach(var item in targets.ToArray())
			{
				item.SetParam1<T1>(param1);
				item.SetParam2<T2>(param2);
				item.Invoke();
			}
		}
	}

	public static void Invoke<T1, T2, T3>(EventEnum type, T1 param1, T2 param2, T3 param3)
	{
		List<Handler> targets = null;
		if (mHandlers.TryGetValue(type, out targets))
		{
			Sweep(targets);
			foreach(var item in targets.ToArray())
			{
				item.SetParam1<T1>(param1);
				item.SetParam2<T2>(param2);
				item.SetParam3<T3>(param3);
				item.Invoke();
			}
		}
	}

	/// <summary>
	/// Affects only handlers already registered for the type; ones subscribed later start
	/// unblocked, and an unknown type does nothing.
	/// </summary>
	public static void Block(EventEnum type, bool status)
	{
		List<Handler> targets = null;

		if (mHandlers.TryGetValue(type, out targets))
		{
			foreach(var item in targets)
			{
				item.blocked = status;
			}
		}
	}
}

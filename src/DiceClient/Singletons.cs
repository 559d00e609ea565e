/*
 * Provides lazily created global instances. MonoSingleton<T> returns a cached component; otherwise
 * it finds one in the scene, or adds one to a GameObject named after the type's full name (e.g.
 * "DiceClient.LocalRePlay"), creating that object if it does not exist. DontDestroyOnLoad marks
 * the instance as persistent and registers its object with AppMgr, and OnDestroy clears the cache
 * only for instances that are not persistent. Singleton<T> creates a plain object with new T() on
 * first access, until Release clears it.
 */
using System;
using UnityEngine;

namespace DiceClient
{
/// <summary>
/// Unity Object Singleton
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T s_instance;
	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (T)FindObjectOfType(typeof(T));
				
				if (s_instance == null)
				{
					string className = typeof(T).ToString();
					
					GameObject go = GameObject.Find(className);
					
					
					if (go == null)
					{
						go = new GameObject();
						go.name = className;
					}
					
					s_instance = go.AddComponent<T>();
				}
			}

			return s_instance;
		}
	}

	protected bool keepOnDestroy;

	protected virtual void DontDestroyOnLoad()
	{
		this.keepOnDestroy = true;
		// Calls UnityEngine.Object's static overload; this method takes no arguments and does not
		// call itself.
		DontDestroyOnLoad(gameObject);
		MonoSingleton<AppMgr>.Instance.AddObject(gameObject);
	}

	protected virtual void OnDestroy()
	{
		if (this.keepOnDestroy == false)
			s_instance = default(T);
	}

	protected virtual void OnApplicationQuit()
	{
		// Always cleared on quit, even for persistent instances.
		s_instance = default(T);
	}
}


/// <summary>
/// c# Object Singleton
/// </summary>
public abstract class Singleton<T> where T : new()
{
	protected Singleton() { }

	static T s_instance = default(T);
	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new T();
			}

			return s_instance;
		}
	}

    protected virtual void Release()
    {
        // The next Instance access then builds a new T.
        s_instance = default(T);
    }
}
}

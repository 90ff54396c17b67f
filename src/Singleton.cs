/*
 * Base for scene objects that should exist once. The first Awake detaches the object to the scene
 * root, keeps it across scene loads, publishes it as Instance and calls SubclassAwake. Any later
 * copy destroys its own GameObject. SubclassAwakeEveryTime runs on every Awake, even in a copy
 * that is being destroyed. Quitting clears Instance.
 */
using System;

using UnityEngine;

public class Singleton<T>
	: MonoBehaviour
	where T : UnityEngine.Object
{
	public static T Instance { get; private set; }
	
	void Awake()
	{
		if(Instance == null)
		{
			// Detached first because DontDestroyOnLoad applies to root objects.
			gameObject.transform.parent = null;
			DontDestroyOnLoad (gameObject);

			// Reads T from the same GameObject, so T must be a component on it, normally the
			// subclass itself.
			Instance = GetComponent<T>();
			
			NotifySubclassAboutAwake();
		}
		else if(Instance != this)
		{
			Destroy(gameObject);
		}

		NotifySubclassAboutAwakeEveryTime();
	}
	
	void OnApplicationQuit() 
	{
		Destroy(gameObject);
		Instance = null;
	}

	protected virtual void SubclassAwake()
	{
	}

	protected virtual void SubclassAwakeEveryTime()
	{
	}

	private void NotifySubclassAboutAwake()
	{
		SubclassAwake ();
	}

	private void NotifySubclassAboutAwakeEveryTime()
	{
		SubclassAwakeEveryTime ();
	}
}

using UnityEngine;

/// <summary>
/// One live instance of T at a time, reachable through the static Instance. Awake registers the
/// first instance; a second one (for example a DontDestroyOnLoad object whose scene loads again)
/// does not replace it. OnDestroy clears Instance only when the destroyed object is the registered
/// one, so the next Awake of a T registers again.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	private static T instance;

	/// <summary>
	/// The registered instance; before its Awake has run, the scene's T found by type (a script
	/// that wakes earlier can reach it); null when none is alive (a destroyed object compares
	/// equal to null).
	/// </summary>
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				T[] found = FindObjectsOfType<T>();
				instance = found.Length > 0 ? found[0] : null;
			}
			return instance;
		}
	}

	public static bool DoesInstanceExist()
	{
		return Instance != null;
	}

	protected virtual void Awake()
	{
		if (instance != null && instance != this)
		{
			Debug.LogWarning("[SingletonMonoBehaviour] second " + typeof(T).Name + " on " + name + " ignored, the first stays Instance");
			return;
		}
		instance = (T)this;
	}

	protected virtual void OnDestroy()
	{
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
	}
}

using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	public static T instance { get; private set; }

	protected virtual void Awake()
	{
		CheckInstance();
	}

	// Registers the first instance and keeps it across scene loads; a later copy removes only itself,
	// as managers may share a GameObject.
	protected bool CheckInstance()
	{
		if (instance == null)
		{
			instance = (T)this;
			DontDestroyOnLoad(gameObject);
			return true;
		}
		if (instance == this)
			return true;

		Destroy(this);
		return false;
	}

	public static void DestroyInstance()
	{
		if (instance != null)
			Destroy(instance);
		instance = null;
	}
}

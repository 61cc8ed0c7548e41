using UnityEngine;

/// <summary>
/// Singleton base of the controllers: the first instance is kept across scene loads, any later one is destroyed.
/// </summary>
public abstract class IController<T> : MonoBehaviour where T : IController<T>
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = (T)this;
		DontDestroyOnLoad(gameObject);
	}
}

using UnityEngine;

/// <summary>
/// Component reached through a static Instance: the cached one while alive, else the one in the
/// scene, else a new persistent object holding it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					instance = go.AddComponent<T>();
					DontDestroyOnLoad(go);
				}
			}
			return instance;
		}
	}
}

using UnityEngine;

/// <summary>
/// Lazily finds or creates one T; a created instance is placed on a new GameObject kept across
/// scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance = null;
	private static bool destroyed = false;
	private static System.Object obj = new System.Object();

	public static T Init()
	{
		return Instance;
	}

	public static T Instance
	{
		get
		{
			// Once any Singleton<T> is destroyed, this static flag stays set and Instance returns
			// null for T for the rest of the run.
			if (destroyed)
			{
				Debug.LogError("[Singleton] Instance '" + typeof(T) + "' already destroyed on application quit. Returning null.");
				return null;
			}

			lock(obj)
			{
				if (instance == null)
				{
					// Search for existing instance.
					T[] instances = (T[])FindObjectsOfType(typeof(T));

					if (instances.Length > 0)
					{
						// Grab the first instance in the scene.
						instance = instances[0];

						// With duplicates in the scene, the first one found is used and the others
						// are kept.
						if (instances.Length > 1)
						{
							Debug.LogError("[Singleton] " + instances.Length + " instances detected!!!");
							return instance;
						}

						Debug.Log("[Singleton] Using existing instance: " + instance.gameObject.name);
						return instance;
					}

					// Create new instance if one doesn't already exist.
					GameObject instanceGO = new GameObject();

					// Set the name for easier debugging.
					instanceGO.name = "(Singleton) " + typeof(T).ToString();

					// Make instance persistent.
					DontDestroyOnLoad(instanceGO);
					instance = instanceGO.AddComponent<T>();
					return instance;
				}
				else
				{
					return instance;
				}
			}
		}
	}

    /// <summary>
    /// Sets the per-type flag that Instance checks.
    /// </summary>
    public void OnDestroy()
	{
		destroyed = true;
	}
}

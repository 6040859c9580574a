using UnityEngine;

/// <summary>
/// Loads assets from Resources. A missing asset gives null, which GameDataManager takes as a
/// sign to drop the game data that needs it.
/// </summary>
public class ResourceManager
{
	private static ResourceManager mInstance;
	public static ResourceManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new ResourceManager();
			}
			return mInstance;
		}
	}

	public Object Load(string path, System.Type type = null)
	{
		return (type == null) ? Resources.Load(path) : Resources.Load(path, type);
	}

	/// <summary>
	/// Instantiates the prefab at path under parent; callers set the local position and scale.
	/// </summary>
	public GameObject LoadAndInstantiate(string path, Transform parent, System.Type type = null)
	{
		GameObject go = Object.Instantiate(Load(path, type)) as GameObject;
		go.transform.parent = parent;
		return go;
	}
}

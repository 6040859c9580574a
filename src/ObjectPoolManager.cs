using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses guests and coins. Each prefab path has its own pool; a new object is made only when
/// none in the pool is free.
/// </summary>
public class ObjectPoolManager
{
	private static ObjectPoolManager mInstance;
	public static ObjectPoolManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new ObjectPoolManager();
			}
			return mInstance;
		}
	}

	private Dictionary<string, List<GameObject>> mPools = new Dictionary<string, List<GameObject>>();

	/// <summary>
	/// guestIndex indexes GameDataManager.guests. A guest is free once Guest.RemoveFromParent has
	/// run: inactive and on floor 0. Guests queued outside a store are inactive too, but keep their
	/// floor.
	/// </summary>
	public GameObject GetGuestObject(int guestIndex)
	{
		string path = string.Format("Guest/{0}", GameDataManager.instance.guests[guestIndex].prefab);
		return Get(path, go => !go.activeSelf && go.GetComponent<Guest>().Floor == 0);
	}

	/// <summary>
	/// Returns an active object from the pool of "Effect/Fx_{type}"; one is free when inactive.
	/// </summary>
	public GameObject GetReusableObject(ObjectType type)
	{
		GameObject go = Get(string.Format("Effect/Fx_{0}", type), obj => !obj.activeSelf);
		go.SetActive(true);
		return go;
	}

	private GameObject Get(string path, Predicate<GameObject> isFree)
	{
		List<GameObject> pool;
		if (!mPools.TryGetValue(path, out pool))
		{
			pool = new List<GameObject>();
			mPools.Add(path, pool);
		}

		GameObject go = pool.Find(isFree);
		if (go == null)
		{
			go = ResourceManager.instance.LoadAndInstantiate(path, null);
			pool.Add(go);
		}
		return go;
	}

	/// <summary>
	/// Destroys every pooled object, for a rebuild of the stores after the user data is replaced.
	/// </summary>
	public void Reset()
	{
		foreach (List<GameObject> pool in mPools.Values)
		{
			foreach (GameObject go in pool)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
		mPools.Clear();
	}
}

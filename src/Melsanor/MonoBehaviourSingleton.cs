using UnityEngine;

namespace Melsanor
{
	/// <summary>
	/// Instance finds the live T, or creates one on a new object kept across scene loads. It
	/// declares no Awake, OnApplicationQuit or IsAlive, so subclasses may declare their own.
	/// </summary>
	public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
	{
		private static T mInstance = null;

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = FindObjectOfType<T>();
					if (mInstance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						mInstance = go.AddComponent<T>();
					}
				}
				return mInstance;
			}
		}
	}
}

/*
 * Gives each subclass one shared component: Instance returns one already in the scene or
 * registered in Awake, or else creates a GameObject that survives scene loads. OnApplicationQuit
 * clears the instance.
 */
using UnityEngine;

namespace SSUnityGameLib {
public abstract class SSUnitySingleton<T> : MonoBehaviour where T : SSUnitySingleton<T>
{
	public static bool isAlive = false;
	private static T m_Instance = null;
	
	public static T Instance  
	{  
		get  
		{  
			if (m_Instance == null)  
			{  
				// An instance found in the scene is not made DontDestroyOnLoad here.
				m_Instance = FindObjectOfType(typeof(T)) as T;
				if (m_Instance == null)  
				{  
					m_Instance = new GameObject(typeof(T).ToString() + "(Singleton)", typeof(T)).GetComponent<T>();
					DontDestroyOnLoad(m_Instance.gameObject);
					isAlive = true;  
				}  
			}
			
			return m_Instance;  
		}  
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this as T;
			isAlive = true;
		}
	}

	protected void OnApplicationQuit()
	{
		m_Instance = null;
		isAlive = false;
	}
}

} // end of namespace.

/*
 * Sets the app badge count and registers or unregisters for push by calling static methods of a
 * Java class through the Android bridge. The macOS editor ignores every call and other platforms
 * only log it. Each call opens and disposes its own class handle, so the methods share no state.
 */
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityGamePush : MonoBehaviour {

public static void SetBadgeCnt(int badgeCnt)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGamePush"))
		{
			cls.CallStatic("setBadgeCnt", badgeCnt);
		}
	}
	else
	{
		Debug.Log(string.Format("SSUnityGamePush.SetBadgeCnt({0})", badgeCnt));
	}
}

public static void RegisterPush()
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGamePush"))
		{
			cls.CallStatic("registerPush");
		}
	}
	else
	{
		Debug.Log(string.Format("SSUnityGamePush.RegisterPush()"));
	}
}

public static void UnregisterPush()
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGamePush"))
		{
			cls.CallStatic("unregisterPush");
		}
	}
	else
	{
		Debug.Log(string.Format("SSUnityGamePush.UnregisterPush()"));
	}
}

} // end of class.

} // end of namespace.

/*
 * Schedules and cancels local notifications by passing each call to a static Java class through
 * the Android bridge. On the macOS editor every call does nothing, and on any other platform it
 * only writes a debug line. The three methods share no state, so they may be called in any order.
 */
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityGameLocalPush : MonoBehaviour {

/// <summary>
/// key is the same value RemoveLocalPush takes, and date is passed on as text without being parsed.
/// </summary>
public static void AddLocalPush(string key, string date, string msg, int badgeCnt, string picturePathForAndroid = "")
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGameLocalPush"))
		{
			cls.CallStatic("addLocalPush", key, date, msg, badgeCnt, picturePathForAndroid);
		}
	}
	else
	{
		Debug.Log(string.Format("SSUnityGameLocalPush.AddLocalPush({0},{1},{2},{3}", key, date, msg, badgeCnt));
	}
}

public static void RemoveLocalPush(string key)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGameLocalPush"))
		{
			cls.CallStatic("removeLocalPush", key);
		}
	}
	else
	{
		Debug.Log(string.Format("SSUnityGameLocalPush.RemoveLocalPush({0})", key));
	}
}

public static void RemoveAllLocalPushes()
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGameLocalPush"))
		{
			cls.CallStatic("removeAllLocalPushes");
		}
	}
	else
	{
		Debug.Log("SSUnityGameLocalPush.RemoveAllLocalPushes()");
	}
}

} // end of class.

} // end of namespace.

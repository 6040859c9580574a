/*
 * Opens a URL in a web view on Android through a shared native object, does nothing on the macOS
 * editor, and elsewhere opens the URL in the system browser with Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;


namespace SSUnityGameLib {
public class SSUnityGameWebView : SSUnitySingleton<SSUnityGameWebView> {

void Awake()
{
}

AndroidJavaObject getAndroidInstance()
{
	using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGameWebView"))
	{
		return cls.CallStatic<AndroidJavaObject>("sharedInstance");
	}
}

public void ShowWebView(string url)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		getAndroidInstance().Call("showWebView", url);
	}
	else
	{
		Application.OpenURL(url);
	}
}

} // end of class.

} // end of namespace.

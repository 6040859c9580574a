// Sign-in (Google Play Games / Game Center), leaderboard and achievements through the native plugin on
// Android. Stand-in part: the sign-in service is not rebuilt, so off-device (and on Android when the plugin
// cannot start a sign-in) Login answers "not signed in" through SetOnLoginResult on a later frame; off-device
// the rest only logs.
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityGameCenter : SSUnitySingleton<SSUnityGameCenter> {

static string CLASS_NAME = "com.example.ssgamelib.SSGameCenter";
static bool mEnableSavedGame = false;
bool mSignedIn = false;

public delegate void deleOnLoginResult(bool isSucc);
public deleOnLoginResult SetOnLoginResult;

static public bool EnableSavedGame
{
	set { mEnableSavedGame = value; }
}

void Awake()
{
	if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
		{
			cls.CallStatic("setUnityListener", gameObject.name);
		}
	}
}

// The answer comes on a later frame, as a plugin's does (GameScene.LoginGameCenter sets its dark panel
// after calling this): through OnLoginResult when the plugin starts a sign-in, else "not signed in".
public void Login()
{
	if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
		{
			if (cls.CallStatic<bool>("login", mEnableSavedGame))
			{
				return;
			}
		}
	}
	Invoke("NotSignedIn", 0f);
}

void NotSignedIn()
{
	OnLoginResult("False");
}

public void OnLoginResult(string b)
{
	mSignedIn = b.Equals("True");
	if (SetOnLoginResult != null)
	{
		SetOnLoginResult(mSignedIn);
	}
}

public bool DidGameCenterAuthenticationComplete()
{
	return mSignedIn;
}

public void ShowLeaderboard(string leaderboardId)
{
	Call("showLeaderboard", leaderboardId);
}

public void ShowAchievementUI()
{
	Call("showAchievementUI");
}

public void ReportAchievementProgress(string achievementId, float percent)
{
	Call("reportAchievementProgress", achievementId, percent);
}

void Call(string method, params object[] args)
{
	if (Application.platform == RuntimePlatform.Android)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
		{
			cls.CallStatic(method, args);
		}
	}
	else
	{
		Debug.Log(string.Format("SSUnityGameCenter.{0}({1})", method, string.Join(",", args)));
	}
}

} // end of class.

} // end of namespace.

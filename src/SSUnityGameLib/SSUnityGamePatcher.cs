/*
 * Fronts a patching service: on Android each call goes to a shared native object, while on the
 * macOS editor and other platforms most calls go to SSUnityGamePatcherDummyImpl, which runs the
 * same flow in C#. Both sides report back through the OnSSPatcher methods, which pass each event
 * to whatever delegate the game has assigned. The check step is a round trip: the file list
 * arrives in OnSSPatcherCheckToBeUpdatedFileUnity, the game's handler returns the filtered list,
 * and ResumeCheckToBeUpdatedFile hands it back so downloading can go on. InitPatcher must run
 * first, since it stores the ids and starts the flow.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib {
public class SSUnityGamePatcher : SSUnitySingleton<SSUnityGamePatcher> {

public delegate string deleCheckToBeUpdatedFileUnity(string jsonData);
public delegate void deleEventPopupClosed(bool willBeLaunchOtherApp);
public delegate void delePatchComplete();
public delegate void deleDownloadStatus(float percent);
public delegate void deleFirstTimeAppInstall();

/// <summary>
/// A null handler means its event is dropped; for this one it also means the check is never resumed
/// from here.
/// </summary>
public deleCheckToBeUpdatedFileUnity SetOnCheckToBeUpdatedFileUnity;
public deleEventPopupClosed SetOnEventPopupClosed;
public delePatchComplete SetOnPatchComplete;
public deleDownloadStatus SetOnDownloadStatus;
public deleFirstTimeAppInstall SetOnFirstTimeAppInstall;

private string mAppId;
public string AppId { get { return mAppId; } }
private string mCmsId;
public string CmsId { get { return mCmsId; } }

void Awake() 
{
	Debug.Log("SSPatcher INIT");
	// Gives the native side this GameObject's name so it can address the OnSSPatcher methods by
	// name; off Android this does nothing.
	SetUnityListener(gameObject);
}

// Android
AndroidJavaObject getAndroidInstance()
{
	// Looks up the shared native object on every call; only the class handle is disposed, not the
	// returned object.
	using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGamePatcher"))
	{
		return cls.CallStatic<AndroidJavaObject>("sharedInstance");
	}
}



// unity listener .
public void OnSSPatcherCheckToBeUpdatedFileUnity(string jsonData)
{
	if (SetOnCheckToBeUpdatedFileUnity == null) return;
	string dataToPatcher = SetOnCheckToBeUpdatedFileUnity(jsonData);
	ResumeCheckToBeUpdatedFile(dataToPatcher);
}

public void OnSSPatcherEventPopupClosed(string willBeLaunchOtherApp)
{
	if (SetOnEventPopupClosed == null) return;
	// Any value other than "1", including null, reads as false.
	bool bWillBeLaunchOtherApp = (willBeLaunchOtherApp == "1" ? true : false);
	SetOnEventPopupClosed(bWillBeLaunchOtherApp);
}

public void OnSSPatcherPatchComplete()
{
	if (SetOnPatchComplete == null) return;
	SetOnPatchComplete();
}

public void OnSSPatcherDownloadStatus(string percent)
{
	if (SetOnDownloadStatus == null) return;
	// The text must parse as a float in the current culture; the dummy sends values from 0 to 100.
	float fPercent = float.Parse(percent);
	SetOnDownloadStatus(fPercent);
}

public void OnSSPatcherFirstTimeAppInstall()
{
	if(SetOnFirstTimeAppInstall == null) return;
	SetOnFirstTimeAppInstall();
}

void SetUnityListener(GameObject go)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		string goName = go.name;
		getAndroidInstance().Call("setUnityListener", goName);
	}
}

public void InitPatcher(string cmsId, string appId, string dnsPrefix)
{
	// The ids are stored before the null check, so CmsId and AppId are set even when dnsPrefix is
	// null and nothing is started.
	mCmsId = cmsId;
	mAppId = appId;
	if (dnsPrefix == null)
	{
		return;
	}
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.InitPatcher(cmsId, appId, dnsPrefix);
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		// The native side takes the three settings as one JSON object string with the keys cmsId,
		// appId and dnsPrefix.
		JObject obj = new JObject();
		obj["cmsId"] = cmsId;
		obj["appId"] = appId;
		obj["dnsPrefix"] = dnsPrefix;
		getAndroidInstance().Call("initPatcher", obj.ToString());
	}
	else
	{
		SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.InitPatcher(cmsId, appId, dnsPrefix);
	}
}

public bool IsPatchFileExist(string url)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.IsPatchFileExist(url);
	}
	if (Application.platform == RuntimePlatform.Android)
	{
		return getAndroidInstance().Call<bool>("isPatchFileExist", url);
	}
	return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.IsPatchFileExist(url);
}

public string GetPatchFilePath(string url)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.GetPatchFilePath(url);
	}
	if (Application.platform == RuntimePlatform.Android)
	{
		return getAndroidInstance().Call<string>("getPatchFilePath", url);
	}
	return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.GetPatchFilePath(url);
}

public string GetListConfig()
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.GetListConfig();
	}
	if (Application.platform == RuntimePlatform.Android)
	{
		return getAndroidInstance().Call<string>("getListConfig");
	}
	return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.GetListConfig();
}

public void ShowEvents()
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.ShowEvents();
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		getAndroidInstance().Call("showEvents");
	}
	else
	{
		SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.ShowEvents();
	}
}

public string CalcMD5(string path)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.CalcMD5(path);
	}
	if (Application.platform == RuntimePlatform.Android)
	{
		return getAndroidInstance().Call<string>("calcMD5", path);
	}
	return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.CalcMD5(path);
}

public string GetTextDataFromUrl(string url)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.GetTextDataFromUrl(url);
	}
	if (Application.platform == RuntimePlatform.Android)
	{
		return getAndroidInstance().Call<string>("getTextDataFromUrl", url);
	}
	return SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.GetTextDataFromUrl(url);
}

/// <summary>
/// Only Android acts on this; on other platforms the flag is ignored.
/// </summary>
public void SetUnityMode(bool b)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		getAndroidInstance().Call("setUnityMode", b);
	}
}

/// <summary>
/// Called by OnSSPatcherCheckToBeUpdatedFileUnity with the handler's result; in the dummy this
/// rebuilds the download list and starts downloading.
/// </summary>
public void ResumeCheckToBeUpdatedFile(string jsonDataToFiltered)
{
	if (Application.platform == RuntimePlatform.OSXEditor)
	{
		SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.ResumeCheckToBeUpdatedFile(jsonDataToFiltered);
	}
	else if (Application.platform == RuntimePlatform.Android)
	{
		getAndroidInstance().Call("resumeCheckToBeUpdatedFile", jsonDataToFiltered);
	}
	else
	{
		SSUnitySingleton<SSUnityGamePatcherDummyImpl>.Instance.ResumeCheckToBeUpdatedFile(jsonDataToFiltered);
	}
}



/// <summary>
/// Reads a long from the native side and narrows it to uint; there is no platform branch, so this
/// needs the Android bridge.
/// </summary>
public uint GetVirtualMemory()
{
	return (uint)getAndroidInstance().Call<long>("HWUtilsGetAvailableMem");
}

public bool CheckFreeSpace(long need_space)
{
	// Like GetVirtualMemory, this goes straight to a static Java class with no platform branch;
	// need_space is passed on unchanged.
	using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGameContentProxy"))
	{
		return cls.CallStatic<bool>("checkFreeSpace", need_space);
	}
}

}

} // end of namespace.

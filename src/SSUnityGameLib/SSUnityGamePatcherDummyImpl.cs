/*
 * Runs a simple patch flow in C# for platforms without the native patcher. A state machine fetches
 * a version document, reads the list URL from it, fetches the list, hands it to SSUnityGamePatcher
 * for filtering, and then downloads and checks each chosen file into persistent storage.
 * MoveNextState stores the next state and schedules CommandDispatcher, so each step runs in a
 * later call rather than inside the previous one. The flow waits at DiffList until
 * ResumeCheckToBeUpdatedFile is called back with the filtered list; any failure jumps to End,
 * which still reports 100 percent and completion.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SSUnityGameLib {
public class SSUnityGamePatcherDummyImpl : SSUnitySingleton<SSUnityGamePatcherDummyImpl> {

private enum SimplePatcherState
{
	Begin,
	DownloadVersion,
	DownloadList,
	DiffList,
	CheckFileAndDownload,
	End
};

/// <summary>
/// One entry of the filtered list: Json.NET fills url and checksum from the matching keys of each
/// array element, and checksum is compared with the hex MD5 of the downloaded bytes.
/// </summary>
public class WebFile
{
	public string url;
	public string checksum; 
};

private SimplePatcherState mState;
private string mVersion = string.Empty;
private string mVersionUrl = string.Empty;

private string mListData = string.Empty;
private string mListDataUrl = string.Empty;
private List<WebFile> mDownloadList = new List<WebFile>();

private bool mUsePhoneConfig = true;

public void SetUsePhoneConfiguration(bool b) { mUsePhoneConfig = b; }

private void MoveNextState(SimplePatcherState s)
{
	mState = s;
	// Invoke looks CommandDispatcher up by name, so renaming that method stops the flow without
	// any error at compile time.
	Invoke("CommandDispatcher", 0.01f);
}

private IEnumerator _DownlaodData()
{
	WWW wVersion = new WWW(mVersionUrl);
	while (!wVersion.isDone)
	{
		if (wVersion.error != null)
		{
			break;
		}
		yield return new WaitForEndOfFrame();
	}
	
	if (wVersion.error != null)
	{
		Debug.Log(string.Format("SimplePatcherState. DownloadVersion failed. error({0}). url({1})", wVersion.error.ToString(), mVersionUrl));
		MoveNextState(SimplePatcherState.End);
		yield break;
	}
	mVersion = wVersion.text;
	
	// The version text must be JSON with a listdata object holding url; otherwise Parse or the
	// indexer chain throws and the coroutine ends in this state.
	JToken listDataUrl = JObject.Parse(mVersion)["listdata"]["url"];
	mListDataUrl = listDataUrl.ToString();
	
	MoveNextState(SimplePatcherState.DownloadList);
	
	yield break;
}


private void CommandDispatcher()
{
	switch (mState)
	{
	case SimplePatcherState.Begin:
		{
			SSUnitySingleton<SSUnityGamePatcher>.Instance.OnSSPatcherDownloadStatus("0");
			MoveNextState(SimplePatcherState.DownloadVersion);
		} break;
	case SimplePatcherState.DownloadVersion:
		{
			StartCoroutine(_DownlaodData());
		} break;
	case SimplePatcherState.DownloadList:
		{
			WWW w = new WWW(mListDataUrl);
			while (!w.isDone)
			{

			}
			if (w.error != null)
			{
				Debug.Log(string.Format("SimplePatcherState. DownloadList failed. error({0}). url({1})", w.error.ToString(), mListDataUrl));
				MoveNextState(SimplePatcherState.End);
				return;
			}
			// Only the list's data member is kept; GetListConfig returns it and DiffList passes it
			// on.
			mListData = JObject.Parse(w.text)["data"].ToString();
			MoveNextState(SimplePatcherState.DiffList);
		} break;
	case SimplePatcherState.DiffList:
		{
			// always to be updated.
			SSUnitySingleton<SSUnityGamePatcher>.Instance.OnSSPatcherCheckToBeUpdatedFileUnity(mListData);
		} break;
	case SimplePatcherState.CheckFileAndDownload:
		{
			StartCoroutine(DownloadProgress());
		} break;
	case SimplePatcherState.End:
		{
			SSUnitySingleton<SSUnityGamePatcher>.Instance.OnSSPatcherDownloadStatus("100");
			SSUnitySingleton<SSUnityGamePatcher>.Instance.OnSSPatcherFirstTimeAppInstall();
			SSUnitySingleton<SSUnityGamePatcher>.Instance.OnSSPatcherPatchComplete();
		} break;
	}
}

private string convertUrlToLocalPath(string url)
{
	return url.Substring(6).Replace("/", "_");
}

private IEnumerator DownloadProgress()
{
	// The extra count keeps per-file progress below 100 until End reports it: with 3 files the
	// steps are 25, 50 and 75.
	float allCnt = mDownloadList.Count + 1; // meta file is plus 1.
	float nowIdx = 0;
	
	foreach (WebFile wf in mDownloadList)
	{
		WWW w = new WWW(wf.url);
		yield return w;
		
		// A failed download, or one whose md5 is not the list's checksum, is not saved; the patch
		// ends there, as when the version or the list fails.
		if (w.error != null || !string.Equals(BitConverter.ToString(MD5.Create().ComputeHash(w.bytes)).Replace("-", ""), wf.checksum, StringComparison.OrdinalIgnoreCase))
		{
			Debug.Log(string.Format("SimplePatcherState. CheckFileAndDownload failed. error({0}). url({1})", w.error, wf.url));
			MoveNextState(SimplePatcherState.End);
			yield break;
		}
		
		string path = Application.persistentDataPath + "/" + convertUrlToLocalPath(w.url);
		File.WriteAllBytes(path, w.bytes);
		
		nowIdx += 1;
		
		float progress = (nowIdx / allCnt) * 100;
		SSUnitySingleton<SSUnityGamePatcher>.Instance.OnSSPatcherDownloadStatus(progress.ToString());
	}
	
	MoveNextState(SimplePatcherState.End);
	
	yield return null;
}

public void InitPatcher(string cmsId, string appId, string dnsPrefix)
{
	string deviceType = string.Empty;
	// deviceType stays empty when cmsId contains neither marker, and mUsePhoneConfig chooses
	// between the two values for each marker.
	if (cmsId.Contains("_ios"))
	{
		deviceType = mUsePhoneConfig ? "iphone" : "ipad";
	}
	else if (cmsId.Contains("_android"))
	{
		deviceType = mUsePhoneConfig ? "gals" : "galtab";
	}
	
	string url = string.Format("http://patch.example/version/{0}_{1}", cmsId, deviceType);
	mVersionUrl = url;
	
	MoveNextState(SimplePatcherState.Begin);
}

public bool IsPatchFileExist(string url)
{
	return true;
}

public string GetPatchFilePath(string url)
{
	return Application.persistentDataPath + "/" + convertUrlToLocalPath(url);
}

public string GetListConfig()
{
	return mListData;
}

public void ShowEvents()
{
}

public string CalcMD5(string path)
{
	return string.Empty;
}

public string GetTextDataFromUrl(string url)
{
	WWW w = new WWW(url);
	while (!w.isDone)
	{

	}
	return w.text;
}

public void ResumeCheckToBeUpdatedFile(string jsonDataToFiltered)
{
	// The list is rebuilt from scratch on each resume, and the argument must be a JSON array.
	mDownloadList.Clear();
	
	JArray array = JArray.Parse(jsonDataToFiltered);
	foreach (JToken resFile in array)
	{
		WebFile item = JsonConvert.DeserializeObject<WebFile>(resFile.ToString());
		mDownloadList.Add(item);
	}
	MoveNextState(SimplePatcherState.CheckFileAndDownload);
}

} // end of class.

} // end of namespace.

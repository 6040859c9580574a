/*
 * Sends event logs through the Android bridge: each Log call pushes its key-value pairs one by one
 * to a static Java class and then sends the event id. A game may set FuncToAttachLog to add the
 * same extra pairs to every event. The component also times how long the app stays in the
 * foreground and logs that as a "tts" event each time the app pauses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib {
public class SSUnityGameWebLog : SSUnitySingleton<SSUnityGameWebLog> {

static private SSUnityWebClient mConn;
static private float mLastTime;

// *************add FuncToAttachLog <<******************
static Action<Dictionary<string, object>> mActAttachLog;
// *************add FuncToAttachLog >>******************
// NERV설정.
static private string mLogUrl = "http://weblog.example/q.php";
static private int mTimeZoneSeconds = -1;

void Awake()
{
	mConn = NGUITools.AddMissingComponent<SSUnityWebClient>(gameObject);
	mLastTime = Time.time;
}

/// <summary>
/// This property can only be set, and a new value replaces the old one. The callback fills an empty
/// dictionary for each event, and its values must be strings because Log casts them.
/// </summary>
static public Action<Dictionary<string, object>> FuncToAttachLog
{
	set { mActAttachLog = value; }
}

void TTS(bool pause)
{
	if (pause == true)
	{
		// 자동으로 보내는 로그.
		int sec = (int)System.Math.Round(Time.time - mLastTime);
		// Seconds since the last pause, resume or Awake, rounded: resumed at 10.0 and paused at
		// 72.6 gives 63, while a result of 0 sends nothing.
		if (sec > 0)
		{
			Dictionary<string, object> evt = new Dictionary<string, object>();
			evt.Add("stime",sec.ToString());
			Log("tts",evt);
		}
	}
	// Reset on both pause and resume, so the next pause measures only the time in the foreground.
	mLastTime = Time.time;
}

void OnApplicationPause(bool pauseStatus)
{
	TTS(pauseStatus);
}

static public string GetDeviceID()
{
	using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGameWebLog"))
	{
		return cls.CallStatic<string>("getDeviceID");
	}
}

// *************add TTS <<******************
static public void Log(string eventId, params string[] args)
{
	if (eventId == null)
	{
		return;
	}
	Dictionary<string, object> dict = new Dictionary<string, object>();
	// Arguments are read as key, value pairs; with an odd count the last one is ignored, so
	// ("a","1","b") gives only a=1.
	for (int i=0; i<args.Length-1; i+=2)
	{
		dict[args[i]] = args[i+1];
	}
	Log(eventId,dict);
}
static public void Log(string eventId)
{
	if (eventId == null)
	{
		return;
	}
	Dictionary<string, object> dict = new Dictionary<string, object>();
	Log(eventId,dict);
}
static public void Log(string eventId, Dictionary<string, object> args)
{
	if (eventId == null)
	{
		return;
	}
	Dictionary<string, object> attachDict = new Dictionary<string, object>();
	if (mActAttachLog != null)
	{
		mActAttachLog(attachDict);
	}
	
	using (AndroidJavaClass cls = new AndroidJavaClass("kr.co.zaldevik.SSGameWebLog"))
	{
		// With null args even the attached pairs are skipped, and only the event id is sent.
		if (args != null)
		{
			foreach(string key in attachDict.Keys)
			{
				string v = (string)attachDict[key];
				cls.CallStatic("addLogArgs", key, v);
			}
			foreach(string key in args.Keys)
			{
				string v = (string)args[key];
				cls.CallStatic("addLogArgs", key, v);
			}
		}
		cls.CallStatic("sendLog", eventId);
	}
}
// *************add TTS >>******************

static private Dictionary<string, object> MakeLogDict(Dictionary<string, object> evt)
{
	if(mTimeZoneSeconds == -1)
	{
		TimeZone tz = TimeZone.CurrentTimeZone;
		TimeSpan utcOffset = tz.GetUtcOffset(DateTime.Now);
		mTimeZoneSeconds = (int)utcOffset.TotalSeconds;
	}
	
	JObject obj = new JObject();
	Dictionary<string, object> l = new Dictionary<string, object>();
	List<object> evts = new List<object>();
	evts.Add(evt);
	l["time"] = System.DateTime.Now.ToString();
	l["id"] = SSUnityGameWebLog.GetDeviceID();
	l["cms_id"] = SSUnitySingleton<SSUnityGamePatcher>.Instance.CmsId;
	l["app_id"] = SSUnitySingleton<SSUnityGamePatcher>.Instance.AppId;
	l["time_zone"] = mTimeZoneSeconds.ToString();
	l["lang"] = "en";
	l["os"] = SystemInfo.operatingSystem;
	l["os_ver"] = Application.unityVersion;
	l["device"] = "editor";
	l["app_ver"] = "1";
	l["country"] = "kr";
	l["variant"] = string.Empty;
	l["log"] = evts;
	return l;
}

} // end of class.

} // end of namespace.

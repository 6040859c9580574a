/*
 * Runs the resource patch step that must finish before the game starts and reports runtime
 * exceptions. StartPatch sets the patcher callbacks. On completion, the list config fills static
 * name-to-URL and name-to-MD5 maps, and _CheckDataFiles checks each ".pb" file against them, loads
 * game data and raises SetOnPatchCompleted(true). The maps and mPatched are static, so after a
 * success a later StartPatch completes at once. Awake routes Unity's log to HandleLog, which sends
 * each of the first four exceptions, including those logged by the patch checks, as a crash web
 * log. The first one also shows an error dialog and quits.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SSUnityGameLib;

public class LoginManager : Melsanor.MonoBehaviourSingleton<LoginManager>
{
    public enum ServerType
    {
        Dummy,
        Local,
        Dev,
        Test,
        Production,
    }

    public delegate void deleLoginCompleted(bool ok);
    /// <summary>
    /// Each callback starts as an empty delegate, so it can be invoked with no null check; callers
    /// replace it by assignment.
    /// </summary>
    public deleLoginCompleted SetOnLoginCompleted = delegate(bool ok) { };

    public delegate void delePatchCompleted(bool ok);
    public delePatchCompleted SetOnPatchCompleted = delegate(bool ok) { };

    public delegate void delePatchProgress(float f);
    public delePatchProgress SetOnPatchProgress = delegate(float f) { };

    public delegate void deleDownloadProgress(float f1, float f2, string msg);
    public deleDownloadProgress SetOnDownloadProgress = delegate(float f1, float f2, string msg) { };

    private ServerType selectedServerType = ServerType.Dev;

    /// <summary>
    /// Counts every exception logged so far; HandleLog uses it to cap crash reports and to show the
    /// dialog once.
    /// </summary>
    private int mException;

    private void Awake()
    {
        gameObject.AddComponent<SSUnityGamePatcher>();
        gameObject.AddComponent<SSUnityGamePatcherDummyImpl>();
        UnityEngine.Application.logMessageReceived += HandleLog;
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Resolves a list name through its URL to the patcher's local path. Unknown names give an
    /// empty string, which Md5Sum and _CheckDataFiles treat as a missing file.
    /// </summary>
    public string GetFileFullPath(string file)
    {
        if (mNameToUrl.ContainsKey(file))
        {
            return SSUnitySingleton<SSUnityGamePatcher>.Instance.GetPatchFilePath(mNameToUrl[file]);
        }
        return string.Empty;
    }

    public string GetUrl(string file)
    {
        if (mNameToUrl.ContainsKey(file))
        {
            return mNameToUrl[file];
        }
        return string.Empty;
    }

    /// <summary>
    /// Gives lowercase hex with each byte padded to two digits, e.g. 0x0a becomes "0a". Sixteen
    /// bytes always give 32 characters, and the comparison in _CheckDataFiles is case-sensitive.
    /// </summary>
    public string Md5Sum(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return string.Empty;
        }

        byte[] bytes = File.ReadAllBytes(path);
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hash = md5.ComputeHash(bytes);
        string hex = string.Empty;
        for (int i = 0; i < hash.Length; i++)
        {
            hex += Convert.ToString(hash[i], 16).PadLeft(2, '0');
        }
        return hex.PadLeft(32, '0');
    }

    /// <summary>
    /// Stops at the first ".pb" file that is missing or has a mismatched hash. In that case
    /// mPatched stays false, no completion callback is raised and the logged exception shows the
    /// error dialog. Names with any other extension are not checked.
    /// </summary>
    private System.Collections.IEnumerator _CheckDataFiles()
    {
        foreach (string name in mNameToUrl.Keys)
        {
            if (!name.EndsWith(".pb"))
                continue;
            string fullpath = GetFileFullPath(name);
            string md5 = Md5Sum(fullpath);
            // Both maps are filled from the same entries, so every name here has an MD5 entry.
            if (string.IsNullOrEmpty(md5) || !md5.Equals(mNameToMD5[name]))
            {
                UnityEngine.Debug.LogException(new Exception("Data file check failed: " + name));
                yield break;
            }
        }

        // mPatched is set before game data loads, so a later StartPatch reports completion at once
        // even if the load below stops the start.
        mPatched = true;

        if (Constants.useDownloadData)
        {
            GameDataManager.instance.LoadGameData();
            // With no data file in the list, LoadGameData shows its network dialog, whose OK
            // quits, and loads nothing; the start stops there.
            if (string.IsNullOrEmpty(GetFileFullPath("gamedata_v5.pb")))
                yield break;
            // User data is initialised only after game data has loaded from a listed file.
            Melsanor.UserDataManager.instance.Init();
        }

        SetOnPatchCompleted(true);

        yield break;
    }

    public void StartPatch()
    {
        // A process that has already passed the data check skips the patcher and only re-raises
        // completion.
        if (mPatched)
        {
            SetOnPatchCompleted(true);
            return;
        }

        SSUnitySingleton<SSUnityGamePatcher>.Instance.InitPatcher(Constants.CmsID, Constants.AppID, Constants.ResourceDomain);
        SSUnitySingleton<SSUnityGamePatcher>.Instance.SetUnityMode(true);
        // Converts each server entry into the shape the patcher expects.
        // {"name":"a.pb","md5":"x","url":"u"} becomes
        // {"checksum":"x","url":"u","localpath":"a.pb"}; size and version are read but not passed
        // on.
        SSUnitySingleton<SSUnityGamePatcher>.Instance.SetOnCheckToBeUpdatedFileUnity = (string jsonData) =>
        {
            JArray result = new JArray();

            JObject jobj = JObject.Parse(jsonData);
            JArray jarr = jobj["file"].Value<JArray>();
            foreach (JObject jo in jarr)
            {
                string md5 = jo["md5"].Value<string>();
                string name = jo["name"].Value<string>();
                string url = jo["url"].Value<string>();
                int size = jo["size"].Value<int>();
                int version = jo["version"].Value<int>();

                JObject entry = new JObject();
                entry["checksum"] = md5;
                entry["url"] = url;
                entry["localpath"] = name;

                result.Add(entry);
            }

            return result.ToString();
        };
        SSUnitySingleton<SSUnityGamePatcher>.Instance.SetOnDownloadStatus = (float progress) =>
        {
            SetOnPatchProgress(progress);
        };

        SSUnitySingleton<SSUnityGamePatcher>.Instance.SetOnPatchComplete = () =>
        {
            // Clearing first lets a repeated completion rebuild the maps. A name listed twice
            // makes Dictionary.Add throw, and HandleLog reports it.
            mNameToUrl.Clear();
            mNameToMD5.Clear();

            string config = SSUnitySingleton<SSUnityGamePatcher>.Instance.GetListConfig();
            if (string.IsNullOrEmpty(config))
            {
                // An empty config ends the patch with no completion callback; the logged exception
                // brings up the error dialog.
                UnityEngine.Debug.LogException(new Exception("ListConfig data is empty."));
                return;
            }

            JObject jobj = JObject.Parse(config);
            JArray jarr = jobj["file"].Value<JArray>();
            foreach (JObject jo in jarr)
            {
                string name = jo["name"].Value<string>();
                string url = jo["url"].Value<string>();
                string md5 = jo["md5"].Value<string>();
                mNameToUrl.Add(name, url);
                mNameToMD5.Add(name, md5);
            }

            StartCoroutine(_CheckDataFiles());
        };

        SSUnitySingleton<SSUnityGameWebLog>.Instance.enabled = true;
    }

    static Dictionary<string, string> mNameToUrl = new Dictionary<string, string>();
    static Dictionary<string, string> mNameToMD5 = new Dictionary<string, string>();
    static bool mLoginResult = false;

    static bool mPatched = false;

    /// <summary>
    /// Ignores every log type except Exception. Because the count rises before the check, only
    /// exceptions one to four send a crash log with device info and, once user data exists, floor,
    /// gold and playtime.
    /// </summary>
    public void HandleLog(string log, string stack, UnityEngine.LogType type)
    {
        if (type != UnityEngine.LogType.Exception)
            return;

        ++mException;

        Dictionary<string, object> userData = new Dictionary<string, object>();
        userData.Add("type", type.ToString());
        userData.Add("playTime", UnityEngine.Time.realtimeSinceStartup.ToString());
        userData.Add("log", log);
        userData.Add("stack", stack);

        if (mException < 5)
        {
            Dictionary<string, string> unityDeviceInfoDict = new Dictionary<string, string>();
            unityDeviceInfoDict.Add("ProcessorType", UnityEngine.SystemInfo.processorType);
            unityDeviceInfoDict.Add("ProcessorCount", UnityEngine.SystemInfo.processorCount.ToString());
            unityDeviceInfoDict.Add("Device-Model", UnityEngine.SystemInfo.deviceModel);
            unityDeviceInfoDict.Add("OS", UnityEngine.SystemInfo.operatingSystem);
            unityDeviceInfoDict.Add("MemorySize", UnityEngine.SystemInfo.systemMemorySize.ToString());
            unityDeviceInfoDict.Add("GPU-Memory", UnityEngine.SystemInfo.graphicsMemorySize.ToString());
            unityDeviceInfoDict.Add("GPU-Name", UnityEngine.SystemInfo.graphicsDeviceName);
            unityDeviceInfoDict.Add("GPU-Vendor", UnityEngine.SystemInfo.graphicsDeviceVendor);
            unityDeviceInfoDict.Add("GPU-VendorID", UnityEngine.SystemInfo.graphicsDeviceVendorID.ToString());
            unityDeviceInfoDict.Add("GPU-id", UnityEngine.SystemInfo.graphicsDeviceID.ToString());
            unityDeviceInfoDict.Add("GPU-Version", UnityEngine.SystemInfo.graphicsDeviceVersion);
            unityDeviceInfoDict.Add("GPU-ShaderLevel", UnityEngine.SystemInfo.graphicsShaderLevel.ToString());
            unityDeviceInfoDict.Add("GPU-PixelFillrate", UnityEngine.SystemInfo.graphicsPixelFillrate.ToString());
            userData.Add("unity_device", Newtonsoft.Json.JsonConvert.SerializeObject(unityDeviceInfoDict, Newtonsoft.Json.Formatting.None));

            if (Melsanor.UserDataManager.instance.user != null)
            {
                Dictionary<string, string> unityDeviceUserDict = new Dictionary<string, string>();
                unityDeviceUserDict.Add("floor", Melsanor.UserDataManager.instance.user.stores.Count.ToString());
                unityDeviceUserDict.Add("gold", Melsanor.UserDataManager.instance.userEnc.Gold.ToString());
                unityDeviceUserDict.Add("playtime", Melsanor.UserDataManager.instance.user.playtime.ToString());
                userData.Add("user", Newtonsoft.Json.JsonConvert.SerializeObject(unityDeviceUserDict, Newtonsoft.Json.Formatting.None));
            }

            SSUnityGameWebLog.Log("crash", userData);

            // Only the first exception opens the dialog; closing it or three real seconds passing
            // quits the application.
            if (mException == 1)
            {
                UnityEngine.GameObject dialog = Utils.ShowDialog(
                    "UI/Dialog_Single",
                    "Error",
                    "An unexpected error has occurred.",
                    "Close",
                    "Close",
                    false
                    , false);
                dialog.GetComponent<Dialog>().OnDissMiss = delegate(bool confirmed)
                {
                    ApplicationQuit();
                };
                // Freezes scaled time so gameplay stops behind the dialog; the quit three seconds
                // later waits on real time, which the freeze does not stop.
                UnityEngine.Time.timeScale = 0;
                StartCoroutine(_QuitAfterRealtime(3.0f));
            }
        }
    }

    private void ApplicationQuit()
    {
        UnityEngine.Application.Quit();
    }

    /// <summary>
    /// Polls realtimeSinceStartup each frame because coroutines that yield null keep running while
    /// timeScale is 0.
    /// </summary>
    private System.Collections.IEnumerator _QuitAfterRealtime(float seconds)
    {
        float end = UnityEngine.Time.realtimeSinceStartup + seconds;
        while (UnityEngine.Time.realtimeSinceStartup < end)
            yield return null;
        ApplicationQuit();
    }
}

// Stand-in for the Unity engine: the host's entry (settings, running frames, resetting the scene). Not a Unity API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class StubHost
	{
		public static string PersistentDataPath = Env("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
		public static string ResourcesPath = Env("UNITY_RESOURCES_PATH") ?? "Resources";
		public static SystemLanguage SystemLanguage = Enum.TryParse(Env("UNITY_SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;
		public static RuntimePlatform Platform = Enum.TryParse(Env("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
		// host name -> "127.0.0.1:port", used by WWW
		public static Dictionary<string, string> HostMap = ParseHostMap(Env("UNITY_HOST_MAP"));

		// the device's id (Android getDeviceID, SystemInfo.deviceUniqueIdentifier): stable per persistent data folder
		public static string DeviceId
		{
			get { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(PersistentDataPath))), 0, 16).ToLowerInvariant(); }
		}

		public static string LoadedLevel;
		public static bool QuitRequested;
		// Android calls made by the game, as "java.class.name.method"
		public static readonly List<string> AndroidCalls = new List<string>();
		// optional answer for an Android call: ("java.class.name.method", args) -> return value, or null for the default
		public static Func<string, object[], object> AndroidHandler;

		static string Env(string name) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }

		static Dictionary<string, string> ParseHostMap(string text)
		{
			var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string entry in (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				int eq = entry.IndexOf('=');
				if (eq > 0) map[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
			}
			return map;
		}

		// runs one frame: Start, Update, Invoke, coroutines, end-of-frame coroutines, then pending Destroy
		public static void Frame(float dt = 1f / 30f) { Engine.Frame(dt); }

		// runs frames (sleeping ~10 ms of real time between them) until done() or the real-time timeout; returns done()
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
			while (!done())
			{
				if (DateTime.UtcNow >= end) return false;
				Frame();
				Thread.Sleep(10);
			}
			return true;
		}

		public static void PressKey(KeyCode key) { Input.Press(key); }

		// destroys every object and clears scene state, time, keys, log handlers and the records above
		public static void Reset()
		{
			Engine.Reset();
			Resources.ClearCache();
			Time.Reset();
			Input.EndFrame();
			Application.Reset();
			LoadedLevel = null;
			QuitRequested = false;
			AndroidCalls.Clear();
			AndroidHandler = null;
		}
	}
}

// Stand-in for the Unity engine: Time, Debug and the log callback, Application, Screen, SleepTimeout, SystemInfo.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch sClock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		internal static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
		public static float timeScale { get; set; } = 1f;

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
		}
	}

	/// <summary>
	/// There are three members here, while Unity's LogType also has Assert and Warning and numbers
	/// Error 0, Assert 1, Warning 2, Log 3, Exception 4. Casting to or from int therefore gives
	/// different values than in Unity.
	/// </summary>
	public enum LogType { Error, Log, Exception }

	public static class Debug
	{
		[ThreadStatic] static bool sInHandler;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception)
		{
			Raise(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Raise(type, text, type == LogType.Log ? "" : Environment.StackTrace);
		}

		static void Raise(LogType type, string condition, string stackTrace)
		{
			if (type == LogType.Log) Console.WriteLine(condition);
			else Console.Error.WriteLine(type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
			// like Unity, a log written inside a log handler does not reach the handlers again
			if (sInHandler) return;
			sInHandler = true;
			try { Application.RaiseLog(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine("Exception in log handler: " + e); }
			finally { sInHandler = false; }
		}
	}

	// the platforms the game tells apart, and the desktop player that this host is
	public enum RuntimePlatform { OSXEditor, IPhonePlayer, Android, LinuxPlayer }

	// the languages the game tells apart
	public enum SystemLanguage { English, Korean, ChineseSimplified }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
		internal static void Reset() { logMessageReceived = null; }

		public static RuntimePlatform platform { get { return StubHost.Platform; } }
		// Like Unity, the folder exists once the game asks for it.
		public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(StubHost.PersistentDataPath); return StubHost.PersistentDataPath; } }
		public static SystemLanguage systemLanguage { get { return StubHost.SystemLanguage; } }
		public static string unityVersion { get { return "5.6.7f1"; } }
		public static int targetFrameRate { get; set; } = -1;

		public static AsyncOperation LoadLevelAsync(string name) { StubHost.LoadedLevel = name; return new AsyncOperation(); }
		public static void Quit() { PlayerPrefs.Save(); StubHost.QuitRequested = true; }
		/// <summary>
		/// OpenURL has an empty body in this stub, while Unity opens the URL in the system browser.
		/// </summary>
		public static void OpenURL(string url) { }
	}

	public static class Screen
	{
		/// <summary>
		/// The width and height are fixed values, while Unity reports the current screen
		/// resolution.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return StubHost.DeviceId; } }
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return "Stand-in CPU"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// The memory size is a fixed value, while Unity reports the device's actual system memory.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "Stand-in GPU 1.0"; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int graphicsPixelFillrate { get { return -1; } }
	}
}

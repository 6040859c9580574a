// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written by Save() to PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> sPrefs; // key -> [type "i"/"f"/"s", value]
		static string sLoadedFrom;

		static string FilePath { get { return Path.Combine(StubHost.PersistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Prefs
		{
			get
			{
				// A change of StubHost.PersistentDataPath makes the next access reload from the
				// new folder, which drops values that were not saved.
				if (sPrefs == null || sLoadedFrom != FilePath)
				{
					sLoadedFrom = FilePath;
					sPrefs = File.Exists(sLoadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(sLoadedFrom))
						: new Dictionary<string, string[]>();
				}
				return sPrefs;
			}
		}

		static string Get(string key, string type)
		{
			return Prefs.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "i");
			return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "f");
			return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }

		public static void SetInt(string key, int value) { Prefs[key] = new[] { "i", value.ToString(CultureInfo.InvariantCulture) }; }
		public static void SetFloat(string key, float value) { Prefs[key] = new[] { "f", value.ToString("R", CultureInfo.InvariantCulture) }; }
		public static void SetString(string key, string value) { Prefs[key] = new[] { "s", value ?? "" }; }

		public static void DeleteKey(string key) { Prefs.Remove(key); }

		/// <summary>
		/// This call is the only write to disk here; Unity also writes PlayerPrefs when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(StubHost.PersistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}
}

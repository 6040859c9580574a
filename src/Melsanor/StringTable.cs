using System.Collections.Generic;
using UnityEngine;

namespace Melsanor
{
	/// <summary>
	/// The game's texts by key, loaded on first use from the Resources text "CommonData/strings",
	/// then "CommonData/strings_{SystemLanguage}" (e.g. strings_Korean) over it where present:
	/// one "key&lt;TAB&gt;text" per line, "\n" in a text standing for a line break. Get gives the
	/// key itself for a missing key. ForbiddenStringTable holds the chat's banned
	/// words from "CommonData/forbidden", one per line, numbered from 1.
	/// </summary>
	public class StringTable
	{
		private static StringTable mInstance = null;

		private Dictionary<string, string> mStrings = new Dictionary<string, string>();
		public Dictionary<uint, string> ForbiddenStringTable = new Dictionary<uint, string>();

		public static StringTable instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new StringTable();
					mInstance.Load();
				}
				return mInstance;
			}
		}

		void Load()
		{
			foreach (string path in new string[] { "CommonData/strings", "CommonData/strings_" + Application.systemLanguage })
			{
				TextAsset asset = Resources.Load(path) as TextAsset;
				if (asset == null)
					continue;
				foreach (string line in asset.text.Split('\n'))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
						mStrings[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}

			TextAsset forbidden = Resources.Load("CommonData/forbidden") as TextAsset;
			if (forbidden != null)
			{
				foreach (string line in forbidden.text.Split('\n'))
				{
					string word = line.Trim();
					if (word.Length > 0)
						ForbiddenStringTable.Add((uint)ForbiddenStringTable.Count + 1, word);
				}
			}
		}

		public static string Get(string key)
		{
			string text;
			return instance.mStrings.TryGetValue(key, out text) ? text : key;
		}

		public static bool ExistString(string key)
		{
			return instance.mStrings.ContainsKey(key);
		}
	}
}

using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Melsanor;
using UnityEngine;

// What a new run of the program starts with, for tests that share one process: the game's
// singletons and cached paths empty, and the repository's data loaded into a folder of the test.
public static class GameProcess
{
	public static string Repo([CallerFilePath] string file = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), ".."));
	}

	public static void ClearStatics()
	{
		Constants.useDownloadData = false;
		Clear(typeof(LoginManager), "mPatched", false);
		Clear(typeof(GameDataManager), "mInstance", null);
		Clear(typeof(UserDataManager), "mInstance", null);
		Clear(typeof(UserDataManager), "_UserDataFullPath", string.Empty);
		Clear(typeof(UserDataManager), "_OldUserDataFullPath", string.Empty);
		Clear(typeof(StringTable), "mInstance", null);
	}

	static void Clear(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	// A copy of the game's Resources with data/gamedata.json as "CommonData/gamedata", then the
	// game data and the user save loaded from there as the game does without the download.
	public static void LoadRepositoryData(string dir)
	{
		string resources = Path.Combine(Repo(), "src", "Resources");
		StubHost.ResourcesPath = Path.Combine(dir, "Resources");
		StubHost.PersistentDataPath = Path.Combine(dir, "save");
		foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(StubHost.ResourcesPath, Path.GetRelativePath(resources, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		MakeData.Convert(Path.Combine(Repo(), "data", "gamedata.json"), Path.Combine(StubHost.ResourcesPath, "CommonData", "gamedata.bytes"));

		ClearStatics();
		GameDataManager.instance.LoadGameData();
		UserDataManager.instance.Init();
	}
}

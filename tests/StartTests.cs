using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Melsanor;
using SSUnityGameLib;
using UnityEngine;
using Xunit;

// The start as the Intro scene runs it: IntroScene -> LoginManager -> the patcher's desktop path
// against the patch server stand-in -> the md5 check -> game data -> user save -> "Game".
[Collection("Engine")]
public class StartTests : IDisposable
{
	string mDir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
	Process mServer;
	UILabel mLabel;
	List<string> mShown = new List<string>();

	public StartTests()
	{
		string repo = GameProcess.Repo();
		string patchDir = Path.Combine(mDir, "patch");
		Directory.CreateDirectory(patchDir);
		MakeData.Convert(Path.Combine(repo, "data", "gamedata.json"), Path.Combine(patchDir, "gamedata_v5.pb"));

		mServer = Process.Start(new ProcessStartInfo("node", string.Format("\"{0}\" --dir \"{1}\" --port 0", Path.Combine(repo, "stubs", "PatchServer", "server.js"), patchDir)) { RedirectStandardOutput = true });
		string line = mServer.StandardOutput.ReadLine();
		string port = line.Split(':')[2].Split(' ')[0];

		StubHost.Reset();
		StubHost.HostMap["patch.example"] = "127.0.0.1:" + port;
		StubHost.PersistentDataPath = Path.Combine(mDir, "save");
		StubHost.ResourcesPath = Path.Combine(repo, "src", "Resources");
	}

	public void Dispose()
	{
		NewProcess();
		mServer.Kill();
		Directory.Delete(mDir, true);
	}

	// A new run of the program: the engine's scene and the game's statics start empty.
	void NewProcess()
	{
		StubHost.Reset();
		GameProcess.ClearStatics();
		mShown.Clear();
	}

	// The objects the Intro scene holds, then IntroScene itself, as the host builds them.
	void StartIntro()
	{
		NewProcess();
		GameObject prog = new GameObject("RootProg");
		prog.transform.SetParent(new GameObject("UI Root").transform);
		new GameObject("RootDialog").transform.SetParent(prog.transform.parent);
		GameObject txt = new GameObject("Txt");
		txt.transform.SetParent(prog.transform);
		mLabel = txt.AddComponent<UILabel>();
		GameObject bar = new GameObject("Prog");
		bar.transform.SetParent(prog.transform);
		bar.AddComponent<UISprite>();
		new GameObject("Intro").AddComponent<IntroScene>();
	}

	bool RunIntro(float seconds)
	{
		return StubHost.RunUntil(() =>
		{
			if (mShown.Count == 0 || mShown[mShown.Count - 1] != mLabel.text)
				mShown.Add(mLabel.text);
			return StubHost.LoadedLevel == "Game";
		}, seconds);
	}

	void WaitForSave()
	{
		Assert.True(StubHost.RunUntil(() => !UserDataManager.instance.IsSaving, 10f));
	}

	[Fact]
	public void StartDownloadsDataCreatesTheUserAndASecondStartLoadsIt()
	{
		StartIntro();
		Assert.True(RunIntro(30f));
		Assert.Equal("0 %", mShown[1]);
		Assert.Equal("100 %", mShown[mShown.Count - 1]);
		WaitForSave();
		Assert.True(File.Exists(Path.Combine(StubHost.PersistentDataPath, ".userv2.dat")));
		Assert.Equal(1100UL, UserDataManager.instance.userEnc.Gold);
		Assert.Equal(50UL, UserDataManager.instance.userEnc.Gem);

		UserDataManager.instance.userEnc.Gold = 1234;
		UserDataManager.instance.userEnc.Gem = 7;
		UserDataManager.instance.SaveUser();
		WaitForSave();

		StartIntro();
		Assert.True(RunIntro(30f));
		Assert.Equal(1234UL, UserDataManager.instance.userEnc.Gold);
		Assert.Equal(7UL, UserDataManager.instance.userEnc.Gem);
	}

	[Fact]
	public void AFileWhoseMd5DoesNotMatchTheListStopsTheStartBeforeTheDataLoads()
	{
		StartIntro();
		StubHost.Frame();
		// The list (and its md5s) has been read; the file changes on the server before it is
		// downloaded.
		SSUnityGamePatcher patcher = SSUnitySingleton<SSUnityGamePatcher>.Instance;
		SSUnityGamePatcher.deleCheckToBeUpdatedFileUnity filter = patcher.SetOnCheckToBeUpdatedFileUnity;
		patcher.SetOnCheckToBeUpdatedFileUnity = (json) =>
		{
			File.AppendAllText(Path.Combine(mDir, "patch", "gamedata_v5.pb"), "changed");
			return filter(json);
		};

		Assert.False(RunIntro(5f));
		Assert.Equal("100 %", mShown[mShown.Count - 1]);
		Assert.Null(UserDataManager.instance.user);
		Assert.Null(StubHost.LoadedLevel);
		Assert.Equal("Error", GameObject.Find("UI Root/RootDialog").transform.GetChild(0).Find("Title").GetComponent<UILabel>().text);
	}

	// A later start whose download fails, or brings bytes other than the list's md5, keeps the
	// file of the first start, which still matches the list, and goes on to "Game".
	[Fact]
	public void ADownloadThatFailsOrMissesItsMd5KeepsTheLastGoodFile()
	{
		StartIntro();
		Assert.True(RunIntro(30f));
		WaitForSave();
		string file = LoginManager.Instance.GetFileFullPath("gamedata_v5.pb");
		string served = Path.Combine(mDir, "patch", "gamedata_v5.pb");
		byte[] good = File.ReadAllBytes(served);

		foreach (Action change in new Action[] { () => File.AppendAllText(served, "changed"), () => File.Delete(served) })
		{
			StartIntro();
			StubHost.Frame();
			SSUnityGamePatcher patcher = SSUnitySingleton<SSUnityGamePatcher>.Instance;
			SSUnityGamePatcher.deleCheckToBeUpdatedFileUnity filter = patcher.SetOnCheckToBeUpdatedFileUnity;
			patcher.SetOnCheckToBeUpdatedFileUnity = (json) => { change(); return filter(json); };

			Assert.True(RunIntro(30f));
			WaitForSave();
			Assert.Equal(good, File.ReadAllBytes(file));
			File.WriteAllBytes(served, good);
		}
	}

	// A list without the game data file: the network dialog, no data or user loaded and no
	// exception on the way; its OK quits.
	[Fact]
	public void WithNoGameDataInTheListTheStartShowsTheNetworkDialogAndItsOkQuits()
	{
		File.Move(Path.Combine(mDir, "patch", "gamedata_v5.pb"), Path.Combine(mDir, "patch", "gamedata_v4.pb"));
		StartIntro();
		List<string> exceptions = new List<string>();
		Application.logMessageReceived += (log, stack, type) => { if (type == LogType.Exception) exceptions.Add(log); };

		Assert.False(RunIntro(3f));
		Transform dialog = GameObject.Find("UI Root/RootDialog").transform.GetChild(0);
		Assert.Equal("Notice", dialog.Find("Title").GetComponent<UILabel>().text);
		Assert.Empty(exceptions);
		Assert.Null(UserDataManager.instance.user);

		dialog.Find("BtnOK").gameObject.SendMessage("OnClick");
		Assert.True(StubHost.QuitRequested);
	}

	[Fact]
	public void WithNoPatchServerTheStartShowsTheErrorDialogAndItsOkQuits()
	{
		mServer.Kill();
		mServer.WaitForExit();
		StartIntro();

		Assert.False(RunIntro(3f));
		Transform dialog = GameObject.Find("UI Root/RootDialog").transform.GetChild(0);
		Assert.Equal("Error", dialog.Find("Title").GetComponent<UILabel>().text);
		Assert.Equal("An unexpected error has occurred.", dialog.Find("Msg").GetComponent<UILabel>().text);
		Assert.Equal(0f, Time.timeScale);

		dialog.Find("BtnOK").gameObject.SendMessage("OnClick");
		Assert.True(StubHost.QuitRequested);
	}

	[Fact]
	public void LoadUserFallsBackToTheBakThenPlayerPrefsThenANewUser()
	{
		StartIntro();
		Assert.True(RunIntro(30f));
		WaitForSave();
		string path = Path.Combine(StubHost.PersistentDataPath, ".userv2.dat");

		// A second save rotates the first into .bak; the PlayerPrefs copy is written on the main
		// thread.
		UserDataManager.instance.userEnc.Gold = 2000;
		UserDataManager.instance.SaveUser();
		WaitForSave();
		UserDataManager.instance.CheckUserPrefSave();
		Assert.True(File.Exists(path + ".bak"));

		File.WriteAllText(path, "broken");
		UserDataManager.instance.LoadUser();
		Assert.Equal(1100UL, UserDataManager.instance.userEnc.Gold);

		File.Delete(path);
		File.Delete(path + ".bak");
		UserDataManager.instance.LoadUser();
		Assert.Equal(2000UL, UserDataManager.instance.userEnc.Gold);

		PlayerPrefs.DeleteKey("__userv2");
		UserDataManager.instance.LoadUser();
		WaitForSave();
		Assert.Equal(1100UL, UserDataManager.instance.userEnc.Gold);
		Assert.Equal(3, UserDataManager.instance.user.applied_chefs.Count);
	}
}

// The host's part of the start: it builds the objects the Intro scene holds in the editor, adds
// IntroScene and runs frames until the game asks for the "Game" scene, printing what the intro
// screen shows and the dialogs it opens. Settings come from the engine stand-in's environment
// variables (see README).
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		GameObject root = new GameObject("UI Root");
		GameObject prog = new GameObject("RootProg");
		prog.transform.SetParent(root.transform);
		GameObject txtObject = new GameObject("Txt");
		txtObject.transform.SetParent(prog.transform);
		UILabel txt = txtObject.AddComponent<UILabel>();
		GameObject barObject = new GameObject("Prog");
		barObject.transform.SetParent(prog.transform);
		UISprite bar = barObject.AddComponent<UISprite>();
		Transform dialogs = new GameObject("RootDialog").transform;
		dialogs.SetParent(root.transform);
		GameObject logo = new GameObject("Logo");
		logo.transform.SetParent(root.transform);
		logo.AddComponent<UITexture>();

		new GameObject("Intro").AddComponent<IntroScene>();

		string shown = null;
		int dialogsShown = 0;
		bool asked = StubHost.RunUntil(() =>
		{
			string now = string.Format("intro: label \"{0}\", bar {1:0.00}", txt.text, bar.fillAmount);
			if (now != shown)
			{
				shown = now;
				Console.WriteLine(shown);
			}
			for (; dialogsShown < dialogs.childCount; dialogsShown++)
			{
				Transform dialog = dialogs.GetChild(dialogsShown);
				Console.WriteLine("dialog: \"{0}\", \"{1}\"", dialog.Find("Title").GetComponent<UILabel>().text, dialog.Find("Msg").GetComponent<UILabel>().text);
			}
			return StubHost.LoadedLevel == "Game";
		}, 30f);

		Console.WriteLine(asked ? "scene asked for: " + StubHost.LoadedLevel : "the game asked for no scene in 30 s");
		if (Melsanor.UserDataManager.instance.userEnc != null)
			Console.WriteLine("user: gold {0}, gem {1}", Melsanor.UserDataManager.instance.userEnc.Gold, Melsanor.UserDataManager.instance.userEnc.Gem);
		return asked ? 0 : 1;
	}
}

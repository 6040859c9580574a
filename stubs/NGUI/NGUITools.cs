// Stand-in for NGUI's helpers NGUITools and NGUIText (only what the game calls).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab made a child of parent, keeping its local position and scale.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	public static T[] FindActive<T>() where T : Component { return Object.FindObjectsOfType<T>(); }

	// Gives each active panel the rank of its depth among the depths in use (0 for the lowest), so the order stays
	// and the depths have no gaps.
	public static void NormalizePanelDepths()
	{
		UIPanel[] panels = FindActive<UIPanel>();
		List<int> depths = new List<int>();
		foreach (UIPanel p in panels) if (!depths.Contains(p.depth)) depths.Add(p.depth);
		depths.Sort();
		foreach (UIPanel p in panels) p.depth = depths.IndexOf(p.depth);
	}
}

public static class NGUIText
{
	static readonly Regex sSymbol = new Regex(@"\[(?:-|[0-9a-fA-F]{2}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|/?[biusc]|/?su[bp]|url=[^\]]*|/url)\]");

	// The text without NGUI's markup: [RRGGBB], [-], [b], [/b], [url=...] and the like.
	public static string StripSymbols(string text) { return text == null ? null : sSymbol.Replace(text, ""); }
}

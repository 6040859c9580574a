// Stand-in for NGUI's helpers NGUITools and NGUIText (only what the game calls).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab under parent, at the parent's origin with unit scale, keeping the prefab's name.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	public static T[] FindActive<T>() where T : Component { return Object.FindObjectsOfType<T>(); }

	// Renumbers the active panels 0, 1, 2... in depth order, equal depths staying equal.
	public static void NormalizePanelDepths()
	{
		List<UIPanel> panels = new List<UIPanel>(FindActive<UIPanel>());
		panels.Sort((a, b) => a.depth.CompareTo(b.depth));
		int start = 0, current = panels.Count > 0 ? panels[0].depth : 0;
		foreach (UIPanel p in panels)
		{
			if (p.depth != current) { current = p.depth; start++; }
			p.depth = start;
		}
	}
}

public static class NGUIText
{
	static readonly Regex sSymbol = new Regex(@"\[(?:-|[0-9a-fA-F]{2}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|/?[biusc]|/?su[bp]|url=[^\]]*|/url)\]");

	// The text without NGUI's markup: [RRGGBB], [-], [b], [/b], [url=...] and the like.
	public static string StripSymbols(string text) { return text == null ? null : sSymbol.Replace(text, ""); }
}

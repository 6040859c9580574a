// Stand-in for the Unity engine: Resources, read from the folder StubHost.ResourcesPath.
// {path}.png is a Texture2D (or a Sprite when one is asked for), .txt and .bytes a TextAsset, and {path}.prefab a text
// file, one line per component: <childPath or .> [ComponentTypeName [member=value ...]] (children made along the
// path; "GameObject" as the type sets active/tag of that object; a "quoted" token may hold spaces; a list is
// comma-separated; '#' starts a comment line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] sExtensions = { ".prefab", ".png", ".txt", ".bytes" };
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly Regex sToken = new Regex("\"([^\"]*)\"|(\\S+)");

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string ext in sExtensions)
			{
				string file = Path.GetFullPath(Path.Combine(StubHost.ResourcesPath, path + ext));
				if (!File.Exists(file)) continue;
				bool sprite = systemTypeInstance == typeof(Sprite);
				string key = file + (sprite ? "#sprite" : "");
				if (!sCache.TryGetValue(key, out Object asset) || !asset)
					sCache[key] = asset = Read(file, ext, sprite, Path.GetFileName(path));
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}

		internal static void ClearCache() { sCache.Clear(); }

		static Object Read(string file, string ext, bool sprite, string name)
		{
			Object asset;
			switch (ext)
			{
				case ".prefab": asset = ReadPrefab(file); break;
				case ".png":
					var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false) { name = name };
					tex.LoadImage(File.ReadAllBytes(file));
					// Any .png becomes a Sprite when one is asked for. Unity returns a Sprite only
					// for a texture imported as a sprite, and null otherwise.
					asset = sprite ? Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f) : (Object)tex;
					break;
				default: asset = new TextAsset(File.ReadAllBytes(file)); break;
			}
			asset.name = name;
			return asset;
		}

		static GameObject ReadPrefab(string file)
		{
			var root = new GameObject(Path.GetFileNameWithoutExtension(file), true);
			int lineNo = 0;
			foreach (string raw in File.ReadAllLines(file))
			{
				lineNo++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				var tokens = new List<string>();
				foreach (Match m in sToken.Matches(line))
					tokens.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
				GameObject go = ChildAlong(root, tokens[0]);
				if (tokens.Count < 2) continue;
				object target = go;
				if (tokens[1] != "GameObject")
				{
					Type type = FindType(tokens[1]);
					if (type == null) throw new FormatException(file + ":" + lineNo + ": no component type " + tokens[1]);
					target = go.AddComponent(type);
				}
				for (int i = 2; i < tokens.Count; i++)
				{
					int eq = tokens[i].IndexOf('=');
					if (eq <= 0) throw new FormatException(file + ":" + lineNo + ": expected member=value, got " + tokens[i]);
					SetMember(target, tokens[i].Substring(0, eq), tokens[i].Substring(eq + 1), file + ":" + lineNo);
				}
			}
			return root;
		}

		static GameObject ChildAlong(GameObject root, string path)
		{
			GameObject go = root;
			if (path == ".") return go;
			foreach (string part in path.Split('/'))
			{
				Transform child = go.transform.Find(part);
				if (child == null)
				{
					child = new GameObject(part, true).transform;
					child.AttachTo(go.transform);
				}
				go = child.gameObject;
			}
			return go;
		}

		// the component class of that name (the game's, the engine's or a plugin's)
		static Type FindType(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
				foreach (Type t in types)
					if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		static void SetMember(object target, string member, string text, string where)
		{
			if (target is GameObject go)
			{
				if (member == "active") go.mActiveSelf = bool.Parse(text);
				else if (member == "tag") go.tag = text;
				else throw new FormatException(where + ": GameObject has no member " + member);
				return;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			FieldInfo f = target.GetType().GetField(member, flags);
			PropertyInfo p = f == null ? target.GetType().GetProperty(member, flags) : null;
			if (f == null && (p == null || !p.CanWrite)) throw new FormatException(where + ": " + target.GetType().Name + " has no member " + member);
			object value = Parse(text, f != null ? f.FieldType : p.PropertyType);
			if (f != null) f.SetValue(target, value);
			else p.SetValue(target, value);
		}

		// a list of names (comma-separated), or a number, a bool or a text
		static object Parse(string text, Type type)
		{
			if (type == typeof(List<string>)) return new List<string>(text.Split(',', StringSplitOptions.RemoveEmptyEntries));
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}

// Stand-in for the Unity engine: Resources, read from the folder StubHost.ResourcesPath.
// {path}.prefab is a text file, one line per component: <childPath or .> <ComponentTypeName> [member=value ...]
// (children made along the path; "GameObject" as the type sets active/tag/layer of that object; values may be "quoted";
// lists and vectors are comma-separated; '#' starts a comment line).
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
		static readonly string[] sExtensions = { ".prefab", ".png", ".jpg", ".txt", ".bytes", ".json", ".csv" };
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly Regex sToken = new Regex("(?:[^\\s\"]|\"(?:[^\"\\\\]|\\\\.)*\")+");
		static readonly Regex sQuoted = new Regex("\"((?:[^\"\\\\]|\\\\.)*)\"");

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
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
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
				case ".jpg":
					var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false) { name = name };
					tex.LoadImage(File.ReadAllBytes(file));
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
					tokens.Add(sQuoted.Replace(m.Value, q => Regex.Unescape(q.Groups[1].Value)));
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

		static Type FindType(string name)
		{
			Type found = null;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
				foreach (Type t in types)
				{
					if (!typeof(Component).IsAssignableFrom(t)) continue;
					if (t.FullName == name) return t;
					if (t.Name == name && found == null) found = t;
				}
			}
			return found;
		}

		static void SetMember(object target, string member, string text, string where)
		{
			if (target is GameObject go)
			{
				if (member == "active") go.mActiveSelf = bool.Parse(text);
				else if (member == "tag") go.tag = text;
				else if (member == "layer") go.layer = int.Parse(text, CultureInfo.InvariantCulture);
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

		static object Parse(string text, Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text, true);
			if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			string[] parts = text.Length == 0 ? new string[0] : text.Split(',');
			if (type == typeof(string[])) return parts;
			if (type == typeof(List<string>)) return new List<string>(parts);
			float F(int i) { return i < parts.Length ? float.Parse(parts[i], CultureInfo.InvariantCulture) : 0f; }
			if (type == typeof(Vector2)) return new Vector2(F(0), F(1));
			if (type == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
			if (type == typeof(Color)) return new Color(F(0), F(1), F(2), parts.Length > 3 ? F(3) : 1f);
			throw new FormatException("cannot set a " + type.Name + " from text");
		}
	}
}

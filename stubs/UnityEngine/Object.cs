// Stand-in for the Unity engine: UnityEngine.Object (names, Instantiate copying a GameObject tree, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1 }

	public class Object
	{
		static int sNextId;
		[NonSerialized] internal bool mDestroyed;
		[NonSerialized] readonly int mId = ++sNextId;
		[NonSerialized] string mName = "";

		public virtual string name { get { return mName; } set { mName = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && mDestroyed); }
		public override int GetHashCode() { return mId; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// --- Destroy ---
		public static void Destroy(Object obj) { if (Alive(obj)) Engine.DestroyAtEndOfFrame(obj); }
		/// <summary>
		/// DontDestroyOnLoad has an empty body in this stub, while Unity keeps the target alive
		/// across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		// --- Find ---
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				// Only components are collected, so asking for typeof(GameObject) here always
				// gives an empty array, while Unity returns the matching GameObjects.
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && !c.mDestroyed) list.Add(c);
			}
			return list.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		// --- Instantiate ---
		// copies a GameObject (a prefab) with its children and their scripts' fields, references within the tree
		// pointing into the copy
		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here, and any other Object throws
			// InvalidCastException. Unity also clones a component (with its GameObject) and other
			// assets.
			var srcGo = (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(srcGo, map);
			clone.name = srcGo.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
			Engine.RefreshActive(clone);
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			map[src] = go;
			go.mActiveSelf = src.mActiveSelf;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			Transform st = src.transform, dt = go.transform;
			map[st] = dt;
			dt.CopyLocal(st);
			foreach (Component c in src.mComponents)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(go);
				map[c] = nc;
			}
			foreach (Transform child in st.mChildren)
				CloneTree(child.gameObject, map).transform.AttachTo(dt);
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> sFields = new Dictionary<Type, List<FieldInfo>>();
		static List<FieldInfo> FieldsOf(Type t)
		{
			if (sFields.TryGetValue(t, out var list)) return list;
			list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Copyable(f.FieldType)) list.Add(f);
			return sFields[t] = list;
		}

		// what Unity's serializer would carry over: plain values, engine objects, arrays/lists of those and [Serializable] game classes
		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array arr)
			{
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && t.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in list) nl.Add(CloneValue(e, map));
				return nl;
			}
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			CopyFields(v, copy, map);
			return copy;
		}
	}
}

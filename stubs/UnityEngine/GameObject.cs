// Stand-in for the Unity engine: GameObject (a tree of objects with components, active state, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
		[NonSerialized] internal bool mActiveSelf = true;
		[NonSerialized] internal bool mActiveCached;
		[NonSerialized] Transform mTransform;
		[NonSerialized] internal bool mIsAsset; // a loaded prefab: not in the scene, never awake

		public GameObject(string name) : this(name, false) { Engine.RefreshActive(this); }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			mIsAsset = asset;
			mTransform = new Transform();
			mTransform.Attach(this);
			if (!asset) Engine.Register(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return !mIsAsset && ActiveChain; }
		}
		internal bool ActiveChain { get { return !mDestroyed && mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.ActiveChain); } }
		public void SetActive(bool value)
		{
			// Calling SetActive on an object already marked destroyed is silently ignored in this
			// stub, while Unity throws MissingReferenceException when a destroyed object is used.
			if (mActiveSelf == value || mDestroyed) return;
			mActiveSelf = value;
			Engine.RefreshActive(this);
		}

		// --- components ---
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				if (type == typeof(RectTransform) && !(mTransform is RectTransform)) ReplaceTransform(new RectTransform());
				return mTransform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.mRequired) == null) AddComponent(req.mRequired);
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			if (activeInHierarchy) Engine.Activate(c);
			return c;
		}
		void ReplaceTransform(Transform t)
		{
			t.CopyLocal(mTransform);
			Transform parent = mTransform.parent;
			int index = parent != null ? parent.mChildren.IndexOf(mTransform) : 0;
			foreach (Transform child in mTransform.mChildren.ToArray()) child.AttachTo(t);
			mTransform.AttachTo(null);
			mComponents.Remove(mTransform);
			mTransform.mDestroyed = true;
			mTransform = t;
			t.Attach(this);
			mComponents.Remove(t);
			mComponents.Insert(0, t);
			if (parent != null) { t.AttachTo(parent); parent.mChildren.Remove(t); parent.mChildren.Insert(index, t); }
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.ActiveChain) return;
			foreach (Component c in go.mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) list.Add(c);
			foreach (Transform child in go.mTransform.mChildren) Collect(child.gameObject, type, includeInactive, list);
		}


		// --- messages ---
		// calls the method of that name (taking value, or nothing) on each script of an active object
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed && activeInHierarchy) Engine.Message(mb, methodName, value);
		}

		// --- find ---
		// Find returns an active object by name; a name with '/' is a path whose last parts must match
		public static GameObject Find(string name)
		{
			// Split keeps empty parts, so a leading '/' leaves an empty first part that matches
			// only an ancestor with an empty name. Unity instead reads a leading '/' as a root
			// object.
			string[] parts = name.Split('/');
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.mTransform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i]) break;
				}
				if (i < 0) return go;
			}
			return null;
		}
	}
}

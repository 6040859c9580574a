// Stand-in for the Unity engine: the player loop (object registry, activation, messages, Start/Update, Invoke, coroutines, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { public string method; public float at; public float repeat; }

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sRoutines = new List<Coroutine>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Register(GameObject go) { sObjects.Add(go); }
		internal static void Register(Component c) { if (c is MonoBehaviour mb) sBehaviours.Add(mb); }

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject go in sObjects.ToArray()) if (!go.mDestroyed) yield return go;
		}

		// --- messages ---
		static MethodInfo Find(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (sMethods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length == args && !c.ContainsGenericParameters) { m = c; break; }
			return sMethods[key] = m;
		}

		internal static object Call(object c, string name, object arg, out bool found)
		{
			MethodInfo m = null;
			if (arg != null) m = Find(c.GetType(), name, 1);
			object[] args = null;
			if (m != null) args = new[] { arg };
			else
			{
				m = Find(c.GetType(), name, 0);
				if (m == null && arg == null && (m = Find(c.GetType(), name, 1)) != null) args = new object[] { null };
			}
			found = m != null;
			if (m == null) return null;
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static bool Message(Component c, string name, object arg = null)
		{
			object r = Call(c, name, arg, out bool found);
			if (found && r is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartRoutine(mb, e);
			return found;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			owner.mCoroutines.Add(co);
			sRoutines.Add(co);
			co.Step();
			return co;
		}

		// --- activation ---
		internal static void Activate(Component c)
		{
			Wake(c);
			Enable(c);
		}

		static void Wake(Component c)
		{
			if (!c.mAwoken)
			{
				c.mAwoken = true;
				Message(c, "Awake");
			}
		}

		static void Enable(Component c)
		{
			if (c is Behaviour b && b.enabled && !c.mDestroyed && c.gameObject.activeInHierarchy) Message(c, "OnEnable");
		}

		// A hierarchy that becomes active is woken in two passes, both in hierarchy order: first Awake on each
		// of its components not awake yet (a child that a parent's Awake switches off is not woken), then OnEnable.
		internal static void RefreshActive(GameObject go)
		{
			var woken = new List<Component>();
			Collect(go, woken);
			foreach (Component c in woken)
				if (!c.mDestroyed && c.gameObject.activeInHierarchy) Wake(c);
			foreach (Component c in woken)
				if (c.mAwoken) Enable(c);
		}

		static void Collect(GameObject go, List<Component> woken)
		{
			if (go.mDestroyed) return;
			bool active = go.activeInHierarchy;
			if (active != go.mActiveCached)
			{
				go.mActiveCached = active;
				foreach (Component c in go.mComponents)
				{
					if (c.mDestroyed) continue;
					// Deactivation stops coroutines but sends no OnDisable, which Unity sends to
					// each enabled behaviour.
					if (active) woken.Add(c);
					else if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.mChildren) Collect(child.gameObject, woken);
		}

		// --- destroy ---
		internal static void DestroyAtEndOfFrame(Object obj) { if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj); }

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) { go.mActiveSelf = false; RefreshActive(go); }
				DestroyTree(go);
				go.transform.AttachTo(null);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.mComponents.Remove(c);
			}
			else obj.mDestroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c);
			go.mDestroyed = true;
			sObjects.Remove(go);
			foreach (Transform child in go.transform.mChildren.ToArray()) DestroyTree(child.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				// OnDestroy goes out without the OnDisable that Unity sends first to an active,
				// enabled behaviour.
				if (mb.mAwoken) Message(mb, "OnDestroy");
				sBehaviours.Remove(mb);
			}
			c.mDestroyed = true;
		}

		// --- the frame ---
		internal static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			MonoBehaviour[] all = sBehaviours.ToArray();
			foreach (MonoBehaviour mb in all)
				if (!mb.mStarted && mb.isActiveAndEnabled && mb.mAwoken) { mb.mStarted = true; Message(mb, "Start"); }
			foreach (MonoBehaviour mb in all)
				if (mb.mStarted && mb.isActiveAndEnabled) Message(mb, "Update");
			foreach (MonoBehaviour mb in all) RunInvokes(mb);
			foreach (Coroutine co in sRoutines.ToArray())
				if (co.Ready() && !co.mOwner.mDestroyed) co.Step();
			foreach (Coroutine co in sRoutines.ToArray())
				if (!co.mDone && co.WaitsForEndOfFrame && !co.mOwner.mDestroyed) co.Step();
			sRoutines.RemoveAll(co => co.mDone);
			while (sDestroyQueue.Count > 0)
			{
				Object o = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			Input.EndFrame();
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			if (mb.mDestroyed || mb.mInvokes.Count == 0) return;
			foreach (Invocation inv in mb.mInvokes.ToArray())
			{
				if (Time.time < inv.at || !mb.mInvokes.Contains(inv)) continue;
				if (inv.repeat > 0f) inv.at += inv.repeat;
				else mb.mInvokes.Remove(inv);
				Call(mb, inv.method, null, out _);
				if (mb.mDestroyed) return;
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in sObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			sObjects.Clear();
			sBehaviours.Clear();
			sRoutines.Clear();
			sDestroyQueue.Clear();
		}
	}
}

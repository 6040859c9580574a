// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (enabled, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] GameObject mGameObject;
		[NonSerialized] internal bool mAwoken;

		internal void Attach(GameObject go)
		{
			mGameObject = go;
			go.mComponents.Add(this);
			Engine.Register(this);
		}

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject?.transform; } }
		public override string name { get { return mGameObject != null ? mGameObject.name : base.name; } set { if (mGameObject != null) mGameObject.name = value; else base.name = value; } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			// Setting this to false sends no OnDisable, unlike Unity, which calls OnDisable on an
			// active, enabled behaviour.
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (value && gameObject != null && gameObject.activeInHierarchy && mAwoken && !mDestroyed)
					Engine.Message(this, "OnEnable");
			}
		}
		public bool isActiveAndEnabled { get { return mEnabled && !mDestroyed && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool mStarted;
		[NonSerialized] internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<Engine.Invocation> mInvokes = new List<Engine.Invocation>();

		public bool useGUILayout { get; set; } = true;

		// an inactive object runs no coroutine: none is started
		public Coroutine StartCoroutine(IEnumerator routine) { return gameObject.activeInHierarchy ? Engine.StartRoutine(this, routine) : null; }
		public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { mInvokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = -1f }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { mInvokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { mInvokes.Clear(); }
		public void CancelInvoke(string methodName) { mInvokes.RemoveAll(i => i.method == methodName); }
	}
}

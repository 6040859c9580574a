// Stand-in for the Unity engine: Transform and RectTransform (parent/children, local and world position, scale; no rotation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform mParent;
		[NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();
		[NonSerialized] Vector3 mLocalPosition = Vector3.zero;
		[NonSerialized] Vector3 mLocalScale = Vector3.one;

		internal Transform() { }

		internal void CopyLocal(Transform t)
		{
			mLocalPosition = t.mLocalPosition;
			mLocalScale = t.mLocalScale;
			if (this is RectTransform rt && t is RectTransform st) { rt.sizeDelta = st.sizeDelta; rt.pivot = st.pivot; }
		}

		// links the child list without any activation work
		internal void AttachTo(Transform parent)
		{
			mParent?.mChildren.Remove(this);
			mParent = parent;
			parent?.mChildren.Add(this);
		}

		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 pos = position, scale = LossyScale;
			AttachTo(p);
			if (worldPositionStays)
			{
				position = pos;
				Vector3 ps = p != null ? p.LossyScale : Vector3.one;
				mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.RefreshActive(gameObject);
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.mChildren) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		// world = parent's world position + parent's world scale * local position
		public Vector3 position
		{
			get { return mParent != null ? mParent.TransformPoint(mLocalPosition) : mLocalPosition; }
			set { mLocalPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
		}
		/// <summary>
		/// Unity exposes this world scale as the public lossyScale, but here it is private.
		/// </summary>
		Vector3 LossyScale { get { return mParent != null ? Vector3.Scale(mParent.LossyScale, mLocalScale) : mLocalScale; } }

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(LossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = p - position, s = LossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public Matrix4x4 worldToLocalMatrix { get { return new Matrix4x4(this); } }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		// the size is sizeDelta (anchors are taken as one point)
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}
}

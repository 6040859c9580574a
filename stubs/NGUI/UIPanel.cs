// Stand-in for NGUI's panels and scrolling (UIPanel, UIScrollView, UIDragScrollView, SpringPanel, UIGrid):
// the clip region, its offset and the panel's position are plain state; nothing is drawn or clipped.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;
	public float alpha = 1f;
	public Vector4 baseClipRegion;			// centre x, y and size z, w
	public Vector2 clipOffset;
	public Vector2 clipSoftness;

	public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }
	public Vector4 finalClipRegion { get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); } }
	public float width { get { return baseClipRegion.z; } }
	public float height { get { return baseClipRegion.w; } }

	// The offset that moves the rectangle min..max inside the clip region (as NGUIMath.ConstrainRect).
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		Vector2 aMin = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f), aMax = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
		float dx = (max.x - min.x) - (aMax.x - aMin.x), dy = (max.y - min.y) - (aMax.y - aMin.y);
		if (dx > 0f) { aMin.x -= dx; aMax.x += dx; }
		if (dy > 0f) { aMin.y -= dy; aMax.y += dy; }
		Vector3 offset = Vector3.zero;
		if (min.x < aMin.x) offset.x += aMin.x - min.x;
		if (max.x > aMax.x) offset.x -= max.x - aMax.x;
		if (min.y < aMin.y) offset.y += aMin.y - min.y;
		if (max.y > aMax.y) offset.y -= max.y - aMax.y;
		return offset;
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public Movement movement = Movement.Horizontal;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds;
	protected bool mShouldMove;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	protected virtual void Awake() { mTrans = transform; mPanel = GetComponent<UIPanel>(); }
	public virtual void Start() { }

	// The bounds of the widgets under the view, in its local space.
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = new Bounds(Vector3.zero, Vector3.zero);
				bool first = true;
				foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
					foreach (Vector3 c in w.worldCorners)
					{
						Vector3 p = transform.InverseTransformPoint(c);
						if (first) mBounds = new Bounds(p, Vector3.zero); else mBounds.Encapsulate(p);
						first = false;
					}
			}
			return mBounds;
		}
	}

	// As NGUI: x, y in 0..1 of the scrollable range; moves the view and shifts the clip offset.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = panel.finalClipRegion;
		float ox = Mathf.Lerp(b.min.x + clip.z * 0.5f, b.max.x - clip.z * 0.5f, x);
		float oy = Mathf.Lerp(b.max.y - clip.w * 0.5f, b.min.y + clip.w * 0.5f, y);
		bool h = movement != Movement.Vertical, v = movement != Movement.Horizontal;
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (h) pos.x += clip.x - ox;
			if (v) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (h) clip.x = ox;
		if (v) clip.y = oy;
		panel.clipOffset = new Vector2(clip.x - panel.baseClipRegion.x, clip.y - panel.baseClipRegion.y);
	}

	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void ResetPosition()
	{
		if (!isActiveAndEnabled) return;
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

// Springs a panel to a position: the stand-in gets there on its next frame, then calls onFinished.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 offset = target - transform.localPosition;
		transform.localPosition = target;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.clipOffset -= new Vector2(offset.x, offset.y);
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
}

// Stand-in for NGUI's panels and scrolling (UIPanel, UIScrollView, UIDragScrollView, SpringPanel, UIGrid):
// the clip region is plain state; a panel that scrolls moves its transform while its clip region stays where it
// was on screen, so in the panel's own space the region moves the other way. Nothing is drawn or clipped.
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;
	public Vector4 baseClipRegion;			// centre x, y and size z, w, as set
	public Vector2 clipSoftness;
	Vector2 mScrolled;						// how far the panel has scrolled since

	public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }
	public float width { get { return baseClipRegion.z; } }
	public float height { get { return baseClipRegion.w; } }

	// the clip region's low (left, bottom) and high (right, top) corners in the panel's space now
	internal Vector2 Low { get { return new Vector2(baseClipRegion.x - mScrolled.x - width / 2f, baseClipRegion.y - mScrolled.y - height / 2f); } }
	internal Vector2 High { get { return new Vector2(baseClipRegion.x - mScrolled.x + width / 2f, baseClipRegion.y - mScrolled.y + height / 2f); } }

	internal void Scroll(Vector3 by)
	{
		transform.localPosition += by;
		mScrolled = new Vector2(mScrolled.x + by.x, mScrolled.y + by.y);
	}

	// The smallest move of the content min..max that puts it inside the clip region or, when the content is the
	// larger, over all of the region.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		return new Vector3(Fit(min.x, max.x, Low.x, High.x), Fit(min.y, max.y, Low.y, High.y), 0f);
	}

	static float Fit(float min, float max, float low, float high)
	{
		float lowEdges = low - min, highEdges = high - max;	// the moves that line up the low or the high edges
		return Mathf.Clamp(0f, Mathf.Min(lowEdges, highEdges), Mathf.Max(lowEdges, highEdges));
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }
	public Movement movement = Movement.Horizontal;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds;
	protected bool mShouldMove;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	protected virtual void Awake() { mTrans = transform; mPanel = GetComponent<UIPanel>(); }
	public virtual void Start() { }

	// The bounds of the widgets under the view, in its local space (measured once, again after ResetPosition).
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

	// Scrolls along the view's movement to x (or y) from 0 to 1 of the content: at 0 the content's left (top) edge is
	// at the clip region's, at 1 its right (bottom) edge. There are no scroll bars here to update.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;	// no content
		if (movement == Movement.Horizontal)
			panel.Scroll(new Vector3(Mathf.Lerp(panel.Low.x - b.min.x, panel.High.x - b.max.x, x), 0f, 0f));
		else
			panel.Scroll(new Vector3(0f, Mathf.Lerp(panel.High.y - b.max.y, panel.Low.y - b.min.y, y), 0f));
	}

	public virtual void MoveRelative(Vector3 relative) { panel.Scroll(relative); }

	// Back to the start of the content, measured anew; a view that is not active stays where it is.
	public void ResetPosition()
	{
		if (!isActiveAndEnabled) return;
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f, false);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

// Springs a panel to a position: the stand-in gets there on its next frame (scrolling it), then calls onFinished.
public class SpringPanel : MonoBehaviour
{
	public Action onFinished;
	Vector3 mTarget;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.mTarget = pos;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		GetComponent<UIPanel>().Scroll(mTarget - transform.localPosition);
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth, cellHeight;
}

// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteAnimation):
// plain state only, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public virtual Material material { get; set; }

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	// Corners around the centre pivot: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			float x0 = -0.5f * width, y0 = -0.5f * height, x1 = x0 + width, y1 = y0 + height;
			Transform t = transform;
			return new[] { t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f), t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
		}
	}

	// As NGUI: rounds the position and sets the scale back to 1 (keeping its sign).
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;

	// Printed on one line, each character half the font size wide.
	public Vector2 printedSize { get { return new Vector2((text ?? "").Length * fontSize * 0.5f, fontSize); } }
}

public class UISpriteData
{
	public string name;
	public int width, height;
}

public class UIAtlas : MonoBehaviour
{
	// The names of the sprites this atlas holds (a placeholder prefab sets them as comma-separated text).
	public List<string> spriteNames = new List<string>();

	public UISpriteData GetSprite(string name)
	{
		return spriteNames != null && spriteNames.Contains(name) ? new UISpriteData { name = name } : null;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd != null && sd.width > 0 && sd.height > 0) SetDimensions(sd.width, sd.height);
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mainTexture != null) SetDimensions(mainTexture.width, mainTexture.height);
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	public bool snap = true;
}

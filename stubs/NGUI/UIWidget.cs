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
	public Material material { get; set; }

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	// The corners of the widget centred on its position: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			float x = width / 2f, y = height / 2f;
			Transform t = transform;
			return new[] { t.TransformPoint(new Vector3(-x, -y)), t.TransformPoint(new Vector3(-x, y)), t.TransformPoint(new Vector3(x, y)), t.TransformPoint(new Vector3(x, -y)) };
		}
	}

	// Sizes the widget to its art; only a texture's size is known here (an atlas holds sprite names only).
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;

	// Printed on one line, each character half the font size wide.
	public Vector2 printedSize { get { return new Vector2((text ?? "").Length * fontSize * 0.5f, fontSize); } }
}

public class UISpriteData { }

public class UIAtlas : MonoBehaviour
{
	// The names of the sprites this atlas holds (a placeholder prefab sets them as comma-separated text).
	public List<string> spriteNames = new List<string>();

	public UISpriteData GetSprite(string name)
	{
		return spriteNames.Contains(name) ? new UISpriteData() : null;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override void MakePixelPerfect() { if (mainTexture != null) SetDimensions(mainTexture.width, mainTexture.height); }
}

// its frames as the game sets them; nothing is animated
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond;
	public string namePrefix;
	public bool loop, snap;
}

// Stand-in for the Unity engine: assets (ScriptableObject, TextAsset, Texture/Texture2D, Sprite, Material, AudioClip). No pixels are kept.
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			Engine.Call(so, "Awake", null, out _);
			Engine.Call(so, "OnEnable", null, out _);
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		internal TextAsset(byte[] bytes) { mBytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public byte[] bytes { get { return mBytes; } }
	}

	public enum TextureFormat { ARGB32 }
	public enum FilterMode { Bilinear }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		// reads the size of a PNG (its IHDR width and height); the pixels are not decoded
		public bool LoadImage(byte[] data)
		{
			// Any data without a PNG signature returns false; Unity's LoadImage also decodes JPG.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			// pivot and pixelsPerUnit are dropped; the sprite keeps only rect and the texture's
			// name.
			return new Sprite { rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public class Material : Object { }

	public sealed class AudioClip : Object { }
}

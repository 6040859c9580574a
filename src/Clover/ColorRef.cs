using UnityEngine;

namespace Clover
{
	// A chat colour as 0-255 components, given as "r.g.b" text or numbers, read back as NGUI's
	// "RRGGBB" or a Color.
	public class ColorRef
	{
		public int r = 255, g = 255, b = 255;

		public void SetColor(int red, int green, int blue)
		{
			r = red;
			g = green;
			b = blue;
		}

		public void SetColorByDecimal(string rgb)
		{
			string[] parts = rgb.Split('.');
			SetColor(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
		}

		public string ToHexString()
		{
			return string.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
		}

		public Color ToRGBColor()
		{
			return new Color(r / 255f, g / 255f, b / 255f);
		}
	}
}

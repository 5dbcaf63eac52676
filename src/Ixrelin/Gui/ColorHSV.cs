/*
 * Converts hue, saturation and value to a Unity Color with the six-sector HSV method, taking hue
 * in degrees and s and v as fractions; the Color(r, g, b) constructor leaves alpha at 1.
 */
using UnityEngine;


namespace Ixrelin.Gui
{
	public static class ColorHSV
	{
		public static Color FromHsv(float h, float s, float v)
		{
			Color ret = Color.clear;
			
			// With zero saturation every channel equals v, which gives a gray.
			if(0 == s)
			{
				ret = new Color(v, v, v);
			}
			else
			{
				// Sector and position in it; for example, h=90 gives h2=1 and h3=0.5, so
				// r=v(1-0.5s), g=v and b=v(1-s).
				int h2 = (int)(Mathf.Floor(h / 60) % 6);
				float h3 = h / 60 - h2;
				float hv1 = v * (1 - s);
				float hv2 = v * (1 - h3 * s);
				float hv3 = v * (1 - (1 - h3) * s);
				float r = 0;
				float g = 0;
				float b = 0;
				
				switch(h2)
				{
				case 0:
					r = v;
					g = hv3;
					b = hv1;
					break;
				case 1:
					r = hv2;
					g = v;
					b = hv1;
					break;
				case 2:
					r = hv1;
					g = v;
					b = hv3;
					break;
				case 3:
					r = hv1;
					g = hv2;
					b = v;
					break;
				case 4:
					r = hv3;
					g = hv1;
					b = v;
					break;
				case 5:
					r = v;
					g = hv1;
					b = hv2;
					break;
				default:
					break;
				}
				
				ret = new Color(r, g, b);
			}
			
			return ret;
		}
	}
}

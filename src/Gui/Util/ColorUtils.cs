/*
 * Wraps the Windows shlwapi RGB/HLS conversions and the COLORREF byte layout so that a Color's
 * lightness can be scaled. AdjustColorLightness packs the color into a COLORREF, converts it to
 * HLS, scales the luminance, converts back and unpacks the channels.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Cytera.Mesa.Gui.Util
{
	public class ColorUtils
	{
		[DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
		public static extern int ColorRGBToHLS(int colorref,
			out short hue, out short luminance, out short saturation);

		[DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
		public static extern int ColorHLSToRGB(short hue, short luminance, short saturation);

		/// <summary>
		/// Red goes in the low byte, green in the next and blue in the third; for example R=0x10,
		/// G=0x20, B=0x30 gives 0x302010.
		/// </summary>
		public static Int32 CreateCOLORREF(Byte colorR, Byte colorG, Byte colorB)
		{
			return ((((int) (colorB)) << 16) + (((int) (colorG)) << 8) + ((int) (colorR)));
		}

		public static int GetRValue(int color)
		{
			return color & 0xff;
		}

		public static int GetGValue(int color)
		{
			return (color >> 8) & 0xff;
		}

		public static int GetBValue(int color)
		{
			return (color >> 16) & 0xff;
		}

		/// <summary>
		/// Reads the top byte, which CreateCOLORREF leaves at zero.
		/// </summary>
		public static int GetAValue(int color)
		{
			return (color >> 24) & 0xff;
		}

		/// <summary>
		/// The factor multiplies luminance, so 1.2 lightens by 20 percent and 0.8 darkens; the
		/// result is clamped to 0..240 before the call.
		/// </summary>
		public static Color AdjustColorLightness(Color sourceColor, float adjustmentPercentage)
		{
			short hue;
			short luminance;
			short saturation;
			ColorRGBToHLS(CreateCOLORREF(sourceColor.R, sourceColor.G, sourceColor.B),
				out hue, out luminance, out saturation);
			float temp = luminance * adjustmentPercentage;
			temp = Math.Max(0, temp);
			temp = Math.Min(240, temp);
			
			int result = ColorHLSToRGB(hue, (short) temp, saturation);

			// Alpha is not carried over, so the result is fully opaque.
			Color newColor = Color.FromArgb(
				GetRValue(result), GetGValue(result), GetBValue(result));
			return newColor;
		}
	}
}

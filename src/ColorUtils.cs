using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Helper methods for colors and their string representation.
	/// </summary>
	internal class ColorUtils
	{
		/// <summary>
		/// Gets a blended color between two colors as used in LinearGradientBrush.
		/// </summary>
		/// <param name="color1">The first color.</param>
		/// <param name="color2">The second color.</param>
		/// <param name="factor">The blending factor [0 .. 1].</param>
		/// <returns>The blended color.</returns>
		public static Color ToBlendedColor(Color color1, Color color2, float factor)
		{
			// Linear mix per channel: factor 0 gives color1 and 1 gives color2. The cast
			// truncates, so alpha 0 and 255 at factor 0.5 give 127. A factor outside [0, 1] can
			// push a channel out of 0..255, and Color.FromArgb then throws ArgumentException.
			int a = (int)(color1.A * (1 - factor) + color2.A * factor);
			int r = (int)(color1.R * (1 - factor) + color2.R * factor);
			int g = (int)(color1.G * (1 - factor) + color2.G * factor);
			int b = (int)(color1.B * (1 - factor) + color2.B * factor);
			return Color.FromArgb(a, r, g, b);
		}

		/// <summary>
		/// Gets the opacity of the color.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The opacity value [0..1] as string.</returns>
		public static string ToOpacityString(Color color)
		{
			// A fresh NumberFormatInfo is culture-neutral, so the decimal separator is a dot
			// whatever the locale. Alpha 255 gives "1" and alpha 0 gives "0".
			return ((float)color.A / 255.0f).ToString(new NumberFormatInfo());
		}

		/// <summary>
		/// Gets the color as standard RGB (no alpha).
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The color as string.</returns>
		public static string ToColorString(Color color)
		{
			return ToColorString(color, true);
		}

		/// <summary>
		/// Gets the color.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="onlyRGB">If set to <c>true</c> just use the RGB part, otherwise also the alpha part.</param>
		/// <returns>The color as string.</returns>
		public static string ToColorString(Color color, bool onlyRGB)
		{
			if (onlyRGB)
			{
				return "#" + ToHexValue(color.R) + ToHexValue(color.G) + ToHexValue(color.B);
			}
			else
			{
				return "#" + ToHexValue(color.A) + ToHexValue(color.R) + ToHexValue(color.G) + ToHexValue(color.B);
			}
		}

		/// <summary>
		/// Converts value to hexadecimal value (with leading zero being added).
		/// </summary>
		/// <param name="value">The value [0 .. 255].</param>
		/// <returns>The hex value.</returns>
		public static string ToHexValue(int value)
		{
			string hex = value.ToString("X");
			// Pads one-digit values, so 10 gives "0A". Values above 255 give more than two digits.
			return (value < 0x10) ? "0" + hex : hex;
		}

		/// <summary>
		/// Gets a darker color of the given base color.
		/// </summary>
		/// <param name="color">The base color.</param>
		/// <param name="darkness">The amount of darkness.</param>
		/// <returns>The new color.</returns>
		public static Color Darker(Color color, int darkness)
		{
			// The three-argument FromArgb makes the result fully opaque. Each channel stops at 0,
			// so R 20 with darkness 50 gives 0.
			return Color.FromArgb(Math.Max(color.R - darkness, 0), Math.Max(color.G - darkness, 0), Math.Max(color.B - darkness, 0));
		}

		/// <summary>
		/// Gets a lighter color of the given base color.
		/// </summary>
		/// <param name="color">The base color.</param>
		/// <param name="lightness">The amount of lightness.</param>
		/// <returns>The new color.</returns>
		public static Color Lighter(Color color, int lightness)
		{
			// Channels stop at 255, so 200 plus 100 gives 255. Alpha is reset to opaque, as in
			// Darker.
			return Color.FromArgb(Math.Min(color.R + lightness, 0xFF), Math.Min(color.G + lightness, 0xFF), Math.Min(color.B + lightness, 0xFF));
		}
	}
}

using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Norlelia.Common
{
    public static class ColorUtilities
    {
		/// <summary>
		/// Each group takes one or two hex digits, and the greedy match is anchored at the end.
		/// "#FF8000" gives FF, 80, 00. "ABC" gives A, B, C, each a single digit, so "A" means 10,
		/// not 170.
		/// </summary>
		private static readonly Regex _regexHexNumber = new Regex(@"(?:0[xX])?(?<R>[A-Fa-f\d]{1,2})(?<G>[A-Fa-f\d]{1,2})(?<B>[A-Fa-f\d]{1,2})$");
		#region Methods: Public

		/// <summary>
		/// Уменьшает яркость выбранного цвета.
		/// </summary>
		/// <param name="baseColor">Цвет, яркость которого требуется уменьшить.</param>
		/// <param name="offset">На сколько уменьшить яркость.</param>
		/// <returns>Цвет с иной яркостью.</returns>
		public static Color BrightnessDown(Color baseColor, byte offset) {
			// Clamps at 0 instead of wrapping. With R = 30 and an offset of 50 the result is 0.
			// Alpha is kept.
			Byte newR = Convert.ToByte((offset > baseColor.R) ? 0 : baseColor.R - offset);
			Byte newG = Convert.ToByte((offset > baseColor.G) ? 0 : baseColor.G - offset);
			Byte newB = Convert.ToByte((offset > baseColor.B) ? 0 : baseColor.B - offset);
			return Color.FromArgb(baseColor.A, newR, newG, newB);
		}

		/// <summary>
		/// Конвертация строкового RGB в System.Drawing.Color
		/// </summary>
		/// <param name="hexNumberString">RGB строковый</param>
		/// <returns> цвет типа Color </returns>
		/// <exception cref="Norlelia.Common.ArgumentNullOrEmptyException">Возникает если hexNumberString = null</exception> 
        public static Color StringToColor(string hexNumberString)
        {
			if (string.IsNullOrEmpty(hexNumberString)) {
				throw new ArgumentNullOrEmptyException("hexNumberString");
			}
			var match = _regexHexNumber.Match(hexNumberString);
			var success = match.Success;
			var group = match.Groups;
			// When there is no match the group values are empty and byte.Parse throws
			// FormatException.
			byte red = byte.Parse(group["R"].Value, NumberStyles.HexNumber);
			byte green = byte.Parse(group["G"].Value, NumberStyles.HexNumber);
			byte blue = byte.Parse(group["B"].Value, NumberStyles.HexNumber);
			// Alpha is always opaque, 255.
			return Color.FromArgb(255, red, green, blue);
        }
      
		#endregion
	}
}

namespace Norlelia.Core.Process
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common;

	/// <summary>
	/// Contains methods for converting variables.
	/// </summary>
	public static class ConvertUtilities
	{
		#region Constants: Private

		/// <summary>
		/// Number delimiter.
		/// </summary>
		private const string NumberDelimiter = ";";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Regex for number like 70a0f0.
		/// </summary>
		private static readonly Regex _regexHexNumber =
			new Regex(@"(?:0[xX])?(?<R>[A-Fa-f\d]{1,2})(?<G>[A-Fa-f\d]{1,2})(?<B>[A-Fa-f\d]{1,2})$");

		/// <summary>
		/// Regex for numbers pair.
		/// </summary>
		private static readonly Regex _regexNumberPair = new Regex(@"^(?<First>-?\d+);\s*(?<Second>-?\d+)$");

		#endregion

		#region Methods: Public

		/// <summary>
		/// Converts color entered manually in hexadecimal format to <see cref="System.Drawing.Color" />.
		/// </summary>
		/// <param name="hexNumberString">Hexadecimal string.</param>
		/// <returns>Returns converted value as <see cref="System.Drawing.Color" />.</returns>
		public static Color StringToColor(string hexNumberString) {
			if (string.IsNullOrEmpty(hexNumberString)) {
				throw new ArgumentNullOrEmptyException(nameof(hexNumberString));
			}
			Match match = _regexHexNumber.Match(hexNumberString);
			bool matchIsCorrect = match.Success;
			GroupCollection groups = match.Groups;
			// A string with no match leaves every group empty, and byte.Parse then throws
			// FormatException. Otherwise the regex is anchored only at the end, so leading text is
			// ignored. Each channel takes one or two digits: "70a0f0" gives R=0x70, G=0xa0,
			// B=0xf0, which is 112, 160, 240.
			var redColor = byte.Parse(groups["R"].Value, NumberStyles.HexNumber);
			var greenColor = byte.Parse(groups["G"].Value, NumberStyles.HexNumber);
			var blueColor = byte.Parse(groups["B"].Value, NumberStyles.HexNumber);
			// Alpha is always 255, so stored colours are fully opaque. Short forms are not
			// doubled: "abc" backtracks to one digit per channel, giving 10, 11, 12.
			return Color.FromArgb(255, redColor, greenColor, blueColor);
		}

		/// <summary>
		/// Converts a string represented by 2 numbers seperated with ";" to a <see cref="System.Drawing.Size" />
		/// structure.
		/// </summary>
		/// <param name="value">String representation of the size.</param>
		/// <returns>The <see cref="System.Drawing.Size" /> typed converted value.</returns>
		public static Size StringToSize(string value) {
			if (string.IsNullOrEmpty(value)) {
				throw new ArgumentNullOrEmptyException(nameof(value));
			}
			Match match = _regexNumberPair.Match(value);
			bool matchIsCorrect = match.Success;
			GroupCollection groups = match.Groups;
			// A value outside the int range throws OverflowException. A string with no match
			// throws FormatException. The pair may have negatives and whitespace only after ";",
			// as in "10; -5".
			int width = int.Parse(groups["First"].Value, NumberStyles.Integer);
			int height = int.Parse(groups["Second"].Value, NumberStyles.Integer);
			return new Size(width, height);
		}

		/// <summary>
		/// Converts a <see cref="System.Drawing.Size" /> structure to a <see cref="string" />.
		/// </summary>
		/// <param name="width">Image width.</param>
		/// <param name="height">Image height.</param>
		/// <returns>The <see cref="string" /> typed converted value.</returns>
		public static string SizeToString(double width, double height) {
			// Convert.ToInt32 rounds halves to even, so 2.5 becomes "2" and 3.5 becomes "4". The
			// result uses the same ";" format that StringToSize and StringToPoint parse.
			return $"{Convert.ToInt32(width)}{NumberDelimiter}{Convert.ToInt32(height)}";
		}

		/// <summary>
		/// Converts a <see cref="System.Drawing.Size" /> structure to a <see cref="string" />.
		/// </summary>
		/// <param name="value">Image size.</param>
		/// <returns>The <see cref="string" /> typed converted value.</returns>
		public static string SizeToString(Size value) {
			return SizeToString(value.Width, value.Height);
		}

		/// <summary>
		/// Converts a string represented by 2 numbers seperated with ";" to a <see cref="System.Drawing.Point" />
		/// structure.
		/// </summary>
		/// <param name="value">String representation of the point.</param>
		/// <returns>The <see cref="System.Drawing.Point" /> typed converted value.</returns>
		public static Point StringToPoint(string value) {
			if (string.IsNullOrEmpty(value)) {
				throw new ArgumentNullOrEmptyException(nameof(value));
			}
			Match match = _regexNumberPair.Match(value);
			bool matchIsCorrect = match.Success;
			GroupCollection groups = match.Groups;
			// Same pair format and failure behaviour as StringToSize. First is X and second is Y.
			int x = int.Parse(groups["First"].Value, NumberStyles.Integer);
			int y = int.Parse(groups["Second"].Value, NumberStyles.Integer);
			return new Point(x, y);
		}

		/// <summary>
		/// Converts a <see cref="System.Drawing.Point" /> structure to a  <see cref="string" />.
		/// </summary>
		/// <param name="value">Element position.</param>
		/// <returns>The <see cref="string" /> typed converted value.</returns>
		public static string PointToString(Point value) {
			// Produces "x;y", which StringToPoint reads back unchanged.
			return $"{Convert.ToInt32(value.X)}{NumberDelimiter}{Convert.ToInt32(value.Y)}";
		}

		/// <summary>
		/// Converts a byte array to a  <see cref="string" />.
		/// </summary>
		/// <param name="data">Array to be converted.</param>
		/// <returns>The <see cref="string" /> typed converted value.</returns>
		public static string ByteArrayToString(byte[] data)
		{
			// Encoding.Unicode is UTF-16 little-endian, matching StringToByteArray. A null array
			// gives an empty string instead of throwing.
			return data != null
				? Encoding.Unicode.GetString(data, 0, data.Length)
				: string.Empty;
		}

		/// <summary>
		/// Converts a  <see cref="Stream" /> to a  <see cref="string" />.
		/// </summary>
		/// <param name="stream">Stream to be converted.</param>
		/// <returns>The <see cref="string" /> typed converted value.</returns>
		public static string StreamToString(Stream stream) {
			// Reading Length needs a stream that supports it. Bytes are read from the current
			// position.
			if (stream == null || stream.Length == 0) {
				return string.Empty;
			}
			// The buffer holds the whole stream, so a length above int.MaxValue cannot be handled
			// by the cast below.
			var data = new byte[stream.Length];
			stream.Read(data, 0, (int)stream.Length);
			return ByteArrayToString(data);
		}

		/// <summary>
		/// Converts a  <see cref="string" /> to a  byte array.
		/// </summary>
		/// <param name="str">String to be converted.</param>
		/// <returns>Returns converted byte array.</returns>
		public static byte[] StringToByteArray(string str) {
			// Two bytes per UTF-16 code unit, so "ab" gives 4 bytes. Null and empty both give an
			// empty array, never null.
			return !string.IsNullOrEmpty(str) ? Encoding.Unicode.GetBytes(str) : new byte[0];
		}
		
		/// <summary>
		/// Converts a  <see cref="string" /> to a  <see cref="Stream" />.
		/// </summary>
		/// <param name="str">String to be converted.</param>
		/// <returns>Returns converted <see cref="Stream" />.</returns>
		public static Stream StringToStream(string str)
		{
			var stream = new MemoryStream();
			var data = StringToByteArray(str);
			stream.Write(data, 0, data.Length);
			// The stream is rewound so the caller reads from the start. Without this, reading
			// begins at the end and returns nothing.
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}

		#endregion
	}
}

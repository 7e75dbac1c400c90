namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Globalization;
	using System.Text;
	using System.Text.RegularExpressions;

	#region Class: StringUtilities

	/// <summary>
	/// Methods that work with strings.
	/// </summary>
	public static class StringUtilities
	{

		#region Constants: Public

		/// <summary>
		/// The empty string.
		/// </summary>
		public const string Empty = "";

		#endregion

		#region Fields: Private

		private static readonly Regex _identifierRegex = new Regex(@"^[\p{L}_][\p{L}\p{Nd}_]*$", RegexOptions.Compiled);

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns true when <paramref name="source"/> is null or empty.
		/// </summary>
		public static bool IsNullOrEmpty(this string source) {
			return string.IsNullOrEmpty(source);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> is neither null nor empty.
		/// </summary>
		public static bool IsNotNullOrEmpty(this string source) {
			return !string.IsNullOrEmpty(source);
		}

		/// <summary>
		/// Joins the non-empty items of <paramref name="source"/> with <paramref name="separator"/>.
		/// For example, {"Common", "", "Title"} with "." gives "Common.Title".
		/// </summary>
		public static string ConcatIfNotEmpty(this IEnumerable<string> source, string separator) {
			var sb = new StringBuilder();
			foreach (string item in source) {
				if (string.IsNullOrEmpty(item)) {
					continue;
				}
				if (sb.Length > 0) {
					sb.Append(separator);
				}
				sb.Append(item);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Joins <paramref name="first"/> and <paramref name="second"/> with <paramref name="separator"/>,
		/// leaving out an empty one.
		/// </summary>
		public static string ConcatIfNotEmpty(this string first, string second, string separator) {
			return ConcatIfNotEmpty(new[] { first, second }, separator);
		}

		/// <summary>
		/// Joins the items of <paramref name="source"/> with ", ".
		/// </summary>
		public static string Concat(this IEnumerable<string> source) {
			return string.Join(", ", source);
		}

		/// <summary>
		/// Joins the items of <paramref name="source"/> with <paramref name="separator"/>, each item
		/// written through <paramref name="itemFormat"/> (e.g. "\"{0}\"").
		/// </summary>
		public static string Concat(this IEnumerable<string> source, string separator, string itemFormat) {
			var sb = new StringBuilder();
			foreach (string item in source) {
				if (sb.Length > 0) {
					sb.Append(separator);
				}
				sb.AppendFormat(itemFormat, item);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends <paramref name="value"/> to <paramref name="sb"/> when <paramref name="sb"/> is not empty.
		/// </summary>
		public static StringBuilder AppendIfNotEmpty(this StringBuilder sb, string value) {
			if (sb.Length > 0) {
				sb.Append(value);
			}
			return sb;
		}

		/// <summary>
		/// Replaces every occurrence of <paramref name="oldValue"/> in <paramref name="source"/> with
		/// <paramref name="newValue"/>, comparing by <paramref name="comparisonType"/>.
		/// </summary>
		public static string Replace(string source, string oldValue, string newValue, StringComparison comparisonType) {
			if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(oldValue)) {
				return source;
			}
			var sb = new StringBuilder();
			int previousIndex = 0;
			int index = source.IndexOf(oldValue, comparisonType);
			while (index != -1) {
				sb.Append(source, previousIndex, index - previousIndex);
				sb.Append(newValue);
				previousIndex = index + oldValue.Length;
				index = source.IndexOf(oldValue, previousIndex, comparisonType);
			}
			sb.Append(source, previousIndex, source.Length - previousIndex);
			return sb.ToString();
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> before the last <paramref name="value"/>;
		/// the whole string when there is none.
		/// </summary>
		public static string LeftOfRightmostOf(string source, string value) {
			int index = source.LastIndexOf(value, StringComparison.Ordinal);
			return index < 0 ? source : source.Substring(0, index);
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> before the last <paramref name="value"/>;
		/// the whole string when there is none.
		/// </summary>
		public static string LeftOfRightmostOf(string source, char value) {
			int index = source.LastIndexOf(value);
			return index < 0 ? source : source.Substring(0, index);
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> after the last <paramref name="value"/>;
		/// the whole string when there is none.
		/// </summary>
		public static string RightOfRightmostOf(string source, string value) {
			int index = source.LastIndexOf(value, StringComparison.Ordinal);
			return index < 0 ? source : source.Substring(index + value.Length);
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> after the last <paramref name="value"/>;
		/// the whole string when there is none.
		/// </summary>
		public static string RightOfRightmostOf(string source, char value) {
			int index = source.LastIndexOf(value);
			return index < 0 ? source : source.Substring(index + 1);
		}

		/// <summary>
		/// Compares two strings ordinally, case ignored.
		/// </summary>
		public static bool EqualsIgnoreCase(this string source, string value) {
			return string.Equals(source, value, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> is an identifier in any of the forms
		/// <see cref="Guid"/> parses.
		/// </summary>
		public static bool IsValidGuid(this string source) {
			return Guid.TryParse(source, out Guid _);
		}

		/// <summary>
		/// Formats <paramref name="format"/> with <paramref name="args"/>, as <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public static string FormatWith(this string format, params object[] args) {
			return string.Format(format, args);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> is a valid name: a letter or "_" followed by
		/// letters, digits or "_".
		/// </summary>
		public static bool IsValidIdentifier(string source) {
			return !string.IsNullOrEmpty(source) && _identifierRegex.IsMatch(source);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> is empty or a valid name.
		/// </summary>
		public static bool IsValidIdentifierOrEmpty(string source) {
			return string.IsNullOrEmpty(source) || IsValidIdentifier(source);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> is empty or a valid name.
		/// </summary>
		public static bool IsValidNameOrEmpty(string source) {
			return IsValidIdentifierOrEmpty(source);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> is a namespace name: valid names joined by ".".
		/// </summary>
		public static bool IsValidUsingName(string source) {
			if (string.IsNullOrEmpty(source)) {
				return false;
			}
			foreach (string part in source.Split('.')) {
				if (!IsValidIdentifier(part)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Upper-cases the first character of <paramref name="source"/> by the rules of
		/// <paramref name="culture"/> (the invariant culture when null).
		/// </summary>
		public static string ToCamelCase(string source, CultureInfo culture) {
			if (string.IsNullOrEmpty(source)) {
				return source;
			}
			return char.ToUpper(source[0], culture ?? CultureInfo.InvariantCulture) + source.Substring(1);
		}

		/// <summary>
		/// Lower-cases the first character of <paramref name="source"/> by the rules of
		/// <paramref name="culture"/> (the invariant culture when null).
		/// </summary>
		public static string ToLowerCamelCase(this string source, CultureInfo culture = null) {
			if (string.IsNullOrEmpty(source)) {
				return source;
			}
			return char.ToLower(source[0], culture ?? CultureInfo.InvariantCulture) + source.Substring(1);
		}

		/// <summary>
		/// Writes a name in the style of script constants: words in capitals joined by "_",
		/// e.g. "EditViewModel" gives "EDIT_VIEW_MODEL".
		/// </summary>
		public static string ToJavaScriptEnumStyle(this string source) {
			if (string.IsNullOrEmpty(source)) {
				return source;
			}
			var sb = new StringBuilder();
			for (int i = 0; i < source.Length; i++) {
				char c = source[i];
				if (i > 0 && char.IsUpper(c) && (char.IsLower(source[i - 1])
						|| (i + 1 < source.Length && char.IsLower(source[i + 1]) && char.IsUpper(source[i - 1])))) {
					sb.Append('_');
				}
				sb.Append(char.ToUpperInvariant(c));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Escapes <paramref name="source"/> for a script string literal (backslash, quotes, line breaks).
		/// </summary>
		public static string FormatForJavaScript(string source) {
			if (string.IsNullOrEmpty(source)) {
				return source;
			}
			return source.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'")
				.Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// Removes the first and the last character of <paramref name="source"/>, e.g. the quotes
		/// around a value.
		/// </summary>
		public static string Chop(string source) {
			if (source == null || source.Length < 2) {
				return string.Empty;
			}
			return source.Substring(1, source.Length - 2);
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> between the first <paramref name="start"/>
		/// and the next <paramref name="end"/>; null when there is none.
		/// </summary>
		public static string Between(string source, string start, string end) {
			if (string.IsNullOrEmpty(source)) {
				return null;
			}
			int startIndex = source.IndexOf(start, StringComparison.Ordinal);
			if (startIndex < 0) {
				return null;
			}
			startIndex += start.Length;
			int endIndex = source.IndexOf(end, startIndex, StringComparison.Ordinal);
			return endIndex < 0 ? null : source.Substring(startIndex, endIndex - startIndex);
		}

		/// <summary>
		/// Returns true when <paramref name="source"/> has a character that is not white space.
		/// </summary>
		public static bool IsNotNullOrWhiteSpace(this string source) {
			return !string.IsNullOrWhiteSpace(source);
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> after the first <paramref name="value"/>;
		/// the whole string when <paramref name="value"/> is not in it.
		/// </summary>
		public static string RightOf(this string source, string value) {
			int index = source.IndexOf(value, StringComparison.Ordinal);
			return index < 0 ? source : source.Substring(index + value.Length);
		}

		/// <summary>
		/// Returns the part of <paramref name="source"/> before the first <paramref name="value"/>;
		/// the whole string when <paramref name="value"/> is not in it.
		/// </summary>
		public static string LeftOf(this string source, string value) {
			int index = source.IndexOf(value, StringComparison.Ordinal);
			return index < 0 ? source : source.Substring(0, index);
		}

		/// <summary>
		/// Replaces the last occurrence of <paramref name="oldValue"/> in <paramref name="source"/> with
		/// <paramref name="newValue"/>; the string stays as it is when <paramref name="oldValue"/> is not in it.
		/// </summary>
		public static string ReplaceLastInstanceOf(this string source, string oldValue, string newValue) {
			if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(oldValue)) {
				return source;
			}
			int index = source.LastIndexOf(oldValue, StringComparison.Ordinal);
			return index < 0
				? source
				: source.Substring(0, index) + newValue + source.Substring(index + oldValue.Length);
		}

		/// <summary>
		/// Splits <paramref name="source"/> into its lines ("\r\n", "\n" or "\r" end a line).
		/// </summary>
		public static IEnumerable<string> SplitToLines(this string source) {
			if (source == null) {
				yield break;
			}
			using (var reader = new StringReader(source)) {
				string line;
				while ((line = reader.ReadLine()) != null) {
					yield return line;
				}
			}
		}

		/// <summary>
		/// Returns a stream that holds <paramref name="source"/> in UTF-8.
		/// </summary>
		public static Stream ToStream(this string source) {
			return new MemoryStream(Encoding.UTF8.GetBytes(source ?? string.Empty));
		}

		/// <summary>
		/// Returns a stream that holds <paramref name="source"/> in <paramref name="encoding"/>.
		/// </summary>
		public static Stream ToStream(this string source, Encoding encoding) {
			ValidateUtilities.CheckArgumentNull(encoding, nameof(encoding));
			return new MemoryStream(encoding.GetBytes(source ?? string.Empty));
		}

		#endregion

	}

	#endregion

}

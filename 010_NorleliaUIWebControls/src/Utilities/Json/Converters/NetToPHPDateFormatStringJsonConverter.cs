namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Text;
	using Newtonsoft.Json;

	#endregion

	#region Class: NetToPHPDateFormatStringJsonConverter

	/// <summary>
	/// Writes a .NET date and time format string in the PHP-style syntax the client date
	/// functions use (dd.MM.yyyy HH:mm becomes d.m.Y H:i).
	/// </summary>
	public class NetToPHPDateFormatStringJsonConverter : NorleliaJsonConverter
	{
		#region Fields: Private

		/// <summary>
		/// .NET format tokens and their client equivalents, the longest first.
		/// </summary>
		private static readonly KeyValuePair<string, string>[] _tokens = {
			new KeyValuePair<string, string>("yyyy", "Y"),
			new KeyValuePair<string, string>("yyy", "Y"),
			new KeyValuePair<string, string>("yy", "y"),
			new KeyValuePair<string, string>("y", "y"),
			new KeyValuePair<string, string>("MMMM", "F"),
			new KeyValuePair<string, string>("MMM", "M"),
			new KeyValuePair<string, string>("MM", "m"),
			new KeyValuePair<string, string>("M", "n"),
			new KeyValuePair<string, string>("dddd", "l"),
			new KeyValuePair<string, string>("ddd", "D"),
			new KeyValuePair<string, string>("dd", "d"),
			new KeyValuePair<string, string>("d", "j"),
			new KeyValuePair<string, string>("HH", "H"),
			new KeyValuePair<string, string>("H", "G"),
			new KeyValuePair<string, string>("hh", "h"),
			new KeyValuePair<string, string>("h", "g"),
			new KeyValuePair<string, string>("mm", "i"),
			new KeyValuePair<string, string>("m", "i"),
			new KeyValuePair<string, string>("ss", "s"),
			new KeyValuePair<string, string>("s", "s"),
			new KeyValuePair<string, string>("tt", "A"),
			new KeyValuePair<string, string>("t", "A"),
			new KeyValuePair<string, string>("zzz", "P"),
			new KeyValuePair<string, string>("zz", "O"),
			new KeyValuePair<string, string>("z", "O"),
			new KeyValuePair<string, string>("K", "P")
		};

		/// <summary>
		/// Letters that have a meaning in the client syntax and are escaped when they stand as text.
		/// </summary>
		private const string ClientFormatLetters = "dDjlNSwzWFmMntLoYyaABgGhHisuveIOPTZcrU";

		#endregion

		#region Methods: Private

		private static void AppendLiteral(StringBuilder sb, char c) {
			if (ClientFormatLetters.IndexOf(c) >= 0 || c == '\\') {
				sb.Append('\\');
			}
			sb.Append(c);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Converts a .NET custom date and time format string to the client syntax. Quoted text and
		/// characters escaped with a backslash stay text; fractions of a second become "u".
		/// </summary>
		public static string FormatNetToPHP(string format) {
			if (string.IsNullOrEmpty(format)) {
				return string.Empty;
			}
			var sb = new StringBuilder();
			int i = 0;
			while (i < format.Length) {
				char c = format[i];
				if (c == '\'' || c == '"') {
					int end = format.IndexOf(c, i + 1);
					if (end < 0) {
						end = format.Length;
					}
					for (int j = i + 1; j < end; j++) {
						AppendLiteral(sb, format[j]);
					}
					i = end + 1;
					continue;
				}
				if (c == '\\') {
					if (i + 1 < format.Length) {
						AppendLiteral(sb, format[i + 1]);
					}
					i += 2;
					continue;
				}
				if (c == '%') {
					i++;
					continue;
				}
				if (c == 'f' || c == 'F') {
					while (i < format.Length && format[i] == c) {
						i++;
					}
					sb.Append('u');
					continue;
				}
				bool matched = false;
				foreach (KeyValuePair<string, string> token in _tokens) {
					if (string.CompareOrdinal(format, i, token.Key, 0, token.Key.Length) == 0) {
						sb.Append(token.Value);
						i += token.Key.Length;
						matched = true;
						break;
					}
				}
				if (matched) {
					continue;
				}
				if (char.IsLetter(c)) {
					AppendLiteral(sb, c);
				} else {
					sb.Append(c);
				}
				i++;
			}
			return sb.ToString();
		}

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(string);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			writer.WriteValue(FormatNetToPHP(value as string));
		}

		#endregion
	}

	#endregion
}

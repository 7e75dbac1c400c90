/*
 * Turns a text block of data differences into items and writes them back as text. Read splits the
 * text into rows, joins each brace-delimited block into one string, wraps every piece in a
 * JsonDataDifferenceItem and keeps those with a non-empty Path; Write appends each item followed
 * by a newline.
 */
namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Text;

	public class JsonDataDifferenceItemCollection : Collection<JsonDataDifferenceItem>
	{
		#region Fields : Private

		private const string LineFeed = "\n";

		#endregion

		#region Methods : Private

		/// <summary>
		/// An unindented row ending in "{" starts a block, indented rows and a "}" row are trimmed
		/// and appended, and "}" closes it; for example "a {", "  x", "}" yields "a {x}". Other
		/// rows pass through as single entries.
		/// </summary>
		private static IEnumerable<string> GetDataDifferenceItems(string dataDifference) {
			// Splitting on both separators accepts either line ending.
			string[] strings = dataDifference.Split(new string[] {
				Environment.NewLine,
				LineFeed
			}, StringSplitOptions.None);
			var result = new List<string>();
			var builder = new StringBuilder();
			foreach (var row in strings) {
				bool isBegin = row.EndsWith("{");
				bool isBody = row.StartsWith("  ");
				bool isEnd = row.StartsWith("}");
				if (isBegin || isBody || isEnd) {
					if (isBegin && !isBody) {
						builder.Clear();
					}
					builder.Append(row.Trim());
					if (isEnd) {
						result.Add(builder.ToString());
					}
				} else {
					result.Add(row);
				}
			}
			return result;
		}

		#endregion

		#region Methods : Public

		public void Write(StringBuilder sb) {
			var lineDelimiter = Environment.NewLine;
			foreach (var item in this) {
				item.Write(sb);
				sb.Append(lineDelimiter);
			}
		}

		public void Read(string dataDifference) {
			if (string.IsNullOrEmpty(dataDifference))
				return;
			foreach (var value in GetDataDifferenceItems(dataDifference)) {
				var item = new JsonDataDifferenceItem(value);
				if (!string.IsNullOrEmpty(item.Path)) {
					Add(item);
				}
			}
		}

		#endregion
	}
}

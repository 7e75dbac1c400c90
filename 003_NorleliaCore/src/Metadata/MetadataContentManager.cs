/*
 * Finds two marked entries in schema metadata text by regular expression, returns their unescaped
 * string values, and cuts them out of the text. GetBody and GetMetadataWithoutBody share one
 * pattern, and GetLess and GetMetadataWithoutLess share the other, so reading and removing see the
 * same match. A null value or the text "null" counts as absent.
 */
namespace Norlelia.Core.Metadata
{
	using System.IO;
	using System.Text.RegularExpressions;
	using Newtonsoft.Json;
	using Norlelia.Common;

	internal class MetadataContentManager : IMetadataContentManager
	{
		#region Fields: Private

		private readonly Regex _regexFullBody = new Regex(@",?\s?[\+=~\-\s]+[\w""\.]+HD2.*");
		private readonly Regex _regexFullLess = new Regex(@",?\s?[\+=~\-\s]+[\w""\.]+HD10.*");
		/// <summary>
		/// RightToLeft makes this match the last double-quoted literal in the text, with backslash
		/// escapes allowed inside it.
		/// </summary>
		private readonly Regex _regexQuotedContent = new Regex(@"""[^""\\]*(?:\\.[^""\\]*)*""", RegexOptions.RightToLeft);
		private readonly Regex _regexEndsWithComma = new Regex(@",\s*$");
		private readonly Regex _regexEndsWithCR = new Regex(@"\s*$");
		private readonly Regex _regexNewLine = new Regex(@"(\r\n|\r|\n)");
		private const string NullValue = "null";

		#endregion

		#region Methods: Private

		private string GetQuotedContent(string fullBodyString) {
			Match match = _regexQuotedContent.Match(fullBodyString);
			if (!match.Success) {
				return string.Empty;
			}
			return match.Value;
		}

		/// <summary>
		/// Parses the quoted literal as a JSON token, so escapes such as \n become real characters.
		/// When no literal is found the reader reads nothing and null is returned.
		/// </summary>
		private string GetClearContent(string content) {
			using (StringReader reader = new StringReader(GetQuotedContent(content))) {
				using (JsonTextReader jsonReader = new JsonTextReader(reader)) {
					jsonReader.Read();
					return jsonReader.Value as string;
				}
			}
		}

		/// <summary>
		/// Picks what is left in place of the removed text. If the match ends in a comma, that
		/// comma and any whitespace after it are kept. Otherwise only the trailing whitespace is
		/// kept, and it can be empty.
		/// </summary>
		private string GetReplaceValue(string content) {
			string result = string.Empty;
			Match match = _regexEndsWithComma.Match(content);
			if (match.Success) {
				result = match.Value;
			} else {
				Match matchCR = _regexEndsWithCR.Match(content);
				if (matchCR.Success) {
					result = matchCR.Value;
				}
			}
			return result;
		}

		private string GetContent(Match match) {
			if (match.Success) {
				string matchStringWithoutLess = GetClearContent(match.Value);
				if (!IsContentNullOrEmpty(matchStringWithoutLess)) {
					return matchStringWithoutLess;
				}
			}
			return string.Empty;
		}

		private string GetMetadataWithoutContent(string metadata, Match match) {
			if (match.Success) {
				string matchString = match.Value;
				string matchStringReplaceValue = GetReplaceValue(matchString);
				// String.Replace swaps every occurrence of the matched text, not only the one the
				// regex found.
				return metadata.Replace(matchString, matchStringReplaceValue);
			}
			return metadata;
		}

		private bool IsContentNullOrEmpty(string content) {
			return content.IsNullOrEmpty() || content.EqualsIgnoreCase(NullValue);
		}

		#endregion

		#region Methods: Public

		public string GetBody(string metadata) {
			ValidateUtilities.CheckArgumentNullOrEmpty(metadata, "metadata");
			Match match = _regexFullBody.Match(metadata);
			return GetContent(match);
		}

		public string GetMetadataWithoutBody(string metadata) {
			ValidateUtilities.CheckArgumentNullOrEmpty(metadata, "metadata");
			Match match = _regexFullBody.Match(metadata);
			return GetMetadataWithoutContent(metadata, match);
		}

		public string GetLess(string metadata) {
			ValidateUtilities.CheckArgumentNullOrEmpty(metadata, "metadata");
			Match match = _regexFullLess.Match(metadata);
			return GetContent(match);
		}

		public string GetMetadataWithoutLess(string metadata) {
			ValidateUtilities.CheckArgumentNullOrEmpty(metadata, "metadata");
			Match match = _regexFullLess.Match(metadata);
			return GetMetadataWithoutContent(metadata, match);
		}

		/// <summary>
		/// Only CR and LF characters are dropped before comparing, so "a\r\nb" equals "ab", but
		/// other whitespace still counts. Two absent values, such as "" and "null", also compare
		/// equal.
		/// </summary>
		public bool GetAreContentsEqual(string valueOne, string valueTwo) {
			string clearValueOne = _regexNewLine.Replace(valueOne, string.Empty);
			string clearValueTwo = _regexNewLine.Replace(valueTwo, string.Empty);
			return clearValueOne.Equals(clearValueTwo) ||
				(IsContentNullOrEmpty(clearValueOne) && IsContentNullOrEmpty(clearValueTwo));
		}

		#endregion
	}
}

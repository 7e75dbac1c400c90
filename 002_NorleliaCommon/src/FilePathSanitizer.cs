/*
 * Shortens absolute Windows and Unix paths inside a message to ...\ plus their last segment, so
 * open C:\Temp\app.log becomes open ...\app.log.
 */
using System.Text.RegularExpressions;

namespace Norlelia.Common
{
	public static class FilePathSanitizer
	{
		#region Constants: Private

		private const string PathReplacementPrefix = @"...\";
		private static readonly Regex _windowsPathRegex = new Regex(@"[A-Z]:\\(?:[^\\]+\\)*([^\\]+)",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);
		/// <summary>
		/// A Unix path must start the string or follow whitespace, so relative paths such as a/b
		/// are left alone.
		/// </summary>
		private static readonly Regex _unixPathRegex = new Regex(@"(?:^|(?<=\s))/(?:[^/\s]+/)*([^/\s]+)", RegexOptions.Compiled);

		#endregion

		#region Methods: Public

		public static string SanitizeMessage(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				return message;
			}

			// Replace full Windows paths with shortened version
			message = _windowsPathRegex.Replace(message, $"{PathReplacementPrefix}$1");

			// Replace full Unix paths with shortened version
			message = _unixPathRegex.Replace(message, $"{PathReplacementPrefix}$1");

			return message;
		}

		#endregion
	}
}

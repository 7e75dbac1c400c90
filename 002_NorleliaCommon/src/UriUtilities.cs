namespace Norlelia.Common
{
	using System;

	#region Class: UriUtilities

	/// <summary>
	/// Methods that work with URIs.
	/// </summary>
	public static class UriUtilities
	{

		#region Methods: Private

		private static string GetComparableString(Uri uri) {
			return (uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString).TrimEnd('/');
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns <paramref name="uri"/> with the path segment <paramref name="segment"/> added at its end,
		/// e.g. "http://host/repo" and "trunk" give "http://host/repo/trunk".
		/// </summary>
		public static Uri Append(Uri uri, string segment) {
			ValidateUtilities.CheckArgumentNull(uri, nameof(uri));
			if (string.IsNullOrEmpty(segment)) {
				return uri;
			}
			string uriString = uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
			return new Uri(uriString.TrimEnd('/') + "/" + segment.TrimStart('/'), uri.IsAbsoluteUri
				? UriKind.Absolute : UriKind.RelativeOrAbsolute);
		}

		/// <summary>
		/// Returns true when <paramref name="first"/> and <paramref name="second"/> name the same place,
		/// ignoring case and a trailing slash; two nulls are equal.
		/// </summary>
		public static bool EqualsIgnoreCase(Uri first, Uri second) {
			if (first == null || second == null) {
				return first == null && second == null;
			}
			return string.Equals(GetComparableString(first), GetComparableString(second),
				StringComparison.OrdinalIgnoreCase);
		}

		#endregion

	}

	#endregion

}

namespace Norlelia.Common
{
	using System;
	using System.Text.RegularExpressions;

	#region Class: PasswordCryptoProvider

	/// <summary>
	/// Checks passwords against stored password hashes: BCrypt hashes ("$2a$...") and hashes of the
	/// previous version (SHA-256 as 64 hex characters, see <see cref="AuthUtilities"/>).
	/// </summary>
	public static class PasswordCryptoProvider
	{

		#region Fields: Private

		private static readonly Regex _previousVersionHashRegex = new Regex("^[0-9A-Fa-f]{64}$", RegexOptions.Compiled);

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns true when <paramref name="value"/> is a password hash of the previous version format.
		/// </summary>
		public static bool GetIsPasswordHashInPreviousVersionFormat(string value) {
			return !string.IsNullOrEmpty(value) && _previousVersionHashRegex.IsMatch(value);
		}

		/// <summary>
		/// Returns true when <paramref name="password"/> is the password whose hash is
		/// <paramref name="passwordHash"/>; false for an empty or unknown hash.
		/// </summary>
		public static bool Validate(string password, string passwordHash) {
			if (password == null || string.IsNullOrEmpty(passwordHash)) {
				return false;
			}
			if (GetIsPasswordHashInPreviousVersionFormat(passwordHash)) {
				return string.Equals(AuthUtilities.GetPasswordHash(password), passwordHash,
					StringComparison.OrdinalIgnoreCase);
			}
			if (passwordHash.StartsWith("$2", StringComparison.Ordinal)) {
				return BCrypt.Net.BCrypt.Verify(password, passwordHash);
			}
			return false;
		}

		#endregion

	}

	#endregion

}

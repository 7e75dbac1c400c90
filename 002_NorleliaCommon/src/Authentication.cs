/*
 * Computes uppercase hex SHA-256 digests of passwords and of a user's account state. The state
 * comes either from arguments or from the current row of a data reader, and each state hash is
 * logged under the Authentication logger.
 */
using BCrypt.Net;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using Common.Logging;

namespace Norlelia.Common
{
	/// <summary>
	///	Утилиты аутентификации.
	/// </summary>
	public static class AuthUtilities {

		#region Methods: Internal

		/// <summary>
		/// Hashes the UTF-16 bytes of the password and strips the dashes, giving 64 uppercase hex
		/// characters.
		/// </summary>
		internal static string GetPasswordHash(string password) {
			var mdHasher = new SHA256Managed();
			byte[] bytes = Encoding.Unicode.GetBytes(password);
			byte[] hash = mdHasher.ComputeHash(bytes);
			return BitConverter.ToString(hash).Replace("-", string.Empty);
		}

		#endregion

		#region Methods: Public

		public static string GetUserStateHash(Guid id, string name, string password, bool active, bool forceChangePassword) {
			var mdHasher = new SHA256Managed();
			var dataToHash = new StringBuilder();
			// The id is written in N format, 32 hex digits with no dashes, and bools as True or
			// False, all with no separators, so the hash depends on this exact order and
			// formatting.
			dataToHash.Append(id.ToString("N"));
			dataToHash.Append(name);
			dataToHash.Append(password);
			dataToHash.Append(active);
			dataToHash.Append(forceChangePassword);
			var hash = BitConverter.ToString(mdHasher.ComputeHash(Encoding.Unicode.GetBytes(dataToHash.ToString()))).Replace("-", string.Empty);
			AuthenticationLog.Logger.Debug(string.Format("GetUserStateHash({0}) = [{1}]", name, hash));
			return hash;
		}

		public static string GetUserStateHash(this IDataReader dataReader, bool checkPasswordAge = false) {
			var id = DBUtilities.GetColumnValue<Guid>(dataReader, "Id");
			var name = DBUtilities.GetColumnValue<string>(dataReader, "Name");
			var password = DBUtilities.GetColumnValue<string>(dataReader, "UserPassword");
			var active = DBUtilities.GetColumnValue<bool>(dataReader, "Active");
			var forceChangePassword = DBUtilities.GetColumnValue<bool>(dataReader, "ForceChangePassword");
			var passwordExpireDate = DBUtilities.GetColumnValue<DateTime>(dataReader, "PasswordExpireDate");
			// Expiry counts only when checkPasswordAge is true, and an expired password is hashed
			// as if ForceChangePassword were set.
			bool isPasswordExpired = checkPasswordAge && passwordExpireDate < DateTime.UtcNow;
			return GetUserStateHash(id, name, password, active, forceChangePassword || isPasswordExpired);
		}
		#endregion

	}

	#region --- Auth logging class ---

	/// <summary>
	/// Класс для упрощения конфигурации логирования аутентификации
	/// </summary>
	internal class AuthenticationLog
	{

		public static ILog Logger { get; } = LogManager.GetLogger("Authentication");
	}

	#endregion
}

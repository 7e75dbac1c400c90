/*
 * Enforces configurable password rules and keeps a per-user password history in the database.
 * ValidatePassword reads length, character-class and history settings, builds one localized line
 * per active rule and throws a SecurityException if any check fails. UpdatePassword validates
 * first, then copies the stored password into SysLastUserPassword, trims that history, and writes
 * the new password. The expiry helpers use MaxPasswordAge and the current user to report or throw
 * when a password must change.
 */
namespace Norlelia.Core
{
	#region Usings

	using System;
	using System.Data;
	using System.Linq;
	using System.Security;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	#endregion
	
	public static class PasswordUtilities
	{
		/// <summary>
		/// Letter classes cover Latin and Cyrillic ranges, and each match is one character, so a
		/// match count is a character count.
		/// </summary>
		private static readonly Regex _regexLowercaseChars = new Regex("[a-zа-я]");
		private static readonly Regex _regexUppercaseChars = new Regex("[A-ZА-Я]");
		private static readonly Regex _regexNumericChars = new Regex(@"\d");
		/// <summary>
		/// Anything that is neither such a letter nor a digit counts as special, so spaces and
		/// punctuation both qualify.
		/// </summary>
		private static readonly Regex _regexSpecialChars = new Regex("[^a-zа-яA-ZА-Я\\d]");

		/// <summary>
		/// Subquery yielding the SysAdminUnit Id whose name equals userName ignoring case; it is
		/// embedded in other statements rather than run alone.
		/// </summary>
		private static Select GetUserIdByNameSelect(UserConnection userConnection, string userName) {
			return new Select(userConnection)
				.Top(1)
				.Column("Id")
				.From("SysAdminUnit")
					.Where(Func.Upper("Name"))
					.IsEqual(Func.Upper(Column.Parameter(userName)))
				as Select;
		}

		/// <summary>
		/// Ids of the user's newest history rows by CreatedOn; a count of 3 picks the three latest
		/// entries.
		/// </summary>
		private static Select GetLastUserPasswordsSelect(UserConnection userConnection,
			int passwordHistoryRecordCount, Select userIdSelect) {
			return new Select(userConnection)
				.Top(passwordHistoryRecordCount)
				.Column("Id")
				.From("SysLastUserPassword")
					.Where("SysAdminUnitId").IsEqual(userIdSelect)
					.OrderByDesc("CreatedOn") as Select;
		}

		private static void SaveCurrentUserPreviousPassword(UserConnection userConnection, string userName) {
			// Copies the stored hash before UpdatePassword overwrites it, so the old password
			// becomes a history entry.
			new InsertSelect(userConnection)
				.Into("SysLastUserPassword")
				.Set("SysAdminUnitId", "Password")
				.FromSelect(new Select(userConnection)
					.Column("Id")
					.Column("UserPassword")
					.From("SysAdminUnit")
						.Where(Func.Upper("Name"))
						.IsEqual(Func.Upper(Column.Parameter(userName)))
				)
				.Execute();

			// Trimming right after the insert keeps the history bounded by
			// PasswordHistoryRecordCount.
			DeleteOldUserPasswords(userConnection, userName);
		}

		private static void DeleteOldUserPasswords(UserConnection userConnection, string userName) {
			Select userIdSelect = GetUserIdByNameSelect(userConnection, userName);
			int passwordHistoryRecordCount = userConnection.GetSettingsValue<int>("PasswordHistoryRecordCount");
			new Delete(userConnection)
				.From("SysLastUserPassword")
				.Where("SysAdminUnitId").IsEqual(userIdSelect)
				.And("Id").Not().In(GetLastUserPasswordsSelect(userConnection,
					passwordHistoryRecordCount, userIdSelect))
				.Execute();
		}

		private static bool GetIsPasswordMatchWithPrevious(UserConnection userConnection, string userName,
				string newPassword, int passwordHistoryRecordCount) {
			Select userIdSelect = GetUserIdByNameSelect(userConnection, userName);
			// A value already in the previous-version hash format can be compared as text, so one
			// COUNT query suffices; otherwise each stored hash must be checked through
			// PasswordCryptoProvider.Validate.
			if (PasswordCryptoProvider.GetIsPasswordHashInPreviousVersionFormat(newPassword)) {
				var select = new Select(userConnection)
					.Column(Func.Count(Column.Asterisk()))
						.From("SysLastUserPassword")
						.Where("Password").IsEqual(Column.Parameter(newPassword, "HashText"))
						.And("Id").In(GetLastUserPasswordsSelect(userConnection,
							passwordHistoryRecordCount, userIdSelect)) as Select;
				return select.ExecuteScalar<int>() > 0;
			} else {
				var select = new Select(userConnection)
					.Column("Password")
					.From("SysLastUserPassword")
						.Where("Id").In(GetLastUserPasswordsSelect(userConnection,
							passwordHistoryRecordCount, userIdSelect)) as Select;
				using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
					using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
						// Stops at the first stored hash that validates; reaching the end of the
						// reader means no recent password matched.
						while (reader.Read()) {
							string password = reader.GetColumnValue<string>("Password");
							if (PasswordCryptoProvider.Validate(newPassword, password)) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each enabled rule (setting above zero) adds its line to the message whether or not it
		/// failed, so the thrown text lists every active requirement. After one failure the
		/// !invalid guard skips later checks, including the history query. Example:
		/// MinPasswordLength 8 and source "abc" fail at the first rule.
		/// </summary>
		public static void ValidatePassword(this string source, UserConnection userConnection, string userName) {
			bool invalid = false;
			StringBuilder stringBuilder = new StringBuilder(new LocalizableString("Norlelia.Core",
				"PasswordUtilities.Exception.Validate.Message"), 512);
			int minPasswordLength = userConnection.GetSettingsValue<int>("MinPasswordLength");
			int minPasswordLowercaseCharCount = userConnection.GetSettingsValue<int>("MinPasswordLowercaseCharCount");
			int minPasswordUppercaseCharCount = userConnection.GetSettingsValue<int>("MinPasswordUppercaseCharCount");
			int minPasswordNumericCharCount = userConnection.GetSettingsValue<int>("MinPasswordNumericCharCount");
			int minPasswordSpecialCharCount = userConnection.GetSettingsValue<int>("MinPasswordSpecialCharCount");
			int passwordHistoryRecordCount = userConnection.GetSettingsValue<int>("PasswordHistoryRecordCount");
			if (minPasswordLength > 0) {
				stringBuilder.Append("\n");
				stringBuilder.Append(string.Format(new LocalizableString("Norlelia.Core",
					"PasswordUtilities.Exception.MinPasswordLengthError.Message"), minPasswordLength));
				if (source.Length < minPasswordLength) {
					invalid = true;
				}
			}
			if (minPasswordLowercaseCharCount > 0) {
				stringBuilder.Append("\n");
				stringBuilder.Append(string.Format(new LocalizableString("Norlelia.Core",
					"PasswordUtilities.Exception.MinPasswordLowercaseCharCountError.Message"),
					minPasswordLowercaseCharCount));
				if (!invalid && _regexLowercaseChars.Matches(source).Count < minPasswordLowercaseCharCount) {
					invalid = true;
				}
			}
			if (minPasswordUppercaseCharCount > 0) {
				stringBuilder.Append("\n");
				stringBuilder.Append(string.Format(new LocalizableString("Norlelia.Core",
					"PasswordUtilities.Exception.MinPasswordUppercaseCharCountError.Message"),
					minPasswordUppercaseCharCount));
				if (!invalid && _regexUppercaseChars.Matches(source).Count < minPasswordUppercaseCharCount) {
					invalid = true;
				}
			}
			if (minPasswordNumericCharCount > 0) {
				stringBuilder.Append("\n");
				stringBuilder.Append(string.Format(new LocalizableString("Norlelia.Core",
					"PasswordUtilities.Exception.MinPasswordNumericCharCountError.Message"),
					minPasswordNumericCharCount));
				if (!invalid && _regexNumericChars.Matches(source).Count < minPasswordNumericCharCount) {
					invalid = true;
				}
			}
			if (minPasswordSpecialCharCount > 0) {
				stringBuilder.Append("\n");
				stringBuilder.Append(string.Format(new LocalizableString("Norlelia.Core",
					"PasswordUtilities.Exception.MinPasswordSpecialCharCountError.Message"),
					minPasswordSpecialCharCount));
				if (!invalid && _regexSpecialChars.Matches(source).Count < minPasswordSpecialCharCount) {
					invalid = true;
				}
			}
			if (passwordHistoryRecordCount > 0) {
				stringBuilder.Append("\n");
				stringBuilder.Append(string.Format(
					new LocalizableString("Norlelia.Core", "PasswordUtilities.Exception.PasswordMatchWithOneOfPrevious.Message"),
					passwordHistoryRecordCount));
				// History is checked only when a user name is given, since the lookup finds the
				// user by name.
				if (!invalid && !string.IsNullOrEmpty(userName) &&
						GetIsPasswordMatchWithPrevious(userConnection, userName, source, passwordHistoryRecordCount)) {
					invalid = true;
				}
			}
			if (invalid) {
				throw new SecurityException(stringBuilder.ToString());
			}
		}

		/// <summary>
		/// Expiry counts only when MaxPasswordAge is positive and a current user exists; an expiry
		/// date before the user's current time means expired.
		/// </summary>
		public static bool GetIsPasswordExpired(this UserConnection source) {
			if (source.GetSettingsValue<int>("MaxPasswordAge") > 0) {
				SysUserInfo user = source.CurrentUser;
				if (user != null) {
					return (user.PasswordExpireDate < user.GetCurrentDateTime());
				}
			}
			return false;
		}

		public static void CheckIsPasswordExpired(this UserConnection source) {
			if (source.GetIsPasswordExpired()) {
				throw new PasswordExpiredException();
			}
		}

		/// <summary>
		/// Throws the same PasswordExpiredException when the user is flagged to change the
		/// password; without a current user it does nothing.
		/// </summary>
		public static void CheckIsPasswordNeedChange(this UserConnection source) {
			SysUserInfo user = source.CurrentUser;
			if (user != null) {
				if (user.ForceChangePassword) {
					throw new PasswordExpiredException();
				}
			}
		}

		public static bool UpdatePassword(UserConnection userConnection, AuthData authData) {
			string userName = authData.UserName;
			// Validation runs first so a rejected password throws before the history or the user
			// row is touched.
			authData.UserPassword.ValidatePassword(userConnection, userName);
			// Must precede the update, because it reads the UserPassword value that the update
			// replaces.
			SaveCurrentUserPreviousPassword(userConnection, userName);
			// The password is passed as a HashText parameter, and ForceChangePassword is reset to
			// false.
			var update = new Update(userConnection, "SysAdminUnit")
				.Set("ModifiedOn", Column.Parameter(DateTime.UtcNow))
				.Set("UserPassword", Column.Parameter(authData.UserPassword, "HashText"))
				.Set("ForceChangePassword", Column.Parameter(false))
				.Where(Func.Upper("Name"))
				.IsEqual(Func.Upper(Column.Parameter(userName))) as Update;
			int passwordMaxAge = userConnection.GetSettingsValue<int>("MaxPasswordAge");
			// With MaxPasswordAge 90 the new expiry is 90 days from now in UTC; at zero or below
			// the existing expiry date is left unchanged.
			if (passwordMaxAge > 0) {
				update.Set("PasswordExpireDate", Column.Parameter(DateTime.UtcNow.AddDays(passwordMaxAge)));
			}
			// Returns true when at least one SysAdminUnit row matched the name case-insensitively.
			return (update.Execute() > 0);
		}
	}
}

/*
 * Builds a database connection for an authenticated user and enforces the login-time checks.
 * CreateUserConnection validates its arguments and picks the connection class from the user type.
 * It then resolves a time zone, either the forced one or one matched to the client's offset, and
 * initializes the connection, sets its session and logs in. Only after login, when CurrentUser and
 * DBSecurityEngine are available, does it apply the optional IP-range restriction and
 * password-expiry checks, any of which can throw.
 */
namespace Norlelia.Core
{
	using System;
	using System.Data;
	using System.Linq;
	using System.Net;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	/// <summary>
	/// Allows you to create a connection to the database for the current user.
	/// </summary>
	public class UserConnectionFactory
	{
		#region Method: CreateUserConnectionByType(UserType type, AppConnection appConnection)

		private static UserConnection CreateUserConnectionByType(UserType type, AppConnection appConnection) {
			UserConnection userConnection;
			// Only the SSP type gets the specialised connection; every other user type falls
			// through to the general UserConnection.
			if (type == UserType.SSP) {
				userConnection = new SSPUserConnection(appConnection);
			} else {
				userConnection = new UserConnection(appConnection);
			}
			return userConnection;
		}

		#endregion

		#region Method: CheckAccessAllowedByIP(UserConnection userConnection, string clientIP)

		private static void CheckAccessAllowedByIP(UserConnection userConnection, string clientIP) {
			// Users allowed the SuppressIPRestriction operation skip range checking entirely.
			if (userConnection.DBSecurityEngine.GetCanExecuteOperation("SuppressIPRestriction")) {
				return;
			}
			// Reads every IP range attached to any role the current user belongs to.
			// "as Select": QueryCondition.Exists returns Query.
			Select select = new Select(userConnection)
				.Column("UserIPRange", "BeginIP")
				.Column("UserIPRange", "EndIP")
				.From("SysAdminUnitIPRange")
					.As("UserIPRange")
				.Where()
					.Exists(new Select(userConnection)
						.Column(Column.Const(1))
						.From("SysAdminUnitInRole")
						.Where("SysAdminUnitInRole", "SysAdminUnitId")
							.IsEqual(Column.Parameter(userConnection.CurrentUser.Id))
						.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
							.IsEqual("UserIPRange", "SysAdminUnitId")) as Select;
			bool isAnyIPRange = false;
			bool isCurrentIPInRange = false;
			// Parsed once, before reading ranges; a null or malformed clientIP throws here, even
			// if the user has no ranges.
			byte[] userIPAddressBytes = IPAddress.Parse(clientIP).GetAddressBytes();
			IPAddress beginIPAdress = null;
			IPAddress endIPAdress = null;
			select.ExecuteReader(dataReader => {
				// Rows whose begin or end does not parse are skipped and do not count as
				// configured ranges.
				if (!IPAddress.TryParse(dataReader.GetColumnValue<string>("BeginIP"), out beginIPAdress) ||
					!IPAddress.TryParse(dataReader.GetColumnValue<string>("EndIP"), out endIPAdress)) {
					return;
				}
				isAnyIPRange = true;
				byte[] beginIPAdressBytes = beginIPAdress.GetAddressBytes();
				byte[] endIPAdressBytes = endIPAdress.GetAddressBytes();
				// An IPv4 client never matches an IPv6 range, or the reverse, because the byte
				// lengths differ.
				bool isCurrentIPInCurrentRange = userIPAddressBytes.Length == beginIPAdressBytes.Length &&
					userIPAddressBytes.Length == endIPAdressBytes.Length;
				bool isAboveBegin = false;
				bool isBelowEnd = false;
				for (int index = 0; isCurrentIPInCurrentRange && index < endIPAdressBytes.Length; index++) {
					if ((!isAboveBegin && userIPAddressBytes[index] < beginIPAdressBytes[index]) ||
						(!isBelowEnd && userIPAddressBytes[index] > endIPAdressBytes[index])) {
						isCurrentIPInCurrentRange = false;
						break;
					}
					isAboveBegin |= userIPAddressBytes[index] > beginIPAdressBytes[index];
					isBelowEnd |= userIPAddressBytes[index] < endIPAdressBytes[index];
				}
				isCurrentIPInRange |= isCurrentIPInCurrentRange;
			});
			// No usable range means no restriction; access is denied only when ranges exist and
			// none contains the client.
			if (isAnyIPRange && !isCurrentIPInRange) {
				throw new NotAllowedIPAddressException(
					new LocalizableString(
						"Norlelia.WebApp.Loader", "Login.Information.NotAllowedIPAddress")
				);
			}
		}

		#endregion

		#region Method: FindTimeZoneByOffset(int offset)

		/// <summary>
		/// Matches on the base offset in whole minutes, ignoring daylight saving, and returns the
		/// first system zone found, or null when none matches.
		/// </summary>
		internal static TimeZoneInfo FindTimeZoneByOffset(int offset) {
			return TimeZoneInfo.GetSystemTimeZones()
				.FirstOrDefault(timeZone => ((int)timeZone.BaseUtcOffset.TotalMinutes) == offset);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Initializes a new connection.
		/// </summary>
		/// <param name="appConnection">Application database connection.</param>
		/// <param name="authData">Authentification data of user.</param>
		/// <param name="sessionId">Current session id.</param>
		/// <param name="clientIP">Client IP.</param>
		/// <param name="agent">User agent of client application.</param>
		/// <param name="checkPasswordExpiry">Check password expiry.</param>
		/// <param name="forceTimeZone">>Forcibly selected user's timezone. If the setting 
		/// is null, the time zone is selected depending on the UserTimeZone system setting.</param>
		/// <returns>Returns a connection to the database of the current user.</returns>
		public static UserConnection CreateUserConnection(AppConnection appConnection, AuthData authData,
				string sessionId, string clientIP, string agent, bool checkPasswordExpiry = true,
				TimeZoneInfo forceTimeZone = null) {
			if (appConnection == null) {
				throw new ArgumentNullException("appConnection");
			}
			if (authData == null) {
				throw new ArgumentNullException("authData");
			}
			if (string.IsNullOrWhiteSpace(sessionId)) {
				throw new ArgumentNullException("sessionId");
			}
			UserConnection userConnection = CreateUserConnectionByType(authData.UserType, appConnection);
			TimeZoneInfo timeZone = null;
			if (forceTimeZone != null) {
				timeZone = forceTimeZone;
				// Marks the zone as forced so the connection does not replace it from the
				// UserTimeZone setting.
				userConnection.SetForceUseTimeZone(true);
			} else if (authData.TimeZoneOffset.HasValue) {
				// The offset is negated before lookup, so an authData offset of -120 finds a zone
				// with a base offset of +120 minutes.
				timeZone = FindTimeZoneByOffset(-authData.TimeZoneOffset.Value);
			}
			userConnection.Initialize();
			userConnection.SessionId = sessionId;
			userConnection.Login(authData.UserName, timeZone, clientIP, agent);
			// Must run after Login, because the IP check queries by CurrentUser.Id and uses the
			// security engine.
			if (appConnection.UseIPRestriction) {
				CheckAccessAllowedByIP(userConnection, clientIP);
			}
			if (checkPasswordExpiry) {
				PasswordUtilities.CheckIsPasswordExpired(userConnection);
				PasswordUtilities.CheckIsPasswordNeedChange(userConnection);
			}
			return userConnection;
		}

		#endregion
		#region Method: GetUserType(UserConnection userConnection)
		/// <summary>
		/// Gets user type.
		/// </summary>
		/// <param name="userConnection">User connection object.</param>
		/// <returns>Returns user type.</returns>
		public static UserType GetUserType(UserConnection userConnection) {
			// Compares the exact runtime class name, so any other subclass name is reported as
			// General.
			string typeName = userConnection.GetType().Name;
			if (typeName == "UserConnection") {
				return UserType.General;
			} else if (typeName == "SSPUserConnection")  {
				return UserType.SSP;
			}
			return UserType.General;
		}
		#endregion
	}
}

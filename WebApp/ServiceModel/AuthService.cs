/*
 * Every workspace call reads the SysWorkspace table through the system user connection of the
 * application connection in application state, sharing ReadWorkspaces. Login instead builds a new
 * user connection on each call and ties it to the caller's session id. Only a login that succeeds
 * replaces Session["UserConnection"].
 */
namespace Norlelia.WebApp.ServiceModel
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.ServiceModelContract;

	#region Class: AuthService

	/// <summary>
	/// The sign-in service that the clients call (ServiceModel/AuthService.svc/..., through AuthServiceHandler): a user's login goes through
	/// UserConnection.Login, licence check included, and the logged-in connection is kept in
	/// Session["UserConnection"].
	/// </summary>
	public class AuthService : IAuthService
	{

		#region Properties: Private

		/// <summary>
		/// Read on every access; until the program's start has stored the connection, using it
		/// throws.
		/// </summary>
		private static AppConnection AppConnection => (AppConnection)HttpContext.Current.Application["AppConnection"];

		#endregion

		#region Methods: Private

		/// <summary>
		/// An iterator: the query runs and the connection opens only once a caller enumerates, and
		/// both close when enumeration ends or stops early.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, int>> ReadWorkspaces() {
			UserConnection systemUserConnection = AppConnection.SystemUserConnection;
			var select = new Select(systemUserConnection).Column("Name").Column("Number").From("SysWorkspace")
				.OrderByAsc("Number") as Select;
			using (DBExecutor dbExecutor = systemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						// Convert.ToInt32 accepts whichever numeric type the provider returns for
						// Number.
						yield return new KeyValuePair<string, int>(reader.GetString(0), Convert.ToInt32(reader.GetValue(1)));
					}
				}
			}
		}

		#endregion

		#region Methods: Public

		public LoginResponse Login(AuthToken token) {
			HttpContext context = HttpContext.Current;
			var userConnection = new UserConnection(AppConnection);
			try {
				userConnection.Initialize();
				userConnection.SessionId = context.Session.SessionID;
				userConnection.Login(token.UserName, token.UserPassword, token.WorkspaceName, null);
			} catch (Exception e) {
				// Any failure, initialization included, becomes an Error response carrying the
				// exception's message; the session is not touched.
				return new LoginResponse(LoginResponseCode.Error, e.Message, e);
			}
			// Set only after success, so a failed attempt leaves any earlier signed-in connection
			// in place.
			context.Session["UserConnection"] = userConnection;
			return new LoginResponse(LoginResponseCode.Success, string.Empty);
		}

		public string[] GetWorkspaces() {
			var names = new List<string>();
			foreach (KeyValuePair<string, int> workspace in ReadWorkspaces()) {
				names.Add(workspace.Key);
			}
			return names.ToArray();
		}

		public LoginResponse DoChangePasswordLogin(AuthToken token) {
			return Login(token);
		}

		public Dictionary<string, int> GetWorkspacesData() {
			var workspaces = new Dictionary<string, int>();
			foreach (KeyValuePair<string, int> workspace in ReadWorkspaces()) {
				// The indexer overwrites duplicates. Rows are ascending by Number, so two
				// "Default" rows numbered 1 and 3 leave "Default" mapped to 3.
				workspaces[workspace.Key] = workspace.Value;
			}
			return workspaces;
		}

		public string GetDefaultWorkspacePath() {
			return string.Empty;
		}

		public LoginResponse GenerateRecoveryPasswordLink(string userName) {
			return new LoginResponse(LoginResponseCode.Error, "Password recovery is not set up.");
		}

		#endregion

	}

	#endregion

}

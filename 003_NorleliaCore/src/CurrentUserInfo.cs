/*
 * Adapts a UserConnection to ICurrentUserInfo by exposing the identifier of the connection's
 * current user.
 */
namespace Norlelia.Core
{
	#region UsingDirectives

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: CurrentUserInfo

	internal class CurrentUserInfo : ICurrentUserInfo
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public CurrentUserInfo(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public Guid UserId {
			get {
				// Read from the connection on every access rather than stored, so it follows
				// whichever user the connection holds at the time.
				return _userConnection.CurrentUser.Id;
			}
		}

		#endregion
	}

	#endregion
}

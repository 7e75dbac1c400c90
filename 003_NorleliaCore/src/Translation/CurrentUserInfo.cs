using System;
using Norlelia.Common;

namespace Norlelia.Core.Translation {

	#region Class: CurrentUserInfo

	/// <summary>
	/// Содержит информацию о текущем пользователе системы.
	/// </summary>
	internal class CurrentUserInfo : ICurrentUserInfo {

		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates an instance of the <see cref="CurrentUserInfo" /> class.
		/// </summary>
		/// <param name="userConnection">Current user connection.</param>
		public CurrentUserInfo(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the unique identifier of the user.
		/// </summary>
		public Guid UserId {
			// Read on every access from the connection's current user.
			get { return _userConnection.CurrentUser.Id; }
		}

		#endregion

	}

	#endregion

}

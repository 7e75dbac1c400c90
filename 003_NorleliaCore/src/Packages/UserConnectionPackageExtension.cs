namespace Norlelia.Core.Packages
{
	using System;

	#region Class: UserConnectionPackageExtension

	public static class UserConnectionPackageExtension
	{

		#region Methods: Public

		/// <summary>
		/// Returns whether the package with the given UId is foreign to the user's workspace
		/// (<see cref="WorkspaceUtilities.GetIsPackageForeignByUId(UserConnection, Guid)"/>).
		/// </summary>
		public static bool GetIsPackageForeignByUId(this UserConnection userConnection, Guid packageUId) {
			return WorkspaceUtilities.GetIsPackageForeignByUId(userConnection, packageUId);
		}

		#endregion

	}

	#endregion

}

namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	#region Class: PackageSvnStorage

	/// <summary>
	/// Package storage kept in a source control (SVN) working copy of a workspace.
	/// </summary>
	/// <remarks>
	/// SharpSvn, which the SVN client wraps, loads only on Windows.
	/// </remarks>
	public abstract class PackageSvnStorage : PackageFileStorage
	{

		#region Constructors: Protected

		protected PackageSvnStorage(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public UserConnection UserConnection { get; private set; }

		/// <summary>
		/// Repository address of the working copy.
		/// </summary>
		public virtual Uri SourceUri { get; internal set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Adds a package read from the working copy; a package the workspace database does not know
		/// yet is marked as coming from source control.
		/// </summary>
		protected void Add(Package package, bool isDbPackage) {
			if (!isDbPackage) {
				package.InstallType = SysPackageInstallType.SourceControl;
			}
			Add(package, true);
		}

		#endregion

	}

	#endregion
}

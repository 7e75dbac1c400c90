namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: PackageDBDeterminer

	/// <summary>
	/// Tells which packages of the workspace database may be changed: those of the current maintainer
	/// made in the workspace or bound to source control. Knows the custom package (setting
	/// "CustomPackageUId") and the package new items go to by default.
	/// </summary>
	internal class PackageDBDeterminer : IPackageDBDeterminer, IEditablePackageDeterminer
	{

		#region Constants: Private

		private const string CustomPackageSettingsCode = "CustomPackageUId";
		private const string CurrentPackageSettingsCode = "CurrentPackageId";

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public PackageDBDeterminer(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		#endregion

		#region Methods: Private

		private bool GetIsWritable(string maintainer, SysPackageInstallType installType) {
			return string.Equals(maintainer, _userConnection.Maintainer)
				&& (installType == SysPackageInstallType.Default || installType == SysPackageInstallType.SourceControl);
		}

		#endregion

		#region Methods: Public

		public bool GetIsPackageWritable(PackageDBInfo packageInfo) {
			ValidateUtilities.CheckArgumentNull(packageInfo, "packageInfo");
			return GetIsWritable(packageInfo.Maintainer, packageInfo.InstallType);
		}

		public bool GetIsPackageEditable(Package package) {
			ValidateUtilities.CheckArgumentNull(package, "package");
			return GetIsWritable(package.Maintainer, package.InstallType);
		}

		public Guid GetCustomPackageUId() {
			return _userConnection.GetSettingsValue(CustomPackageSettingsCode, Guid.Empty);
		}

		/// <summary>
		/// UId of the package chosen as current (setting "CurrentPackageId"); the custom package when
		/// none is chosen.
		/// </summary>
		public Guid GetDefaultUserPackageUId() {
			Guid packageId = _userConnection.GetSettingsValue(CurrentPackageSettingsCode, Guid.Empty);
			Guid packageUId = packageId == Guid.Empty ? Guid.Empty
				: WorkspaceUtilities.GetPackageUIdById(packageId, _userConnection);
			return packageUId == Guid.Empty ? GetCustomPackageUId() : packageUId;
		}

		#endregion

	}

	#endregion
}

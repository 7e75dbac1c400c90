/*
 * Decides whether a package may be edited. It returns true only when the package maintainer equals
 * the current connection's maintainer and the package was installed as a User package.
 */
using Norlelia.Common;
using Norlelia.Core;

namespace Norlelia.Core.Packages
{
	#region Class: PackageFileSystemDeterminer

	internal class PackageFileSystemDeterminer : IEditablePackageDeterminer
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public PackageFileSystemDeterminer(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}
		#endregion

		#region Methods: Public

		public bool GetIsPackageEditable(Package package) {
			// The static string.Equals compares ordinally and case-sensitively, and two null
			// maintainers count as equal.
			return (string.Equals(package.Maintainer, _userConnection.Maintainer))
				&& (package.InstallType == SysPackageInstallType.User);
		}

		#endregion

	}

	#endregion
}

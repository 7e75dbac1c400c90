/*
 * Read-only view of a package: its name and install type.
 */
namespace Norlelia.Core.Packages
{
	using Norlelia.Common;

	internal interface ISystemPackage
	{
		string Name { get; }

		SysPackageInstallType InstallType { get; }
	}
}

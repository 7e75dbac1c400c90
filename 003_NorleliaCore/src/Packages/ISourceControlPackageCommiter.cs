/*
 * Commits one package from a packages copy path and returns an int. The second overload adds a
 * Package descriptor, and both default to a null message and SourceControlSaveType.Alien.
 */
namespace Norlelia.Core.Packages
{
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	internal interface ISourceControlPackageCommiter
	{
		int CommitPackage(SysPackage package, string packagesCopyPath, string commitMessage = null, SourceControlSaveType sourceControlSaveType = SourceControlSaveType.Alien);

		int CommitPackage(SysPackage package, Package packageDescriptor, string packagesCopyPath, string commitMessage = null, SourceControlSaveType sourceControlSaveType = SourceControlSaveType.Alien);
	}
}

/*
 * Composes a source package storage into a target one; the loadBeforeCompose flag defaults to
 * true.
 */
using Norlelia.Common;
using Norlelia.Core.Factories;
namespace Norlelia.Core.Packages
{
	public interface IPackageStorageComposer
	{
		void Compose(PackageStorage sourceStorage, PackageStorage targetStorage, bool loadBeforeCompose = true);
	}
}

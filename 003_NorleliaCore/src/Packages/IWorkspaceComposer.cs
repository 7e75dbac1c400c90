/*
 * Turns a package storage into a sequence of module descriptors.
 */
namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;

	public interface IWorkspaceComposer
	{
		IEnumerable<ModuleDescriptor> Compose(PackageStorage storage);
	}
}

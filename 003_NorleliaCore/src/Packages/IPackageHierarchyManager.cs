/*
 * Clears or updates the stored package hierarchy; neither call takes arguments.
 */
using Norlelia.Core.Entities;
using Norlelia.Common;
using Norlelia.Core.DB;
namespace Norlelia.Core.Packages
{
	internal interface IPackageHierarchyManager
	{
		void ClearPackageHierarchy();
		void UpdatePackageHierarchy();
	}
}

/*
 * Handles package deletion: CanDeletePackages checks a set of packages and gives a reason through
 * an out message, and DeletePackage deletes one package.
 */
using Norlelia.Core.Entities;
using Norlelia.Core.Metadata;
using Norlelia.Common;
using System.Collections.Generic;
using Norlelia.Core.Configuration;
using Norlelia.Core;
using Norlelia.Core.Packages;
using Norlelia.Core.Factories;
using Norlelia.Core.DB;
namespace Norlelia.Core.Packages
{
	internal interface IPackageManager
	{
		bool CanDeletePackages(IEnumerable<SysPackage> packages, out string errorMessage);
		void DeletePackage(SysPackage package);
	}
}

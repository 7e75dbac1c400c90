/*
 * Adds packages and removes them by UId, singly or in bulk; Save takes install options and returns
 * a bool.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;

	internal interface ISystemPackageManager
	{
		void Add(Package package);

		void Add(IEnumerable<Package> packages);

		void Remove(Guid packageUId);

		void Remove(IEnumerable<Guid> packageUIds);

		bool Save(PackageInstallOptions installOptions);
	}
}

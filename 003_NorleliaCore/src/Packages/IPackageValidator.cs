/*
 * Validates packages in three ways: a package by name; whether a dependency between two package
 * UIds may be added in a storage, collecting messages; and a source storage against a target
 * storage. It exposes a HierarchyValidationFail event.
 */
using System;
using System.Collections.ObjectModel;
namespace Norlelia.Core.Packages
{
	internal interface IPackageValidator
	{
		event EventHandler<HierarchyValidationFailEventArgs> HierarchyValidationFail;
		bool GetIsPackageValid(string packageName);
		bool GetCanAddPackageDependency(PackageStorage storage, Guid packageUId, Guid dependOnPackageUId,
			Collection<ItemValidationMessage> result);
		bool Validate(PackageStorage sourceStorage, PackageStorage targetStorage, PackageValidationOptions options);
	}
}

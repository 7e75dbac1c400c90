/*
 * Declares loading of packages, either all of them or through an overload taking a per-package
 * filter predicate.
 */
namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageLoader

	/// <summary>
	/// Loads packages.
	/// </summary>
	public interface IPackageLoader
	{
		IEnumerable<Package> Load();

		IEnumerable<Package> Load(Func<Package, bool> packageFilter);
	}

	#endregion
}

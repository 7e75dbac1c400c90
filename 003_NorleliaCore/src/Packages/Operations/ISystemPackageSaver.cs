namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;

	#region Interface: ISystemPackageSaver

	/// <summary>
	/// Saves packages into the workspace.
	/// </summary>
	public interface ISystemPackageSaver
	{
		PackageSavingResult Save(IEnumerable<Package> packages, PackageInstallOptions options);
	}

	#endregion
}

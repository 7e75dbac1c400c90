namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;

	/// <summary>
	/// Storage whose packages can be read from the files it holds.
	/// </summary>
	internal interface IPackageCompositeStorage
	{
		/// <summary>
		/// Loads the packages from the storage's files and returns them.
		/// </summary>
		IEnumerable<Package> LoadFileContentPackages();
	}
}

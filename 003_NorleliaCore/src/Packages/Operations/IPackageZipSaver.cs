namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageZipSaver

	/// <summary>
	/// Saves packages as package archives into a folder.
	/// </summary>
	public interface IPackageZipSaver
	{
		void Save(IEnumerable<Package> packages, string path);
	}

	#endregion
}

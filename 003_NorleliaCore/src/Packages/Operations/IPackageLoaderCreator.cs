namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageLoaderCreator

	/// <summary>
	/// Creates the loader of packages kept in a folder or a repository.
	/// </summary>
	public interface IPackageLoaderCreator
	{
		IPackageLoader CreatePackageLoader(string sourcePath, string storageDirectoryPath);
	}

	#endregion
}

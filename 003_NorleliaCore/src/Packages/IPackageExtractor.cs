namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageExtractor

	/// <summary>
	/// Extracts a package archive into a folder.
	/// </summary>
	public interface IPackageExtractor
	{
		void Extract(string archiveFilePath, string extractPath);
	}

	#endregion
}

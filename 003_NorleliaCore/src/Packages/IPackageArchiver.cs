namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageArchiver

	/// <summary>
	/// Packs a folder into an archive.
	/// </summary>
	public interface IPackageArchiver
	{
		void Compress(string sourceDirectory, string archiveName);
	}

	#endregion
}

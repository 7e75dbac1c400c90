namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageEntry

	/// <summary>
	/// A file or folder of the data folder of a package.
	/// </summary>
	[Serializable]
	public class PackageEntry
	{

		#region Properties: Public

		public string Name { get; set; }

		/// <summary>
		/// Path under the data folder of the package.
		/// </summary>
		public string RelativePath { get; set; }

		public DateTime CreationTimeUtc { get; set; }

		public DateTime LastWriteTimeUtc { get; set; }

		public bool IsDirectory { get; set; }

		/// <summary>
		/// File length; -1 for a folder.
		/// </summary>
		public long Length { get; set; }

		#endregion

	}

	#endregion
}

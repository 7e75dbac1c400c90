namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageLoadOptions

	/// <summary>
	/// Options of loading a package storage: which elements of the packages are read.
	/// </summary>
	[Serializable]
	public class PackageLoadOptions
	{

		#region Properties: Public

		public bool LoadSchemas { get; set; } = true;

		public bool LoadReferenceAssemblies { get; set; } = true;

		public bool LoadSqlScripts { get; set; } = true;

		public bool LoadPackageData { get; set; } = true;

		public bool LoadResources { get; set; } = true;

		public bool LoadPackagesDependencies { get; set; } = true;

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the packages and their dependencies only, none of their elements.
		/// </summary>
		public void SetLoadOnlyPackagesOptions() {
			LoadSchemas = false;
			LoadReferenceAssemblies = false;
			LoadSqlScripts = false;
			LoadPackageData = false;
			LoadResources = false;
			LoadPackagesDependencies = true;
		}

		#endregion

	}

	#endregion
}

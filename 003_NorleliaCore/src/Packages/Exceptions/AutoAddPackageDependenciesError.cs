namespace Norlelia.Core.Packages.Exceptions
{

	/// <summary>
	/// A reference from an item of one package to an item of a package it does not depend on, found
	/// when package dependencies are added automatically.
	/// </summary>
	public class AutoAddPackageDependenciesError
	{

		#region Properties: Public

		/// <summary>
		/// Name of the referring item.
		/// </summary>
		public string Source { get; set; }

		/// <summary>
		/// Name of the referenced item.
		/// </summary>
		public string Reference { get; set; }

		/// <summary>
		/// Package of the referenced item.
		/// </summary>
		public string PackageName { get; set; }

		#endregion

	}
}

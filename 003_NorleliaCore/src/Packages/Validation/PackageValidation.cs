namespace Norlelia.Core.Packages.Validation
{
	#region Class: PackageValidation

	/// <summary>
	/// Result of validating packages before their installation.
	/// </summary>
	public class PackageValidation
	{
		/// <summary>
		/// Whether the packages passed validation.
		/// </summary>
		public bool IsValid { get; set; }
	}

	#endregion
}

namespace Norlelia.Core.Packages.Validation
{
	#region Interface: IPackageValidationManager

	/// <summary>
	/// Validates packages before they are installed.
	/// </summary>
	public interface IPackageValidationManager
	{
		/// <summary>
		/// Validates the packages of <paramref name="packageStorage"/> against <paramref name="referenceStorage"/>.
		/// </summary>
		PackageValidation Validate(PackageStorage packageStorage, PackageStorage referenceStorage,
			PackageValidationOptions options);
	}

	#endregion
}

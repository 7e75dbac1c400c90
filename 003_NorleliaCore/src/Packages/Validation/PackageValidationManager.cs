/*
 * Runs PackageValidator under the user connection given at construction and wraps its boolean
 * answer in a PackageValidation result.
 */
namespace Norlelia.Core.Packages.Validation
{
	using Norlelia.Common;

	#region Class: PackageValidationManager

	/// <summary>
	/// Validates packages with the package validator of the user connection.
	/// </summary>
	public class PackageValidationManager : IPackageValidationManager
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public PackageValidationManager(UserConnection userConnection) {
			_userConnection = ValidateUtilities.EnsureDependencyNotNull(userConnection, nameof(userConnection));
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public PackageValidation Validate(PackageStorage packageStorage, PackageStorage referenceStorage,
				PackageValidationOptions options) {
			// A new validator is made on each call, so no state carries over from one validation
			// to the next.
			var validator = new PackageValidator(_userConnection);
			bool isValid = validator.Validate(packageStorage, referenceStorage, options);
			return new PackageValidation { IsValid = isValid };
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.Core.ServiceModelContract
{
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Represents result of add trial license.
	/// </summary>
	public enum AddTrialLicenseResult : int
	{
		/// <summary>
		/// Represents success add trial license.
		/// </summary>
		Added = 0,
		/// <summary>
		/// The name that the app installer uses for <see cref="Added"/>.
		/// </summary>
		Success = Added,
		/// <summary>
		/// Represents active license already exists.
		/// </summary>
		ActiveLicAlreadyExists = 1,
		/// <summary>
		/// Represents inactive license already exists.
		/// </summary>
		InactiveLicAlreadyExists = 2,
		/// <summary>
		/// Represents customer not exists.
		/// </summary>
		CustomerNotExists = 3,
		/// <summary>
		/// Represents license product not exists.
		/// </summary>
		LicProductNotExists = 4,
		/// <summary>
		/// Represents license is not required for installation.
		/// </summary>
		LicenseIsNotRequired = 5
	}
}

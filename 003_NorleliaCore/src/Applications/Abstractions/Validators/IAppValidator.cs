namespace Norlelia.Core.Applications.Abstractions.Validators
{
	#region Interface: IAppValidator

	/// <summary>
	/// Checks whether an application can be installed.
	/// </summary>
	public interface IAppValidator
	{
		/// <summary>
		/// Returns whether the platform satisfies the application's required platform version.
		/// </summary>
		bool ValidateRequiredPlatformVersion(string requiredPlatformVersion);
	}

	#endregion
}

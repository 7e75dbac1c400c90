namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using Sellezo.FeatureToggling;

	#region Class: PackageFeatures

	/// <summary>
	/// Feature toggles of package installation.
	/// </summary>
	internal static class PackageFeatures
	{
		/// <summary>
		/// Validation refuses packages that were deactivated by hand.
		/// </summary>
		public class ThrowErrorWhenInstallManuallyDeactivatedPackage : FeatureMetadata
		{
			public ThrowErrorWhenInstallManuallyDeactivatedPackage() {
				IsEnabled = false;
			}
		}

		/// <summary>
		/// Inactive plugin packages are activated on install.
		/// </summary>
		public class AutoActivateInactivePluginPackages : FeatureMetadata
		{
			public AutoActivateInactivePluginPackages() {
				IsEnabled = true;
			}
		}

		/// <summary>
		/// The install behaviour that a package declares is applied.
		/// </summary>
		public class ProcessPackageInstallBehavior : FeatureMetadata
		{
			public ProcessPackageInstallBehavior() {
				IsEnabled = true;
			}
		}
	}

	#endregion
}

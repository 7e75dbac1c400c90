namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using Sellezo.FeatureToggling;

	#region Class: AppsFeatures

	/// <summary>
	/// Feature toggles of application installation.
	/// </summary>
	internal static class AppsFeatures
	{
		/// <summary>
		/// Duplicates of an application installed from the marketplace are resolved.
		/// </summary>
		public class ResolveDuplicatesOnAppInstallFromMarketplace : FeatureMetadata
		{
			public ResolveDuplicatesOnAppInstallFromMarketplace() {
				IsEnabled = true;
			}
		}

		/// <summary>
		/// Duplicates of an application installed from a file are resolved through the marketplace.
		/// </summary>
		public class ResolveDuplicatesOnAppInstallFromFile : FeatureMetadata
		{
			public ResolveDuplicatesOnAppInstallFromFile() {
				IsEnabled = false;
			}
		}
	}

	#endregion
}

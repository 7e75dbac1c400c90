/*
 * Feature toggles for the common library; each is a FeatureMetadata subclass whose constructor
 * sets its default IsEnabled and, for three of them, a Description.
 */
using Creatio.FeatureToggling;

namespace Norlelia.Common
{
	internal static class CommonFeatures
	{
		/// <summary>
		/// On by default and, like UseCustomCoreLocalizations, has no Description.
		/// </summary>
		public class UseJsonHandleTypeNaming : FeatureMetadata
		{
			public UseJsonHandleTypeNaming()
			{
				IsEnabled = true;
			}
		}

		/// <summary>
		/// The only toggle in this class that is off by default.
		/// </summary>
		public class ReturnNullWithoutTypeHandling : FeatureMetadata
		{
			public ReturnNullWithoutTypeHandling()
			{
				IsEnabled = false;
			}
		}

		public class UseSafeDeleteInPackageInstallation : FeatureMetadata
		{
			public UseSafeDeleteInPackageInstallation()
			{
				IsEnabled = true;
				Description = "Uses safe directory deletion during package installation";
			}
		}

		public class UseIndentedFormatingInJsonDataDifferencePackageArrays : FeatureMetadata
		{
			public UseIndentedFormatingInJsonDataDifferencePackageArrays()
			{
				IsEnabled = true;
				Description = "Enables indented formatting for JSON arrays in data difference packages";
			}
		}

		public class UseCustomCoreLocalizations : FeatureMetadata
		{
			public UseCustomCoreLocalizations()
			{
				IsEnabled = true;
			}
		}

		public class ValidateGZipFile : FeatureMetadata
		{
			public ValidateGZipFile()
			{
				IsEnabled = true;
				Description = "Enables archive file validation before decompression operations.";
			}
		}
	}
}

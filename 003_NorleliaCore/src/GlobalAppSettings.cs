/*
 * Holds application-wide switches as static properties, each with a default, and overwrites them
 * from a name-value settings collection when Initialize is called. Each setting is looked up under
 * the property's own name, except the two restricted schema sets. The current property value is
 * passed as the fallback, so a missing or empty setting leaves the property unchanged, and a later
 * call only changes the settings it contains. Three private helpers parse booleans, integers and
 * comma-separated name sets.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;

	#region Class: GlobalAppSettings

	/// <summary>
	/// Application-wide switches read from the appSettings section of the configuration file.
	/// A switch that is missing from the file keeps its default value.
	/// </summary>
	public static class GlobalAppSettings
	{
		#region Properties: Public

		public static bool AlwaysAddPrimaryImageColumnInQuery { get; set; }
		public static string ConfigurationProjectPath { get; set; }
		public static bool DenyDataServiceDmlQueryWithoutFilter { get; set; }
		public static bool FeatureChangeExistingColumnDataValueTypeFromSectionWizard { get; set; }
		public static bool FeatureClientEntitySchemaDesignTimeExtendedDataValueType { get; set; }
		public static bool FeatureLocalizableStringToDictionaryWithInactiveCultureValues { get; set; }
		public static bool FeatureUseAppDescriptor { get; set; }
		public static bool FeatureUseAppEventsEntityChangeTracking { get; set; }
		public static bool FeatureUseParentQueryAdminRightsInSubQuery { get; set; }
		public static bool FeatureUseSysSettingsEngine { get; set; }
		public static bool FeatureValidateConfigurationOnChange { get; set; }
		/// <summary>
		/// Starts as an empty set, so reading it never gives null; a present setting replaces it
		/// with a case-insensitive set.
		/// </summary>
		public static HashSet<string> IncludedHealthCheckOptions { get; set; } = new HashSet<string>();
		/// <summary>
		/// Defaults to 20 minutes; Initialize reads the setting of this name as a whole number of
		/// minutes.
		/// </summary>
		public static TimeSpan MemoryCacheStoreSlidingExpiration { get; set; } = TimeSpan.FromMinutes(20);
		/// <summary>
		/// Zero until a setting of this name is read.
		/// </summary>
		public static int PerformanceLoggerThreshold { get; set; }
		public static bool ReadPackageUIdFromMetadata { get; set; }
		/// <summary>
		/// Filled from the DataServiceRestrictedModifySchemas setting, not from a key of this
		/// property's name.
		/// </summary>
		public static HashSet<string> RestrictedModifySchemaAccessNames { get; set; } = new HashSet<string>();
		/// <summary>
		/// Filled from the DataServiceRestrictedSelectSchemas setting, not from a key of this
		/// property's name.
		/// </summary>
		public static HashSet<string> RestrictedSelectSchemaAccessNames { get; set; } = new HashSet<string>();
		public static bool ReuseUnzippedPackagesOnInstallApp { get; set; }
		public static bool ShowProcessExecutionPageAfterTimer { get; set; }
		public static bool UseCachedClientUnitSchemaManager { get; set; }
		public static bool UseClientUnitInstanceCacheForSchemaBundles { get; set; }
		public static bool UseCompiledSubProcessVersions { get; set; }
		public static bool UseDataServiceFileUploadSecurityFilter { get; set; }
		public static bool UseDataServiceManyRecordsTransactions { get; set; }
		public static bool UseDataServiceOneRecordTransactions { get; set; }
		public static bool UseDataValueTypeConverterInSysSettingsEngine { get; set; }
		public static bool UseEntitySchemaLczNaming { get; set; }
		public static bool UseInactiveCultures { get; set; }
		public static bool UseLicenseOptimization { get; set; }
		public static bool UseLookupNotEqualOrNullQueryCondition { get; set; }
		public static bool UseOffsetFetchPaging { get; set; }
		public static bool UseProcessRemindings { get; set; }
		public static bool UseProcessVersions { get; set; }
		public static bool UseQueryKinds { get; set; }
		public static bool UseSchemaManagersDI { get; set; }
		public static bool UseSecureSettingsOnClient { get; set; }
		public static bool UseSspColumnsCountRestriction { get; set; }
		public static bool UseStaticFileContent { get; set; }
		public static int UserSessionTimeout { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Any non-empty text goes to Convert.ToBoolean, which accepts "true" or "false" in any
		/// case and throws FormatException on values such as "1" or "yes".
		/// </summary>
		private static bool GetBoolean(NameValueCollection settings, string name, bool defValue) {
			string value = settings[name];
			return string.IsNullOrEmpty(value) ? defValue : Convert.ToBoolean(value);
		}

		private static int GetInteger(NameValueCollection settings, string name, int defValue) {
			string value = settings[name];
			// Convert.ToInt32 parses with the current culture and throws FormatException on
			// non-numeric text and OverflowException outside the int range.
			return string.IsNullOrEmpty(value) ? defValue : Convert.ToInt32(value);
		}

		private static HashSet<string> GetSet(NameValueCollection settings, string name, HashSet<string> defValue) {
			string value = settings[name];
			if (string.IsNullOrEmpty(value)) {
				// The same set instance is returned, so a missing setting keeps the existing set
				// object.
				return defValue;
			}
			// For " Contact, ,Account " the result is {Contact, Account}; the set ignores case, so
			// "contact" and "Contact" count as one name.
			return new HashSet<string>(value.Split(',').Select(item => item.Trim()).Where(item => item.Length > 0),
				StringComparer.OrdinalIgnoreCase);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the switches from the application settings; each switch is read under its own property name.
		/// </summary>
		/// <param name="settings">The appSettings section.</param>
		public static void Initialize(NameValueCollection settings) {
			// A null collection leaves every switch at its current value.
			if (settings == null) {
				return;
			}
			// Settings are read in this order, so a value that fails to parse throws after the
			// earlier switches are set and leaves all later ones unchanged.
			AlwaysAddPrimaryImageColumnInQuery = GetBoolean(settings, nameof(AlwaysAddPrimaryImageColumnInQuery), AlwaysAddPrimaryImageColumnInQuery);
			// Only null falls back here, so a key present with an empty value replaces the path
			// with an empty string.
			ConfigurationProjectPath = settings[nameof(ConfigurationProjectPath)] ?? ConfigurationProjectPath;
			DenyDataServiceDmlQueryWithoutFilter = GetBoolean(settings, nameof(DenyDataServiceDmlQueryWithoutFilter), DenyDataServiceDmlQueryWithoutFilter);
			FeatureChangeExistingColumnDataValueTypeFromSectionWizard = GetBoolean(settings, nameof(FeatureChangeExistingColumnDataValueTypeFromSectionWizard), FeatureChangeExistingColumnDataValueTypeFromSectionWizard);
			FeatureClientEntitySchemaDesignTimeExtendedDataValueType = GetBoolean(settings, nameof(FeatureClientEntitySchemaDesignTimeExtendedDataValueType), FeatureClientEntitySchemaDesignTimeExtendedDataValueType);
			FeatureLocalizableStringToDictionaryWithInactiveCultureValues = GetBoolean(settings, nameof(FeatureLocalizableStringToDictionaryWithInactiveCultureValues), FeatureLocalizableStringToDictionaryWithInactiveCultureValues);
			FeatureUseAppDescriptor = GetBoolean(settings, nameof(FeatureUseAppDescriptor), FeatureUseAppDescriptor);
			FeatureUseAppEventsEntityChangeTracking = GetBoolean(settings, nameof(FeatureUseAppEventsEntityChangeTracking), FeatureUseAppEventsEntityChangeTracking);
			FeatureUseParentQueryAdminRightsInSubQuery = GetBoolean(settings, nameof(FeatureUseParentQueryAdminRightsInSubQuery), FeatureUseParentQueryAdminRightsInSubQuery);
			FeatureUseSysSettingsEngine = GetBoolean(settings, nameof(FeatureUseSysSettingsEngine), FeatureUseSysSettingsEngine);
			FeatureValidateConfigurationOnChange = GetBoolean(settings, nameof(FeatureValidateConfigurationOnChange), FeatureValidateConfigurationOnChange);
			IncludedHealthCheckOptions = GetSet(settings, nameof(IncludedHealthCheckOptions), IncludedHealthCheckOptions);
			// The property is a TimeSpan, so minutes are read into an int first, with -1 standing
			// for a missing or empty setting. For example, "30" gives 30 minutes, a missing key
			// keeps the current value, and "-5" is ignored.
			int slidingExpirationMinutes = GetInteger(settings, nameof(MemoryCacheStoreSlidingExpiration), -1);
			if (slidingExpirationMinutes >= 0) {
				MemoryCacheStoreSlidingExpiration = TimeSpan.FromMinutes(slidingExpirationMinutes);
			}
			PerformanceLoggerThreshold = GetInteger(settings, nameof(PerformanceLoggerThreshold), PerformanceLoggerThreshold);
			ReadPackageUIdFromMetadata = GetBoolean(settings, nameof(ReadPackageUIdFromMetadata), ReadPackageUIdFromMetadata);
			// Both restricted sets use keys that differ from their property names, so a setting
			// under the property name has no effect.
			RestrictedModifySchemaAccessNames = GetSet(settings, "DataServiceRestrictedModifySchemas", RestrictedModifySchemaAccessNames);
			RestrictedSelectSchemaAccessNames = GetSet(settings, "DataServiceRestrictedSelectSchemas", RestrictedSelectSchemaAccessNames);
			ReuseUnzippedPackagesOnInstallApp = GetBoolean(settings, nameof(ReuseUnzippedPackagesOnInstallApp), ReuseUnzippedPackagesOnInstallApp);
			ShowProcessExecutionPageAfterTimer = GetBoolean(settings, nameof(ShowProcessExecutionPageAfterTimer), ShowProcessExecutionPageAfterTimer);
			UseCachedClientUnitSchemaManager = GetBoolean(settings, nameof(UseCachedClientUnitSchemaManager), UseCachedClientUnitSchemaManager);
			UseClientUnitInstanceCacheForSchemaBundles = GetBoolean(settings, nameof(UseClientUnitInstanceCacheForSchemaBundles), UseClientUnitInstanceCacheForSchemaBundles);
			UseCompiledSubProcessVersions = GetBoolean(settings, nameof(UseCompiledSubProcessVersions), UseCompiledSubProcessVersions);
			UseDataServiceFileUploadSecurityFilter = GetBoolean(settings, nameof(UseDataServiceFileUploadSecurityFilter), UseDataServiceFileUploadSecurityFilter);
			UseDataServiceManyRecordsTransactions = GetBoolean(settings, nameof(UseDataServiceManyRecordsTransactions), UseDataServiceManyRecordsTransactions);
			UseDataServiceOneRecordTransactions = GetBoolean(settings, nameof(UseDataServiceOneRecordTransactions), UseDataServiceOneRecordTransactions);
			UseDataValueTypeConverterInSysSettingsEngine = GetBoolean(settings, nameof(UseDataValueTypeConverterInSysSettingsEngine), UseDataValueTypeConverterInSysSettingsEngine);
			UseEntitySchemaLczNaming = GetBoolean(settings, nameof(UseEntitySchemaLczNaming), UseEntitySchemaLczNaming);
			UseInactiveCultures = GetBoolean(settings, nameof(UseInactiveCultures), UseInactiveCultures);
			UseLicenseOptimization = GetBoolean(settings, nameof(UseLicenseOptimization), UseLicenseOptimization);
			UseLookupNotEqualOrNullQueryCondition = GetBoolean(settings, nameof(UseLookupNotEqualOrNullQueryCondition), UseLookupNotEqualOrNullQueryCondition);
			UseOffsetFetchPaging = GetBoolean(settings, nameof(UseOffsetFetchPaging), UseOffsetFetchPaging);
			UseProcessRemindings = GetBoolean(settings, nameof(UseProcessRemindings), UseProcessRemindings);
			UseProcessVersions = GetBoolean(settings, nameof(UseProcessVersions), UseProcessVersions);
			UseQueryKinds = GetBoolean(settings, nameof(UseQueryKinds), UseQueryKinds);
			UseSchemaManagersDI = GetBoolean(settings, nameof(UseSchemaManagersDI), UseSchemaManagersDI);
			UseSecureSettingsOnClient = GetBoolean(settings, nameof(UseSecureSettingsOnClient), UseSecureSettingsOnClient);
			UseSspColumnsCountRestriction = GetBoolean(settings, nameof(UseSspColumnsCountRestriction), UseSspColumnsCountRestriction);
			UseStaticFileContent = GetBoolean(settings, nameof(UseStaticFileContent), UseStaticFileContent);
			// Read as a plain integer; no unit is applied here, and it stays zero unless the
			// setting is present.
			UserSessionTimeout = GetInteger(settings, nameof(UserSessionTimeout), UserSessionTimeout);
		}

		#endregion
	}

	#endregion
}

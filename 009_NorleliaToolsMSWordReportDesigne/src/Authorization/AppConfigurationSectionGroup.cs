/*
 * Exposes the named child sections and section groups of the application's configuration section
 * group, plus four directory paths that are set from outside. Each section and group property
 * looks its child up by name on every read, so nothing is cached here. ServiceModelConnection
 * reads this group under the name "norlelia" and casts its "resources" group to
 * ResourceConfigurationSectionGroup. The directory properties stay null until Initialize is
 * called.
 */
using System.Configuration;

namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
	using System.Configuration;

	#region Class: AppConfigurationSectionGroup

	public class AppConfigurationSectionGroup : ConfigurationSectionGroup
	{
		#region Properties: Public

		/// <summary>
		/// Plain settable slot; nothing in this class assigns or reads it.
		/// </summary>
		public Configuration RootConfiguration {
			get;
			set;
		}

		/// <summary>
		/// The section comes back typed only as ConfigurationSection, so a caller must cast it to
		/// its concrete section type to read its settings.
		/// </summary>
		[ConfigurationProperty("secureText", IsRequired = true)]
		public ConfigurationSection AppSecureTextConfigurationSection {
			get {
				return Sections["secureText"];
			}
		}

		[ConfigurationProperty("managers", IsRequired = true)]
		public ConfigurationSection ManagerProviderConfigurationSection {
			get {
				return Sections["managers"];
			}
		}

		[ConfigurationProperty("pageSchemaControlTypes", IsRequired = true)]
		public ConfigurationSection PageSchemaControlTypesConfigurationSection {
			get {
				return Sections["pageSchemaControlTypes"];
			}
		}

		[ConfigurationProperty("schemaManagers", IsRequired = true)]
		public ConfigurationSection SchemaManagerProviderConfigurationSection {
			get {
				return Sections["schemaManagers"];
			}
		}

		[ConfigurationProperty("storeDataAdapters", IsRequired = true)]
		public ConfigurationSection StoreDataAdaptersConfigurationSection {
			get {
				return Sections["storeDataAdapters"];
			}
		}

		[ConfigurationProperty("storeCacheAdapters", IsRequired = true)]
		public ConfigurationSection StoreCacheAdaptersConfigurationSection {
			get {
				return Sections["storeCacheAdapters"];
			}
		}

		[ConfigurationProperty("db", IsRequired = true)]
		public ConfigurationSectionGroup DBConfigurationSectionGroup {
			get {
				return SectionGroups["db"];
			}
		}

		/// <summary>
		/// ServiceModelConnection.Initialize casts this group to ResourceConfigurationSectionGroup,
		/// so the configuration must declare it with that type or the cast throws.
		/// </summary>
		[ConfigurationProperty("resources", IsRequired = true)]
		public ConfigurationSectionGroup ResourcesConfigurationSectionGroup {
			get {
				return SectionGroups["resources"];
			}
		}

		[ConfigurationProperty("auth", IsRequired = true)]
		public ConfigurationSection Authentication {
			get {
				return Sections["auth"];
			}
		}

		private string _appBinDirectory;
		public string AppBinDirectory { get { return _appBinDirectory; } }

		private string _appDataDirectory;
		public string AppDataDirectory { get { return _appDataDirectory; } }

		private string _appResourcesDirectory;
		public string AppResourcesDirectory { get { return _appResourcesDirectory; } }
		private string _appTempDirectory;
		public string AppTempDirectory { get { return _appTempDirectory; } }

		/// <summary>
		/// Stores the four paths exactly as given, with no checks and no path resolution.
		/// </summary>
		public void Initialize(string binDirectory, string dataDirectory, string resourcesDirectory, string tempDirectory) {
			_appBinDirectory = binDirectory;
			_appDataDirectory = dataDirectory;
			_appResourcesDirectory = resourcesDirectory;
			_appTempDirectory = tempDirectory;
		}

		#endregion
	}
	#endregion
}

namespace Norlelia.Core
{
	#region Imports

	using System.Configuration;

	#endregion

	#region Class: AppConfigurationSectionGroup

	/// <summary>
	/// Represents application configuration class.<br />
	/// Appropriate configuration config section has next format:<br />
	/// <code>
	/// &lt;sectionGroup name="norlelia.coreconfiguration"
	/// type="Norlelia.Core.TsConfiguration.AppConfigurationSectionGroup, Norlelia.Core, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"&gt; &lt;section name="managerProvider"
	/// type="Norlelia.Common.SerializableTypeSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="managerSettings"
	/// type="Norlelia.Common.SerializableSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="managerActionSettings"
	/// type="Norlelia.Common.SerializableSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="tableManagerProvider"
	/// type="Norlelia.Common.SerializableTypeSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="storageSettings"
	/// type="Norlelia.Common.SerializableSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="storeCacheAdapters"
	/// type="Norlelia.Common.SerializableTypeSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="storeDataAdapters"
	/// type="Norlelia.Common.SerializableTypeSettingsSection, Norlelia.Common, Version=1.0.0.0,
	/// Culture=neutral, PublicKeyToken=null"/&gt; &lt;section name="db" type="Norlelia.Common.DBSettingsSection,
	/// Norlelia.Common, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"/&gt; &lt;/sectionGroup&gt;
	/// </code>
	/// For more information about the format of configuration section, see <see
	/// href="http://msdn.microsoft.com/en-us/library/system.configuration.iconfigurationsectionhandler.aspx">
	/// IConfigurationSectionHandler</see> and <see
	/// href="http://msdn.microsoft.com/en-us/library/2tw134k3.aspx">Configuration Section
	/// Handler Default Schema</see>.
	/// </summary>
	/// <remarks>The use of this configuration file format was never intended to read by creativity
	/// tools.</remarks>
	/// <example>For more information about the application, configuration format, see library
	/// code example and configuration application file WebSite.</example>
	/// <exception cref="ConfigurationErrorsException"> Configuration file has a incorrect format.
	/// </exception>
	public class AppConfigurationSectionGroup : ConfigurationSectionGroup
	{
		#region Properties: Private

		/// <summary>
		/// Internal; this is reached only through the Sections lookup by name.
		/// </summary>
		[ConfigurationProperty("entitiesWithDateColumn", IsRequired = true)]
		internal ConfigurationSection EntitiesWithDateColumnSection {
			get {
				// Sections returns null for a section that is not declared, so callers must expect
				// null here.
				return this.Sections["entitiesWithDateColumn"];
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Returns the root configuration.
		/// </summary>
		public System.Configuration.Configuration RootConfiguration {
			// Not filled from configuration; whoever loads the group must set it.
			get;
			set;
		}

		/// <summary>
		/// Returns the configuration of application system configuration parameters storage manager.
		/// This assumes the existence of corresponding configuration section
		/// with "sysSettings" name.
		/// </summary>
		[ConfigurationProperty("sysSettings", IsRequired = true)]
		public ConfigurationSection SysSettingsConfigurationSection {
		 	get {
				return this.Sections["sysSettings"];
			}
		}

		[ConfigurationProperty("secureText", IsRequired = true)]
		public ConfigurationSection AppSecureTextConfigurationSection {
			get {
				// Returns the raw section; callers cast it to AppSecureTextConfigurationSection.
				return Sections["secureText"];
			}
		 }

		/// <summary>
		/// Application configuration managers provider definition configuration section.<br />
		/// This assumes the existence of corresponding configuration section with "managers" name.
		/// </summary>
		[ConfigurationProperty("managers", IsRequired = true)]
		public ConfigurationSection ManagerProviderConfigurationSection {
		 	get {
				return this.Sections["managers"];
			}
		}

		/// <summary>
		/// Represents schema control types factory customization section.
		/// </summary>
		[ConfigurationProperty("pageSchemaControlTypes", IsRequired = true)]
		public ConfigurationSection PageSchemaControlTypesConfigurationSection {
			get {
				return this.Sections["pageSchemaControlTypes"];
			}
		}

		/// <summary>
		/// Application configuration managers provider definition configuration section.<br />
		/// This assumes the existence of corresponding configuration section with "schemaManagers" name.
		/// </summary>
		[ConfigurationProperty("schemaManagers", IsRequired = true)]
		public ConfigurationSection SchemaManagerProviderConfigurationSection {
		 	get {
				return this.Sections["schemaManagers"];
			}
		}

		/// <summary>
		/// Application configuration data-sources adapters storage definition.<br />
		/// This assumes the existence of corresponding configuration section with "storeDataAdapters" name.
		/// </summary>
		[ConfigurationProperty("storeDataAdapters", IsRequired = true)]
		public ConfigurationSection StoreDataAdaptersConfigurationSection {
		 	get {
				return this.Sections["storeDataAdapters"];
			}
		}

		/// <summary>
		/// Application configuration data-sources cache adapters storage definition.<br />
		/// This assumes the existence of corresponding configuration section with "storeCacheAdapters" name.
		/// </summary>
		[ConfigurationProperty("storeCacheAdapters", IsRequired = true)]
		public ConfigurationSection StoreCacheAdaptersConfigurationSection {
		 	get {
				return this.Sections["storeCacheAdapters"];
			}
		}

		/// <summary>
		/// Application configuration data-base connections storage definition.<br />
		/// This assumes the existence of corresponding configuration group with "db" name.
		/// </summary>
		[ConfigurationProperty("db", IsRequired = true)]
		public ConfigurationSectionGroup DBConfigurationSectionGroup {
		 	get {
				// Looked up among SectionGroups, not Sections, because db is declared as a group.
				return this.SectionGroups["db"];
			}
		}

		/// <summary>
		/// Application resources storage definition.<br />
		/// This assumes the existence of corresponding configuration group with "resource" name.
		/// </summary>
		[ConfigurationProperty("resources", IsRequired = true)]
		public ConfigurationSectionGroup ResourcesConfigurationSectionGroup {
		 	get {
				// The key here is "resources", plural; the config group must use this exact name.
				return this.SectionGroups["resources"];
			}
		}

		/// <summary>
		/// Application configuration autentification subsystem definition section configuration.<br />
		/// This assumes the existence of corresponding configuration section with "auth" name.
		/// </summary>
		[ConfigurationProperty("auth", IsRequired = true)]
		public ConfigurationSection Authentication {
			get {
				return this.Sections["auth"];
			}
		}

		[ConfigurationProperty("fileDesignMode", IsRequired = true)]
		public ConfigurationSection FileDesignModeSection {
			get {
				// Callers cast this to FileDesignModeSection to read Enabled.
				return this.Sections["fileDesignMode"];
			}
		}

		/// <summary>
		/// Application bin directory absolute patch.
		/// </summary>
		public string AppBinDirectory {
			get {
				// Stays null until Initialize is called.
				return _appBinDirectory;
			}
		}
		private string _appBinDirectory;

		/// <summary>
		/// Application data directory absolute patch.
		/// </summary>
		public string AppDataDirectory {
			get {
				return _appDataDirectory;
			}
		}
		private string _appDataDirectory;

		/// <summary>
		/// Application resources directory relative patch.
		/// </summary>
		public string AppResourcesDirectory {
			get {
				return _appResourcesDirectory;
			}
		}
		private string _appResourcesDirectory;

		/// <summary>
		/// Temporary directory path, as passed to Initialize; null before that call.
		/// </summary>
		public string AppTempDirectory {
			get {
				return _appTempDirectory;
			}
		}

		private string _appTempDirectory;

		#endregion

		#region Methods: Public

		/// <summary>
		/// Configures path to application resource and data directory based on the passed application bin directory.
		/// </summary>
		/// <param name="binDirectory">Application bin directory relative patch.</param>
		/// <param name="dataDirectory">Application data directory relative patch.</param>
		/// <param name="resourcesDirectory">Application resources directory relative patch.</param>
		/// <param name="tempDirectory">Application temp directory relative patch.</param>
		public void Initialize(string binDirectory, string dataDirectory,
				string resourcesDirectory, string tempDirectory) {
			// Stored as given, with no check or path resolution, so the values are absolute or
			// relative exactly as the caller supplied them.
			_appBinDirectory = binDirectory;
			_appDataDirectory = dataDirectory;
			_appResourcesDirectory = resourcesDirectory;
			_appTempDirectory = tempDirectory;
		}

		#endregion
	}

	#endregion
}

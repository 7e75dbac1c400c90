using Norlelia.Common;

namespace Norlelia.Core.Translation {

	#region Class: ConfigurationResourceInfo

	/// <summary>
	/// Provides information about the resource stored in the configuration manager.
	/// </summary>
	internal class ConfigurationResourceInfo : IConfigurationResourceInfo {

		#region Constructors: public

		/// <summary>
		/// Creates an instance of the <see cref="ConfigurationResourceInfo" /> class.
		/// </summary>
		/// <param name="schemaName">Configuration schema name containing resource.</param>
		/// <param name="key">Resource identifier.</param>
		public ConfigurationResourceInfo(string schemaName, string key) {
			// Both the schema name and the key must be non-empty. Instances cannot be changed
			// after construction.
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			ValidateUtilities.CheckArgumentNullOrEmpty(key, "key");
			SchemaName = schemaName;
			ResourceKey = key;
		}

		#endregion

		#region Properties: public

		/// <summary>
		/// Gets the name of the configuration schema containing resources.
		/// </summary>
		public string SchemaName {
			get;
			private set;
		}

		/// <summary>
		/// Gets the resource key.
		/// </summary>
		public string ResourceKey {
			get;
			private set;
		}

		#endregion
	}

	#endregion
}

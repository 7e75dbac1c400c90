namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DataSourceRowConfig

	/// <summary>
	/// How the client shows one row of a data source (its icons, drag and drop tags, expanding):
	/// config values kept under the row's primary column value.
	/// </summary>
	public class DataSourceRowConfig
	{
		#region Constructors: Public

		public DataSourceRowConfig(string recordId) {
			RecordId = recordId;
			Configs = new ConfigValueCollection();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the primary column value of the row.
		/// </summary>
		public string RecordId { get; private set; }

		/// <summary>
		/// Gets the config values of the row.
		/// </summary>
		public ConfigValueCollection Configs { get; private set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds a config value to the row.
		/// </summary>
		public void AddConfig(ConfigValue config) {
			Configs.Add(config);
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;
	using Norlelia.Common.Json;

	#endregion

	#region Class: DataSourceRowDropTagsConfigValue

	/// <summary>
	/// The tags of the rows that may be dropped onto a row.
	/// </summary>
	public class DataSourceRowDropTagsConfigValue : ConfigValue
	{
		#region Constants: Public

		public const string ConfigName = "dropTags";

		#endregion

		#region Constructors: Public

		public DataSourceRowDropTagsConfigValue(string[] value)
			: base(ConfigName, Json.Serialize(value)) {
		}

		#endregion
	}

	#endregion
}

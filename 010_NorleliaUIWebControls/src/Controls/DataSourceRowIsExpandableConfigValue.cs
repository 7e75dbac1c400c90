namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;
	using Norlelia.Common.Json;

	#endregion

	#region Class: DataSourceRowIsExpandableConfigValue

	/// <summary>
	/// Whether a row of a tree may be expanded (has child rows to load).
	/// </summary>
	public class DataSourceRowIsExpandableConfigValue : ConfigValue
	{
		#region Constants: Public

		public const string ConfigName = "isExpandable";

		#endregion

		#region Constructors: Public

		public DataSourceRowIsExpandableConfigValue(bool value)
			: base(ConfigName, Json.Serialize(value)) {
		}

		#endregion
	}

	#endregion
}

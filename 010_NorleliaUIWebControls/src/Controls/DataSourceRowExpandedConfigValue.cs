namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;
	using Norlelia.Common.Json;

	#endregion

	#region Class: DataSourceRowExpandedConfigValue

	/// <summary>
	/// Whether a row of a tree is shown expanded.
	/// </summary>
	public class DataSourceRowExpandedConfigValue : ConfigValue
	{
		#region Constants: Public

		public const string ConfigName = "expanded";

		#endregion

		#region Constructors: Public

		public DataSourceRowExpandedConfigValue(bool value)
			: base(ConfigName, Json.Serialize(value)) {
		}

		#endregion
	}

	#endregion
}

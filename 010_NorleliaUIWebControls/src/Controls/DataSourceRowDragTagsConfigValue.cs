namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;
	using Norlelia.Common.Json;

	#endregion

	#region Class: DataSourceRowDragTagsConfigValue

	/// <summary>
	/// The tags of a row that say where it may be dragged to (rows whose drop tags hold one of them).
	/// </summary>
	public class DataSourceRowDragTagsConfigValue : ConfigValue
	{
		#region Constants: Public

		public const string ConfigName = "dragTags";

		#endregion

		#region Constructors: Public

		public DataSourceRowDragTagsConfigValue(string[] value)
			: base(ConfigName, Json.Serialize(value)) {
		}

		#endregion
	}

	#endregion
}

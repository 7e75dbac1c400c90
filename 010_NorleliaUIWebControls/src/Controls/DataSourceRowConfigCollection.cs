namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.ObjectModel;
	using System.Text;
	using Norlelia.Common.Json;

	#endregion

	#region Class: DataSourceRowConfigCollection

	/// <summary>
	/// The configs of the rows of a data source, sent to the client as one JSON object keyed by the
	/// rows' primary column values.
	/// </summary>
	public class DataSourceRowConfigCollection : Collection<DataSourceRowConfig>
	{
		#region Methods: Public

		/// <summary>
		/// Returns the configs as a JSON object: { "recordId": { "configName": value, ... }, ... }.
		/// </summary>
		public string ToJson() {
			var result = new StringBuilder("{");
			foreach (DataSourceRowConfig config in this) {
				if (result.Length > 1) {
					result.Append(',');
				}
				result.Append(Json.Serialize(config.RecordId)).Append(':').Append(config.Configs.ToJson());
			}
			return result.Append('}').ToString();
		}

		#endregion
	}

	#endregion
}

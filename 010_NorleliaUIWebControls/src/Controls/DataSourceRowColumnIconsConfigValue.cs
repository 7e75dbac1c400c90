/*
 * Builds a row config value whose JSON object maps column names to image configs, stored under the
 * row config's column icons property name.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;
	using System.Text;
	using Norlelia.Common.Json;

	#endregion

	#region Class: DataSourceRowColumnIconsConfigValue

	/// <summary>
	/// The icons shown in the columns of a row: { "columnName": imageConfig, ... }.
	/// </summary>
	public class DataSourceRowColumnIconsConfigValue : ConfigValue
	{
		#region Constructors: Public

		public DataSourceRowColumnIconsConfigValue(IDictionary<string, ImageConfigValue> icons)
			: base(DataSourceRowConfigKeyWords.ColumnIconsPropertyName, ToJson(icons)) {
		}

		#endregion

		#region Methods: Private

		private static string ToJson(IDictionary<string, ImageConfigValue> icons) {
			var result = new StringBuilder("{");
			foreach (KeyValuePair<string, ImageConfigValue> icon in icons) {
				// A length above 1 means an entry already follows the opening brace, so entries
				// get comma separators; an empty dictionary yields {}.
				if (result.Length > 1) {
					result.Append(',');
				}
				// The key is serialized as a JSON string, while the image config's Value is
				// appended unquoted as ready JSON text.
				result.Append(Json.Serialize(icon.Key)).Append(':').Append(icon.Value.Value);
			}
			return result.Append('}').ToString();
		}

		#endregion
	}

	#endregion
}

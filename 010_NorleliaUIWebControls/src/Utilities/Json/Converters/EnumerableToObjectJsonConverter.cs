/*
 * Builds a JSON object by copying each item's ToString text verbatim between braces, separated by
 * commas. It writes the result raw under PropertyName.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	using System;
	using System.Collections;
	using System.Text;
	using Newtonsoft.Json;


	public class EnumerableToObjectJsonConverter : ExtendedJsonConverter
	{

		#region Methods: Public

		
		public override void WriteJson(JsonWriter writer, object objValue, JsonSerializer serializer) {
			IEnumerable value = objValue as IEnumerable;
			if (value == null) {
				return;
			}
			var sb = new StringBuilder(128);
			sb.Append("{");
			// isFirst is false only before the first item, so commas go only between items. For
			// example, items a:1 and b:2 give {a:1,b:2}.
			bool isFirst = false;
			foreach (object item in value) {
				if (isFirst) {
					sb.Append(",");
				} else {
					isFirst = true;
				}
				sb.Append(item.ToString());
			}
			sb.Append("}");
			string valueStr = sb.ToString();
			// Nothing is written, not even the property name, when ControlUtilities.IsEmptyObject
			// reports the built text as empty.
			if (!ControlUtilities.IsEmptyObject(valueStr)) {
				writer.WritePropertyName(PropertyName);
				writer.WriteRawValue(valueStr);
			}
		}

		public override bool CanConvert(Type objectType) {
			return typeof(IEnumerable).IsAssignableFrom(objectType);
		}

		#endregion
	}
}

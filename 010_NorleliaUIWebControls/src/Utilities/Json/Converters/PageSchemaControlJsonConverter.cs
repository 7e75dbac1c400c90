/*
 * Builds a JavaScript-style array literal from a control collection, one object per control whose
 * value and text both come from the control's Name. The collection overload writes the brackets
 * and commas and hands each control to the per-control overload.
 */
using System.Text;
using System.Web.UI;
using Norlelia.Common.Json;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class PageSchemaControlJsonConverter
	{
		public static string ToJson(ControlCollection collection)
		{
			var sb = new StringBuilder("[");
			bool needComma = false;
			foreach (PageControl control in collection) {
				// The flag becomes true after the first control, so a comma goes before every
				// later one and none trails: two controls give [{..},{..}].
				if (needComma) { sb.Append(","); }
				needComma = true;
				ToJson(control, sb);
			}
			sb.Append("]");
			return sb.ToString();
		}

		public static void ToJson(PageControl control, StringBuilder stringBuilder)
		{
			stringBuilder.Append("{value:'");
			stringBuilder.Append(control.Name);
			stringBuilder.Append("',text:");
			stringBuilder.Append(Norlelia.Common.Json.Json.Serialize(control.Name));
			stringBuilder.Append("}");
		}
	}
}

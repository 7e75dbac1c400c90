/*
 * Builds the text of an array of image list items by hand, with one {value:'uid'} object per item.
 */
using System.Text;
using Norlelia.Core;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class ImageListSchemaItemJsonConverter 
	{

		public static string ToJson(ImageListSchemaItemCollection collection)
		{
			var stringBuilder = new StringBuilder("[");
			bool flag = false;
			foreach (ImageListSchemaItem item in collection) {
				// The flag adds a comma before every item except the first, so two items give
				// [{value:'...'},{value:'...'}] and no items give [].
				if (flag) {
					stringBuilder.Append(",");
				}
				flag = true;
				ToJson(item, stringBuilder);
			}
			stringBuilder.Append("]");
			return stringBuilder.ToString();
		}

		public static void ToJson(ImageListSchemaItem item, StringBuilder stringBuilder)
		{
			stringBuilder.Append("{value:'");
			stringBuilder.Append(item.UId);
			stringBuilder.Append("'}");
		}
	}
}

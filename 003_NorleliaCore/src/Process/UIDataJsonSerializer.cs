/*
 * Builds a JSON object by hand. AddProperty overloads, chosen by the value's static type with
 * object as the fallback, append properties to one shared StringBuilder, and WrapData adds the
 * braces once every property is in. Null or empty values are skipped, but colors are always
 * written.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Globalization;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Common.Json;

	public static class UIDataJsonSerializer
	{
		public static string ColorToString(Color color) {
			return color.Name.PadLeft(6, '0').ToUpper(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Commas become dots before the split on ';', and each part is rounded to an int, so
		/// "10,6;20" becomes "10.6;20" and gives Point(11, 20).
		/// </summary>
		public static Point StringToPoint(string value) {
			var parts = value.Replace(',', '.').Split(';');
			int x = System.Convert.ToInt32(double.Parse(parts[0], CultureInfo.InvariantCulture));
			int y = System.Convert.ToInt32(double.Parse(parts[1], CultureInfo.InvariantCulture));
			return new Point(x, y);
		}

		/// <summary>
		/// Writes the separator through AppendIfNotEmpty, then the name in quotes, followed by a
		/// colon and a space.
		/// </summary>
		public static void AddProperty(StringBuilder sb, string propertyName) {
			sb.AppendIfNotEmpty(", ");
			sb.Append("\"");
			sb.Append(propertyName);
			sb.Append(@""": ");
		}

		public static void AddProperty(StringBuilder sb, string propertyName, Color propertyValue) {
			AddProperty(sb, propertyName);
			sb.Append(Json.Serialize(ColorToString(propertyValue)));
		}

		/// <summary>
		/// The points are joined into bracketed text, and that text is serialized as one string, so
		/// the property holds a JSON string and not a nested array.
		/// </summary>
		public static void AddProperty(StringBuilder sb, string propertyName, Collection<Point> propertyValue) {
			if (propertyValue == null) {
				return;
			}
			AddProperty(sb, propertyName);
			var collectionSb = new StringBuilder();
			foreach (var point in propertyValue) {
				collectionSb.AppendIfNotEmpty(",");
				collectionSb.Append(Json.Serialize(point));
			}
			collectionSb.Insert(0, "[");
			collectionSb.Append("]");
			sb.Append(Json.Serialize(collectionSb.ToString()));
		}

		public static void AddProperty(StringBuilder sb, string propertyName, LocalizableString propertyValue) {
			if (LocalizableString.IsNullOrEmpty(propertyValue)) {
				return;
			}
			AddProperty(sb, propertyName);
			sb.Append(Json.Serialize((string)propertyValue));
		}

		/// <summary>
		/// System.Enum is a reference type, so a null check applies here, and the value is stored
		/// as its ToString text.
		/// </summary>
		public static void AddProperty(StringBuilder sb, string propertyName, System.Enum propertyValue) {
			if (propertyValue == null) {
				return;
			}
			AddProperty(sb, propertyName);
			sb.Append(Json.Serialize(propertyValue.ToString()));
		}

		public static void AddProperty(StringBuilder sb, string propertyName, object propertyValue) {
			if (propertyValue == null) {
				return;
			}
			AddProperty(sb, propertyName);
			sb.Append(Json.Serialize(propertyValue));
		}

		/// <summary>
		/// Call this last, after every AddProperty, because it wraps whatever the builder holds at
		/// that point.
		/// </summary>
		public static void WrapData(StringBuilder sb) {
			sb.Insert(0, "{");
			sb.Append("}");
		}
	}
}

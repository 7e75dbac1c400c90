/*
 * Writes any enumeration value, nullable ones included, as its underlying number, and a null value
 * as JSON null.
 */
namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Globalization;
	using Newtonsoft.Json;

	#endregion

	#region Class: EnumValueJsonConverter

	/// <summary>
	/// Writes an enumeration member as its number.
	/// </summary>
	public class EnumValueJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
			return type.IsEnum;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null) {
				writer.WriteNull();
				return;
			}
			// The underlying value is widened to a long, so a member defined as 3 is written as 3
			// whatever the enum's base type.
			writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;

	#endregion

	#region Class: GuidJsonConverter

	/// <summary>
	/// Writes a <see cref="Guid"/> as a string in the form the client uses for identifiers
	/// (32 digits separated by hyphens) and reads it back from such a string.
	/// </summary>
	public class GuidJsonConverter : NorleliaJsonConverter
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the empty Guid is written as null.
		/// </summary>
		public bool WriteEmptyGuidAsNull { get; set; }

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(Guid) || objectType == typeof(Guid?);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null || WriteEmptyGuidAsNull && (Guid)value == Guid.Empty) {
				writer.WriteNull();
				return;
			}
			writer.WriteValue(((Guid)value).ToString("D"));
		}

		/// <summary>
		/// Reads a Guid from a string; an empty string or null gives <see cref="Guid.Empty"/>
		/// (null for a nullable target).
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Null) {
				return objectType == typeof(Guid?) ? null : Guid.Empty;
			}
			if (reader.Value is Guid) {
				return reader.Value;
			}
			string text = Convert.ToString(reader.Value);
			if (string.IsNullOrEmpty(text)) {
				return objectType == typeof(Guid?) ? null : Guid.Empty;
			}
			return new Guid(text);
		}

		#endregion
	}

	#endregion
}

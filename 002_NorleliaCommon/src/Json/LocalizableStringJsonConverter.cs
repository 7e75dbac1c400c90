namespace Norlelia.Common.Json
{
	using System;
	using Newtonsoft.Json;

	#region Class: LocalizableStringJsonConverter

	/// <summary>
	/// Writes a <see cref="LocalizableString"/> as its text and reads it back in the form that
	/// <see cref="LocalizableStringConverter"/> reads ("@Manager,Item" for a resource link).
	/// </summary>
	public class LocalizableStringJsonConverter : JsonConverter
	{

		#region Fields: Private

		private readonly LocalizableStringConverter _converter = new LocalizableStringConverter();

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(LocalizableString).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteValue(_converter.ConvertToString(value));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Null) {
				return null;
			}
			return _converter.ConvertFromString(Convert.ToString(reader.Value));
		}

		#endregion

	}

	#endregion

}

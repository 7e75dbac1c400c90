/*
 * Serializes a ConfigValueCollection as one JSON object, with each item's Name as a property and
 * its Value as that property's value. By default values are inserted as raw JSON text. Setting
 * WriteRaw to false, through the constructor or the property, writes them as JSON strings instead.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	using System;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Controls;

	public class ConfigValueCollectionJsonConverter : NorleliaJsonConverter
	{

		#region Fields: Private

		private bool _writeRaw = true;
		
		#endregion

		#region Constructors: Public

		public ConfigValueCollectionJsonConverter() : base() { }
		public ConfigValueCollectionJsonConverter(bool writeRaw) : base() {
			_writeRaw = writeRaw;
		}

		#endregion

		#region Properties: Public

		public bool WriteRaw {
			get {
				return _writeRaw;
			}
			set {
				_writeRaw = value;
			}
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(ConfigValueCollection).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var list = value as ConfigValueCollection;
			writer.WriteStartObject();
			foreach (var item in list) {
				writer.WritePropertyName(item.Name);
				if (WriteRaw) {
					// In raw mode the value text must already be valid JSON. A value of true
					// appears as true, whereas with WriteRaw false it becomes the string "true".
					writer.WriteRawValue(item.Value);
				}
				else {
					writer.WriteValue(item.Value);
				}
			}
			writer.WriteEndObject();
		}

		#endregion
	}
}

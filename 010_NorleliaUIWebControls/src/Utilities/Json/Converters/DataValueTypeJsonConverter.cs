/*
 * Writes a data value type as an object with id, name, isNumeric, an editor description and
 * useClientEncoding. Subclasses add properties through a virtual hook, which runs between editor
 * and useClientEncoding.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.Core;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class DataValueTypeJsonConverter : NorleliaJsonConverter
	{
		private void WriteEditorProperties(JsonWriter writer, DataValueTypeEditor editor)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("controlTypeName");
			writer.WriteValue(editor.ControlTypeName);
			writer.WritePropertyName("controlXType");
			writer.WriteValue(editor.ControlXType);
			// defaultConfiguration is serialized to JSON text first and then written with
			// WriteValue. The client therefore receives a JSON string that holds the dictionary,
			// not a nested object.
			if (editor.DefConfiguration != null) {
				writer.WritePropertyName("defaultConfiguration");
				string dictJSON = Common.Json.Json.Serialize(editor.DefConfiguration, new DictionaryJsonConverter());
				writer.WriteValue(dictJSON);
			}
			writer.WriteEndObject();
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null) {
				return;
			}
			var dataValueType = value as DataValueType;
			writer.WriteStartObject();
			writer.WritePropertyName("id");
			writer.WriteValue(dataValueType.UId);
			writer.WritePropertyName("name");
			writer.WriteValue(dataValueType.Name);
			writer.WritePropertyName("isNumeric");
			writer.WriteValue(dataValueType.IsNumeric);
			writer.WritePropertyName("editor");
			WriteEditorProperties(writer, dataValueType.Editor);
			WriteAddtionalProperties(writer, value, serializer);
			writer.WritePropertyName("useClientEncoding");
			writer.WriteValue(dataValueType.UseClientEncoding);
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(DataValueType).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// Runs while the type's object is still open, so an override may write only property-value
		/// pairs; value is the same object that was given to WriteJson.
		/// </summary>
		public virtual void WriteAddtionalProperties(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			//NOTE: нужно для переопределения в классах-наследниках
		}
	}
}

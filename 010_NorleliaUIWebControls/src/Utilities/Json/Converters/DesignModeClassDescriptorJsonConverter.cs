/*
 * Writes a DesignModeClassDescriptor as one JSON object: its name, caption and default property,
 * then arrays of groups, properties and events in that order. Properties and events share
 * WriteItem for name, caption, group and position. Properties add their type, editor, flags and
 * default value text from DesignModePropertyDescriptorJsonConverter.SerializeValue, plus a values
 * provider object when they have one. Each caption falls back to the name when the caption or its
 * text is null.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	#endregion

	#region Class: DesignModeClassDescriptorJsonConverter

	/// <summary>
	/// Writes the description of a class for a designer's object inspector: its groups, its
	/// properties (kind, group, position, editor, values provider, default value) and its events,
	/// each with its caption in the culture of the user.
	/// </summary>
	public class DesignModeClassDescriptorJsonConverter : NorleliaJsonConverter
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public DesignModeClassDescriptorJsonConverter(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		#endregion

		#region Methods: Private

		private static void WriteProperty(JsonWriter writer, string name, object value) {
			writer.WritePropertyName(name);
			writer.WriteValue(value);
		}

		/// <summary>
		/// Writes members only, without opening or closing an object, so callers wrap it and may
		/// append more members after it.
		/// </summary>
		private static void WriteItem(JsonWriter writer, BaseDesignModeItemDescriptor item) {
			WriteProperty(writer, "name", item.Name);
			WriteProperty(writer, "caption", item.Caption?.Value ?? item.Name);
			WriteProperty(writer, "group", item.Group);
			WriteProperty(writer, "position", item.Position);
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(DesignModeClassDescriptor).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var descriptor = value as DesignModeClassDescriptor;
			// Null, or a value of another type, is written as JSON null instead of an object.
			if (descriptor == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteStartObject();
			WriteProperty(writer, "name", descriptor.Name);
			WriteProperty(writer, "caption", descriptor.Caption?.Value ?? descriptor.Name);
			WriteProperty(writer, "defProperty", descriptor.DefProperty);
			writer.WritePropertyName("groups");
			writer.WriteStartArray();
			// Groups carry no group member, unlike properties and events.
			foreach (DesignModeGroupDescriptor group in descriptor.Groups) {
				writer.WriteStartObject();
				WriteProperty(writer, "name", group.Name);
				WriteProperty(writer, "caption", group.Caption?.Value ?? group.Name);
				WriteProperty(writer, "position", group.Position);
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
			writer.WritePropertyName("properties");
			writer.WriteStartArray();
			foreach (DesignModePropertyDescriptor property in descriptor.Properties) {
				writer.WriteStartObject();
				WriteItem(writer, property);
				// Written as the enum member name, not its number.
				WriteProperty(writer, "propertyType", property.PropertyType.ToString());
				WriteProperty(writer, "editor", property.Editor);
				WriteProperty(writer, "isRequired", property.IsRequired);
				WriteProperty(writer, "isReadOnly", property.IsReadOnly);
				// Always a string: empty when the default is null, "true" or "false" for booleans,
				// invariant-culture text for numbers.
				WriteProperty(writer, "defValue", DesignModePropertyDescriptorJsonConverter.SerializeValue(
					property.PropertyType, property.ExtendedPropertyType, property.DefValue));
				// Without a provider the valuesProvider member is left out rather than written as
				// null.
				if (property.ValuesProvider != null) {
					writer.WritePropertyName("valuesProvider");
					writer.WriteStartObject();
					WriteProperty(writer, "dataService", property.ValuesProvider.DataService);
					WriteProperty(writer, "dataGetMethod", property.ValuesProvider.DataGetMethod);
					writer.WriteEndObject();
				}
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
			writer.WritePropertyName("events");
			writer.WriteStartArray();
			// Events get only the shared item members.
			foreach (DesignModeEventDescriptor designModeEvent in descriptor.Events) {
				writer.WriteStartObject();
				WriteItem(writer, designModeEvent);
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
			writer.WriteEndObject();
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;
	using Norlelia.Core.Process;

	#endregion

	#region Class: ProcessSchemaParameterValueProviderJsonConverter

	/// <summary>
	/// Writes the provider of the values of a process schema parameter as the client calls it: its
	/// client type, the service and methods that give the values, and the data value type.
	/// </summary>
	public class ProcessSchemaParameterValueProviderJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Private

		private static void WriteProperty(JsonWriter writer, string name, object value) {
			writer.WritePropertyName(name);
			writer.WriteValue(value);
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(ProcessSchemaParameterValueProvider).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var provider = value as ProcessSchemaParameterValueProvider;
			if (provider == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteStartObject();
			WriteProperty(writer, "xtype", provider.XType);
			WriteProperty(writer, "dataService", provider.DataService);
			WriteProperty(writer, "dataGetMethod", provider.DataGetMethod);
			WriteProperty(writer, "getSysValueMethod", provider.GetSysValueMethod);
			WriteProperty(writer, "getSysSettingMethod", provider.GetSysSettingMethod);
			WriteProperty(writer, "dataValueTypeUId", provider.DataValueTypeUId.ToString());
			writer.WriteEndObject();
		}

		#endregion
	}

	#endregion
}

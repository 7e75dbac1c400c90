namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;
	using Norlelia.Common;

	/// <summary>
	/// JSON converter for entity schema column def values used by the design mode property editor.
	/// </summary>
	/// <seealso cref="EntitySchemaColumnDef" />
	public class ControlEntitySchemaColumnDefJsonConverter : NorleliaJsonConverter
	{
		/// <summary>
		/// Writes the JSON.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The serializer.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Nothing is written when the value is not a column def or the writer is null, so the
			// caller gets no object at all rather than an empty one.
			if (value == null || !(value is EntitySchemaColumnDef) || writer == null) {
				return;
			}
			EntitySchemaColumnDef valueSource = value as EntitySchemaColumnDef;
			writer.WriteStartObject();
			writer.WritePropertyName("source");
			writer.WriteRawValue(Json.Serialize(valueSource.Source.ToString()));
			writer.WritePropertyName("valueSource");
			if (valueSource.ValueSource != null) {
				if (!valueSource.IsSystemValue) {
					// Constant date or time values go through CtorDateTimeJsonConverter so the
					// client gets a date rather than plain text.
					if (valueSource.IsConstantValue && valueSource.IsDateOrTimeDataValueType) {
						writer.WriteRawValue(Json.Serialize(valueSource.Value, new CtorDateTimeJsonConverter()));
					} else {
						int valueInt;
						// A value that parses as an integer may be a value-list item value; text
						// that does not parse is always written as it stands.
						bool isValueLookup = int.TryParse(valueSource.ValueSource.ToString(), out valueInt);
						if (valueSource.IsValueListDataValueType && isValueLookup) {
							// The integer stored in the def is swapped for the matching item UId,
							// because the client editor picks value-list items by UId.
							Guid valueListSchemaUId = valueSource.ParentColumn.ReferenceValueListSchemaUId;
							// This lookup relies on the current HTTP handler being a Page, so this
							// branch only works inside a page request.
							UserConnection userConnection = (System.Web.HttpContext.Current.Handler as Page).UserConnection;
							ValueListSchema valueListSchema = userConnection.ValueListSchemaManager.GetInstanceByUId(valueListSchemaUId);
							// If no item has the stored value, an empty string is written instead
							// of the integer.
							string vlsi = string.Empty;
							foreach (ValueListSchemaItem item in valueListSchema.Items) {
								if (item.Value == valueInt) {
									vlsi = item.UId.ToString();
									break;
								}
							}
							writer.WriteRawValue(Json.Serialize(vlsi));
						}
						else {
							writer.WriteRawValue(Json.Serialize(valueSource.ValueSource.ToString()));
						}
					}
				} else {
					// For system values the UId of the system value is sent, not the value source
					// itself.
					writer.WriteRawValue(Json.Serialize(valueSource.SystemValue.UId.ToString()));
				}
			} else {
				// A missing value source is sent as an empty string, so the "valueSource" property
				// is always present.
				writer.WriteRawValue(Json.Serialize(string.Empty));
			}
			string columnTypeName = valueSource.ParentColumn.DataValueType.Name;
			// For a constant lookup value the client needs a caption as well as the Id, so the
			// primary display column of the referenced schema is read for that row.
			if (columnTypeName == "Lookup" && valueSource.Source == EntitySchemaColumnDefSource.Const) {
				string displayConstValue = string.Empty;
				EntitySchema lookupSchema = valueSource.ParentColumn.EntitySchemaManager.FindInstanceByUId(valueSource.ReferenceSchemaUId);
				// If the referenced schema is not found, "displayConstValue" is still written, as
				// an empty string.
				if (lookupSchema != null) {
					var dispalyValueSelect = new Select(valueSource.SystemUserConnection)
						.Column(lookupSchema.GetPrimaryDisplayColumnName())
						.From(lookupSchema.Name)
						.Where("Id").IsEqual(new QueryParameter("id", valueSource.Value)) as Select;
					displayConstValue = dispalyValueSelect.ExecuteScalar<string>();
				}
				writer.WritePropertyName("displayConstValue");
				writer.WriteRawValue(Json.Serialize(displayConstValue));
			}
			writer.WritePropertyName("localizableValueSource");
			writer.WriteRawValue(Json.Serialize(valueSource.GetDisplayValue()));
			writer.WritePropertyName("editorType");
			writer.WriteRawValue(Json.Serialize(valueSource.ParentColumn.DataValueType.Editor.ControlXType));
			// The editor's default configuration is written as a raw JSON dictionary, not as a
			// string.
			if (valueSource.ParentColumn.DataValueType.Editor.DefConfiguration != null) {
				writer.WritePropertyName("defaultEditorConfig");
				string dataValueTypeConfiguration = Json.Serialize(valueSource.ParentColumn.DataValueType.Editor.DefConfiguration,
					new DictionaryJsonConverter());
				writer.WriteRawValue(dataValueTypeConfiguration);
			}
			// "referenceSchemaUId" is left out when the column has no reference schema.
			if (!valueSource.ParentColumn.ReferenceSchemaUId.Equals(Guid.Empty)) {
				writer.WritePropertyName("referenceSchemaUId");
				writer.WriteRawValue(Json.Serialize(valueSource.ParentColumn.ReferenceSchemaUId));
			}
			// The array is written only when the list has items, so a client must treat a missing
			// "referenceSchemaList" as empty.
			if (valueSource.ParentColumn.ReferenceSchemaList != null && valueSource.ParentColumn.ReferenceSchemaList.Count > 0) {
				writer.WritePropertyName("referenceSchemaList");
				writer.WriteStartArray();
				foreach (var ReferenceSchemaColumn in valueSource.ParentColumn.ReferenceSchemaList) {
					// An entry with no reference schema gets a JSON null UId and an empty caption
					// instead of being skipped.
					object itemSchemaUId =
						ReferenceSchemaColumn.ReferenceSchema == null ? null : ReferenceSchemaColumn.ReferenceSchema.UId.ToString();
					string itemSchemaCaption =
						ReferenceSchemaColumn.ReferenceSchema == null ? string.Empty : ReferenceSchemaColumn.ReferenceSchema.Caption.Value;
					writer.WriteStartObject();
					writer.WritePropertyName("referenceSchemaUId");
					writer.WriteRawValue(Json.Serialize(itemSchemaUId));
					writer.WritePropertyName("referenceSchemaCaption");
					writer.WriteRawValue(Json.Serialize(itemSchemaCaption));
					writer.WriteEndObject();
				} 
				writer.WriteEndArray();
			}
			if (!string.IsNullOrEmpty(valueSource.ParentColumn.SourceSchemaUIdColumnValueName)) {
				writer.WritePropertyName("sourceSchemaUIdColumnValueName");
				writer.WriteRawValue(Json.Serialize(valueSource.ParentColumn.SourceSchemaUIdColumnValueName));
			}
			writer.WriteEndObject();
		}

		/// <summary>
		/// Determines whether this instance can convert the specified object type.
		/// </summary>
		/// <param name="objectType">Type of the object.</param>
		public override bool CanConvert(Type objectType)
		{
			// Subclasses of EntitySchemaColumnDef are accepted as well.
			return typeof(EntitySchemaColumnDef).IsAssignableFrom(objectType);
		}
	}

	/// <summary>
	/// <see cref="WebServiceDesignModeValuesProvider" />  implement for
	/// entity schema column def set property support service.
	/// </summary>
	/// <seealso cref="EntitySchemaColumnDef" />
	public class ControlEntitySchemaColumnDefProvider : WebServiceDesignModeValuesProvider
	{
		/// <summary>
		/// <see cref="DataService"/> implement. Get data services name.
		/// </summary>
		public override string DataService {
			get {
				return @"Services/DataService";
			}
		}

		/// <summary>
		/// <see cref="DataGetMethod"/> implement. Get the name method for get data. 
		/// </summary>
		public override string DataGetMethod {
			get {
				return "GetControlEntitySchemaColumnDefProperty";
			}
		}

		/// <summary>
		/// The method name for getting system settings.
		/// </summary>
		public virtual string GetSysSettingsMethod {
			get {
				return "GetEntitySchemaColumnDefSettingsValueSources";
			}
		}

		/// <summary>
		/// The method name for getting system values.
		/// </summary>
		public virtual string GetSysValueMethod {
			get {
				return "GetFilteredSystemValuesSources";
			}
		}

		/// <summary>
		/// The method name for getting value list schemas.
		/// </summary>
		public virtual string GetValueListMethod {
			get {
				return "GetValueListSchemaItems";
			}
		}

		/// <summary>
		/// Serialize value <paramref name="designValue"/> for send in client. Method move real design time value to client 
		/// runtime part.
		/// </summary>
		/// <param name="userConnection"> User connection.</param>
		/// <param name="sourceObject">The editor('s) property('s) owner object.</param>
		/// <param name="valueType">Type of the value.</param>
		/// <param name="designValue">Design time value.</param>
		/// <param name="value">After serialize value.</param>
		/// <param name="displayValue">The display value.</param>
		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
			object designValue, out object value, out string displayValue)
		{
			if (designValue == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture)) {
				using (var writer = new JsonTextWriter(stringWriter)) {
					// Property names are written without quotes, so the result is a JavaScript
					// object literal for the client and not strict JSON.
					writer.QuoteName = false;
					var jsonSerializer = new Newtonsoft.Json.JsonSerializer();
					var controlEntitySchemaColumnDefJsonConverter = new ControlEntitySchemaColumnDefJsonConverter();
					// The converter is called directly with no serializer, because WriteJson does
					// not use one.
					controlEntitySchemaColumnDefJsonConverter.WriteJson(writer, designValue, null);
					value = stringWriter.GetStringBuilder().ToString();
					// The caption comes from the def itself, not from the JSON written above.
					displayValue = ((EntitySchemaColumnDef)designValue).GetDisplayValue();
				}
			}
		}

		/// <summary>
		/// Deserialize value <paramref name="designValue"/> after get in client.  Method sets the actual design properties 
		/// from client value.
		/// </summary>
		/// <param name="userConnection"> User connection.</param>
		/// <param name="sourceObject">The editor('s) property('s) owner object.</param>
		/// <param name="valueType">Type of the value.</param>
		/// <param name="designValue">Value for deserialize.</param>
		/// <returns>Returns deserialized object. </returns>
		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType, string designValue)
		{
			// GuidJsonConverter is added so that Guid properties can be read back from the strings
			// the client sends.
			var converters = new List<Newtonsoft.Json.JsonConverter>
			{
				new GuidJsonConverter()
			};
			return Json.Deserialize(designValue, valueType, converters);
		}

		/// <summary>
		/// <see cref="GetFilters"/> method get filters dictionary. Method get values that sending in to the client for the 
		/// valid filtering data.
		/// </summary>
		/// <param name="userConnection"> Client context data connection.</param>
		/// <param name="sourceObject">Thr editor('s) property('s) owner object.</param>
		/// <param name="propertyName"> Property name.</param>
		/// <param name="valueType"> Type of the value.</param>
		/// <param name="value"> Value for update.</param>
		///<returns> Filters dictionary.</returns>
		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject, string propertyName,
			Type valueType, string value)
		{
			// Source captions are built only once and then kept in ExtraParameters. The format is
			// "Name=Caption" pairs joined by ";", with one pair for each
			// EntitySchemaColumnDefSource name.
			if (!ExtraParameters.ContainsKey("sourceCaptions")) {
				var enumSource = Enum.GetNames(typeof(EntitySchemaColumnDefSource));
				var sb = new StringBuilder(string.Empty);
				bool needsSeparator = false;
				foreach (string typeSource in enumSource) {
					LocalizableString sourceLocalizableString = new LocalizableString(
						"Norlelia.Core", "EntitySchemaColumnDefSource." + typeSource);
					if (needsSeparator) {
						sb.Append(";");
					}
					sb.AppendFormat("{0}={1}", typeSource, sourceLocalizableString);
					needsSeparator = true;
				}
				ExtraParameters.Add("sourceCaptions", sb.ToString());
			}
			// Each entry maps a source name plus a suffix to a service method. For example,
			// "SystemValue_sysValue=GetFilteredSystemValuesSources". The entries are joined with ";".
			// Overriding the method-name properties changes what the client calls.
			// EntitySchemaColumnDefSource names these Settings, SystemValue and Const; aliases would add
			// names to the captions above and change the names Mono prints.
			var getDataSourceMethodNames = StringUtilities.ConcatIfNotEmpty(new[] {
				EntitySchemaColumnDefSource.Settings.ToString() + "_sysSettings=" + GetSysSettingsMethod,
				EntitySchemaColumnDefSource.SystemValue.ToString() + "_sysValue=" + GetSysValueMethod,
				EntitySchemaColumnDefSource.Const.ToString() + "_constValue=" + GetValueListMethod},";");
			// This entry is rebuilt on every call, so overridden method names always take effect.
			ExtraParameters["getDataMethods"] = getDataSourceMethodNames;
			// Empty placeholders are added only when no value is set yet, so values supplied
			// earlier are kept.
			if (!ExtraParameters.ContainsKey("dataValueTypeId")) {
				ExtraParameters.Add("dataValueTypeId", string.Empty);
			}
			if (!ExtraParameters.ContainsKey("referenceSchemaUId")) {
				ExtraParameters.Add("referenceSchemaUId", string.Empty);
			}
			return ExtraParameters;
		}
	}
}

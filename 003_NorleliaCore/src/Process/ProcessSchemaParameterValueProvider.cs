/*
 * Lets the designer edit and store a ProcessSchemaParameterValue. SerializeValue turns the value
 * into a JSON-like string through ProcessSchemaParameterValueJsonConverter and returns the source
 * name as the display text. DeserializeValue reads such a string back through Json.Deserialize.
 * GetFilters fills the shared ExtraParameters dictionary with source captions, data method names
 * and the data value type id that the client uses.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Text;
	using System.Linq;
	using System.Globalization;
	using System.Collections.Generic;

	using Norlelia.Common;
	using Norlelia.Common.Json;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	#endregion

	public class ProcessSchemaParameterValueProvider : WebServiceDesignModeValuesProvider
	{

		#region Fields: Prvate

		private Guid _dataValueTypeUId;

		#endregion

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetControlImageProperty";
			}
		}

		public virtual string GetSysValueMethod {
			get {
				return "GetFilteredSystemValuesSources";
			}
		}

		public virtual string GetSysSettingMethod {
			get {
				return "GetEntitySchemaColumnDefSettingsValueSources";
			}
		}

		public string XType {
			get {
				return "processschemaparametervalueprovider";
			}
		}

		public Guid DataValueTypeUId {
			get {
				return _dataValueTypeUId;
			}
			set {
				_dataValueTypeUId = value;
			}
		}

		#endregion

		#region Methods: Public

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			if (designValue == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}

			var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
			// QuoteName = false writes property names without quotes, so the output looks like
			// {source:"...",value:...} rather than strict JSON.
			var jsonWriter = new JsonTextWriter(stringWriter) { QuoteName = false };
			var controlImage = (ProcessSchemaParameterValue) designValue;
			// The display text is only the name of the Source enum member.
			displayValue = controlImage.Source.ToString();
			var conv = new ProcessSchemaParameterValueJsonConverter();
			// This fills the missing DataValueType on the passed-in designValue itself, so the
			// caller's object is changed as well.
			if (controlImage.DataValueType == null) {
				controlImage.DataValueType = userConnection.DataValueTypeManager
					.GetInstanceByUId(controlImage.DataValueTypeUId);
			}
			// Passing a null serializer works because the converter's WriteJson ignores that
			// argument.
			conv.WriteJson(jsonWriter, designValue, null);
			value = stringWriter.GetStringBuilder().ToString();
		}

		public override Object DeserializeValue(UserConnection userConnection, object sourceObject,
				Type valueType, string designValue) {
			return Json.Deserialize(designValue, valueType);
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			// The captions are built only once, because later calls find the key already present.
			if (!ExtraParameters.ContainsKey("sourceCaptions")) {
				string[] sourceNames = Enum.GetNames(typeof(ProcessSchemaParameterValueSource));
				var sourceCaptions = new StringBuilder(string.Empty);
				// isFirstValue becomes true after the first pair, so ";" goes only between pairs,
				// giving "NameA=CaptionA;NameB=CaptionB".
				bool isFirstValue = false;
				foreach (string name in sourceNames) {
					var sourceName = new LocalizableString("Norlelia.Core",
							"ProcessSchemaParameterValueSource." + name);
					if (isFirstValue) {
						sourceCaptions.Append(";");
					}
					sourceCaptions.AppendFormat("{0}={1}", name, sourceName);
					isFirstValue = true;
				}
				ExtraParameters.Add("sourceCaptions", sourceCaptions.ToString());
			}
			// This is rewritten on every call, giving
			// "SystemValue_sysValue=GetFilteredSystemValuesSources;SystemSetting_sysSetting=GetEntitySchemaColumnDefSettingsValueSources".
			ExtraParameters["getDataMethods"] = ProcessSchemaParameterValueSource.SystemValue
					+ "_sysValue=" + GetSysValueMethod + ";" + ProcessSchemaParameterValueSource.SystemSetting +
					"_sysSetting=" + GetSysSettingMethod;
			// The key is always present; it stays empty until DataValueTypeUId is set to a
			// non-empty Guid, which is then written in lowercase.
			if (!ExtraParameters.ContainsKey("dataValueTypeId")) {
				ExtraParameters.Add("dataValueTypeId", string.Empty);
			}
			if (_dataValueTypeUId.IsNotEmpty()) {
				ExtraParameters["dataValueTypeId"] = _dataValueTypeUId.ToString().ToLower();
			}
			return ExtraParameters;
		}
		#endregion
	}
}

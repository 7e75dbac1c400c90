/*
 * Converts LocalizableString design values to JSON text and back, using
 * LocalizableStringJsonConverter in both directions.
 */
namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing.Design;
	using System.Globalization;
	using System.IO;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;

	public class LocalizableStringProvider : WebServiceDesignModeValuesProvider
	{
		#region Properties: Public

		public override string DataService {
			get {
				return string.Empty;
			}
		}

		public override string DataGetMethod {
			get {
				return string.Empty;
			}
		}

		#endregion

		#region Methods: Public

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType, object designValue, out object value,
				out string displayValue) {
			// A null design value is stored as null with empty display text.
			if (designValue == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			// The invariant culture keeps the written text independent of the server's current
			// culture.
			var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
			// QuoteName set to false writes property names without quotes.
			var writer = new JsonTextWriter(stringWriter) { QuoteName = false };
			var jsonWriter = new LocalizableStringJsonConverter();
			// The converter is called directly with no JsonSerializer, so it must produce its
			// output from the writer and value alone.
			jsonWriter.WriteJson(writer, designValue, null);
			value = stringWriter.GetStringBuilder().ToString();
			displayValue = string.Empty;
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType, string designValue) {
			return Json.Deserialize(designValue, typeof(LocalizableString),
				new[] { new LocalizableStringJsonConverter() });
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject, string propertyName, Type valueType,
				string value) {
			// Adds no filters of its own and passes the base ExtraParameters through unchanged.
			return ExtraParameters;
		}

		#endregion
	}
}

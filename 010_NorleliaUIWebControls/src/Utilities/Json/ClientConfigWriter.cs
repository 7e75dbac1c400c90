using System.Globalization;
using System.IO;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Newtonsoft.Json;
using Norlelia.UI.WebControls.Controls;
using System.Collections;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Utilities.Json
{

	using System;

	/// <summary>
	/// Writes control settings as JSON properties for the client, leaving out null, empty and
	/// default values so the browser keeps its own defaults.
	/// </summary>
	public class ClientConfigWriter : JsonDataWriter
	{

		#region Constructors: Public

		public ClientConfigWriter(JsonDataWriterSettings settings, TextWriter output) : base(settings, output) {
			// Default values are never written, so the browser-side config only carries settings
			// that differ from their defaults.
			Settings.WriteDefValues = false;
		}

		public ClientConfigWriter(JsonDataWriterSettings settings, Stream output) : base(settings, output) {
			Settings.WriteDefValues = false;
		}

		#endregion

		#region Methods: Private

		// Public: controls outside this class call it.
		public void WriteValue(string name, JsonConverter converter, object value) {
			// The name "-" writes the value with no property name, so a converter can emit a bare
			// value or its own property.
			if (name != "-") {
				JsonWriter.WritePropertyName(name);
			}
			converter.WriteJson(JsonWriter, value, null);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public override void WriteValue(string name, LocalizableString value, LocalizableString defValue) {
			// Null or empty localizable strings are skipped; the default is not compared, so any
			// non-empty text is written.
			if (LocalizableString.IsNullOrEmpty(value)) {
				return;
			}
			JsonWriter.WritePropertyName(name);
			JsonWriter.WriteValue(value.ToString());
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public override void WriteValue(string name, Enum value, Enum defValue) {
			if (value.Equals(defValue)) {
				return;
			}
			JsonWriter.WritePropertyName(name);
			JsonWriter.WriteValue(value.ToString());
		}

		/// <summary>
		/// Hides the base overload so int values go through the base default-skipping logic when
		/// called on this type.
		/// </summary>
		public new void WriteValue(string name, int value, int defValue) {
			base.WriteValue(name, value, defValue);
		}

		/// <summary>
		/// Records the value of enumeration type in lower case.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValueToLower(string name, Enum value, Enum defValue) {
			if (value.Equals(defValue)) {
				return;
			}
			JsonWriter.WritePropertyName(name);
			JsonWriter.WriteValue(value.ToString().ToLowerInvariant());
		}

		public void WriteValue(string name, Unit value, Unit defValue) {
			// Empty units are skipped as well as defaults, so an unset width never reaches the
			// client.
			if (value.IsEmpty || value.Equals(defValue)) {
				return;
			}
			JsonWriter.WritePropertyName(name);
			// Percentages keep their "%" suffix as a string, such as "50%"; other units are
			// written as the bare number, so 100px becomes 100.
			if (value.Type == UnitType.Percentage) {
				var nf = new NumberFormatInfo();
				nf.CurrencyDecimalSeparator = ".";
				JsonWriter.WriteValue(value.ToString(nf));
			} else {
				JsonWriter.WriteValue(value.Value);
			}
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, object value, object defValue) {
			if (value == null || value.Equals(defValue)) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, ValueType value, ValueType defValue) {
			if (value.Equals(defValue)) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, DateTime value, DateTime defValue) {
			// MinValue and MaxValue count as unset dates and are never written.
			if (value.Equals(DateTime.MinValue) || value.Equals(DateTime.MaxValue) || value.Equals(defValue)) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, StateManagedItem value, StateManagedItem defValue) {
			// Only the item's own IsDefault flag decides skipping; defValue is not used.
			if (value == null || value.IsDefault) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, string value, string defValue) {
			if (string.IsNullOrEmpty(value) || value.Equals(defValue)) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, IEnumerable value, IEnumerable defValue) {
			// An enumerable with no first item is skipped, so an empty list writes no property at
			// all.
			if (value == null || !value.GetEnumerator().MoveNext()) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, ICollection value, ICollection defValue) {
			if (value == null || value.Count == 0) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Records a value.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value.</param>
		/// <param name="defValue">Value by default.</param>
		public void WriteValue(string name, JsonConverter converter, ControlImage value, ControlImage defValue) {
			// Images are skipped when null or empty; defValue is not compared.
			if (value == null || value.IsEmpty) {
				return;
			}
			WriteValue(name, converter, value);
		}

		/// <summary>
		/// Записывает значение.
		/// </summary>
		/// <param name="name">Имя значения.</param>
		/// <param name="value">Значение.</param>
		/// <param name="defValue">Значение по умолчанию.</param>
		public void WriteValue(string name, JsonConverter converter, LocalizableString value,
				LocalizableString defValue) {
			if (LocalizableString.IsNullOrEmpty(value)) {
				return;
			}
			WriteValue(name, converter, value);
		}

		public void WriteValue(string name, ExtendedJsonConverter converter, object value, 
			object defValue, IManualConfigSerialization owner) {
			if (value == null || value.Equals(defValue)) {
				return;
			}
			// Name and owner are set on the converter before writing, because the converter writes
			// the property name itself and may skip it.
			converter.PropertyName = name;
			converter.Owner = owner;
			converter.WriteJson(JsonWriter, value, null);
		}

		/// <summary>
		/// Records a value through the converter that is given its owner. Its callers name the owner argument.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="converter">Converter.</param>
		/// <param name="value">Value.</param>
		/// <param name="configOwner">Owner of the configuration.</param>
		public void WriteValue(string name, ExtendedJsonConverter converter, object value,
				IManualConfigSerialization configOwner) {
			WriteValue(name, converter, value, null, configOwner);
		}

		/// <summary>
		/// Records an event through the converter that is given its owner. Its callers name the owner argument; the
		/// type of the event keeps it apart from the overloads above.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="converter">Converter.</param>
		/// <param name="value">Event.</param>
		/// <param name="ConfigOwner">Owner of the configuration.</param>
		public void WriteValue(string name, ExtendedJsonConverter converter, ComponentAjaxEvent value,
				IManualConfigSerialization ConfigOwner) {
			WriteValue(name, converter, value, null, ConfigOwner);
		}

		/// <summary>
		/// Records an event through the event converter that is given its owner. Its callers name the owner
		/// argument; the type of the converter keeps it apart from the overloads above.
		/// </summary>
		/// <param name="name">Value name.</param>
		/// <param name="converter">Converter.</param>
		/// <param name="value">Event.</param>
		/// <param name="ownerObj">Owner of the configuration.</param>
		public void WriteValue(string name, AjaxEventJsonConverter converter, ComponentAjaxEvent value,
				IManualConfigSerialization ownerObj) {
			WriteValue(name, converter, value, null, ownerObj);
		}

		public void WriteRaw(string rawJson) {
			JsonWriter.WriteRaw(rawJson);
		}

		#endregion

	}

}

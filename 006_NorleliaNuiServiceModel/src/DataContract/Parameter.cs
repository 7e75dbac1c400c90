/*
 * Turns a loosely typed query parameter from a client into a typed CLR value chosen by its data
 * value type. GetValue dispatches on that type, or on a forced override, and GetLocalizableValue
 * parses a culture-keyed JSON object into a LocalizableString.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Nui.ServiceModel.Extensions;
	using Newtonsoft.Json;

	/// <summary>
	/// Provides methods to easily add query parameters to <see cref="Select"/>, <see cref="Load:Norlelia.Core.Entities.Insert"/>, 
	/// <see cref="Norlelia.Core.Entities.Update"/>, <see cref="Norlelia.Core.Entities.Delete"/> requests.
	/// </summary>
	public class Parameter
	{

		/// <summary>
		/// Gets or sets parameter data type.
		/// </summary>
		public DataValueType DataValueType { get; set; }

		/// <summary>
		/// Gets or sets parameter value.
		/// </summary>
		public object Value { get; set; }

		/// <summary>
		/// Gets or sets parameter array value.
		/// </summary>
		public string[] ArrayValue { get; set; }

		/// <summary>
		/// Skip converting to EntitySchemaColumn.DataValueType.
		/// </summary>
		public bool ShouldSkipConvertion { get; set; }

		/// <summary>
		/// Casts the value to string before calling the Deserialize extension and converting the
		/// result to DateTime.
		/// </summary>
		private DateTime GetDateTimeValue(object value) {
			string jsonString = value as string;
			var dateTimeValue = jsonString.Deserialize();
			return dateTimeValue.ValueAsType<DateTime>();
		}

		/// <summary>
		/// Gets object value for <paramref name="userConnection"/>.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public object GetValue(UserConnection userConnection, Norlelia.Core.DataValueType forcedDataValueType = null, bool useUtcTime = false) {
			// Returns null only when both the scalar and the array value are null.
			if (Value == null && ArrayValue == null) {
				return null;
			}
			// Returns Value unchanged, even when only ArrayValue is set.
			if (ShouldSkipConvertion) {
				return Value;
			}
			DataValueType dataValueType = DataValueType;
			// A forced type from the caller replaces the parameter's own DataValueType for the
			// switch below.
			if (forcedDataValueType != null) {
				dataValueType = forcedDataValueType.ToEnum();
			}
			switch (dataValueType) {
				case DataValueType.Text:
					return Value.ToString();
				case DataValueType.Color:
					return Value;
				case DataValueType.Blob:
				case DataValueType.Image:
					// Binary data that already arrived as bytes passes through; otherwise it is
					// built from ArrayValue.
					if (Value is byte[]) {
						return Value;
					}
					return BlobFormatter.ConvertQueryParameterToByteArray(ArrayValue);
				case DataValueType.Integer:
					return Value.ValueAsType<int>();
				case DataValueType.Guid:
				case DataValueType.Lookup:
				case DataValueType.ImageLookup:
					return Value.ValueAsType<Guid>();
				case DataValueType.DateTime:
				case DataValueType.Date:
				case DataValueType.Time:
					var dateTime = GetDateTimeValue(Value);
					// DateTime.SpecifyKind only relabels the Kind as UTC; the clock value is not
					// shifted.
					if (useUtcTime) {
						return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
					}
					return dateTime;
				case DataValueType.Float:
				case DataValueType.Money:
				case DataValueType.Float1:
				case DataValueType.Float2:
				case DataValueType.Float3:
				case DataValueType.Float4:
				case DataValueType.Float8:
					decimal decimalValue;
					// Strings are parsed with the invariant culture and NumberStyles.Any, so
					// "1,234.50" gives 1234.50m. Non-strings, such as a double 2.5, fall through
					// to Convert.ChangeType, which gives 2.5m.
					if (Value is string && decimal.TryParse((string)Value, NumberStyles.Any,
							CultureInfo.InvariantCulture, out decimalValue)) {
						return decimalValue;
					}
					return Convert.ChangeType(Value, typeof(decimal), CultureInfo.InvariantCulture);
				case DataValueType.Boolean:
					return Value.ValueAsType<bool>();
				// Types not listed above throw NotSupportedException.
				default:
					throw new NotSupportedException(DataValueType.ToString());
			}
		}

		/// <summary>
		/// Gets data type.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <returns>Data value type.</returns>
		public Norlelia.Core.DataValueType GetDataType(UserConnection userConnection) {
			// Delegates the mapping to the ToDataValueType extension, using the user connection.
			return DataValueType.ToDataValueType(userConnection);
		}

		/// <summary>
		/// Gets localizable value.
		/// </summary>
		public LocalizableString GetLocalizableValue()
		{
			// A null Value returns null before the type is checked.
			if (Value is null)
			{
				return null;
			}
			// Any type other than LocalizableStringDataValueType throws.
			if (DataValueType != DataValueType.LocalizableStringDataValueType)
			{
				throw new NotSupportedException(DataValueType.ToString());
			}
			// Value must be a JSON object string of culture name to text, such as
			// {"en-US":"Hello","de-DE":"Hallo"}.
			Dictionary<string, string> localizations = JsonConvert.DeserializeObject<Dictionary<string, string>>((string)Value);
			var result = new LocalizableString();
			foreach (KeyValuePair<string, string> localization in localizations) {
				// Each key builds a CultureInfo, so a culture name that cannot be resolved makes
				// the CultureInfo constructor throw.
				result.SetCultureValue(new CultureInfo(localization.Key), localization.Value);
			}
			return result;
		}

	}
}

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	#endregion

	#region Class: DesignModePropertyDescriptorJsonConverter

	/// <summary>
	/// Turns the values of the properties shown in a designer's object inspector into the text the
	/// client shows, and the text the client sends back into property values.
	/// </summary>
	public static class DesignModePropertyDescriptorJsonConverter
	{
		#region Methods: Private

		private static Type GetValueType(DesignModePropertyDescriptor descriptor) {
			Type type = descriptor.PropertyInfo?.PropertyType ?? descriptor.ExtendedPropertyType;
			return type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the text the client shows for a property value of the given kind: empty for null,
		/// "true"/"false", ISO dates, enum member names, the text of a localizable string, JSON for
		/// other objects, invariant culture numbers.
		/// </summary>
		public static string SerializeValue(PropertyType propertyType, Type extendedPropertyType, object value) {
			if (value == null) {
				return string.Empty;
			}
			switch (propertyType) {
				case PropertyType.Boolean:
					return (bool)value ? "true" : "false";
				case PropertyType.Date:
					return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				case PropertyType.DateTime:
					return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
				case PropertyType.LocalizableString:
					return ((LocalizableString)value).Value ?? string.Empty;
				case PropertyType.Object:
					return value is string ? (string)value : Norlelia.Common.Json.Json.Serialize(value);
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Returns the property value that the text the client sent stands for: through the values
		/// provider of the property when it has one, else by the type of the property.
		/// </summary>
		public static object DeserializeValue(UserConnection userConnection, DesignModePropertyDescriptor descriptor,
				object target, string value) {
			Type valueType = GetValueType(descriptor);
			if (descriptor.ValuesProvider != null) {
				return descriptor.ValuesProvider.DeserializeValue(userConnection, target, valueType, value);
			}
			switch (descriptor.PropertyType) {
				case PropertyType.LocalizableString:
					return new LocalizableString(value);
				case PropertyType.Object:
					if (string.IsNullOrEmpty(value) || valueType == null || valueType == typeof(object)
							|| valueType == typeof(string)) {
						return value;
					}
					return Norlelia.Common.Json.Json.Deserialize(value, valueType);
			}
			if (valueType == null || valueType == typeof(string)) {
				return value;
			}
			if (string.IsNullOrEmpty(value)) {
				return valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
			}
			if (valueType.IsEnum) {
				return Enum.Parse(valueType, value, true);
			}
			if (valueType == typeof(DateTime)) {
				return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			return TypeDescriptor.GetConverter(valueType).ConvertFromInvariantString(value);
		}

		#endregion
	}

	#endregion
}

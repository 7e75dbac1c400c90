namespace Norlelia.Common
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	#region Class: DataTypeUtilities

	/// <summary>
	/// Methods that convert values between data types.
	/// </summary>
	public static class DataTypeUtilities
	{

		#region Methods: Private

		private static object ConvertString(string value, Type type) {
			if (value.Length == 0 && type != typeof(string)) {
				return ReflectionUtilities.GetDefValue(type);
			}
			if (type == typeof(Guid)) {
				return new Guid(value);
			}
			if (type.IsEnum) {
				return Enum.Parse(type, value, true);
			}
			if (type == typeof(TimeSpan)) {
				return TimeSpan.Parse(value, CultureInfo.CurrentCulture);
			}
			return null;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns <paramref name="value"/> converted to <paramref name="type"/>: null and
		/// <see cref="DBNull"/> give the default of the type, strings are parsed in the current culture,
		/// other values go through <see cref="Convert.ChangeType(object, Type, IFormatProvider)"/>
		/// or the type's <see cref="TypeConverter"/>.
		/// </summary>
		/// <exception cref="InvalidCastException">The value cannot be converted to the type.</exception>
		public static object ValueAsType(this object value, Type type) {
			ValidateUtilities.CheckArgumentNull(type, nameof(type));
			if (value == null || value is DBNull) {
				return ReflectionUtilities.GetDefValue(type);
			}
			Type targetType = Nullable.GetUnderlyingType(type) ?? type;
			if (targetType.IsInstanceOfType(value)) {
				return value;
			}
			if (targetType == typeof(string)) {
				return Convert.ToString(value, CultureInfo.CurrentCulture);
			}
			if (value is string stringValue) {
				object result = ConvertString(stringValue.Trim(), targetType);
				if (result != null || stringValue.Trim().Length == 0) {
					return result;
				}
			}
			if (targetType == typeof(Guid) && value is byte[] bytes) {
				return new Guid(bytes);
			}
			if (targetType.IsEnum) {
				return Enum.ToObject(targetType, value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType)) {
				return Convert.ChangeType(value, targetType, CultureInfo.CurrentCulture);
			}
			TypeConverter converter = TypeDescriptor.GetConverter(targetType);
			if (converter.CanConvertFrom(value.GetType())) {
				return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
			}
			throw new InvalidCastException(string.Format("Value of type '{0}' cannot be converted to '{1}'.",
				value.GetType(), type));
		}

		/// <summary>
		/// Returns <paramref name="value"/> converted to <typeparamref name="T"/> by the rules of
		/// <see cref="ValueAsType(object, Type)"/>.
		/// </summary>
		public static T ValueAsType<T>(this object value) {
			return (T)ValueAsType(value, typeof(T));
		}

		#endregion

	}

	#endregion

}

namespace Norlelia.Core
{
	using System;
	using System.Globalization;

	#region Class: ExtraProperty

	/// <summary>
	/// Additional property of a schema manager item: a named value of the type of the schema property it
	/// stands for.
	/// </summary>
	public class ExtraProperty
	{
		#region Constructors: Public

		public ExtraProperty(string name, Type type) {
			Name = name;
			Type = type;
		}

		#endregion

		#region Properties: Public

		public string Name { get; }

		/// <summary>
		/// Type of the value.
		/// </summary>
		public Type Type { get; }

		public object Value { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the value as <typeparamref name="T"/>; <paramref name="defValue"/> when there is no value.
		/// A value of another type (such as text read from the database) is converted.
		/// </summary>
		public T GetValue<T>(T defValue) {
			object value = Value;
			if (value == null || value is DBNull) {
				return defValue;
			}
			if (value is T) {
				return (T)value;
			}
			Type targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (targetType == typeof(Guid)) {
				return (T)(object)new Guid(value.ToString());
			}
			if (targetType.IsEnum) {
				return (T)Enum.Parse(targetType, value.ToString(), true);
			}
			return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the value as <typeparamref name="T"/>; the default of the type when there is no value.
		/// </summary>
		public T GetValue<T>() {
			return GetValue(default(T));
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;

	#region Class: DictionaryUtilities

	/// <summary>
	/// Methods that work with dictionaries.
	/// </summary>
	public static class DictionaryUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns the value of <paramref name="key"/> converted to <typeparamref name="TValue"/>;
		/// <paramref name="defValue"/> when the key is missing or its value is null.
		/// </summary>
		public static TValue GetValue<TValue>(this IDictionary<string, object> source, string key, TValue defValue) {
			ValidateUtilities.CheckArgumentNull(source, nameof(source));
			if (!source.TryGetValue(key, out object value) || value == null) {
				return defValue;
			}
			if (value is TValue typedValue) {
				return typedValue;
			}
			Type targetType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
			if (targetType.IsEnum) {
				return (TValue)Enum.ToObject(targetType, value);
			}
			if (targetType == typeof(Guid)) {
				return (TValue)(object)new Guid(value.ToString());
			}
			return (TValue)Convert.ChangeType(value, targetType, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the value of <paramref name="key"/>; when the key is missing, a new
		/// <typeparamref name="TValue"/> is added under it first.
		/// </summary>
		public static TValue ForceGetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
				where TValue : new() {
			ValidateUtilities.CheckArgumentNull(source, nameof(source));
			if (!source.TryGetValue(key, out TValue value)) {
				value = new TValue();
				source.Add(key, value);
			}
			return value;
		}

		#endregion

	}

	#endregion

}

namespace Norlelia.Core
{
	#region UsingDirectives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#endregion

	#region Class: BaseExtraPropertyCollection<TProperty>

	/// <summary>
	/// Represents collection of additional elements.
	/// </summary>
	/// <typeparam name="TProperty">Type of additional element.</typeparam>
	public class BaseExtraPropertyCollection<TProperty> : Collection<TProperty> where TProperty : ExtraProperty
	{
		#region Methods: Public

		/// <summary>
		/// Search element by name.
		/// </summary>
		/// <param name="name">Search element name.</param>
		/// <returns>Found element.</returns>
		public TProperty FindByName(string name) {
			// Linear scan in insertion order, so with duplicate names the first match wins.
			// Comparison is ordinal and case-sensitive.
			foreach (TProperty extraProperty in this) {
				if (string.CompareOrdinal(extraProperty.Name, name) == 0) {
					return extraProperty;
				}
			}
			// A null or unmatched name ends here with null rather than an exception; callers that
			// need a hard failure use GetByName.
			return null;
		}

		/// <summary>
		/// Whether the collection holds a property of the name (compared as <see cref="FindByName"/> does).
		/// </summary>
		public bool Contains(string name) {
			return FindByName(name) != null;
		}

		/// <summary>
		/// Search element property by name.
		/// </summary>
		/// <param name="name">Search element name.</param>
		/// <returns>Found element.</returns>
		public TProperty GetByName(string name) {
			// A null or empty name fails here, before any search is made.
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			TProperty property = FindByName(name);
			if (property != null) {
				return property;
			}
			// Reached only when no element has exactly this name; the name is passed along for the
			// localized message.
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"Common.Exception.ItemByNameNotFound"), name);
		}

		/// <summary>
		/// Get the value of elements property by name. If element does not find, return the default value.
		/// </summary>
		/// <typeparam name="T">Generic type value.</typeparam>
		/// <param name="extraPropertyName">Property name.</param>
		/// <param name="defValue">The default value.</param>
		/// <returns>Value.</returns>
		public T GetValueByName<T>(string extraPropertyName, T defValue) {
			// Unlike FindValueByName, a missing element throws here; defValue only takes effect
			// inside the element's own GetValue.
			return GetByName(extraPropertyName).GetValue<T>(defValue);
		}

		/// <summary>
		/// Search value of element property by name. If element not found, return the default value.
		/// </summary>
		/// <typeparam name="T">Generic type of value.</typeparam>
		/// <param name="extraPropertyName">Property name.</param>
		/// <param name="defValue">Default value.</param>
		/// <returns>Value.</returns>
		public T FindValueByName<T>(string extraPropertyName, T defValue) {
			// A missing element is not an error here: the default is returned and the collection
			// stays unchanged.
			TProperty item = FindByName(extraPropertyName);
			if (item == null) {
				return defValue;
			}
			return item.GetValue<T>(defValue);
		}

		/// <summary>
		/// Get the value of elements property by name.
		/// </summary>
		/// <typeparam name="T">Generic type value.</typeparam>
		/// <param name="extraPropertyName">Property name.</param>
		/// <returns>Value.</returns>
		public T GetValueByName<T>(string extraPropertyName) {
			return GetByName(extraPropertyName).GetValue<T>();
		}

		/// <summary>
		/// Get the value of elements property by name.
		/// </summary>
		/// <param name="extraPropertyName">Property name.</param>
		/// <returns>Value.</returns>
		public object GetValueByName(string extraPropertyName) {
			return GetByName(extraPropertyName).Value;
		}

		/// <summary>
		/// Set the value of elements property by name.
		/// </summary>
		/// <param name="name">Property name.</param>
		/// <param name="value">Property value.</param>
		public void SetValueByName(string name, object value) {
			// Setting a value never adds an element; an unknown name throws from GetByName.
			GetByName(name).Value = value;
		}

		/// <summary>
		/// Set the values of element properties by name.
		/// </summary>
		/// <typeparam name="T">Generic type value.</typeparam>
		/// <param name="values">Properties names and values.</param>
		public void SetValues<T>(IDictionary<string, T> values) {
			ValidateUtilities.CheckArgumentNull(values, "values");
			// Entries are applied one by one, so if a later name is unknown, the values already
			// set stay set.
			values.ForEach(nameValue => SetValueByName(nameValue.Key, nameValue.Value));
		}

		/// <summary>
		/// Search property value of the object based on info elements object.
		/// </summary>
		/// <param name="parsingObject">Parsing object.</param>
		public void ParseObject(object parsingObject) {
			ValidateUtilities.CheckArgumentNull(parsingObject, "parsingObject");
			// Every element is overwritten, including with whatever GetPropertyValue returns for
			// members the object lacks.
			foreach (TProperty extraProperty in this) {
				extraProperty.Value = parsingObject.GetPropertyValue(extraProperty.Name);
			}
		}

		/// <summary>
		/// Gets safe extra property value.
		/// </summary>
		/// <typeparam name="T">Extra property type.</typeparam>
		/// <param name="name">Extra property name.</param>
		/// <returns>If extra property found - returns property value; else - returns parameter
		/// default value.</returns>
		public T SafeGetExtraPropertyValue<T>(string name) {
			// For value types the fallback is default(T), for example 0 for int, so a missing
			// property and a stored zero look the same.
			return SafeGetExtraPropertyValue(name, default(T));
		}

		/// <summary>
		/// Gets safe extra property value.
		/// </summary>
		/// <typeparam name="T">Extra property type.</typeparam>
		/// <param name="name">Extra property name.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <returns>If extra property found - returns property value; else - returns parameter
		/// default value.</returns>
		public T SafeGetExtraPropertyValue<T>(string name, T defaultValue) {
			// Same lookup rule as FindByName: ordinal, first match wins.
			ExtraProperty prop = FindByName(name);
			if (prop == null) {
				return defaultValue;
			}
			return prop.GetValue(defaultValue);
		}

		#endregion
	}

	#endregion
}

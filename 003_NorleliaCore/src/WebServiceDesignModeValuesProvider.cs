namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;

	#region Class: WebServiceDesignModeValuesProvider

	/// <summary>
	/// Provider of the values of a designer property that the designer requests from a web service.
	/// </summary>
	public abstract class WebServiceDesignModeValuesProvider
	{

		#region Fields: Private

		private readonly Dictionary<string, string> _extraParameters = new Dictionary<string, string>();

		#endregion

		#region Properties: Public

		/// <summary>
		/// Service the designer requests the values from.
		/// </summary>
		public abstract string DataService { get; }

		/// <summary>
		/// Method of the service that returns the values.
		/// </summary>
		public abstract string DataGetMethod { get; }

		/// <summary>
		/// Extra parameters passed to the service.
		/// </summary>
		public Dictionary<string, string> ExtraParameters {
			get {
				return _extraParameters;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Converts the value of the property to the value and the display text the designer shows.
		/// </summary>
		public virtual void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			value = designValue;
			displayValue = designValue == null ? string.Empty : Convert.ToString(designValue, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts the value the designer sends to the value of the property.
		/// </summary>
		public virtual object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			if (designValue == null || valueType == null || valueType == typeof(string)) {
				return designValue;
			}
			TypeConverter converter = TypeDescriptor.GetConverter(valueType);
			return converter.ConvertFromInvariantString(designValue);
		}

		/// <summary>
		/// Returns the parameters of the request of the values.
		/// </summary>
		public virtual Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			return ExtraParameters;
		}

		#endregion

	}

	#endregion

}

namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;

	#endregion

	#region Class: LocalizableParameterValuesList

	/// <summary>
	/// Value of a parameter that is a list of items with localizable values.
	/// </summary>
	[Serializable]
	public class LocalizableParameterValuesList : List<LocalizableParameterValues>
	{

		#region Fields: Private

		[NonSerialized]
		private Dictionary<LocalizableParameterValue, LocalizableString> _localizableStrings;

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads a list written by <see cref="GetSerializedItems"/>.
		/// </summary>
		public static LocalizableParameterValuesList DeserializeData(string data) {
			if (string.IsNullOrEmpty(data)) {
				return null;
			}
			return JsonConvert.DeserializeObject<LocalizableParameterValuesList>(data);
		}

		/// <summary>
		/// Reads a list stored in the older format: an array of objects with plain values. The
		/// named properties become localizable values.
		/// </summary>
		public static LocalizableParameterValuesList DeserializeFrom77FormatData(string data,
				IEnumerable<string> localizablePropertyNames) {
			if (string.IsNullOrEmpty(data)) {
				return null;
			}
			var localizableNames = new HashSet<string>(localizablePropertyNames);
			var result = new LocalizableParameterValuesList();
			foreach (JObject item in JArray.Parse(data)) {
				var values = new LocalizableParameterValues();
				foreach (JProperty property in item.Properties()) {
					values.Add(property.Name, property.Value.ToString(), localizableNames.Contains(property.Name));
				}
				result.Add(values);
			}
			return result;
		}

		/// <summary>
		/// Binds every localizable value of the items to its resource:
		/// "<paramref name="resourceItemName"/>.{item}.{value name}".
		/// </summary>
		public void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceItemName, bool resetValue) {
			_localizableStrings = new Dictionary<LocalizableParameterValue, LocalizableString>();
			foreach (LocalizableParameterValues item in this) {
				foreach (KeyValuePair<string, LocalizableParameterValue> pair in item) {
					if (!pair.Value.IsLocalizable) {
						continue;
					}
					var localizableString = new LocalizableString(pair.Value.Value);
					localizableString.SetResourceInfo(storage, resourceManagerName,
						string.Join(".", resourceItemName, item.ItemUId.ToString("N"), pair.Key), resetValue);
					_localizableStrings[pair.Value] = localizableString;
				}
			}
		}

		/// <summary>
		/// Adds the localizable values of the items to <paramref name="values"/>.
		/// </summary>
		public void GetLocalizableValues(ICollection<LocalizableValue> values) {
			if (_localizableStrings == null) {
				return;
			}
			foreach (LocalizableString localizableString in _localizableStrings.Values) {
				values.Add(localizableString);
			}
		}

		/// <summary>
		/// Loads the localizable values of the items for the current culture.
		/// </summary>
		public void LoadLocalizableValues() {
			if (_localizableStrings == null) {
				return;
			}
			foreach (KeyValuePair<LocalizableParameterValue, LocalizableString> pair in _localizableStrings) {
				pair.Value.LoadCultureValues();
				if (!string.IsNullOrEmpty(pair.Value.Value)) {
					pair.Key.Value = pair.Value.Value;
				}
			}
		}

		/// <summary>
		/// Returns the list as JSON without its localizable values, which are kept as resources.
		/// </summary>
		public string GetSerializedMetaDataItems() {
			var settings = new JsonSerializerSettings {
				Context = new StreamingContext(StreamingContextStates.Other,
					LocalizableParameterValuesJsonConverterBehavior.IgnoreLczValues)
			};
			return JsonConvert.SerializeObject(this, settings);
		}

		/// <summary>
		/// Returns the list as JSON.
		/// </summary>
		public string GetSerializedItems() {
			return JsonConvert.SerializeObject(this);
		}

		#endregion

	}

	#endregion

}

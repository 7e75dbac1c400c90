namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Newtonsoft.Json;

	#endregion

	#region Class: LocalizableParameterValues

	/// <summary>
	/// One item of a localizable parameter list: named values, some of them localizable.
	/// </summary>
	[JsonConverter(typeof(LocalizableParameterValuesJsonConverter))]
	public class LocalizableParameterValues : IEnumerable<KeyValuePair<string, LocalizableParameterValue>>
	{

		#region Fields: Private

		private readonly Dictionary<string, LocalizableParameterValue> _values =
			new Dictionary<string, LocalizableParameterValue>();

		#endregion

		#region Constructors: Public

		public LocalizableParameterValues() : this(Guid.NewGuid()) { }

		public LocalizableParameterValues(Guid itemUId) {
			ItemUId = itemUId;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the item.
		/// </summary>
		public Guid ItemUId { get; private set; }

		/// <summary>
		/// Value with the given name, or null.
		/// </summary>
		public LocalizableParameterValue this[string key] {
			get {
				return _values.TryGetValue(key, out LocalizableParameterValue value) ? value : null;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds a value.
		/// </summary>
		public void Add(KeyValuePair<string, LocalizableParameterValue> item) {
			_values[item.Key] = item.Value;
		}

		/// <summary>
		/// Adds a value given as an object: it is kept as text.
		/// </summary>
		public void Add(string key, object value, bool isLocalizable) {
			_values[key] = new LocalizableParameterValue(value?.ToString(), isLocalizable);
		}

		public IEnumerator<KeyValuePair<string, LocalizableParameterValue>> GetEnumerator() {
			return _values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

	}

	#endregion

}

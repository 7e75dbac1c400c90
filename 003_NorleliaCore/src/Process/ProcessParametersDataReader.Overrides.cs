namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.IO;
	using Newtonsoft.Json;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessParametersDataReader

	public partial class ProcessParametersDataReader
	{

		#region Methods: Public

		/// <summary>
		/// Parameters are read one by one; they hold no nested collections.
		/// </summary>
		public override bool ReadNextCollectionItem() {
			return false;
		}

		/// <summary>
		/// Reads the current parameter as a value of the enum type.
		/// </summary>
		public override TValue GetEnumValue<TValue>() {
			object value = GetValue(typeof(TValue));
			if (value is TValue typedValue) {
				return typedValue;
			}
			string text = value?.ToString();
			return string.IsNullOrEmpty(text) ? default(TValue) : (TValue)Enum.Parse(typeof(TValue), text);
		}

		/// <summary>
		/// Reads the current parameter through a data converter.
		/// </summary>
		public override object GetValue(DataConverter converter) {
			return converter.ReadValue(this);
		}

		/// <summary>
		/// Reads the current parameter as an object serialized to JSON.
		/// </summary>
		public override object GetSerialazebleObjectValue(Type objectType) {
			string text = GetStringValue();
			return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject(text, objectType);
		}

		/// <summary>
		/// Reads the current parameter as an object serialized to JSON.
		/// </summary>
		public override object GetSerializableObjectValue() {
			string text = GetStringValue();
			return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject(text);
		}

		/// <summary>
		/// Reads the current parameter as an object serialized to JSON.
		/// </summary>
		public override TValue GetSerializableObjectValue<TValue>() {
			return (TValue)GetSerialazebleObjectValue(typeof(TValue));
		}

		/// <summary>
		/// Parameters hold no binary data.
		/// </summary>
		public override Stream GetStreamValue() {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Parameters hold no binary data.
		/// </summary>
		public override void GetStreamValue(Stream stream) {
			throw new NotSupportedException();
		}

		#endregion

	}

	#endregion

}

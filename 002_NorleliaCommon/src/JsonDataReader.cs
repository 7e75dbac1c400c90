/*
 * Exposes a JSON text, read with Newtonsoft's JsonTextReader, as a DataReader that moves property
 * by property and exposes the current property's name and scalar value. Read moves to the next
 * property at the current level, ReadInto steps into an object and returns its first property,
 * ReadOut leaves the current object, and ReadNextCollectionItem walks array items. These methods
 * share the reader position, _currentName, _currentValue and two flags that carry end-of-object
 * state from Read and ReadInto to ReadOut. The Get methods then convert _currentValue, treating
 * the literal text "null" as no value for strings and streams and decoding streams from base64.
 */
namespace Norlelia.Common
{
	using System;
	using System.IO;
	using System.Globalization;
	using System.Reflection;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;

	#region Class: JsonDataReader

	public class JsonDataReader : DataReader
	{
		#region Fields: Private
		
		private static Type _jsonTextReaderType = typeof(JsonTextReader);
		/// <summary>
		/// Private field of JsonTextReader read by reflection in GetStringValue, so that a token
		/// the reader parsed into a DateTime can still be returned as its source text.
		/// </summary>
		private static readonly FieldInfo _stringReferenceField = _jsonTextReaderType.GetField("_stringReference", BindingFlags.Instance | BindingFlags.NonPublic);

		private JsonTextReader _jsonReader;
		/// <summary>
		/// Set when Read reached the end of the object or ReadInto found no property name, so
		/// further Read calls return an empty name without moving until ReadOut clears it.
		/// </summary>
		private bool _previousResultWasEmpty;
		/// <summary>
		/// Tells ReadOut that the object's closing token has already been consumed, so it must
		/// return without skipping further.
		/// </summary>
		private bool _isEndOfObject;
		private bool _disposed;
		private string _currentName;
		private object _currentValue;
		private readonly LocalizableStringConverter _localizableStringConverter = new LocalizableStringConverter();

		#endregion

		#region Constructors: Protected

		protected JsonDataReader() {}

		#endregion

		#region Constructors: Public

		public JsonDataReader(System.IO.TextReader input) {
			_jsonReader = new JsonTextReader(input);
		}

		public JsonDataReader(System.IO.Stream input) {
			var sr = new StreamReader(input);
			_jsonReader = new JsonTextReader(sr);
		}

		#endregion

		#region Properties: Public

		public override string CurrentName {
			get {
				return _currentName;
			}
		}

		public override object CurrentValue {
			get {
				return _currentValue;
			}
		}

		#endregion

		#region Methods: Private

		private static JsonSerializerSettings CreateJsonSerializerSettings() {
			return new JsonSerializerSettings() {
				TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
				TypeNameHandling = TypeNameHandling.None
			};
		}

		/// <summary>
		/// Used by ReadOut: on a StartObject, Skip jumps to its matching EndObject so nested
		/// objects are passed whole and their closing tokens are never mistaken for the end of the
		/// object being left.
		/// </summary>
		private bool ReadNext() {
			if (_jsonReader.TokenType == JsonToken.StartObject) {
				_jsonReader.Skip();
				return true;
			}
			return _jsonReader.Read();
		}
		#endregion

		#region Methods: Protected

		protected override void Dispose(bool disposing) {
			if (!_disposed) {
				if (disposing) {
					if (_jsonReader != null) {
						((IDisposable)_jsonReader).Dispose();
						_jsonReader = null;
					}
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Closes the underlying reader but leaves the reference in place and does not mark the
		/// instance disposed.
		/// </summary>
		public override void Close() {
			if (_jsonReader != null) {
				_jsonReader.Close();
			}
		}

		#endregion

		#region Methods: Public

		public override string Read() {
			// Properties with Depth at or below initDepth count as siblings. Before the first
			// token, Depth is 0, so initDepth is 1 and in {"a":1} the name "a" at Depth 1 is
			// returned.
			var initDepth = _jsonReader.TokenType == JsonToken.None || _jsonReader.ValueType != null
				? _jsonReader.Depth + 1
				: _jsonReader.Depth;
			string result = string.Empty;
			_currentValue = null;
			// Keeps returning an empty name at the end of an object, so a caller's loop over Read
			// stops until ReadOut is called.
			if (_jsonReader.TokenType == JsonToken.EndObject &&_previousResultWasEmpty) {
				return _currentName = string.Empty ;
			}
			// A nested object the caller did not enter with ReadInto is skipped whole, so its
			// inner properties are not returned as siblings.
			if (_jsonReader.TokenType == JsonToken.StartObject) {
				_jsonReader.Skip();
			}
			while (_jsonReader.Read()) {
				if (_jsonReader.TokenType == JsonToken.PropertyName &&_jsonReader.Depth <= initDepth) {
					result = (string) _jsonReader.Value ?? string.Empty;
					// Moves onto the property's value token. For a nested object or array, Value
					// is null, which is how callers tell structured values from scalars.
					_jsonReader.Read();
					_currentValue = _jsonReader.Value;
					break;
				}
				// An EndObject shallower than initDepth means the enclosing object is finished.
				// The result stays empty and both flags are set for ReadOut.
				if (_jsonReader.TokenType == JsonToken.EndObject&& _jsonReader.Depth < initDepth) {
					_previousResultWasEmpty = true;
					_isEndOfObject = true;
					break;
				}
			}
			return _currentName = result;
		}

		public override string ReadInto() {
			// Only acts when positioned on an object start. The next token is either its first
			// PropertyName or, for an empty object, the EndObject.
			if (_jsonReader.TokenType == JsonToken.StartObject) {
				_jsonReader.Read();
				string intoName = (string)_jsonReader.Value ?? string.Empty;
				if (_jsonReader.TokenType != JsonToken.EndObject) {
					_jsonReader.Read();
					_currentValue = _jsonReader.Value;
				} else {
					_isEndOfObject = true;
					_currentValue = null;
				}
				_previousResultWasEmpty = string.IsNullOrEmpty(intoName);
				return _currentName = intoName;
			}
			_previousResultWasEmpty = true;
			_currentValue = null;
			return _currentName = string.Empty;
		}

		public override string ReadOut() {
			// Always returns an empty name and clears _previousResultWasEmpty, so Read works again
			// at the outer level.
			_currentValue = null;
			int initDepth = _jsonReader.Depth;
			_previousResultWasEmpty = false;
			if (_isEndOfObject) {
				_isEndOfObject = false;
				return _currentName = string.Empty;
			}
			// On an array end nothing is skipped; ReadNextCollectionItem steps past it instead.
			if (_jsonReader.TokenType == JsonToken.EndArray) {
				return _currentName = string.Empty;
			}
			// Reads forward, passing nested objects whole, until an EndObject shallower than the
			// starting depth closes the object being left.
			while (ReadNext()) {
				if (_jsonReader.TokenType == JsonToken.EndObject && _jsonReader.Depth < initDepth) {
					break;
				}
			}
			return _currentName = string.Empty;
		}
		
		public override bool ReadNextCollectionItem() {
			// On the array start, moves to the first item and returns false at once if the array
			// is empty.
			if (_jsonReader.TokenType == JsonToken.StartArray) {
				_jsonReader.Read();
				_currentValue = _jsonReader.Value;
				return (_jsonReader.TokenType != JsonToken.EndArray);
			}
			if (_jsonReader.TokenType == JsonToken.EndArray) {
				_jsonReader.Read();
			}
			// Later items are the next tokens back at the depth of the current one. An EndArray
			// shallower than that depth ends the array and returns false.
			var initDepth = _jsonReader.Depth;
			while (_jsonReader.Read()) {
				if (_jsonReader.Depth == initDepth) {
					_currentValue = _jsonReader.Value;
					return true;
				}
				if (_jsonReader.TokenType == JsonToken.EndArray
					&& _jsonReader.Depth < initDepth) {
					_currentValue = null;
					return false;
				}
			}
			return true;
		}
	
		public override string GetStringValue() {
			// For a value parsed as DateTime, the raw token text is returned instead of the parsed
			// date.
			if (_jsonReader.Value != null && _jsonReader.ValueType == typeof(DateTime)) {
				object sourceStringValue = _stringReferenceField.GetValue(_jsonReader);
				if (sourceStringValue == null) {
					return null;
				}
				return sourceStringValue.ToString();
			} else {
				return !string.Equals((string)CurrentValue, "null") ? (string)CurrentValue : null;
			}
		}

		public override Guid GetGuidValue() {
			return new Guid((string) CurrentValue);
		}

		public override int GetIntValue() {
			// JsonTextReader stores integers as long. For example, 42L becomes "42" and then 42.
			// Values outside the int range make int.Parse throw OverflowException.
			return int.Parse(((long)CurrentValue).ToString(CultureInfo.InvariantCulture));
		}

		public override double GetDoubleValue() {
			return (double) CurrentValue;
		}

		public override DateTime GetDateTimeValue() {
			return (DateTime) CurrentValue;
		}

		public override bool GetBoolValue() {
			return (bool) CurrentValue;
		}

		public override Common.LocalizableString GetLocalizableStringValue() {
			return (LocalizableString)_localizableStringConverter.ConvertFromString((string) CurrentValue);
		}

		public override Stream GetStreamValue() {
			if (string.CompareOrdinal((string)CurrentValue, "null") == 0) {
				return null;
			}
			// The value must be base64 text, or FromBase64String throws FormatException.
			var dataBase64 = Convert.FromBase64String((string)CurrentValue);
			return new MemoryStream(dataBase64);
		}

		public override void GetStreamValue(System.IO.Stream stream) {
			// Writes the decoded bytes at the stream's current position. "null" writes nothing.
			if (string.CompareOrdinal((string)CurrentValue, "null") != 0) {
				var dataBase64 = Convert.FromBase64String((string)CurrentValue);
				stream.Write(dataBase64, 0, dataBase64.Length);
			}
		}

		public override TValue GetEnumValue<TValue>() {
			if (!typeof(TValue).IsEnum) {
				throw new ArgumentException(
					(string)new Common.LocalizableString("Norlelia.Core", "JsonDataReader.Exception.TypeIsNotEnum"), "TValue");
			}
			// Enum.ToObject accepts the long the reader produced for an integer token.
			return (TValue)Enum.ToObject(typeof(TValue), CurrentValue);
		}

		public override object GetValue(DataConverter converter) {
			return converter.ReadValue(this);
		}
		
		public override object GetValue(Type valueType) {
			if (typeof(Guid) == valueType) {
				// Replaces _currentValue with the parsed Guid. No later branch matches Guid, so
				// the final line returns it, and later getters see a Guid instead of a string.
				_currentValue = new Guid((string) CurrentValue);
			}
			if (typeof(System.IO.Stream) == valueType) {
				if (string.CompareOrdinal((string)CurrentValue, "null") == 0) {
					return null;
				}
				var data = Convert.FromBase64String((string)CurrentValue);
				return new MemoryStream(data);
			}
			if (typeof(Common.LocalizableString) == valueType) {
				return _localizableStringConverter.ConvertFromString((string) CurrentValue);
			}
			if (valueType.IsEnum) {
				return Enum.ToObject(valueType, CurrentValue);
			}
			if (typeof(string) == valueType) {
				return !string.Equals((string)CurrentValue, "null") ? CurrentValue : null;
			}
			if (valueType == typeof(int)) {
				return Convert.ToInt32(CurrentValue);
			}
			if (valueType == typeof(long)) {
				return Convert.ToInt64(CurrentValue);
			}
			if (valueType == typeof (decimal)) {
				return Convert.ToDecimal(CurrentValue);
			}
			if (valueType == typeof (double)) {
				return Convert.ToDouble(CurrentValue);
			}
			return CurrentValue;
		}

		public override TValue GetValue<TValue>() {
			var valueType = typeof(TValue);
			// Same conversion chain as GetValue(Type), with results boxed through object before
			// the cast to TValue.
			if (typeof(Guid) == valueType) {
				_currentValue = new Guid((string) CurrentValue);
			}
			if (typeof(System.IO.Stream) == valueType) {
				if (string.CompareOrdinal((string)CurrentValue, "null") == 0) {
					return default(TValue);
				}
				var data = Convert.FromBase64String((string)CurrentValue);
				return (TValue)(object)new MemoryStream(data);
			}
			if (typeof(Common.LocalizableString) == valueType) {
				return (TValue)_localizableStringConverter.ConvertFromString((string) CurrentValue);
			}
			if (valueType.IsEnum) {
				return (TValue)Enum.ToObject(valueType, CurrentValue);
			}
			if (valueType == typeof(string)) {
				return (TValue)(string.Equals((string)CurrentValue, "null") ? null : CurrentValue);
			}
			if (valueType == typeof(int)) {
				return (TValue)(object)Convert.ToInt32(CurrentValue);
			}
			if (valueType == typeof(long)) {
				return (TValue)(object)Convert.ToInt64(CurrentValue);
			}
			if (valueType == typeof (decimal)) {
				return (TValue)(object)Convert.ToDecimal(CurrentValue);
			}
			if (valueType == typeof (double)) {
				return (TValue)(object)Convert.ToDouble(CurrentValue);
			}
			return (TValue)CurrentValue;
		}

		public override object GetSerialazebleObjectValue(Type objectType) {
			if (objectType == null) {
				return null;
			} else if (CurrentValue == null) {
				return null;
			} else if (string.CompareOrdinal(CurrentValue.ToString(), "null") == 0) {
				return Activator.CreateInstance(objectType);
			}
			return Json.Json.DeserializeObject(CurrentValue.ToString(), objectType);
		}

		public override TValue GetSerializableObjectValue<TValue>() {
			if (string.CompareOrdinal(CurrentValue.ToString(), "null") == 0) {
				return default(TValue);
			}
			// TypeNameHandling stays None, so only TValue decides the type created.
			JsonSerializerSettings jsonSettings = CreateJsonSerializerSettings();
			return Json.Json.DeserializeObject<TValue>(CurrentValue.ToString(), jsonSettings);
		}

		public override object GetSerializableObjectValue() {
			object result = null;
			// A null value means the property holds an object of the form {TypeFullName, Value}.
			// ReadInto, Read and ReadOut enter it, read both properties in that order, and leave
			// the reader after it.
			if (CurrentValue == null) {
				ReadInto();
				string typeName = string.Empty;
				if (string.Equals(CurrentName, "TypeFullName")) {
					typeName = GetStringValue();
				}
				Read();
				if (string.Equals(CurrentName, "Value")) {
					// Only enums are written in this form (EnumSerializableValueJsonConverter), so no
					// other type named by the data is created.
					Type valueType = Type.GetType(typeName, throwOnError: true);
					if (!valueType.IsEnum) {
						throw new UnsupportedTypeException(typeName);
					}
					result = Json.Json.DeserializeObject(CurrentValue.ToString(), valueType);
				}
				ReadOut();
			} else {
				// With no type given by the caller, the type names that JsonDataWriter writes
				// into the value name the object to create.
				JsonSerializerSettings jsonSettings = CreateJsonSerializerSettings();
				jsonSettings.TypeNameHandling = TypeNameHandling.All;
				result = Json.Json.DeserializeObject(CurrentValue.ToString(), jsonSettings);
			}
			return result;
		}

		#endregion

	}

	#endregion
}

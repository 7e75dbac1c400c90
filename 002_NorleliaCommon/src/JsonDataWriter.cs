/*
 * Writes named values of many types as JSON through a Newtonsoft JsonTextWriter, implementing the
 * DataWriter contract. JsonDataWriterSettings supplies the encoding, indentation, name quoting,
 * whether an enclosing object is opened at construction, and how null strings are written. The
 * inherited settings also decide which values equal to their default are left out. Each WriteValue
 * overload applies that skip rule first, then writes a property name followed by a value, so those
 * calls must come while an object is open. Callers open and end nested objects and arrays in
 * matching pairs, and Close ends the auto-started object and flushes.
 */
namespace Norlelia.Common
{
	using System;
	using System.IO;
	using Norlelia.Common.Json;
	using Newtonsoft.Json;
	using System.Drawing;

	public class JsonDataWriterSettings: DataWriterSettings
	{

		public JsonDataWriterSettings() {
			Encoding = System.Text.Encoding.UTF8;
			Formatting = Formatting.Indented;
			QuoteName = true;
			// When true, the constructor emits the opening brace and Close emits the matching
			// closing brace, so callers can write properties straight away.
			AutoStartObject = true;
		}

		/// <summary>
		/// Read only by the Stream constructor to build its StreamWriter; with a TextWriter, the
		/// caller's writer decides the encoding.
		/// </summary>
		public System.Text.Encoding Encoding { get; set; }
		
		public Formatting Formatting { get; set; }
		
		public bool QuoteName { get; set; }
		
		public bool AutoStartObject { get; set; }

		/// <summary>
		/// True by default: a null string is then written as the quoted text "null" rather than a
		/// JSON null. Only the typed string overload reads this flag.
		/// </summary>
		public bool WriteStringNullAsValue { get; set; } = true;
	}

	#region Class JsonDataWriter

	public class JsonDataWriter : DataWriter
	{
		/// <summary>
		/// All output goes through this single writer, and its WriteState tells Close whether an
		/// object is still open.
		/// </summary>
		private readonly JsonTextWriter _jsonWriter;
		private readonly JsonDataWriterSettings _settings;
		/// <summary>
		/// Used only by the Type-dispatching WriteValue for LocalizableString values.
		/// </summary>
		private readonly LocalizableStringConverter _localizableStringConverter = new LocalizableStringConverter();

		public JsonDataWriter(JsonDataWriterSettings settings, System.IO.TextWriter output) {
			_settings = settings;
			TextWriter textWriter = output;
			// Dates are written in the Microsoft form, a "\/Date(milliseconds)\/" string, rather
			// than ISO 8601.
			_jsonWriter = new JsonTextWriter(textWriter) {
				Formatting = settings.Formatting,
				QuoteName = settings.QuoteName,
				DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
			};
			if (settings.AutoStartObject) {
				_jsonWriter.WriteStartObject();
			}
		}

		public JsonDataWriter(JsonDataWriterSettings settings, System.IO.Stream output)
			: this(settings,new StreamWriter(output, settings.Encoding)) {}
		
		protected JsonWriter JsonWriter {
			get {
				return _jsonWriter;
			}
		}
		
		public JsonDataWriterSettings Settings {
			get {
				return _settings;
			}
		}

		#region Methods: Protected

		/// <summary>
		/// Close runs whether or not disposing is true, so disposing also ends the auto-started
		/// object and flushes.
		/// </summary>
		protected override void Dispose(bool disposing) {
			Close();
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Methods: Public

		public override void Close() {
			if (_jsonWriter != null) {
				// WriteState.Object means an object is the innermost open container. One
				// WriteEndObject ends only that level, so nested objects must be finished by the
				// caller first; if an array is innermost, nothing is ended.
				if (_jsonWriter.WriteState == WriteState.Object) {
					_jsonWriter.WriteEndObject();
				}
				_jsonWriter.Flush();
			}
		}

		public override void WriteStartObject() {
			_jsonWriter.WriteStartObject();
		}

		public override void WriteStartObject(string name) {
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteStartObject();
		}
		
		/// <summary>
		/// WriteEnd closes whichever container is innermost, object or array, and the flush then
		/// pushes the finished text to the output.
		/// </summary>
		public override void WriteFinishObject() {
			_jsonWriter.WriteEnd();
			_jsonWriter.Flush();
		}
		
		/// <summary>
		/// A value that the settings' GetSkipDefValue check rejects is left out entirely, name
		/// included; every typed overload starts with the same step.
		/// </summary>
		public override void WriteValue(string name, string value, string defValue) {
			if (_settings.GetSkipDefValue<string>(value, defValue)) {
				return;
			}
            if(value == null)
            {
                _jsonWriter.WritePropertyName(name);
                if (_settings.WriteStringNullAsValue)
                {
                    _jsonWriter.WriteValue("null");
                }
                else
                {
                    _jsonWriter.WriteNull();
                }
            }
            else
            {
                _jsonWriter.WritePropertyName(name);
                _jsonWriter.WriteValue(value);
            }
		}
		
		public override void WriteValue(string name, Guid value, Guid defValue) {
			if (_settings.GetSkipDefValue<Guid>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			// Written with Guid.ToString(), the 36-character hyphenated form.
			_jsonWriter.WriteValue(value.ToString());
		}
		
		public override void WriteValue(string name, int value, int defValue) {
			if (_settings.GetSkipDefValue<int>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteValue(value);
		}
		
		public override void WriteValue(string name, decimal value, decimal defValue) {
			if (_settings.GetSkipDefValue<decimal>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteValue(value);
		}
		
		public override void WriteValue(string name, double value, double defValue) {
			if (_settings.GetSkipDefValue<double>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteValue(value);
		}
		
		public override void WriteValue(string name, Enum value, Enum defValue) {
			if (_settings.GetSkipDefValue<Enum>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteValue(value);
		}
		
		public override void WriteValue(string name, DateTime value, DateTime defValue) {
			if (_settings.GetSkipDefValue<DateTime>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteValue(value);
		}
		
		public override void WriteValue(string name, bool value, bool defValue) {
			if (_settings.GetSkipDefValue<bool>(value, defValue)) {
				return;
			}
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteValue(value);
		}
		
		public override void WriteValue(string name, Common.LocalizableString value, Common.LocalizableString defValue) {
			if (_settings.GetSkipDefValue<LocalizableString>(value, defValue)) {
				return;
			}
			// A null value always becomes the string "null" here, whatever WriteStringNullAsValue
			// says.
			if (value == null) {
				_jsonWriter.WritePropertyName(name);
				_jsonWriter.WriteValue("null");
			} else {
				_jsonWriter.WritePropertyName(name);
				// LocalizableStringJsonConverter writes the value straight after the property
				// name; a new converter is created on each call.
				var converter = new LocalizableStringJsonConverter();
				converter.WriteJson(_jsonWriter, value, null);
			}
		}
		
		public override void WriteValue(string name, System.IO.Stream value) {
			// With WriteDefValues off, Stream.Null and zero-length streams are skipped. A null
			// reference is still written as the string "null".
			if (!Settings.WriteDefValues) {
				if (value == System.IO.Stream.Null || (value != null && value.Length == 0)) {
					return;
				}
			}
			if (value == null) {
				_jsonWriter.WritePropertyName(name);
				_jsonWriter.WriteValue("null");
			} else {
				// Length bytes are read from the current position and Base64-encoded, so the bytes
				// 01 02 03 become "AQID". Disposing the BinaryReader also closes the passed
				// stream.
				int dataLength = (int)value.Length;
				using (BinaryReader fileReader = new BinaryReader(value)) {
					byte[] fileData = fileReader.ReadBytes(dataLength);
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue(Convert.ToBase64String(fileData));
				}
			}
		}

		/// <summary>
		/// The converter does all the writing, property name included, and receives this writer to
		/// write into.
		/// </summary>
		public override void WriteValue(string name, DataConverter converter, object value, object defValue) {
			if (_settings.GetSkipDefValue<object>(value, defValue)) {
				return;
			}
			converter.WriteValue(this, name, value);
		}
		
		/// <summary>
		/// The JSON form is chosen from the declared valueType, not from value's runtime type.
		/// Values are unboxed with exact casts, so a boxed long passed with typeof(int) raises
		/// InvalidCastException, which is rethrown as InvalidTypeCastException.
		/// </summary>
		public override void WriteValue(string name, Type valueType, object value, object defValue) {
			if (_settings.GetSkipDefValue<object>(value, defValue)) {
				return;
			}
			// The default check runs before these argument checks, so a skipped value with an
			// empty name does not throw.
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			if (valueType == null) {
				throw new ArgumentNullException("valueType");
			}
			try {
				if (valueType == typeof(string)) {
					if (value == null) {
						_jsonWriter.WritePropertyName(name);
						_jsonWriter.WriteValue("null");
					} else {
						_jsonWriter.WritePropertyName(name);
						_jsonWriter.WriteValue((string)value);
					}
					return;
				}
				if (valueType == typeof(Guid)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue(value.ToString());
					return;
				}
				if (valueType == typeof(int)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue((int)value);
					return;
				}
				if (valueType == typeof(long)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue((long)value);
					return;
				}

				// Enums are written as their underlying int. Unboxing to int works only for
				// int-based enums; other enums end in InvalidTypeCastException.
				if (valueType.IsEnum || valueType == typeof(Enum)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue((int)value);
					return;
				}
				if (valueType == typeof(double)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue((double)value);
					return;
				}
				if (valueType == typeof(decimal)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue((decimal)value);
					return;
				}
				if (valueType == typeof(DateTime)) {
					_jsonWriter.WritePropertyName(name);
					// A TimeSpan is placed on today's date using its hours, minutes and seconds.
					// Days and milliseconds are dropped, so 1.02:30:15.500 becomes today at
					// 02:30:15.
					if (value is TimeSpan) {
						TimeSpan time = (TimeSpan)value;
						_jsonWriter.WriteValue(new DateTime(
							DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
							time.Hours, time.Minutes, time.Seconds));
					} else {
						_jsonWriter.WriteValue((DateTime)value);
					}
					return;
				}
				if (valueType == typeof(bool)) {
					_jsonWriter.WritePropertyName(name);
					_jsonWriter.WriteValue((bool)value);
					return;
				}
				if (valueType == typeof(Common.LocalizableString)) {
					if (value == null) {
						_jsonWriter.WritePropertyName(name);
						_jsonWriter.WriteValue("null");
					} else {
						_jsonWriter.WritePropertyName(name);
						// Unlike the LocalizableString overload, this writes the converter's
						// single string form.
						_jsonWriter.WriteValue(_localizableStringConverter.ConvertToString(value));
					}
					return;
				}
				if ((valueType == typeof(System.IO.Stream)) || valueType.IsSubclassOf(typeof(System.IO.Stream))) {
					if (value == null) {
						_jsonWriter.WritePropertyName(name);
						_jsonWriter.WriteValue("null");
					} else {
						// A byte[] is accepted as well and wrapped in a MemoryStream. A real
						// stream is read from its current position and is closed when the reader
						// is disposed.
						byte[] bytes = value as byte[];
						var stream = bytes != null ? new System.IO.MemoryStream(bytes) : (System.IO.Stream)value;
						int dataLength = (int)stream.Length;
						using (BinaryReader fileReader = new BinaryReader(stream)) {
							byte[] fileData = fileReader.ReadBytes(dataLength);
							var data64 = Convert.ToBase64String(fileData);
							_jsonWriter.WritePropertyName(name);
							_jsonWriter.WriteValue(data64);
						}
					}
					return;
				}
				if (valueType == typeof(Color)) {
					_jsonWriter.WritePropertyName(name);
					// A Color is written as its ARGB integer, so Color.Red becomes -65536; any
					// other value must already be a string.
					if (value is Color) {
						_jsonWriter.WriteValue(((Color)value).ToArgb());
					} else {
						_jsonWriter.WriteValue((string)value);
					}
					return;
				}
			} catch (InvalidCastException) {
				throw new InvalidTypeCastException(name, valueType);
			}
			// Reached for any declared type not matched above, such as float or short.
			throw new UnsupportedTypeException(valueType.ToString());
		}
		
		public override void WriteStartCollection(string name) {
			_jsonWriter.WritePropertyName(name);
			_jsonWriter.WriteStartArray();
		}
		
		/// <summary>
		/// Pairs with WriteStartCollection, which writes the name and the opening bracket.
		/// </summary>
		public override void WriteFinishCollection() {
			_jsonWriter.WriteEndArray();
		}
		
		/// <summary>
		/// Writes bare values with no property names, so this belongs between WriteStartCollection
		/// and WriteFinishCollection.
		/// </summary>
		public override void WriteValue(params object[] values) {
			foreach (object value in values) {
				_jsonWriter.WriteValue(value);
			}
		}

		/// <summary>
		/// Uses plain Equals against defValue instead of GetSkipDefValue, and checks the name only
		/// after that test.
		/// </summary>
		public override void WriteSerializableObjectValue(string name, object value, object defValue) {
			if (!_settings.WriteDefValues && Equals(value, defValue)) {
				return;
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			_jsonWriter.WritePropertyName(name);
			if (value == null) {
				_jsonWriter.WriteValue("null");
				return;
			}
			if (value.GetType().IsEnum) {
				var converter = new EnumSerializableValueJsonConverter();
				converter.WriteJson(_jsonWriter, value, null);
			} else {
				// Non-enum values are serialized with "$type" entries using short assembly names.
				// The result is embedded as one JSON string, so the property holds escaped JSON
				// text rather than a nested object.
				var jsonSettings = new JsonSerializerSettings() {
					TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
					TypeNameHandling = TypeNameHandling.All
				};
				_jsonWriter.WriteValue(JsonConvert.SerializeObject(value, Formatting.None, jsonSettings));
			}
		}
		#endregion

	}

	#endregion

}

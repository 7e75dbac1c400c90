/*
 * Wraps a string-keyed dictionary of values and serializes it together with the runtime type of
 * each value. Add and the indexer setter check each value's type through IsTypeSupported, treating
 * null as string, before storing it. Serialize makes two passes: it first gives each distinct
 * value type an index and records every entry, then writes a type table named "l" followed by one
 * object per entry holding the type index under "t" and the value under "v". Deserialize reads in
 * that same order, rebuilding the index-to-type table before reading the entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norlelia.Common {
	public class CompositeObject: IDictionary<string, object>, ISerializableObject, ICompositeObjectValues, ICompositeObject {

		/// <summary>
		/// Backing store for every dictionary member; either created here or taken from the caller
		/// and used as is, so changes made through this object show up in the caller's dictionary.
		/// </summary>
		private readonly IDictionary<string, object> _source;

		public CompositeObject() {
			_source = new Dictionary<string, object>();
		}

		public CompositeObject(IDictionary<string, object> source) {
			_source = source;
		}

		public object this[string key] {
			get {
				return _source[key];
			}
			set {
				// The indexer setter replaces an existing key, and unsupported types are rejected
				// as in Add.
				var type = value?.GetType() ?? typeof(string);
				if (!IsTypeSupported(type)) {
					throw new UnsupportedTypeException(type.AssemblyQualifiedName);
				}
				_source[key] = value;
			}
		}

		public ICollection<string> Keys {
			get { return _source.Keys; }
		}

		public ICollection<object> Values {
			get { return _source.Values; }
		}

		public int Count {
			get { return _source.Count; }
		}

		public bool IsReadOnly {
			get { return _source.IsReadOnly; }
		}

		public static bool IsTypeSupported(Type type) {
			return ObjectListUtilities.IsTypeSupported(type);
		}

		/// <summary>
		/// Получает значение по указанному ключу. Если ключ не найден, возвращает новый экземпляр указанного типа.
		/// </summary>
		/// <param name="key">Ключ.</param>
		/// <param name="valueType">Тип значения.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Ключ найден.</returns>
		public bool TryGetValue(string key, Type valueType, out object value) {
			// A missing key yields a fresh instance of valueType rather than null, e.g.
			// typeof(int) gives 0, while the return value still reports that the key was absent.
			bool hasValue = TryGetValue(key, out value);
			value = hasValue ? value : Activator.CreateInstance(valueType);
			return hasValue;
		}

		/// <summary>
		/// Получает значение по указанному ключу, приведенное к указанному типу.
		/// </summary>
		/// <param name="key">Ключ.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Ключ найден.</returns>
		public bool TryGetValue<TValueType>(string key, out TValueType value) {
			object innerValue;
			// Checks presence first so that a missing key returns false with default(TValueType)
			// instead of going through the conversion helper.
			if (!_source.TryGetValue(key, out innerValue)) {
				value = default(TValueType);
				return false;
			}
			value = DictionaryUtilities.GetValue(_source, key, default(TValueType));
			return true;
		}

		#region Serialization

		public void Serialize(DataWriter dataWriter) {
			var typeMap = new Dictionary<Type, int>();
			// Starts at -1 so the first distinct type gets index 0; e.g. values 1, "x", 2 map int
			// to 0 and string to 1, and the entries record type indexes 0, 1, 0.
			int index = -1;
			var sourceTypes = new List<SerializationTypeInfo>();
			foreach (var keyValuePair in _source) {
				// A null value is recorded as string, the same type Add and the indexer setter
				// assume for null.
				var type = keyValuePair.Value?.GetType() ?? typeof(string);
				int typeIndex;
				if (!typeMap.TryGetValue(type, out typeIndex)) {
					typeIndex = index = index + 1;
					typeMap.Add(type, typeIndex);
				}
				sourceTypes.Add(new SerializationTypeInfo(typeIndex, keyValuePair.Key, keyValuePair.Value, type));
			}
			// The type table is written before any entry because Deserialize needs it to resolve
			// each entry's "t" index.
			dataWriter.WriteStartObject("l");
			foreach (var keyValuePair in typeMap) {
				// Each table member is named by the index and holds the type name, with the ",
				// mscorlib" suffix removed.
				var key = ReflectionUtilities.GetTypeNameWithoutAssemblyDetails(keyValuePair.Key).Replace(", mscorlib", string.Empty);
				dataWriter.WriteValue(keyValuePair.Value.ToString(), key, string.Empty);
			}
			dataWriter.WriteFinishObject();
			foreach (var sourceType in sourceTypes) {
				dataWriter.WriteStartObject(sourceType.Name);
				// "t" must come before "v": Deserialize reads the index, then steps once to reach
				// the value.
				dataWriter.WriteValue("t", sourceType.Index, -1);
				var value = sourceType.Value as ISerializableObject;
				if (value != null) {
					BaseSerializableObjectUtilities.WriteSerializableObjectValue(dataWriter, "v", value);
				} else {
					object currentValue = sourceType.Value;
					// TimeSpan is written as its total milliseconds as a double, which Deserialize
					// turns back with TimeSpan.FromMilliseconds.
					if (currentValue is TimeSpan) {
						var timeSpan = (TimeSpan)currentValue;
						dataWriter.WriteValue("v", typeof(double), timeSpan.TotalMilliseconds, 0d);
					} else
					{
						dataWriter.WriteValue("v", sourceType.Type, sourceType.Value, null);
					}
				}
				dataWriter.WriteFinishObject();
			}
		}

		public void Deserialize(DataReader dataReader) {
			var typeMap = new Dictionary<int, Type>();
			// Enters the "l" table; each member name is parsed as an integer index and its string
			// value resolved to a Type.
			dataReader.ReadInto();
			for (var name = dataReader.CurrentName; name.IsNotNullOrEmpty(); name = dataReader.Read()) {
				var index = int.Parse(name);
				var typeName = dataReader.GetStringValue();
				typeMap.Add(index, Type.GetType(typeName));
			}
			dataReader.ReadOut();
			// Steps past the table to the first entry, whose name is the dictionary key.
			dataReader.Read();
			for (var name = dataReader.CurrentName; name.IsNotNullOrEmpty(); name = dataReader.Read()) {
				dataReader.ReadInto();
				var index = dataReader.GetIntValue();
				dataReader.Read();
				// An index that the table does not contain throws KeyNotFoundException from this
				// lookup.
				var type = typeMap[index];
				if (typeof(ISerializableObject).IsAssignableFrom(type)) {
					var value = BaseSerializableObjectUtilities.ReadSerializableObjectValue(dataReader);
					_source.Add(name, value);
				} else if (type == typeof(TimeSpan)) {
					var value = dataReader.GetDoubleValue();
					_source.Add(name, TimeSpan.FromMilliseconds(value));
				} else {
					_source.Add(name, dataReader.GetValue(type));
				}
				// Leaves the entry object so the loop's Read moves to the next key; the loop ends
				// when the current name is null or empty.
				dataReader.ReadOut();
			}
		}

		#endregion

		System.Collections.Generic.IEnumerator<KeyValuePair<string, object>> System.Collections.Generic.IEnumerable<KeyValuePair<string, object>>.GetEnumerator() {
			return _source.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return _source.GetEnumerator();
		}

		public void Add(KeyValuePair<string, object> item) {
			_source.Add(item);
		}

		public void Clear() {
			_source.Clear();
		}

		public bool Contains(KeyValuePair<string, object> item) {
			return _source.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) {
			_source.CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<string, object> item) {
			return _source.Remove(item);
		}

		public bool ContainsKey(string key) {
			return _source.ContainsKey(key);
		}

		public void Add(string key, object value) {
			var type = value?.GetType() ?? typeof(string);
			if (!IsTypeSupported(type)) {
				throw new UnsupportedTypeException(type.AssemblyQualifiedName);
			}
			_source.Add(key, value);
		}

		public bool Remove(string key) {
			return _source.Remove(key);
		}

		public bool TryGetValue(string key, out object value) {
			return _source.TryGetValue(key, out value);
		}

		/// <summary>
		/// Carries each entry's type index, key, value and type from Serialize's first pass to the
		/// writing of entries after the type table.
		/// </summary>
		private struct SerializationTypeInfo
		{
			public readonly int Index;
			public readonly string Name;
			public readonly object Value;
			public readonly Type Type;
			
			public SerializationTypeInfo(int index, string name, object value, Type type)
			{
				Index = index;
				Name = name;
				Value = value;
				Type = type;
			}
		}
	}
}

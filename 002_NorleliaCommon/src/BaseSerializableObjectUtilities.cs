using System;
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json;

namespace Norlelia.Common
{

	/// <summary>
	/// Утилиты для сериализации базовых типов по умолчанию.
	/// </summary>
	public static class BaseSerializableObjectUtilities {

		#region Fields: Private

		/// <summary>
		/// Shared across threads. A cached entry for a type name is reused for the life of the
		/// process.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Func<ISerializableObject>>
			_instanceFactoryCache = new ConcurrentDictionary<string, Func<ISerializableObject>>();

		#endregion

		#region Methods: Internal

		internal static Func<ISerializableObject> GetInstanceFactory(string typeName) {
			Func<ISerializableObject> instanceFactory;
			// Two threads can both miss and both build a factory. The last write wins, which is
			// harmless because both are built from the same type name.
			if (_instanceFactoryCache.TryGetValue(typeName, out instanceFactory)) {
				return instanceFactory;
			}
			// A type name that Type.GetType cannot resolve goes to the factory builder as null.
			// Whatever comes back is cached under that name.
			instanceFactory = ReflectionUtilities.GetInstanceFactory<ISerializableObject>(Type.GetType(typeName));
			_instanceFactoryCache[typeName] = instanceFactory;
			return instanceFactory;
		}

		internal static byte[] Serialize(ISerializableObject serializableObject) {
			// A null object serializes to null, not to an empty array.
			if (serializableObject == null) {
				return null;
			}
			using (var stream = new MemoryStream()) {
				SerializeToJson(serializableObject, stream);
				return stream.ToArray();
			}
		}

		#endregion
		#region Methods: Public

		/// <summary>
		/// Десериализует объект, читая данные из <paramref name="source"/>.
		/// </summary>
		/// <param name="source">Читающий данные из потока.</param>
		/// <returns>Десериализованный объект.</returns>
		public static ISerializableObject ReadSerializableObjectValue(this DataReader source) {
			// The expected layout is { "t": typeName, "v": { ...object data... } }. Entering the
			// outer object puts the reader on the "t" value.
			source.ReadInto();
			ISerializableObject result = GetInstanceFactory(source.GetStringValue()).Invoke();
			// Moves from the type name to "v", then enters it so that Deserialize reads only the
			// inner object.
			source.Read();
			source.ReadInto();
			result.Deserialize(source);
			// Two ReadOut calls, one leaving "v" and one leaving the outer object, so the reader
			// ends after the whole value.
			source.ReadOut();
			source.ReadOut();
			return result;
		}
		/// <summary>
		///	Serializes the value into specified <paramref name="stream"/>.
		/// </summary>
		/// <param name="source">Serializable object.</param>
		/// <param name="stream">Stream that should contain serialized value. Stream should be seekable and writable.</param>
		public static void SerializeToJson(this ISerializableObject source, Stream stream) {
			// AutoStartObject wraps the output in a root object, and the value is written under
			// the key "v".
			var jsonWriterSettings = new JsonDataWriterSettings();
			jsonWriterSettings.Formatting = Formatting.None;
			jsonWriterSettings.AutoStartObject = true;
			using (var jsonDataWriter = new JsonDataWriter(jsonWriterSettings, stream)) {
				jsonDataWriter.WriteSerializableObjectValue("v", source);
			}
		}

		public static ISerializableObject DeserializeFromJson(Stream stream) {
			ValidateUtilities.CheckArgumentNull(stream, "stream");
			using (var jsonDataReader = new JsonDataReader(stream)) {
				// The first Read moves onto the root "v" entry before the typed value is read.
				jsonDataReader.Read();
				var result = jsonDataReader.ReadSerializableObjectValue();
				return result;
			}
		}

		/// <summary>
		///	Десериализует объект из <see cref="byte"/>.
		/// </summary>
		/// <param name="bytes">Сериализованные данные. Сборка, в которой находится тип десериализуемого объекта, должна быть загружена в текущий AppDomain.</param>
		/// <returns>Экземпляр типа, реализующего интерфейс <see cref="ISerializableObject"/></returns>
		/// <exception cref="ArgumentException">
		/// Argument type is not a byte array.
		/// </exception>
		public static ISerializableObject DeserializeFromJsonBytes(object bytes) {
			ValidateUtilities.CheckArgumentNull(bytes, "bytes");
			// Only a byte[] is accepted, so any other object type throws ArgumentException.
			var serializedValues = bytes as byte[];
			if (serializedValues == null) {
				throw new ArgumentException("Argument type is not a byte array.", "bytes");
			}
			using (var stream = new MemoryStream(serializedValues)) {
				return DeserializeFromJson(stream);
			}
		}

		/// <summary>
		///	Write named value of type <paramref name="value"/> to json data writer.
		/// </summary>
		/// <param name="source"><see cref="DataWriter"/>.</param>
		/// <param name="name">Value name.</param>
		/// <param name="value">Value instance.</param>
		/// <exception cref="UnsupportedTypeException">For <paramref name="value"/> type <see cref="ISerializableObject"/> is not registered.</exception>
		public static void WriteSerializableObjectValue(this DataWriter source, string name, ISerializableObject value) {
			// The type name is written without assembly details, so deserialization resolves it
			// with Type.GetType. The declaring assembly must be loadable by that name.
			ValidateUtilities.CheckArgumentNull(value, "value");
			Type type = value.GetType();
			var fullTypeName = ReflectionUtilities.GetTypeNameWithoutAssemblyDetails(type);
			// Checked before any output is written, so an unsupported type fails without leaving a
			// half-written object.
			if (GetInstanceFactory(fullTypeName) == null) {
				throw new UnsupportedTypeException(type);
			}
			source.WriteStartObject(name);
			source.WriteValue("t", fullTypeName, null);
			source.WriteStartObject("v");
			value.Serialize(source);
			source.WriteFinishObject();
			source.WriteFinishObject();
		}

		#endregion

		#region Obsolete

		/// <summary>
		///	Deserializes an object from its json string representation.
		/// </summary>
		/// <param name="serializedValue">Serialized value. Assembly that contains type of deserializing object should be loaded in to current AppDomain.</param>
		/// <returns>An object instance (which implements <see cref="ISerializableObject"/> interface instance).</returns>
		public static ISerializableObject DeserializeFromJson(string serializedValue) {
			using (Stream stream = serializedValue.ToStream()) {
				return DeserializeFromJson(stream);
			}
		}

		/// <summary>
		/// Serialize instance of <see cref="ISerializableObject"/> to json-string.
		/// </summary>
		/// <param name="value">Serializable instance.</param>
		/// <returns>Json-serialized string.</returns>
		public static string SerializeToJson(ISerializableObject value) {
			using (var stream = new MemoryStream()) {
				SerializeToJson(value, stream);
				// Rewinds so the content is read from the start, not from the end of the written
				// data.
				stream.Seek(0, SeekOrigin.Begin);
				return stream.GetContent();
			}
		}

		#endregion

	}

}

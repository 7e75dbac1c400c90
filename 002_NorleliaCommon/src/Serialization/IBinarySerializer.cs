namespace Norlelia.Common.Serialization
{
	using System;

	/// <summary>
	/// Serializes / Deserializes objects in binary form.
	/// </summary>
	internal interface IBinarySerializer
	{
		/// <summary>
		/// Serializes object into binary form.
		/// </summary>
		/// <param name="type">The serializable object type.</param>
		/// <param name="obj">The serializable object.</param>
		/// <param name="mode">Serialization mode.</param>
		/// <returns>Binary serialized object.</returns>
		byte[] Serialize(Type type, object obj, SerializationModes mode);

		/// <summary>
		/// Serializes object into binary form.
		/// </summary>
		/// <param name="obj">The serializable object.</param>
		/// <returns>Binary serialized object.</returns>
		byte[] SerializeTypeless(object obj);

		/// <summary>
		/// Deserializes object from binary form.
		/// </summary>
		/// <param name="type">The serializable object type.</param>
		/// <param name="data">The deserializable byte sequence.</param>
		/// <param name="mode">Deserialization mode.</param>
		/// <returns>Deserialized object.</returns>
		object Deserialize(Type type, ReadOnlyMemory<byte> data, SerializationModes mode);

		/// <summary>
		/// Deserializes object from binary form.
		/// </summary>
		/// <typeparam name="T">The serializable object type.</typeparam>
		/// <param name="bytes">The deserializable byte sequence.</param>
		T DeserializeTypeless<T>(byte[] bytes);

		/// <summary>
		/// Tries to serialize object from binary form.
		/// </summary>
		/// <param name="obj">The serializable object.</param>
		/// <param name="bytes">Serialized bytes(if succeed).</param>
		/// <returns>Operation status.</returns>
		bool TrySerializeTypeless(object obj, out byte[] bytes);

		/// <summary>
		/// Serialize object into binary form using compression.
		/// </summary>
		/// <typeparam name="T">The serializable object type.</typeparam>
		/// <param name="obj">The serializable object.</param>
		/// <returns>Bytes.</returns>
		byte[] SerializeWithCompression<T>(T obj);

		/// <summary>
		/// Serialize object into binary form using compression.
		/// </summary>
		/// <param name="type">The serializable object type.</param>
		/// <param name="obj">The serializable object.</param>
		/// <returns>Bytes.</returns>
		byte[] SerializeWithCompression(Type type, object obj);

		/// <summary>
		/// Deserialize object from binary form using compression.
		/// </summary>
		/// <param name="data">The serialiazed object.</param>
		/// <typeparam name="T">Type of serialized object.</typeparam>
		/// <returns>Serialized object.</returns>
		T DeserializeWithCompression<T>(ReadOnlyMemory<byte> data);

		/// <summary>
		/// Deserialize object from binary form using compression.
		/// </summary>
		/// <param name="type">The type of deserialized object.</param>
		/// <param name="data">The serialiazed object.</param>
		/// <returns>Serialized object.</returns>
		object DeserializeWithCompression(Type type, ReadOnlyMemory<byte> data);
	}
}

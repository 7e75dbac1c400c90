namespace Norlelia.Common
{

	#region Interface: ISerializableObject

	/// <summary>
	/// An object that writes itself to a <see cref="DataWriter"/> and reads itself back from a
	/// <see cref="DataReader"/>.
	/// </summary>
	public interface ISerializableObject
	{

		/// <summary>
		/// Writes the object's data to <paramref name="dataWriter"/>.
		/// </summary>
		void Serialize(DataWriter dataWriter);

		/// <summary>
		/// Reads the object's data from <paramref name="dataReader"/>.
		/// </summary>
		void Deserialize(DataReader dataReader);

	}

	#endregion

}

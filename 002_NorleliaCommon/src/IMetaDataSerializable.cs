namespace Norlelia.Common
{

	#region Interface: IMetaDataSerializable

	/// <summary>
	/// An object that writes its metadata to a <see cref="DataWriter"/> and reads it back from a
	/// <see cref="DataReader"/>.
	/// </summary>
	public interface IMetaDataSerializable
	{

		/// <summary>
		/// Reads the metadata from <paramref name="reader"/>.
		/// </summary>
		void ReadMetaData(DataReader reader);

		/// <summary>
		/// Writes the metadata to <paramref name="writer"/>.
		/// </summary>
		void WriteMetaData(DataWriter writer);

	}

	#endregion

}

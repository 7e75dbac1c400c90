namespace Norlelia.Common.Data
{

	#region Interface: IDataWriter

	/// <summary>
	/// Writes named values of structured data (objects, collections).
	/// </summary>
	public interface IDataWriter
	{

		/// <summary>
		/// Starts a nested object named <paramref name="name"/>.
		/// </summary>
		void WriteStartObject(string name);

		/// <summary>
		/// Finishes the current object.
		/// </summary>
		void WriteFinishObject();

		/// <summary>
		/// Writes the string <paramref name="value"/> unless it equals <paramref name="defValue"/>.
		/// </summary>
		void WriteValue(string name, string value, string defValue);

		/// <summary>
		/// Finishes the output.
		/// </summary>
		void Close();

	}

	#endregion

}

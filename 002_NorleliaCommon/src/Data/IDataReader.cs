namespace Norlelia.Common.Data
{

	#region Interface: IDataReader

	/// <summary>
	/// Reads named values of structured data (objects, collections) forward only.
	/// </summary>
	public interface IDataReader
	{

		/// <summary>
		/// Name of the current value.
		/// </summary>
		string CurrentName { get; }

		/// <summary>
		/// The current value.
		/// </summary>
		object CurrentValue { get; }

		/// <summary>
		/// Moves to the next value of the current object and returns its name.
		/// </summary>
		string Read();

		/// <summary>
		/// Moves into the current object and returns the name of its first value.
		/// </summary>
		string ReadInto();

		/// <summary>
		/// Moves out of the current object.
		/// </summary>
		string ReadOut();

	}

	#endregion

}

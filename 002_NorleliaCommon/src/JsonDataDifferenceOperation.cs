namespace Norlelia.Common
{

	#region Enum: JsonDataDifferenceOperation

	/// <summary>
	/// What a difference item does to JSON metadata.
	/// </summary>
	public enum JsonDataDifferenceOperation
	{
		/// <summary>Sets the value of a property.</summary>
		Change = 0,
		/// <summary>Adds a property or array items.</summary>
		Add = 1,
		/// <summary>Removes a property or an array item.</summary>
		Remove = 2,
		/// <summary>Puts array items in a new order.</summary>
		Reorder = 3
	}

	#endregion

}

namespace Norlelia.UI.WebControls
{
	#region Enum: DictionaryJsonConverterType

	/// <summary>
	/// How the values of a dictionary are written to JSON.
	/// </summary>
	public enum DictionaryJsonConverterType
	{
		/// <summary>Values are written as JSON values.</summary>
		Object,

		/// <summary>Values are written as strings.</summary>
		String
	}

	#endregion
}

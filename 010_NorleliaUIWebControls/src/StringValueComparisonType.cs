namespace Norlelia.UI.WebControls
{
	#region Enum: StringValueComparisonType

	/// <summary>
	/// How a typed string is compared with lookup values.
	/// </summary>
	public enum StringValueComparisonType
	{
		StartWith
	}

	#endregion
}

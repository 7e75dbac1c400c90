namespace Norlelia.UI.WebControls
{
	#region Enum: SymbolPositions

	/// <summary>
	/// Position of the currency symbol relative to the amount.
	/// </summary>
	public enum SymbolPositions
	{
		Left,
		Right
	}

	#endregion
}

namespace Norlelia.UI.WebControls
{
	#region Enum: ItemMovePosition

	/// <summary>
	/// Where an item is moved relative to the target item.
	/// </summary>
	public enum ItemMovePosition
	{
		Above,
		Below,
		Append
	}

	#endregion
}

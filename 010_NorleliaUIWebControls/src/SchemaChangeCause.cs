namespace Norlelia.UI.WebControls
{
	#region Enum: SchemaChangeCause

	/// <summary>
	/// Cause of a change of a schema in the designer.
	/// </summary>
	public enum SchemaChangeCause
	{
		PropertyChanged,
		EventChanged,
		ItemsAdd,
		ItemsRemove,
		ItemsMove
	}

	#endregion
}

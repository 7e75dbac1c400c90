namespace Norlelia.UI.WebControls
{
	#region Enum: ObjectInspectorSortingType

	/// <summary>
	/// How the object inspector sorts properties.
	/// </summary>
	public enum ObjectInspectorSortingType
	{
		Position
	}

	#endregion
}

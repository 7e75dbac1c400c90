namespace Norlelia.UI.WebControls
{
	#region Enum: ObjectInspectorViewButtonsMode

	/// <summary>
	/// Which view buttons the object inspector shows.
	/// </summary>
	public enum ObjectInspectorViewButtonsMode
	{
		None,
		Object
	}

	#endregion
}

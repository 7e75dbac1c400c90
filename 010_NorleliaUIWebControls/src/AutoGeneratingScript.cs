namespace Norlelia.UI.WebControls
{
	#region Enum: AutoGeneratingScript

	/// <summary>
	/// How the client script for a changed property is generated during an ajax request.
	/// </summary>
	public enum AutoGeneratingScript
	{
		Simple,
		WithSet
	}

	#endregion
}

namespace Norlelia.UI.WebControls.Controls
{
	#region Delegate: BeforeCustomFilterEditEventHandler

	/// <summary>
	/// Handles the event raised before a custom filter of a filter edit is edited.
	/// </summary>
	public delegate void BeforeCustomFilterEditEventHandler(object sender, BeforeCustomFilterEditEventArgs e);

	#endregion
}

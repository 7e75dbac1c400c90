namespace Norlelia.UI.WebControls.Controls
{
	#region Delegate: AfterCustomFilterEditEventHandler

	/// <summary>
	/// Handles the event raised after a custom filter of a filter edit is edited.
	/// </summary>
	public delegate void AfterCustomFilterEditEventHandler(object sender, AfterCustomFilterEditEventArgs e);

	#endregion
}

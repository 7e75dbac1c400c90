namespace Norlelia.UI.WebControls.Controls
{
	#region Delegate: LookupEditEventHandler

	/// <summary>
	/// Handles an event of a lookup edit that prepares the filter of its lookup.
	/// </summary>
	public delegate void LookupEditEventHandler(object sender, LookupEditEventArgs e);

	#endregion
}

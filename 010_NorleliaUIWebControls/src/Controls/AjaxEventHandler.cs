namespace Norlelia.UI.WebControls.Controls
{
	#region Delegate: AjaxEventHandler

	/// <summary>
	/// Handles a server-side AJAX event of a component.
	/// </summary>
	/// <param name="sender">The control that owns the event.</param>
	/// <param name="e">Event data: the parameters the client sent.</param>
	public delegate void AjaxEventHandler(object sender, AjaxEventArgs e);

	#endregion
}

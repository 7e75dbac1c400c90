namespace Norlelia.UI.WebControls.Controls
{
	#region Delegate: ComboBoxEditEventHandler

	/// <summary>
	/// Handles an event of a combo box.
	/// </summary>
	public delegate void ComboBoxEditEventHandler(object sender, ComboBoxEditEventArgs e);

	#endregion
}

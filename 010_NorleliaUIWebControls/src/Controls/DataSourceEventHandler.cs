namespace Norlelia.UI.WebControls.Controls
{
	#region Delegate: DataSourceEventHandler

	/// <summary>
	/// Handles an event of a data source.
	/// </summary>
	/// <param name="sender">The data source.</param>
	/// <param name="e">Event data; setting Cancel stops the operation.</param>
	public delegate void DataSourceEventHandler(object sender, DataSourceEventArgs e);

	#endregion
}

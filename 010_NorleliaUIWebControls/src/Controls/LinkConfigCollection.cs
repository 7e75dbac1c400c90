namespace Norlelia.UI.WebControls.Controls
{
	#region Class: LinkConfigCollection

	/// <summary>
	/// The links of a label or a message panel.
	/// </summary>
	public class LinkConfigCollection : StateManagedCollection<LinkConfig>
	{
	}

	#endregion
}

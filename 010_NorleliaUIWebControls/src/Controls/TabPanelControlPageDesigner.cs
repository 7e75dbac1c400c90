namespace Norlelia.UI.WebControls.Controls
{
	#region Class: TabPanelControlPageDesigner

	/// <summary>
	/// Page designer of the tabs of a tab panel.
	/// </summary>
	public class TabPanelControlPageDesigner : PageSchemaSimpleControlDesigner
	{
	}

	#endregion
}

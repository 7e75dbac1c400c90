namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DataSourceStructureColumnDesigner

	/// <summary>
	/// Page designer of a column of a data source structure: a column exists only inside its
	/// structure.
	/// </summary>
	public class DataSourceStructureColumnDesigner : PageSchemaParentDependedControlDesigner
	{
	}

	#endregion
}

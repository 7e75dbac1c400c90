namespace Norlelia.UI.WebControls.Designers
{
	#region Class: DataSourceStructureDesigner

	/// <summary>
	/// Page designer of a data source structure: a structure exists only inside its data source.
	/// </summary>
	public class DataSourceStructureDesigner : PageSchemaParentDependedControlDesigner
	{
	}

	#endregion
}

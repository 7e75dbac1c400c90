namespace Norlelia.UI.WebControls
{
	#region Enum: PageSchemaDesignerNodeType

	/// <summary>
	/// Kind of a node in the structure tree of the page schema designer.
	/// </summary>
	public enum PageSchemaDesignerNodeType
	{
		PageSchema,
		PageControl,
		InnerProperty,
		InnerPropertyItem,
		PageSchemaParametersGroup,
		PageSchemaParameter
	}

	#endregion
}

namespace Norlelia.UI.WebControls
{
	#region Enum: PageSchemaControlTypeDependenceType

	/// <summary>
	/// Kind of dependence between two page control types.
	/// </summary>
	public enum PageSchemaControlTypeDependenceType
	{
		ManyToMany
	}

	#endregion
}

namespace Norlelia.UI.WebControls.Controls
{
	#region Enum: DataSourceFilterExpressionType

	/// <summary>
	/// Kind of an expression of a data source filter.
	/// </summary>
	public enum DataSourceFilterExpressionType
	{
		None,
		SchemaColumn,
		Parameter,
		Macros,
		Function,
		Aggregation,
		Exists,
		Custom
	}

	#endregion
}

namespace Norlelia.Core.Entities
{
	#region Enum: LogicalOperationStrict

	/// <summary>
	/// Logical operation that joins the filters of a filter group.
	/// </summary>
	public enum LogicalOperationStrict
	{
		And,
		Or
	}

	#endregion

}

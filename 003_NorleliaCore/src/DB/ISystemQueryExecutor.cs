namespace Norlelia.Core.DB
{
	#region Interface: ISystemQueryExecutor

	/// <summary>
	/// Query executor that runs queries on the system user's connection.
	/// </summary>
	internal interface ISystemQueryExecutor : IQueryExecutor
	{
	}

	#endregion
}

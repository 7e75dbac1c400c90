namespace Norlelia.Common
{
	#region Enum: DBEngineType

	/// <summary>
	/// Тип сервера базы данных, для которого написан SQL-сценарий.
	/// </summary>
	public enum DBEngineType
	{
		MSSql,
		Oracle,
		PostgreSql
	}

	#endregion
}

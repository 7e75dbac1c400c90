namespace Norlelia.Common
{
	#region Enum: QueryKind

	/// <summary>
	/// Вид запроса; для каждого вида пользовательское подключение держит свой исполнитель запросов.
	/// </summary>
	public enum QueryKind
	{
		Default,
		General,
		DynamicMethods
	}

	#endregion
}

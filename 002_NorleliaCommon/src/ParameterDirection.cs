namespace Norlelia.Common
{
	#region Enum: ParameterDirection

	/// <summary>
	/// Направление параметра запроса или метода схемы.
	/// </summary>
	public enum ParameterDirection
	{
		Input,
		Output,
		InputOutput,
		/// <summary>
		/// Локальная переменная пакета запросов (объявляется, но не передается извне).
		/// </summary>
		Variable
	}

	#endregion
}

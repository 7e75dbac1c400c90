namespace Norlelia.Core.DB
{
	#region Enum: LogicalOperation

	/// <summary>
	/// Логическая операция, которой условие запроса соединяется с предыдущим условием блока.
	/// </summary>
	public enum LogicalOperation
	{
		/// <summary>
		/// Условие не соединяется с предыдущим (первое условие блока).
		/// </summary>
		None,
		And,
		Or
	}

	#endregion
}

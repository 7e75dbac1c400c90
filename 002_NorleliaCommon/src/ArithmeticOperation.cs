namespace Norlelia.Common
{
	#region Enum: ArithmeticOperation

	/// <summary>
	/// Арифметическая операция выражения запроса.
	/// </summary>
	public enum ArithmeticOperation
	{
		Addition,
		Subtraction,
		Multiplication,
		Division
	}

	#endregion
}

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
		Division,
		// The names that QueryColumnExpression uses, for the same operations.
		Add = Addition,
		Subtract = Subtraction,
		Multiply = Multiplication,
		Divide = Division
	}

	#endregion
}

namespace Norlelia.Core.DB
{
	#region Enum: BitwiseOperation

	/// <summary>
	/// Побитовая операция над целочисленными значениями.
	/// </summary>
	public enum BitwiseOperation
	{
		And,
		Or
	}

	#endregion
}

namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaEditShapeBorderStrokeType

	/// <summary>
	/// Dash styles for border.
	/// </summary>
	public enum ProcessSchemaEditShapeBorderStrokeType
	{

		/// <summary>
		/// Solid style.
		/// </summary>
		Solid,

		/// <summary>
		/// Dot style.
		/// </summary>
		Dotted,

		/// <summary>
		/// Frequent dotted style.
		/// </summary>
		FrequentDotted,

		/// <summary>
		/// Dashed style.
		/// </summary>
		Dashed
	}

	#endregion
}

namespace Norlelia.Core.Process
{

	#region Enum: ProcessEditItemAlignment

	/// <summary>
	/// Represents process element alignment.
	/// </summary>
	public enum ProcessSchemaEditItemAlignment
	{

		/// <summary>
		/// Process element has not alignment.
		/// </summary>
		None,

		/// <summary>
		/// Top process element alignment.
		/// </summary>
		Top,

		/// <summary>
		/// Right process element alignment.
		/// </summary>
		Right,

		/// <summary>
		/// Bottom process element alignment.
		/// </summary>
		Bottom,

		/// <summary>
		/// Left process element alignment.
		/// </summary>
		Left
	}

	#endregion
}

namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaAssociationDirection

	/// <summary>
	/// Directoin type of the association process process element.
	/// </summary>
	public enum ProcessSchemaAssociationDirection
	{

		/// <summary>
		/// Association process process element without direction.
		/// </summary>
		None,

		/// <summary>
		/// Association process process element with one direction.
		/// </summary>
		One,

		/// <summary>
		/// Association process process element with two directions.
		/// </summary>
		Both
	}

	#endregion
}

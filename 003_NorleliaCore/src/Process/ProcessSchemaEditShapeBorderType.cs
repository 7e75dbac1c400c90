namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaEditShapeBorderType

	/// <summary>
	/// Represents types of border.
	/// </summary>
	public enum ProcessSchemaEditShapeBorderType
	{

		/// <summary>
		/// Thin border.
		/// </summary>
		Thin,

		/// <summary>
		/// Thick border.
		/// </summary>
		Thick,

		/// <summary>
		/// Double border.
		/// </summary>
		DoubleBorder
	}

	#endregion

}

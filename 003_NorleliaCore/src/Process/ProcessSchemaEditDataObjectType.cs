namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaEditDataObjectType

	/// <summary>
	/// Represents process element object type.
	/// </summary>
	public enum ProcessSchemaEditDataObjectType
	{
		/// <summary>
		/// Object has object type.
		/// </summary>
		ObjectType,

		/// <summary>
		/// Object is input.
		/// </summary>
		Input,

		/// <summary>
		/// Object is output.
		/// </summary>
		Output,

		/// <summary>
		/// Object is collection.
		/// </summary>
		ObjectCollection
	}

	#endregion
}

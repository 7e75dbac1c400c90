namespace Norlelia.Core.BusinessModel
{
	using System;

	#region Class: EntitySchemaProcessData

	/// <summary>
	/// Data of the entity schema that a process parameter of the entity collection type keeps as its constant
	/// value: the virtual schema made for the parameter from its reference schema.
	/// </summary>
	public class EntitySchemaProcessData
	{

		#region Properties: Public

		/// <summary>
		/// Unique identifier of the virtual schema.
		/// </summary>
		public Guid UId { get; set; }

		/// <summary>
		/// Name of the virtual schema.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Unique identifier of the schema that the virtual schema is made from.
		/// </summary>
		public Guid ReferenceSchemaUId { get; set; }

		#endregion

	}

	#endregion
}

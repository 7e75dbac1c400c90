namespace Norlelia.Core.Entities
{
	using System;

	#region Class: EntityAfterEventArgs

	/// <summary>
	/// Data of the events raised after an entity was saved, inserted, updated or deleted.
	/// </summary>
	public class EntityAfterEventArgs : EventArgs
	{

		#region Constructors: Public

		public EntityAfterEventArgs(EntityColumnValueCollection modifiedColumnValues) {
			ModifiedColumnValues = modifiedColumnValues ?? new EntityColumnValueCollection();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Column values written by the operation, with their old values.
		/// </summary>
		public EntityColumnValueCollection ModifiedColumnValues { get; }

		/// <summary>
		/// Primary column value of the entity.
		/// </summary>
		public Guid KeyValue { get; set; }

		#endregion

	}

	#endregion

}

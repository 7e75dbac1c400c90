namespace Norlelia.Core.Entities
{
	using System;
	using System.ComponentModel;

	#region Class: EntityBeforeEventArgs

	/// <summary>
	/// Data of the events raised before an entity is saved, inserted, updated or deleted. Setting
	/// <see cref="CancelEventArgs.Cancel"/> stops the operation.
	/// </summary>
	public class EntityBeforeEventArgs : CancelEventArgs
	{

		#region Properties: Public

		/// <summary>
		/// Primary column value of the entity.
		/// </summary>
		public Guid KeyValue { get; set; }

		/// <summary>
		/// Whether the operation is a save of a new entity.
		/// </summary>
		public bool IsNew { get; set; }

		#endregion

	}

	#endregion

}

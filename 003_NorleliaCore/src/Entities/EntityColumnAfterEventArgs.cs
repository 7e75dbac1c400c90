namespace Norlelia.Core.Entities
{
	using System;

	#region Class: EntityColumnAfterEventArgs

	/// <summary>
	/// Data of the event raised after a column value of an entity has changed.
	/// </summary>
	public class EntityColumnAfterEventArgs : EventArgs
	{

		#region Constructors: Public

		public EntityColumnAfterEventArgs(string columnValueName, object oldValue, object newValue) {
			ColumnValueName = columnValueName;
			OldValue = oldValue;
			NewValue = newValue;
		}

		#endregion

		#region Properties: Public

		public string ColumnValueName { get; }

		public object OldValue { get; }

		public object NewValue { get; }

		#endregion

	}

	#endregion

}

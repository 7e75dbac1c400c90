namespace Norlelia.Core.Entities
{
	using System.ComponentModel;

	#region Class: EntitySchemaQueryPropertyBeforeChangedEventArgs

	/// <summary>
	/// Data of the event raised before a query property changes; the change can be cancelled.
	/// </summary>
	public class EntitySchemaQueryPropertyBeforeChangedEventArgs<T> : CancelEventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryPropertyBeforeChangedEventArgs(T oldValue, T newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		#endregion

		#region Properties: Public

		public T OldValue { get; }

		public T NewValue { get; }

		#endregion

	}

	#endregion

}

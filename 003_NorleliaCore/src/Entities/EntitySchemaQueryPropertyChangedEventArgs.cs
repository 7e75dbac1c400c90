namespace Norlelia.Core.Entities
{
	using System;

	#region Class: EntitySchemaQueryPropertyChangedEventArgs

	/// <summary>
	/// Data of the event raised after a query property has changed.
	/// </summary>
	public class EntitySchemaQueryPropertyChangedEventArgs<T> : EventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryPropertyChangedEventArgs(T oldValue, T newValue) {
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

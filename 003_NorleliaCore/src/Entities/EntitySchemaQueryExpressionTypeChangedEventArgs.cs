namespace Norlelia.Core.Entities
{
	#region Class: EntitySchemaQueryExpressionTypeChangedEventArgs

	/// <summary>
	/// Data of the event raised after the type of a query expression has changed.
	/// </summary>
	public class EntitySchemaQueryExpressionTypeChangedEventArgs
			: EntitySchemaQueryPropertyChangedEventArgs<EntitySchemaQueryExpressionType>
	{

		#region Constructors: Public

		public EntitySchemaQueryExpressionTypeChangedEventArgs(EntitySchemaQueryExpressionType oldValue,
				EntitySchemaQueryExpressionType newValue) : base(oldValue, newValue) {
		}

		#endregion

	}

	#endregion

}

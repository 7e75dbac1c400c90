namespace Norlelia.Core.Entities
{
	#region Class: EntitySchemaQueryExpressionTypeBeforeChangedEventArgs

	/// <summary>
	/// Data of the event raised before the type of a query expression changes.
	/// </summary>
	public class EntitySchemaQueryExpressionTypeBeforeChangedEventArgs
			: EntitySchemaQueryPropertyBeforeChangedEventArgs<EntitySchemaQueryExpressionType>
	{

		#region Constructors: Public

		public EntitySchemaQueryExpressionTypeBeforeChangedEventArgs(EntitySchemaQueryExpressionType oldValue,
				EntitySchemaQueryExpressionType newValue) : base(oldValue, newValue) {
		}

		#endregion

	}

	#endregion

}

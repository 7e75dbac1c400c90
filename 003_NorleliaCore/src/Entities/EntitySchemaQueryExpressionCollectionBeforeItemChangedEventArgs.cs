namespace Norlelia.Core.Entities
{
	#region Class: EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs

	/// <summary>
	/// Data of the event raised before an expression of a collection is replaced.
	/// </summary>
	public class EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs
			: EntitySchemaQueryExpressionCollectionBeforeEventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs(int index,
				EntitySchemaQueryExpression item, EntitySchemaQueryExpression oldItem) : base(index, item) {
			OldItem = oldItem;
		}

		#endregion

		#region Properties: Public

		public EntitySchemaQueryExpression OldItem { get; }

		#endregion

	}

	#endregion

}

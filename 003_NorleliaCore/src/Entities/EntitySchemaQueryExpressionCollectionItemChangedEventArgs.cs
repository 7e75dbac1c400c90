namespace Norlelia.Core.Entities
{
	#region Class: EntitySchemaQueryExpressionCollectionItemChangedEventArgs

	/// <summary>
	/// Data of the event raised after an expression of a collection was replaced.
	/// </summary>
	public class EntitySchemaQueryExpressionCollectionItemChangedEventArgs : EntitySchemaQueryExpressionCollectionEventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryExpressionCollectionItemChangedEventArgs(int index, EntitySchemaQueryExpression item,
				EntitySchemaQueryExpression oldItem) : base(index, item) {
			OldItem = oldItem;
		}

		#endregion

		#region Properties: Public

		public EntitySchemaQueryExpression OldItem { get; }

		#endregion

	}

	#endregion

}

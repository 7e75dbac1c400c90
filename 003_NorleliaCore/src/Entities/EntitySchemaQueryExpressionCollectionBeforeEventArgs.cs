namespace Norlelia.Core.Entities
{
	using System.ComponentModel;

	#region Class: EntitySchemaQueryExpressionCollectionBeforeEventArgs

	/// <summary>
	/// Data of the event raised before an expression is added to or removed from a collection.
	/// </summary>
	public class EntitySchemaQueryExpressionCollectionBeforeEventArgs : CancelEventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryExpressionCollectionBeforeEventArgs(int index, EntitySchemaQueryExpression item) {
			Index = index;
			Item = item;
		}

		#endregion

		#region Properties: Public

		public int Index { get; }

		public EntitySchemaQueryExpression Item { get; }

		#endregion

	}

	#endregion

}

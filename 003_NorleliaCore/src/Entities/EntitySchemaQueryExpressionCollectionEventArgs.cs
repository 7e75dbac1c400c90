namespace Norlelia.Core.Entities
{
	using System;

	#region Class: EntitySchemaQueryExpressionCollectionEventArgs

	/// <summary>
	/// Data of the event raised after an expression was added to or removed from a collection.
	/// </summary>
	public class EntitySchemaQueryExpressionCollectionEventArgs : EventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryExpressionCollectionEventArgs(int index, EntitySchemaQueryExpression item) {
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

namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaFactoryMetaItemCollection

	/// <summary>
	/// Collection of process schema elements: an added element joins the schema of the collection.
	/// </summary>
	public class ProcessSchemaFactoryMetaItemCollection<T> : BaseProcessSchemaFactoryMetaItemCollection<T>
			where T : BaseProcessSchemaItem, new()
	{

		#region Methods: Protected

		protected override void InsertItem(int index, T item) {
			if (ParentMetaSchema != null && item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			base.InsertItem(index, item);
		}

		#endregion

	}

	#endregion

}

/*
 * Collection of using entries whose copy constructor shares the source's parent schema and adds a
 * copy of each item. GetMetaItems appends every item to a caller-supplied collection.
 */
namespace Norlelia.Core
{
	using System.Collections.Generic;

	public class SchemaUsingCollection : FactoryMetaItemCollection<SchemaUsing>
	{
		public SchemaUsingCollection() {}

		public SchemaUsingCollection(SchemaUsingCollection source) {
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (var schemaUsing in source) {
				Add(new SchemaUsing(schemaUsing));
			}
		}

		#region Methods: Internal

		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (var schemaUsing in this) {
				metaItems.Add(schemaUsing);
			}
		}

		#endregion
	}
}

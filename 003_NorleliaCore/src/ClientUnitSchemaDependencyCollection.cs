/*
 * Keeps the dependencies of one schema under unique names and ties each item to the collection's
 * parent meta schema. Copying builds new dependency objects for every item. Insertion records
 * ownership and creation identifiers, and removal detaches the item from the parent.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;

	[MetaType("{42FFC39E-36AB-467A-B0A6-520E22D9261E}")]
	public class ClientUnitSchemaDependencyCollection : UniqueNameMetaItemCollection<ClientUnitSchemaDependency>,
			System.ICloneable
	{
		#region Constructors: Public

		public ClientUnitSchemaDependencyCollection()
		{
		}

		public ClientUnitSchemaDependencyCollection(ClientUnitSchemaDependencyCollection source)
		{
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ClientUnitSchemaDependency item in source) {
				Add(new ClientUnitSchemaDependency(item));
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, ClientUnitSchemaDependency item)
		{
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			if (item.CreatedInSchemaUId.IsEmpty()) {
				// An item with no creation schema is marked as created and modified in the parent
				// schema. This reads ParentMetaSchema.UId, so the parent must be set before such
				// items are inserted.
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			ClientUnitSchemaDependency item = this[index];
			base.RemoveItem(index);
			item.ParentMetaSchema = null;
		}

		#endregion

		#region Methods: Public

		public object Clone()
		{
			return new ClientUnitSchemaDependencyCollection(this);
		}

		#endregion
	}
}

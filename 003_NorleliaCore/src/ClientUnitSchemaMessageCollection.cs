namespace Norlelia.Core
{
	using Norlelia.Common;

	/// <summary>
	/// Represents a collection of client units messages.
	/// </summary>
	[MetaType("{F4A9687D-26A5-4882-9F16-3FD7D34B352D}")]
	public class ClientUnitSchemaMessageCollection : UniqueNameMetaItemCollection<ClientUnitSchemaMessage>, System.ICloneable
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientUnitSchemaMessageCollection"/> class.
		/// </summary>
		public ClientUnitSchemaMessageCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientUnitSchemaMessageCollection"/> class.
		/// </summary>
		/// <param name="source">The source of the instance of the <see cref="ClientUnitSchemaMessageCollection"/> class.</param>
		public ClientUnitSchemaMessageCollection(ClientUnitSchemaMessageCollection source)
		{
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ClientUnitSchemaMessage item in source) {
				Add(new ClientUnitSchemaMessage(item));
			}
		}

		/// <summary>
		/// Inserts item by the index. 
		/// </summary>
		protected override void InsertItem(int index, ClientUnitSchemaMessage item)
		{
			// An item that already belongs to a schema keeps it; only detached items take this
			// collection's owner.
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			// Items without an origin are stamped as created and modified in the owning schema, so
			// ParentMetaSchema must be set before any item is added.
			if (item.CreatedInSchemaUId.IsEmpty()) {
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			base.InsertItem(index, item);
		}

		/// <summary>
		/// Removes item from the collection by passed index.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			ClientUnitSchemaMessage item = this[index];
			base.RemoveItem(index);
			// Detached only after removal succeeds, so a failed removal leaves the item bound.
			item.ParentMetaSchema = null;
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		public object Clone()
		{
			return new ClientUnitSchemaMessageCollection(this);
		}

	}
}

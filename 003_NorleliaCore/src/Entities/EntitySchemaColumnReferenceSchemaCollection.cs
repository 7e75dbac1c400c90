/*
 * Holds the schemas a column may reference and keeps each item's ParentCollection pointing at the
 * collection that holds it: InsertItem sets the back reference and RemoveItem clears it.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;

	#region Class: EntitySchemaColumnReferenceSchemaCollection

	/// <summary>
	/// Schemas that a column may reference, in the order given.
	/// </summary>
	public class EntitySchemaColumnReferenceSchemaCollection : FactoryMetaItemCollection<EntitySchemaColumnReferenceSchema>
	{

		#region Constructors: Public

		public EntitySchemaColumnReferenceSchemaCollection() {
		}

		/// <summary>
		/// Each identifier is wrapped in a new item in the given order; duplicate identifiers are
		/// kept as separate items.
		/// </summary>
		public EntitySchemaColumnReferenceSchemaCollection(IEnumerable<Guid> referenceSchemaUIds) {
			foreach (Guid uid in referenceSchemaUIds) {
				Add(new EntitySchemaColumnReferenceSchema(uid));
			}
		}

		/// <summary>
		/// A new item is built from each source item, while ParentColumn refers to the same column
		/// object as the source's.
		/// </summary>
		public EntitySchemaColumnReferenceSchemaCollection(EntitySchemaColumnReferenceSchemaCollection source) {
			ParentColumn = source.ParentColumn;
			foreach (EntitySchemaColumnReferenceSchema item in source) {
				Add(new EntitySchemaColumnReferenceSchema(item));
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Column that owns the collection.
		/// </summary>
		public EntitySchemaColumn ParentColumn { get; set; }

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, EntitySchemaColumnReferenceSchema item) {
			base.InsertItem(index, item);
			item.ParentCollection = this;
		}

		/// <summary>
		/// The item is read before the base removal, because afterwards the index would point at
		/// the next item.
		/// </summary>
		protected override void RemoveItem(int index) {
			EntitySchemaColumnReferenceSchema item = this[index];
			base.RemoveItem(index);
			item.ParentCollection = null;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// A linear scan that stops at the first item with this identifier; it returns false on an
		/// empty collection.
		/// </summary>
		public bool Contains(Guid referenceSchemaUId) {
			foreach (EntitySchemaColumnReferenceSchema item in this) {
				if (item.ReferenceSchemaUId == referenceSchemaUId) {
					return true;
				}
			}
			return false;
		}

		#endregion

	}

	#endregion

}

/*
 * Collection of a process schema's user contexts with unique names. Inserted items take the
 * collection's parent schema if they have none. When CreatedInSchemaUId is empty, both Created and
 * Modified are set to the parent schema's UId. Removed items lose their parent after removal.
 * Copying and Clone copy each item through its copy constructor.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;

	#region Class: UserContextCollection

	[MetaType("{C61C48D2-CC7F-4DED-9A7A-92B3291FF655}")]
	public class UserContextCollection : UniqueNameMetaItemCollection<ProcessSchemaUserContext>, ICloneable
	{

		#region Constructors: Public

		public UserContextCollection() {
		}

		public UserContextCollection(UserContextCollection source) {
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ProcessSchemaUserContext item in source) {
				Add(new ProcessSchemaUserContext(item));
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, ProcessSchemaUserContext item) {
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			if (item.CreatedInSchemaUId.IsEmpty()) {
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index) {
			ProcessSchemaUserContext item = this[index];
			base.RemoveItem(index);
			item.ParentMetaSchema = null;
		}

		#endregion

		#region Methods: Public

		public override ProcessSchemaUserContext CreateItem() {
			return new ProcessSchemaUserContext() {
				ParentMetaSchema = ParentMetaSchema
			};
		}

		public object Clone() {
			return new UserContextCollection(this);
		}

		#endregion

	}

	#endregion
}

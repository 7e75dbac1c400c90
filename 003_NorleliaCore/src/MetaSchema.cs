namespace Norlelia.Core
{
	using System;

	#region Class: MetaSchema

	/// <summary>
	/// Base of the schemas: a meta item that a manager holds and that owns other meta items.
	/// </summary>
	public abstract class MetaSchema : MetaItem, IMetaSchema
	{
		#region Constructors: Protected

		protected MetaSchema() {
		}

		protected MetaSchema(MetaSchema source) : base(source) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Manager that holds the schema.
		/// </summary>
		public virtual IManager Manager {
			get {
				return null;
			}
		}

		/// <summary>
		/// Providers for the managers of the schemas in the workspace.
		/// </summary>
		public abstract SchemaManagerProvider SchemaManagerProvider { get; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Marks the schema as created in itself when it names no schema it was created in.
		/// </summary>
		public virtual void InitializeCreatedInSchemaUId() {
			if (CreatedInSchemaUId == Guid.Empty) {
				CreatedInSchemaUId = UId;
			}
		}

		/// <summary>
		/// Marks the schema as last modified in itself.
		/// </summary>
		public virtual void InitializeModifiedInSchemaUId() {
			ModifiedInSchemaUId = UId;
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessBasedSchema

	/// <summary>
	/// Schema whose event handlers are described by an embedded process schema (pages, entities).
	/// </summary>
	public abstract class ProcessBasedSchema : Schema
	{

		#region Fields: Protected

		/// <summary>
		/// Lazily resolved parent schema that <see cref="ParentProcessBasedSchema"/> returns; a schema
		/// that has a parent sets it in its constructors.
		/// </summary>
		protected Lazy<ProcessBasedSchema> _parentProcessBasedSchema;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Whether <see cref="MetaItem.CreatedInSchemaUId"/> is settled for the current parent schema;
		/// cleared when another parent schema is assigned.
		/// </summary>
		protected bool IsCreatedInSchemaUIdInitialized { get; set; }

		#endregion

		#region Constructors: Protected

		protected ProcessBasedSchema(ISchemaManager schemaManager) : base(schemaManager) { }

		protected ProcessBasedSchema(ProcessBasedSchema source) : base(source) {
			if (source.EventsProcessSchema != null) {
				EventsProcessSchema = (EmbeddedProcessSchema)source.EventsProcessSchema.Clone();
				EventsProcessSchema.OwnerSchema = this;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Embedded process schema with the event handlers of the schema.
		/// </summary>
		public EmbeddedProcessSchema EventsProcessSchema { get; set; }

		/// <summary>
		/// Parent schema, of which the events process schema is the parent of this one's.
		/// </summary>
		public virtual ProcessBasedSchema ParentProcessBasedSchema {
			get {
				return (_parentProcessBasedSchema == null) ? null : _parentProcessBasedSchema.Value;
			}
		}

		/// <summary>
		/// Manager of the process schemas.
		/// </summary>
		public virtual ProcessSchemaManager ProcessSchemaManager {
			get {
				return (ProcessSchemaManager)SchemaManagerProvider.GetManager("ProcessSchemaManager");
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the events process schema of a new schema.
		/// </summary>
		protected virtual void InitializeEventsProcessSchema() {
			if (EventsProcessSchema == null) {
				EventsProcessSchema = new EmbeddedProcessSchema(ProcessSchemaManager, this);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates the process that runs the event handlers of the schema.
		/// </summary>
		public virtual Process CreateEventsProcess(UserConnection userConnection) {
			Process process = EventsProcessSchema.CreateProcess(userConnection);
			process.IsEmbedded = true;
			return process;
		}

		/// <summary>
		/// Adds the schema's nested items to <paramref name="metaItems"/>.
		/// </summary>
		public virtual void GetMetaItems(ICollection<IMetaItem> metaItems) {
			if (EventsProcessSchema != null) {
				EventsProcessSchema.GetMetaItems(metaItems);
			}
		}

		#endregion

	}

	#endregion

}

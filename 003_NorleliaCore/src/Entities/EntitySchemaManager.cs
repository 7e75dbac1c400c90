namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;

	#region Class: EntitySchemaManager

	/// <summary>
	/// Manager of entity schemas: finds schemas by name and unique identifier and creates their
	/// instances. Core schemas are registered by <see cref="AddCoreSchema"/> and created from the
	/// schema classes of this assembly.
	/// </summary>
	public class EntitySchemaManager : SchemaManager<EntitySchema>
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the entity schema manager; the classes generated for its schemas
		/// are placed in the "Norlelia.Configuration" namespace.
		/// </summary>
		public EntitySchemaManager() {
			Namespace = "Norlelia.Configuration";
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Manager of the data value types of the schema columns.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager {
			get {
				return (DataValueTypeManager)AppConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			}
		}

		/// <summary>
		/// Manager of the system values that column defaults name.
		/// </summary>
		public SystemValueManager SystemValueManager {
			get {
				return (SystemValueManager)AppConnection.AppManagerProvider.GetManager("SystemValueManager");
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Registers a core schema of this assembly: the item's instance is created from the class
		/// named "{name}Schema".
		/// </summary>
		/// <param name="uid">Unique identifier of the schema.</param>
		/// <param name="name">Name of the schema.</param>
		/// <param name="parentUId">Unique identifier of the parent schema.</param>
		/// <param name="referenceSchemaUIds">Unique identifiers of the schemas the schema references.</param>
		protected ISchemaManagerItem<EntitySchema> AddCoreSchema(Guid uid, string name, Guid parentUId = default(Guid),
				Guid[] referenceSchemaUIds = null) {
			ISchemaManagerItem<EntitySchema> item = CreateItem();
			item.UId = uid;
			item.RealUId = uid;
			item.Name = name;
			item.ParentUId = parentUId;
			item.IsCoreSchema = true;
			item.Assembly = GetType().Assembly;
			if (referenceSchemaUIds != null) {
				foreach (Guid referenceSchemaUId in referenceSchemaUIds) {
					item.ReferenceSchemaUIds[referenceSchemaUId] = null;
				}
			}
			Add(item);
			return item;
		}

		/// <summary>
		/// Sets the rights of the managed schemas.
		/// </summary>
		protected virtual void InitializeEntitySchemaRights() {
		}

		/// <summary>
		/// Sets the events of the managed schemas.
		/// </summary>
		protected virtual void InitializeEvents() {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the generator of the C# classes of the entity schemas.
		/// </summary>
		public override SchemaCodeGenerator<EntitySchema> GetGenerator(UserConnection userConnection) {
			return new EntitySchemaGenerator(userConnection, Namespace);
		}

		/// <summary>
		/// Returns the schemas that have a lookup column referencing the given schema.
		/// </summary>
		public IEnumerable<EntitySchema> GetSchemaOppositeReferences(Guid schemaUId) {
			foreach (ISchemaManagerItem<EntitySchema> item in GetItems()) {
				if (!item.ReferenceSchemaUIds.ContainsKey(schemaUId)) {
					continue;
				}
				EntitySchema schema = item.Instance;
				if (schema != null && schema.Columns.Any(column => column.ReferenceSchemaUId == schemaUId)) {
					yield return schema;
				}
			}
		}

		/// <summary>
		/// Returns the lookup columns of the given usage type that reference the given schema, with
		/// their schemas.
		/// </summary>
		public EntitySchemaOppositeReferenceInfoCollection GetSchemaOppositeReferences(Guid schemaUId,
				EntitySchemaColumnUsageType usageType, UserConnection userConnection) {
			var result = new EntitySchemaOppositeReferenceInfoCollection();
			foreach (EntitySchema schema in GetSchemaOppositeReferences(schemaUId)) {
				foreach (EntitySchemaColumn column in schema.Columns) {
					if (column.ReferenceSchemaUId != schemaUId || column.UsageType != usageType) {
						continue;
					}
					result.Add(new EntitySchemaOppositeReferenceInfo {
						SchemaUId = schema.UId,
						SchemaName = schema.Name,
						SchemaCaption = schema.Caption,
						ColumnUId = column.UId,
						ColumnName = column.Name,
						ColumnCaption = column.Caption
					});
				}
			}
			return result;
		}

		#endregion

	}

	#endregion

}

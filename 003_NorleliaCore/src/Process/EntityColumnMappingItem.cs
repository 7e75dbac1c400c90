namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process.Configuration;

	/// <summary>
	/// Properties mapping infrastructure in the entity schema.
	/// </summary>
	public class EntityColumnMappingItem
	{

		#region Constructors: Public

		public EntityColumnMappingItem() {}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The unique identifier of the mapped entity schema.
		/// </summary>
		public Guid SchemaUId { get; set; }

		/// <summary>
		/// The meta path to mapped object in the entity schema.
		/// </summary>
		public string ColumnMetaPath { get; set; }

		/// <summary>
		/// The parameter of the mapped object in the entity schema.
		/// </summary>
		public ProcessSchemaParameterValue Value { get; set; }

		/// <summary>
		/// Gets the mapped object in the entity schema.
		/// </summary>
		/// <param name="userConnection">The current user connection.</param>
		/// <param name="processSchema">Object of the process schema to be executed.</param>
		/// <returns>Mapped object in the entity schema.</returns>
		public EntitySchemaColumn GetSchemaColumnByMetaPath(UserConnection userConnection, 
				ProcessSchema processSchema) {
			// A schema with an owner resolves columns in the owner's package rather than its own.
			Guid packageUId = processSchema.OwnerSchema == null ? processSchema.PackageUId : 
					processSchema.OwnerSchema.PackageUId;
			return GetSchemaColumnByMetaPath(userConnection, packageUId);
		}

		/// <summary>
		/// Gets the mapped object in the entity schema.
		/// </summary>
		/// <param name="userConnection">The current user connection.</param>
		/// <param name="packageUId">Unique identifier of the schema package.</param>
		/// <returns>Mapped object in the entity schema.</returns>
		public EntitySchemaColumn GetSchemaColumnByMetaPath(UserConnection userConnection, Guid packageUId) {
			EntitySchema entitySchema = GetSchema(userConnection, packageUId);
			return entitySchema.GetSchemaColumnByMetaPath(ColumnMetaPath);
		}

		/// <summary>
		/// Gets the mapped object in the entity schema.
		/// </summary>
		/// <param name="userConnection">The current user connection.</param>
		/// <param name="packageUId">Unique identifier of the schema package.</param>
		/// <returns>Mapped object in the entity schema.</returns>
		public EntitySchema GetSchema(UserConnection userConnection, Guid packageUId) {
			// The entity schema is loaded for the given package, so the same SchemaUId can resolve
			// differently per package.
			return userConnection.EntitySchemaManager.GetInstanceFromMetaData(SchemaUId, userConnection, packageUId);
		}

		#endregion
	}
}

namespace Norlelia.Core.BusinessModel
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#region Class: EntitySchemaManagerProcessDataExtensions

	/// <summary>
	/// Registers the virtual schemas of process parameters in the entity schema manager.
	/// </summary>
	public static class EntitySchemaManagerProcessDataExtensions
	{

		#region Methods: Public

		/// <summary>
		/// Returns the schema that <paramref name="data"/> names; when the manager has none, a virtual copy of the
		/// reference schema is made under the data's identifier and name and added to the manager.
		/// </summary>
		/// <param name="manager">Entity schema manager.</param>
		/// <param name="data">Data of the virtual schema.</param>
		/// <param name="throwIfExists">Throws when the manager already has a schema with this identifier.</param>
		/// <returns>The schema.</returns>
		public static EntitySchema ForceGetSchema(this EntitySchemaManager manager, EntitySchemaProcessData data,
				bool throwIfExists) {
			ValidateUtilities.CheckArgumentNull(data, "data");
			ISchemaManagerItem<EntitySchema> item = manager.FindItemByUId(data.UId);
			if (item != null) {
				if (throwIfExists) {
					throw new InvalidOperationException("Schema " + data.UId + " already exists.");
				}
				return item.Instance;
			}
			EntitySchema referenceSchema = manager.GetInstanceByUId(data.ReferenceSchemaUId);
			var schema = new EntitySchema(referenceSchema) {
				UId = data.UId,
				Name = data.Name,
				IsVirtual = true
			};
			manager.Add(new SchemaManagerItem<EntitySchema>(manager) {
				UId = data.UId,
				RealUId = data.UId,
				Name = data.Name,
				Instance = schema
			});
			return schema;
		}

		#endregion

	}

	#endregion
}

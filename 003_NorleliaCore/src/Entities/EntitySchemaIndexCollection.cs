/*
 * Holds the indexes of an entity schema, with ParentMetaSchema set to that schema.
 */
namespace Norlelia.Core.Entities
{
	#region Class: EntitySchemaIndexCollection

	/// <summary>
	/// Indexes of an entity schema.
	/// </summary>
	public class EntitySchemaIndexCollection : MetaItemCollection<EntitySchemaIndex>
	{

		#region Constructors: Public

		public EntitySchemaIndexCollection(EntitySchema entitySchema) {
			ParentMetaSchema = entitySchema;
		}

		/// <summary>
		/// Each source index is added as a new EntitySchemaIndex built by its copy constructor.
		/// </summary>
		public EntitySchemaIndexCollection(EntitySchema entitySchema, EntitySchemaIndexCollection source)
				: this(entitySchema) {
			foreach (EntitySchemaIndex index in source) {
				Add(new EntitySchemaIndex(index));
			}
		}

		#endregion

	}

	#endregion

}

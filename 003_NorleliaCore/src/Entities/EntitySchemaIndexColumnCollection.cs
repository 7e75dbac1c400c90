/*
 * Holds the columns of one index; the copy constructor adds a new EntitySchemaIndexColumn for each
 * source column, in order.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.Generic;

	#region Class: EntitySchemaIndexColumnCollection

	/// <summary>
	/// Columns of an entity schema index, in key order.
	/// </summary>
	public class EntitySchemaIndexColumnCollection : MetaItemCollection<EntitySchemaIndexColumn>
	{

		#region Constructors: Public

		public EntitySchemaIndexColumnCollection() {
		}

		public EntitySchemaIndexColumnCollection(EntitySchemaIndexColumnCollection source) {
			foreach (EntitySchemaIndexColumn column in source) {
				Add(new EntitySchemaIndexColumn(column));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds the given objects themselves, in enumeration order; unlike the copy constructor, it
		/// builds no new items.
		/// </summary>
		public void AddRange(IEnumerable<EntitySchemaIndexColumn> columns) {
			foreach (EntitySchemaIndexColumn column in columns) {
				Add(column);
			}
		}

		#endregion

	}

	#endregion

}

namespace Norlelia.Core.Entities
{
	using System;
	using System.Linq;

	#region Class: EntitySchemaIndex

	/// <summary>
	/// Index of an entity schema table.
	/// </summary>
	[DesignModeProperty(Name = "Columns", UsageType = DesignModeUsageType.None)]
	public class EntitySchemaIndex : MetaItem
	{

		#region Fields: Private

		private EntitySchemaIndexColumnCollection _columns;

		#endregion

		#region Constructors: Public

		public EntitySchemaIndex() {
		}

		public EntitySchemaIndex(EntitySchemaIndex source) : base(source) {
			IsUnique = source.IsUnique;
			IsClustered = source.IsClustered;
			IsAutoName = source.IsAutoName;
			_columns = new EntitySchemaIndexColumnCollection(source.Columns);
		}

		#endregion

		#region Properties: Public

		public EntitySchemaIndexColumnCollection Columns {
			get {
				return _columns ?? (_columns = new EntitySchemaIndexColumnCollection());
			}
		}

		/// <summary>
		/// Whether the index was created in a parent schema.
		/// </summary>
		public bool IsInherited {
			get {
				return ParentMetaSchema != null && CreatedInSchemaUId != Guid.Empty &&
					CreatedInSchemaUId != ParentMetaSchema.UId;
			}
		}

		public bool IsUnique { get; set; }

		public bool IsClustered { get; set; }

		/// <summary>
		/// Whether the index name is made from the table and column names.
		/// </summary>
		public bool IsAutoName { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the index name: the given name, or "IX" + table name + column names when the name
		/// is automatic.
		/// </summary>
		public string GetIndexName(string tableName) {
			if (!IsAutoName && !string.IsNullOrEmpty(Name)) {
				return Name;
			}
			return "IX" + tableName + string.Concat(Columns.Select(column => column.Name));
		}

		public override object Clone() {
			return new EntitySchemaIndex(this);
		}

		#endregion

	}

	#endregion

}

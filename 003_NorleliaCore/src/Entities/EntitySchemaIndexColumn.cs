namespace Norlelia.Core.Entities
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaIndexColumn

	/// <summary>
	/// Column of an entity schema index.
	/// </summary>
	public class EntitySchemaIndexColumn : MetaItem
	{

		#region Fields: Private

		private EntitySchemaColumn _column;
		private Guid _columnUId;

		#endregion

		#region Constructors: Public

		public EntitySchemaIndexColumn() {
		}

		public EntitySchemaIndexColumn(EntitySchemaIndexColumn source) : base(source) {
			_column = source._column;
			_columnUId = source._columnUId;
			OrderDirection = source.OrderDirection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Unique identifier of the schema column the index column stands for.
		/// </summary>
		public Guid ColumnUId {
			get {
				return _column != null ? _column.UId : _columnUId;
			}
			set {
				_columnUId = value;
				if (_column != null && _column.UId != value) {
					_column = null;
				}
			}
		}

		/// <summary>
		/// Schema column; found by <see cref="ColumnUId"/> in the parent schema when not set.
		/// </summary>
		public EntitySchemaColumn Column {
			get {
				if (_column == null && _columnUId != Guid.Empty) {
					var schema = ParentMetaSchema as EntitySchema;
					_column = schema?.Columns.FindByUId(_columnUId);
				}
				return _column;
			}
			set {
				_column = value;
				if (value != null) {
					_columnUId = value.UId;
				}
			}
		}

		public OrderDirectionStrict OrderDirection { get; set; }

		/// <summary>
		/// Whether the index column was created in a parent schema.
		/// </summary>
		public bool IsInherited {
			get {
				return ParentMetaSchema != null && CreatedInSchemaUId != Guid.Empty &&
					CreatedInSchemaUId != ParentMetaSchema.UId;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new EntitySchemaIndexColumn(this);
		}

		#endregion

	}

	#endregion

}

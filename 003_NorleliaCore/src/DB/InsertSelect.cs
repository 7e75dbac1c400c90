using System.Collections.Generic;
using System.Text;
using Norlelia.Common;

namespace Norlelia.Core.DB
{
	#region Class: InsertSelect

	/// <summary>
	/// Insert records using select for values
	/// Example: INSERT table(col1, col2) SELECT val1, val2 FROM table2.
	/// </summary>
	public class InsertSelect : BaseInsert, IDBCommand
	{

		#region Constructors: Public

		public InsertSelect(UserConnection userConnection) : base(userConnection) {}

		/// <summary>
		/// Deep copy: the select and each column are new objects, so editing the copy leaves the
		/// source unchanged.
		/// </summary>
		public InsertSelect(InsertSelect source) : base(source) {
			var select = source.Select;
			if (select != null) {
				Select = new Select(select);
			}
			var columns = source.Columns;
			if (columns != null) {
				// Assigning a readonly field is allowed here because this is a constructor, and it
				// replaces the empty collection created by the initializer.
				_columns = new ModifyQueryColumnCollection(columns);
			}
		}

		#endregion

		#region Properties: Public

		public Select Select {
			get;
			set;
		}

		private readonly ModifyQueryColumnCollection _columns = new ModifyQueryColumnCollection();

		public ModifyQueryColumnCollection Columns {
			get {
				return _columns;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new InsertSelect(this);
		}

		public override string GetSqlText() {
			// Parameters are initialized before SQL is built, so the text and the parameter set
			// come from the same state.
			InitializeParameters();
			return DBEngine.GetQuerySqlText(this);
		}

		public override void BuildSqlText(StringBuilder sb) {
			InitializeParameters();
			DBEngine.BuildQuerySqlText(sb, this);
		}

		public override QueryParameterCollection GetUsingParameters() {
			// The subquery's parameters are merged in without duplicates. Select must be set
			// before this call, or it throws NullReferenceException.
			var parameters = base.GetUsingParameters();
			parameters.AddRangeIfNotExists(Select.GetUsingParameters());
			return parameters;
		}

		/// <summary>
		/// Using table (view)
		/// <see cref="Source"/>.
		/// </summary>
		/// <param name="schemaName">Database object schema name.</param>
		/// <returns>Returns instance of insert expression with initialized values "Into" and "SchemaName".</returns>
		public InsertSelect Into(string schemaName) {
			Source = new ModifyQuerySource(schemaName);
			return this;
		}

		/// <summary>
		/// Using <see cref="ModifyQuerySource"/>
		/// <see cref="Source"/>.
		/// </summary>
		/// <param name="source">Source of data for writing.</param>
		/// <returns>Returns instance of insert expression with initialized values "Into" and "Source".</returns>
		public InsertSelect Into(ModifyQuerySource source) {
			Source = source;
			return this;
		}

		/// <summary>
		/// Using columns names/aliases collection for writing.
		/// </summary>
		/// <param name="sourceColumnAliases">Column names/aliases for writing.</param>
		/// <returns>
		/// Returns instance of insert expression with updated collection of
		/// <see cref="BaseInsert.Columns"/>.
		/// </returns>
		public InsertSelect Set(IEnumerable<string> sourceColumnAliases) {
			// Set appends and never clears, so calling it twice adds the columns twice.
			Columns.AddRange(sourceColumnAliases);
			return this;
		}

		/// <summary>
		/// Using columns names array for writing.
		/// </summary>
		/// <param name="sourceColumnAliases">Columns names/aliases for writing.</param>
		/// <returns>
		/// Returns instance of insert expression with updated collection of
		/// <see cref="BaseInsert.Columns"/>.
		/// </returns>
		public InsertSelect Set(params string[] sourceColumnAliases) {
			Columns.AddRange(sourceColumnAliases);
			return this;
		}

		/// <summary>
		/// Using columns for wtiting.
		/// </summary>
		/// <param name="columns">Columns for writing.</param>
		/// <returns>
		/// Returns instance of insert expression with updated collection of
		/// <see cref="BaseInsert.Columns"/>.
		/// </returns>
		public InsertSelect Set(IEnumerable<ModifyQueryColumn> columns) {
			Columns.AddRange(columns);
			return this;
		}

		/// <summary>
		/// Using columns array for wtiting.
		/// </summary>
		/// <param name="columns">Columns for writing.</param>
		/// <returns>
		/// Returns instance of insert expression with updated collection of
		/// <see cref="BaseInsert.Columns"/>.
		/// </returns>
		public InsertSelect Set(params ModifyQueryColumn[] columns) {
			Columns.AddRange(columns);
			return this;
		}

		public InsertSelect FromSelect(Select subSelect) {
			Select = subSelect;
			return this;
		}

		public InsertSelect FromSelect(Query subSelectQuery) {
			// Null passes through and clears Select; only a non-null query that is not a Select
			// throws.
			var subSelect = subSelectQuery as Select;
			if (subSelect == null && subSelectQuery != null) {
				throw new InvalidTypeCastException(subSelectQuery.GetType(), typeof(Select));
			}
			Select = subSelect;
			return this;
		}

		#endregion

	}

	#endregion

}

/*
 * Describes the columns that an insert or update writes, alone or paired with a value expression,
 * and collections of them. Deep copies are made through copy constructors, and each Clone just
 * calls one. A collection copy builds a new element from each source element, so changing the copy
 * leaves the source untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Norlelia.Core.DB
{

	#region Class: ModifyQueryColumn

	/// <summary>
	/// Column for database update or insert.
	/// </summary>
	public class ModifyQueryColumn : ICloneable
	{

		#region Constructors: Public

		public ModifyQueryColumn() {}

		public ModifyQueryColumn(string sourceColumnAlias) {
			SourceColumnAlias = sourceColumnAlias;
		}

		/// <summary>
		/// Copies only the alias. The ModifyQueryColumnValue copy constructor chains here first and
		/// then copies its own expression.
		/// </summary>
		public ModifyQueryColumn(ModifyQueryColumn source) {
			SourceColumnAlias = source.SourceColumnAlias;
		}

		#endregion

		#region Properties: Public

		public string SourceColumnAlias {
			get;
			set;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Virtual so that a ModifyQueryColumnValue held as a ModifyQueryColumn still clones as its
		/// own type, with its expression.
		/// </summary>
		public virtual object Clone() {
			return new ModifyQueryColumn(this);
		}

		#endregion

	}

	#endregion

	#region Class: ModifyQueryColumnCollection

	/// <summary>
	/// Collection of columns for database update or insert.
	/// </summary>
	public class ModifyQueryColumnCollection : Collection<ModifyQueryColumn>, ICloneable
	{

		#region Constructors: Public

		public ModifyQueryColumnCollection() {}

		/// <summary>
		/// Each element is rebuilt through the ModifyQueryColumn copy constructor. A
		/// ModifyQueryColumnValue stored here therefore comes back as a plain ModifyQueryColumn
		/// that keeps its alias but not its value expression.
		/// </summary>
		public ModifyQueryColumnCollection(ModifyQueryColumnCollection source) {
			foreach (var column in source) {
				Add(new ModifyQueryColumn(column));
			}
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new ModifyQueryColumnCollection(this);
		}

		public void Add(string sourceColumnAlias) {
			Add(new ModifyQueryColumn(sourceColumnAlias));
		}

		/// <summary>
		/// Adds one column per alias in enumeration order without checking for duplicates, so "Id",
		/// "Id" gives two columns.
		/// </summary>
		public void AddRange(IEnumerable<string> sourceColumnAliases) {
			foreach (string sourceColumnAlias in sourceColumnAliases) {
				Add(new ModifyQueryColumn(sourceColumnAlias));
			}
		}

		public void AddRange(params string[] sourceColumnAliases) {
			foreach (string sourceColumnAlias in sourceColumnAliases) {
				Add(new ModifyQueryColumn(sourceColumnAlias));
			}
		}

		#endregion
	}

	#endregion
	#region Class: ModifyQueryColumnValue

	/// <summary>
	/// Column with value for database update or insert.
	/// </summary>
	public class ModifyQueryColumnValue : ModifyQueryColumn
	{

		#region Constructors: Public

		public ModifyQueryColumnValue() {}

		public ModifyQueryColumnValue(string sourceColumnAlias, QueryColumnExpression valueExpression) {
			SourceColumnAlias = sourceColumnAlias;
			ValueExpression = valueExpression;
		}

		/// <summary>
		/// The base constructor copies the alias. A null ValueExpression stays null in the copy
		/// instead of being copied.
		/// </summary>
		public ModifyQueryColumnValue(ModifyQueryColumnValue source) : base(source) {
			if (source.ValueExpression != null) {
				ValueExpression = new QueryColumnExpression(source.ValueExpression);
			}
		}

		#endregion

		#region Properties: Public

		public QueryColumnExpression ValueExpression {
			get;
			set;
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ModifyQueryColumnValue(this);
		}

		#endregion

	}

	#endregion

	#region Class: ModifyQueryColumnValueCollection

	/// <summary>
	/// Collection of <see cref="ModifyQueryColumnValue"/>.
	/// </summary>
	public class ModifyQueryColumnValueCollection : Collection<ModifyQueryColumnValue>, ICloneable
	{

		#region Constructors: Public

		public ModifyQueryColumnValueCollection() {}

		/// <summary>
		/// Elements are rebuilt with the ModifyQueryColumnValue copy constructor, so each copy
		/// keeps its own copied value expression.
		/// </summary>
		public ModifyQueryColumnValueCollection(ModifyQueryColumnValueCollection source) {
			foreach (var columnValue in source) {
				Add(new ModifyQueryColumnValue(columnValue));
			}
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new ModifyQueryColumnValueCollection(this);
		}

		public void Add(string sourceColumnAlias, QueryColumnExpression valueExpression) {
			Add(new ModifyQueryColumnValue(sourceColumnAlias, valueExpression));
		}

		/// <summary>
		/// Checks for null before GetQueryColumnExpression is called on it, and stores the
		/// converted expression as returned. The overload above does no such check on its
		/// expression.
		/// </summary>
		public void Add(string sourceColumnAlias, IQueryColumnExpressionConvertible expression) {
			if (expression == null) {
				throw new ArgumentNullException("expression");
			}
			Add(new ModifyQueryColumnValue(sourceColumnAlias, expression.GetQueryColumnExpression()));
		}

		#endregion

	}

	#endregion
}

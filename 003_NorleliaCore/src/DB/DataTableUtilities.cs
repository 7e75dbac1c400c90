namespace Norlelia.Core.DB
{
	#region Class: DataTableUtilities

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Provides utility methods for working with <see cref="System.Data.DataTable"/>.
	/// </summary>
	public static class DataTableUtilities
	{

		#region Methods: Private

		/// <summary>
		/// Returns true when the column takes part in any relation of the table, as a child column
		/// of a parent relation or as a parent column of a child relation. Such columns cannot be
		/// removed or renamed without breaking the relation.
		/// </summary>
		private static bool TestRelationColumn(DataTable table, string columnName) {
			foreach (DataRelation relation in table.ParentRelations) {
				foreach (DataColumn relationColumn in relation.ChildColumns) {
					if (relationColumn.ColumnName == columnName) {
						return true;
					}
				}
			}
			foreach (DataRelation relation in table.ChildRelations) {
				foreach (DataColumn relationColumn in relation.ParentColumns) {
					if (relationColumn.ColumnName == columnName) {
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Loads data from the database to <see cref="System.Data.DataTable"/>, based on the passed request.
		/// </summary>
		/// <param name="source">Source <see cref="System.Data.DataTable"/>.</param>
		/// <param name="userConnection">Link to the <see cref="!:Norlelia.Core.UserConnection"/> instance, used to
		/// execute the request.</param>
		/// <param name="query">Request, based on which data are loaded from the database.</param>
		/// <param name="isSummarySelect">Flag of loading summary data.</param>
		public static void Load(this DataTable source, UserConnection userConnection, EntitySchemaQuery query,
				bool isSummarySelect = false) {
			using (var dbExecutor = userConnection.EnsureDBConnection()) {
				var sqlScript = isSummarySelect
					? query.GetSummarySelectQuery(userConnection)
					: query.GetSelectQuery(userConnection);
				using (IDataReader reader = sqlScript.ExecuteReader(dbExecutor)) {
					source.Load(reader);
				}
				var columnNameDictionary = new Dictionary<string, string>();
				foreach (EntitySchemaQueryColumn column in query.Columns) {
					bool isRelationColumn = false;
					// Handles a column whose reader alias differs from its schema path. The table
					// should end up with one column named by the path, holding the value that was
					// read under the alias.
					if (!String.IsNullOrEmpty(column.ValueExpression.QueryColumnAlias) &&
							!String.IsNullOrEmpty(column.ValueExpression.Path) &&
							column.ValueExpression.QueryColumnAlias != column.ValueExpression.Path) {
						if (source.Columns.Contains(column.ValueExpression.Path)) {
							// A path column that backs a relation is kept as it is. Its values are
							// copied from the alias column after the type fixes, and the alias
							// column stays in the table.
							isRelationColumn = TestRelationColumn(source, column.ValueExpression.Path);
							if (isRelationColumn) {
								columnNameDictionary.Add(column.ValueExpression.Path,
									column.ValueExpression.QueryColumnAlias);
							} else {
								// The path column is dropped so that the alias column can be
								// renamed to the path without a duplicate name.
								source.Columns.Remove(source.Columns[column.ValueExpression.Path]);
							}
						}
						if (!isRelationColumn && source.Columns.Contains(column.ValueExpression.QueryColumnAlias)) {
							source.Columns[column.ValueExpression.QueryColumnAlias].ColumnName =
								column.ValueExpression.Path;
						}
					}
					// Primary key values are left as the reader returned them and get no type
					// conversion.
					if (column.Name == query.RootSchema.GetPrimaryColumnName()) {
						continue;
					}
					foreach (DataRow row in source.Rows) {
						// A relation column still has its alias column at this point, so the
						// conversion writes through the alias, whose values are copied to the path
						// later. Other columns are written through the path name if there is one,
						// and otherwise through the alias.
						string columnName = isRelationColumn
							? column.ValueExpression.QueryColumnAlias
							: column.ValueExpression.Path ?? column.ValueExpression.QueryColumnAlias;
						// Columns loaded from a reader may come back read-only, and the write
						// below would fail on them.
						if (source.Columns[columnName].ReadOnly) {
							source.Columns[columnName].ReadOnly = false;
						}
						var resultDataValueType = column.ValueExpression
							.GetResultDataValueType(userConnection.DataValueTypeManager);
						var value = row[columnName];
						// Some engines return identifiers as strings. They are parsed to a Guid
						// before conversion, and a malformed string throws a FormatException here.
						if ((resultDataValueType is GuidDataValueType) && (value is string)) {
							value = new Guid(value.ToString());
						}
						// A null result is stored as DBNull, because DataRow does not accept null.
						row[columnName] = resultDataValueType.GetValueForLoad(userConnection, value) ?? DBNull.Value;
					}
				}
				// This copy runs after every column is converted, so relation columns receive
				// values that are already converted.
				foreach (var item in columnNameDictionary) {
					foreach (DataRow row in source.Rows) {
						row[item.Key] = row[item.Value];
					}
				}
			}
		}
		#endregion

	}

	#endregion

}

/*
 * Builds a tree of the columns an entity query must select. Each node keeps plain column names and
 * child nodes for lookup columns, keyed by lookup name. GetColumns flattens the tree into
 * separator-joined paths. For example, a root with column "Name" and a lookup "Owner" holding
 * "Email" yields "Name" and "Owner.Email". Adding the same column or lookup name twice to one node
 * throws DublicateDataException.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	internal class ColumnProjection
	{
		private readonly string _entityTypeName;
		private readonly List<string> _columns = new List<string>();
		private readonly List<ColumnProjection> _lookupColumns = new List<ColumnProjection>();
		/// <summary>
		/// Name of the member that leads to this node from its parent, used as the path prefix; the
		/// root's value is whatever its creator passed.
		/// </summary>
		private readonly string _lookupColumnName;
		private string _columnSeparator = ".";

		public ColumnProjection(string lookupColumnName, string entityTypeName) {
			_lookupColumnName = lookupColumnName;
			_entityTypeName = entityTypeName;
		}

		public void AddColumn(string column) {
			if (_columns.Contains(column)) {
				throw new DublicateDataException(column);
			}
			_columns.Add(column);
		}

		public void AddLookupColumn(ColumnProjection lookupColumn) {
			bool lookupColumnIsAdded = _lookupColumns.Exists(lc =>
				lc._lookupColumnName == lookupColumn._lookupColumnName);
			if (lookupColumnIsAdded) {
				throw new DublicateDataException(lookupColumn._lookupColumnName);
			}
			_lookupColumns.Add(lookupColumn);
		}

		/// <summary>
		/// Returns the child matching the member name. If none exists and the member's type is an
		/// entity type, it creates and attaches one. Otherwise it returns null, and callers keep
		/// their current node.
		/// </summary>
		public ColumnProjection FindLookupColumn(System.Linq.Expressions.MemberExpression columnExpression) {
			foreach (ColumnProjection lookupColumn in _lookupColumns) {
				if (lookupColumn._lookupColumnName == columnExpression.Member.Name) {
					return lookupColumn;
				}
			}
			if (EntityQueryUtilities.IsEntityType(columnExpression.Type)) {
				var lookupColumn = new ColumnProjection(columnExpression.Member.Name,
					columnExpression.Type.Name);
				AddLookupColumn(lookupColumn);
				return lookupColumn;
			}
			return null;
		}

		public IEnumerable<string> GetColumns(UserConnection userConnection) {
			// A node with no explicit columns but a known type expands to every schema column that
			// CanUseColumnForQuery accepts, so selecting a whole lookup entity pulls all its
			// usable columns.
			if (_columns.Count == 0 && !String.IsNullOrEmpty(_entityTypeName)) {
				EntitySchema entityType = userConnection.EntitySchemaManager.GetInstanceByName(_entityTypeName);
				foreach (EntitySchemaColumn entitySchemaColumn in entityType.Columns) {
					if (EntityQueryUtilities.CanUseColumnForQuery(entitySchemaColumn)) {
						yield return entitySchemaColumn.Name;
					}
				}
			} else {
				foreach (string column in _columns) {
					yield return column;
				}
			}
			// Recursion prefixes each level's lookup name, so nested lookups give paths like
			// "Owner.Contact.Name".
			foreach (ColumnProjection lookupColumn in _lookupColumns) {
				foreach (var column in lookupColumn.GetColumns(userConnection)) {
					yield return
						String.Format("{0}{1}{2}", lookupColumn._lookupColumnName, _columnSeparator, column);
				}
			}
		}
	}
}

/*
 * Describes a paged select that is driven by last-seen values. A primary PageableSelectCondition
 * pairs a column expression and an order-by item with a parameter holding the last value. Extra
 * conditions can be queued in OrderByItemsConditions, and a row count, an offset and a direction
 * finish the request. The primary condition and the extra list are both created lazily on first
 * read, so the Has properties tell whether either exists. The many constructors and overloads
 * differ only in how the column and the parameter type are supplied.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Norlelia.Common;

namespace Norlelia.Core.DB {
	public class PageableSelectOptions {

		#region Fields: Private

		/// <summary>
		/// This stays null until PrimaryCondition is read or a constructor assigns it, and
		/// HasPrimaryCondition reflects that null check.
		/// </summary>
		private PageableSelectCondition _primaryCondition;

		/// <summary>
		/// This stays null until OrderByItemsConditions is read, and an empty collection still
		/// counts as having no conditions.
		/// </summary>
		private Collection<PageableSelectCondition> _orderByItemsConditions;

		#endregion

		#region Constructors: Public

		public PageableSelectOptions() {
		}

		/// <summary>
		/// This sets only the paging size and direction, so HasPrimaryCondition stays false until
		/// PrimaryCondition is read.
		/// </summary>
		public PageableSelectOptions(int rowCount, PageableSelectDirection direction) {
			RowCount = rowCount;
			Direction = direction;
		}

		/// <summary>
		/// Reading PrimaryCondition here creates the condition. The left expression and the
		/// ascending order-by item get two separate column expressions for the same name, and only
		/// the left one carries the column name as its alias. For example, the column "Id" yields a
		/// left expression "Id" aliased "Id" and an order-by on an unaliased "Id".
		/// </summary>
		public PageableSelectOptions(string primaryConditionColumnName,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				int rowCount, PageableSelectDirection direction) {
			PrimaryCondition.LeftExpression = new QueryColumnExpression(primaryConditionColumnName) {
				Alias = primaryConditionColumnName
			};
			PrimaryCondition.OrderByItem = new OrderByItem(new QueryColumnExpression(primaryConditionColumnName),
				OrderDirectionStrict.Ascending);
			PrimaryCondition.LastValueParameter = new QueryParameter(
				primaryConditionLastValueParameterName,
				primaryConditionLastValueParameterValue);
			RowCount = rowCount;
			Direction = direction;
		}

		/// <summary>
		/// This is the same as the constructor above, except that the last-value parameter is also
		/// given an explicit DataValueType.
		/// </summary>
		public PageableSelectOptions(string primaryConditionColumnName,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				DataValueType primaryConditionLastValueParameterValueType, int rowCount,
				PageableSelectDirection direction) {
			PrimaryCondition.LeftExpression = new QueryColumnExpression(primaryConditionColumnName) {
				Alias = primaryConditionColumnName
			};
			PrimaryCondition.OrderByItem = new OrderByItem(new QueryColumnExpression(primaryConditionColumnName),
				OrderDirectionStrict.Ascending);
			PrimaryCondition.LastValueParameter = new QueryParameter(
				primaryConditionLastValueParameterName, primaryConditionLastValueParameterValue,
				primaryConditionLastValueParameterValueType);
			RowCount = rowCount;
			Direction = direction;
		}

		/// <summary>
		/// This is the same again, but the parameter type is given by name instead of as a
		/// DataValueType.
		/// </summary>
		public PageableSelectOptions(string primaryConditionColumnName,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				string primaryConditionLastValueParameterValueTypeName, int rowCount,
				PageableSelectDirection direction) {
			PrimaryCondition.LeftExpression = new QueryColumnExpression(primaryConditionColumnName) {
				Alias = primaryConditionColumnName
			};
			PrimaryCondition.OrderByItem = new OrderByItem(new QueryColumnExpression(primaryConditionColumnName),
				OrderDirectionStrict.Ascending);
			PrimaryCondition.LastValueParameter = new QueryParameter(
				primaryConditionLastValueParameterName, primaryConditionLastValueParameterValue,
				primaryConditionLastValueParameterValueTypeName);
			RowCount = rowCount;
			Direction = direction;
		}

		/// <summary>
		/// When no direction is passed, this overload and the two after it forward to the matching
		/// constructor with PageableSelectDirection.Next.
		/// </summary>
		public PageableSelectOptions(string primaryConditionColumnName,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				int rowCount)
				: this(primaryConditionColumnName, primaryConditionLastValueParameterName,
					primaryConditionLastValueParameterValue, rowCount, PageableSelectDirection.Next) {
		}

		public PageableSelectOptions(string primaryConditionColumnName,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				DataValueType primaryConditionLastValueParameterValueType, int rowCount)
				: this(primaryConditionColumnName, primaryConditionLastValueParameterName,
					primaryConditionLastValueParameterValue, primaryConditionLastValueParameterValueType, rowCount,
					PageableSelectDirection.Next) {
		}

		public PageableSelectOptions(string primaryConditionColumnName,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				string primaryConditionLastValueParameterValueTypeName, int rowCount)
				: this(primaryConditionColumnName, primaryConditionLastValueParameterName,
					primaryConditionLastValueParameterValue, primaryConditionLastValueParameterValueTypeName, rowCount,
					PageableSelectDirection.Next) {
		}

		/// <summary>
		/// The caller's expression instance is used both as the left expression and inside the
		/// ascending order-by item, so a later change to it, such as its alias, shows up in both
		/// places.
		/// </summary>
		public PageableSelectOptions(QueryColumnExpression primaryConditionSourceExpression,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				int rowCount, PageableSelectDirection direction) {
			PrimaryCondition.LeftExpression = primaryConditionSourceExpression;
			PrimaryCondition.OrderByItem = new OrderByItem(primaryConditionSourceExpression,
				OrderDirectionStrict.Ascending);
			PrimaryCondition.LastValueParameter = new QueryParameter(
				primaryConditionLastValueParameterName, primaryConditionLastValueParameterValue);
			RowCount = rowCount;
			Direction = direction;
		}

		public PageableSelectOptions(QueryColumnExpression primaryConditionSourceExpression,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				DataValueType primaryConditionLastValueParameterValueType, int rowCount,
				PageableSelectDirection direction) {
			PrimaryCondition.LeftExpression = primaryConditionSourceExpression;
			PrimaryCondition.OrderByItem = new OrderByItem(primaryConditionSourceExpression,
				OrderDirectionStrict.Ascending);
			PrimaryCondition.LastValueParameter = new QueryParameter(
				primaryConditionLastValueParameterName, primaryConditionLastValueParameterValue,
				primaryConditionLastValueParameterValueType);
			RowCount = rowCount;
			Direction = direction;
		}

		public PageableSelectOptions(QueryColumnExpression primaryConditionSourceExpression,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				string primaryConditionLastValueParameterValueTypeName, int rowCount,
				PageableSelectDirection direction) {
			PrimaryCondition.LeftExpression = primaryConditionSourceExpression;
			PrimaryCondition.OrderByItem = new OrderByItem(primaryConditionSourceExpression,
				OrderDirectionStrict.Ascending);
			PrimaryCondition.LastValueParameter = new QueryParameter(
				primaryConditionLastValueParameterName, primaryConditionLastValueParameterValue,
				primaryConditionLastValueParameterValueTypeName);
			RowCount = rowCount;
			Direction = direction;
		}

		/// <summary>
		/// Like the column-name forms, this overload and the two after it default the direction to
		/// PageableSelectDirection.Next.
		/// </summary>
		public PageableSelectOptions(QueryColumnExpression primaryConditionSourceExpression,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				int rowCount)
				: this(primaryConditionSourceExpression, primaryConditionLastValueParameterName,
					primaryConditionLastValueParameterValue, rowCount, PageableSelectDirection.Next) {
		}

		public PageableSelectOptions(QueryColumnExpression primaryConditionSourceExpression,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				DataValueType primaryConditionLastValueParameterValueType, int rowCount)
				: this(primaryConditionSourceExpression, primaryConditionLastValueParameterName,
					primaryConditionLastValueParameterValue, primaryConditionLastValueParameterValueType,
					rowCount, PageableSelectDirection.Next) {
		}

		public PageableSelectOptions(QueryColumnExpression primaryConditionSourceExpression,
				string primaryConditionLastValueParameterName, object primaryConditionLastValueParameterValue,
				string primaryConditionLastValueParameterValueTypeName, int rowCount)
				: this(primaryConditionSourceExpression, primaryConditionLastValueParameterName,
					primaryConditionLastValueParameterValue, primaryConditionLastValueParameterValueTypeName,
					rowCount, PageableSelectDirection.Next) {
		}

		/// <summary>
		/// The condition is stored as given, without a copy, so later edits by the caller reach
		/// this object. Passing null leaves HasPrimaryCondition false, and a later read of
		/// PrimaryCondition creates an empty condition.
		/// </summary>
		public PageableSelectOptions(PageableSelectCondition primaryCondition, int rowCount,
				PageableSelectDirection direction) {
			_primaryCondition = primaryCondition;
			RowCount = rowCount;
			Direction = direction;
		}

		/// <summary>
		/// The primary condition is cloned through its own copy constructor, but only when the
		/// source has one.
		/// </summary>
		public PageableSelectOptions(PageableSelectOptions source) {
			if (source.HasPrimaryCondition) {
				_primaryCondition = new PageableSelectCondition(source._primaryCondition);
			}
			RowCount = source.RowCount;
			Direction = source.Direction;
			// This is skipped when the source list is missing or empty, so the copy keeps a null
			// field. The condition objects themselves are shared, so editing a condition through
			// either options object affects both.
			if (source.HasOrderByItemsConditions) {
				// The list is copied first, so the copy and the source each hold their own condition
				// list.
				_orderByItemsConditions = new Collection<PageableSelectCondition>(
					new List<PageableSelectCondition>(source._orderByItemsConditions));
			}
		}

		#endregion

		#region Properties: Public

		public PageableSelectCondition PrimaryCondition {
			// The first read creates an empty condition and makes HasPrimaryCondition true, even
			// if nothing is then set on it.
			get { return _primaryCondition ?? (_primaryCondition = new PageableSelectCondition()); }
		}

		public bool HasPrimaryCondition {
			get { return _primaryCondition != null; }
		}

		public int RowCount { get; set; }

		/// <summary>
		/// No constructor sets this, so it starts at zero unless assigned here.
		/// </summary>
		public int RowsOffset { get; set; }

		public PageableSelectDirection Direction { get; set; }

		public Collection<PageableSelectCondition> OrderByItemsConditions {
			get { return _orderByItemsConditions ?? (_orderByItemsConditions = new Collection<PageableSelectCondition>()); }
		}

		/// <summary>
		/// Reading OrderByItemsConditions creates an empty collection, but this stays false until
		/// at least one condition has been added.
		/// </summary>
		public bool HasOrderByItemsConditions {
			get {
				return _orderByItemsConditions != null && _orderByItemsConditions.Count > 0;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// This replaces only the left expression and the last-value parameter, creating the
		/// primary condition if needed. OrderByItem keeps whatever it held before, so call a
		/// constructor or set it yourself when ordering matters.
		/// </summary>
		public void SetPrimaryConditionProperties(QueryColumnExpression leftExpression,
				string lastValueParameterName, object lastValueParameterValue) {
			PrimaryCondition.LeftExpression = leftExpression;
			PrimaryCondition.LastValueParameter = new QueryParameter(lastValueParameterName, lastValueParameterValue);
		}

		public void SetPrimaryConditionProperties(QueryColumnExpression leftExpression,
				string lastValueParameterName, object lastValueParameterValue,
				DataValueType lastValueParameterValueType) {
			PrimaryCondition.LeftExpression = leftExpression;
			PrimaryCondition.LastValueParameter = new QueryParameter(
				lastValueParameterName, lastValueParameterValue, lastValueParameterValueType);
		}

		public void SetPrimaryConditionProperties(QueryColumnExpression leftExpression,
				string lastValueParameterName, object lastValueParameterValue, string lastValueParameterValueTypeName) {
			PrimaryCondition.LeftExpression = leftExpression;
			PrimaryCondition.LastValueParameter = new QueryParameter(
				lastValueParameterName, lastValueParameterValue, lastValueParameterValueTypeName);
		}

		/// <summary>
		/// This is the only AddCondition overload that sets an order-by item. Each call appends a
		/// new condition to the end of the list without checking for duplicates, and returns it so
		/// the caller can adjust it further.
		/// </summary>
		public PageableSelectCondition AddCondition(QueryColumnExpression leftExpression, OrderByItem orderByItem,
				QueryParameter lastValueParameter) {
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				OrderByItem = orderByItem,
				LastValueParameter = lastValueParameter
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		/// <summary>
		/// The condition gets no order-by item here, and the caller's expression and parameter are
		/// stored without copying.
		/// </summary>
		public PageableSelectCondition AddCondition(QueryColumnExpression leftExpression,
				QueryParameter lastValueParameter) {
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				LastValueParameter = lastValueParameter
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		/// <summary>
		/// The column name serves both as the expression and as its alias, so "Name" becomes a
		/// column "Name" aliased "Name".
		/// </summary>
		public PageableSelectCondition AddCondition(string columnName,
				string lastValueParameterName, object lastValueParameterValue) {
			var leftExpression = new QueryColumnExpression(columnName) {
				Alias = columnName
			};
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				LastValueParameter = new QueryParameter(
					lastValueParameterName, lastValueParameterValue)
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		public PageableSelectCondition AddCondition(string columnName,
				string lastValueParameterName, object lastValueParameterValue,
				DataValueType lastValueParameterValueType) {
			var leftExpression = new QueryColumnExpression(columnName) {
				Alias = columnName
			};
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				LastValueParameter = new QueryParameter(
					lastValueParameterName, lastValueParameterValue, lastValueParameterValueType)
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		public PageableSelectCondition AddCondition(string columnName,
				string lastValueParameterName, object lastValueParameterValue, string lastValueParameterValueTypeName) {
			var leftExpression = new QueryColumnExpression(columnName) {
				Alias = columnName
			};
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				LastValueParameter = new QueryParameter(
					lastValueParameterName, lastValueParameterValue, lastValueParameterValueTypeName)
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		public PageableSelectCondition AddCondition(string sourceAlias, string sourceColumnName,
				string lastValueParameterName, object lastValueParameterValue,
				DataValueType lastValueParameterValueType) {
			// The alias is the bare column name without the source alias. For example, source "t"
			// and column "Name" give a source column aliased "Name".
			var leftExpression = Column.SourceColumn(sourceAlias, sourceColumnName);
			leftExpression.Alias = sourceColumnName;
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				LastValueParameter = new QueryParameter(
					lastValueParameterName, lastValueParameterValue, lastValueParameterValueType)
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		/// <summary>
		/// This matches the overload above, but the parameter type is passed by name rather than as
		/// a DataValueType.
		/// </summary>
		public PageableSelectCondition AddCondition(string sourceAlias, string sourceColumnName,
				string lastValueParameterName, object lastValueParameterValue, string lastValueParameterValueTypeName) {
			var leftExpression = Column.SourceColumn(sourceAlias, sourceColumnName);
			leftExpression.Alias = sourceColumnName;
			var condition = new PageableSelectCondition {
				LeftExpression = leftExpression,
				LastValueParameter = new QueryParameter(
					lastValueParameterName, lastValueParameterValue, lastValueParameterValueTypeName)
			};
			OrderByItemsConditions.Add(condition);
			return condition;
		}

		#endregion

	}
}

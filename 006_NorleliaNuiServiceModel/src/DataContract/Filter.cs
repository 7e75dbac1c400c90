namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#region Class: Filter

	/// <summary>
	/// A filter of a query as the client sends it: a group of filters (<see cref="FilterType.FilterGroup"/>)
	/// or a single condition.
	/// </summary>
	public class Filter
	{
		/// <summary>
		/// Key of the filter.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Kind of the filter.
		/// </summary>
		public FilterType FilterType { get; set; }

		/// <summary>
		/// Filters of a group, by key.
		/// </summary>
		public Dictionary<string, Filter> Items { get; set; }

		/// <summary>
		/// Logical operation that joins the filters of a group.
		/// </summary>
		public LogicalOperationStrict LogicalOperation { get; set; }

		/// <summary>
		/// Whether the filter takes part in the query; a filter that does not say so takes part.
		/// </summary>
		public bool IsEnabled { get; set; } = true;

		/// <summary>
		/// Whether the condition is negated.
		/// </summary>
		public bool IsNot { get; set; }

		/// <summary>
		/// For a null check: true checks for null, false for a value.
		/// </summary>
		public bool IsNull { get; set; }

		/// <summary>
		/// Whether the filter is set on an aggregated column (a sub-query).
		/// </summary>
		public bool IsAggregative { get; set; }

		/// <summary>
		/// Whether date and time parameters are cut to the date.
		/// </summary>
		public bool TrimDateTimeParameterToDate { get; set; }

		/// <summary>
		/// Comparison of the condition.
		/// </summary>
		public FilterComparisonType ComparisonType { get; set; }

		/// <summary>
		/// Left side of the condition.
		/// </summary>
		public BaseExpression LeftExpression { get; set; }

		/// <summary>
		/// Right side of a comparison.
		/// </summary>
		public BaseExpression RightExpression { get; set; }

		/// <summary>
		/// Values of an "in" condition.
		/// </summary>
		public BaseExpression[] RightExpressions { get; set; }

		/// <summary>
		/// Lower bound of a "between" condition.
		/// </summary>
		public BaseExpression RightLessExpression { get; set; }

		/// <summary>
		/// Upper bound of a "between" condition.
		/// </summary>
		public BaseExpression RightGreaterExpression { get; set; }

		/// <summary>
		/// Filters of the sub-query of an "exists" condition.
		/// </summary>
		public Filters SubFilters { get; set; }
	}

	#endregion
}

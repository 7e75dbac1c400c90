/*
 * Turns one data source filter into a query filter. The filter either compares a left expression
 * with a right one or, for Exists and NotExists, checks records over the right expression's column
 * path. ToEntitySchemaQueryFilter picks the branch and uses CreateExpression, and
 * CreateFunctionExpression for functions, to build the query expressions. AddSubFilters then puts
 * the SubFilters group into the sub query of an exists or aggregation expression. The SubFilters
 * setter links the group back to this filter through ParentItem, and RemoveSubFilters undoes that
 * link.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: DataSourceFilter

	/// <summary>
	/// A filter of a data source: a left expression compared with a right expression. An
	/// exists or aggregation filter over a back reference holds sub filters that limit the
	/// records of the sub query.
	/// </summary>
	public class DataSourceFilter : StateManagedItem, IDataSourceFilterItem, IDesignItem
	{
		#region Fields: Private

		private LocalizableString _caption;
		private DataSourceFilterCollection _subFilters;
		private bool _isDesignMode;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Each new filter gets its own identifier and starts enabled.
		/// </summary>
		public DataSourceFilter() {
			UId = Guid.NewGuid();
			IsEnabled = true;
		}

		public DataSourceFilter(EntitySchema rootSchema, FilterComparisonType comparisonType) : this() {
			RootSchema = rootSchema;
			ComparisonType = comparisonType;
		}

		public DataSourceFilter(EntitySchema rootSchema, FilterComparisonType comparisonType,
				DataSourceFilterExpression leftExpression, DataSourceFilterExpression rightExpression)
				: this(rootSchema, comparisonType) {
			LeftExpression = leftExpression;
			RightExpression = rightExpression;
		}

		/// <summary>
		/// The copy keeps the source's UId, so FindByUId finds it under the same identifier. Its
		/// expressions are new objects, not shared with the source.
		/// </summary>
		public DataSourceFilter(DataSourceFilter source) {
			UId = source.UId;
			ID = source.ID;
			Name = source.Name;
			RootSchema = source.RootSchema;
			ComparisonType = source.ComparisonType;
			IsEnabled = source.IsEnabled;
			UseDisplayValue = source.UseDisplayValue;
			TrimDateTimeParameterToDate = source.TrimDateTimeParameterToDate;
			if (source.LeftExpression != null) {
				LeftExpression = new DataSourceFilterExpression(source.LeftExpression);
			}
			if (source.RightExpression != null) {
				RightExpression = new DataSourceFilterExpression(source.RightExpression);
			}
			if (source._subFilters != null) {
				// A null owner means this call gives the copied group and its items no owner. The
				// SubFilters setter then sets the copy as the group's ParentItem.
				SubFilters = new DataSourceFilterCollection(source._subFilters, null);
			}
		}

		#endregion

		#region Properties: Public

		public string ID { get; set; }

		public Guid UId { get; set; }

		public string Name { get; set; }

		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}

		public bool IsEnabled { get; set; }

		public DataSourceFilterCollection ParentGroup { get; set; }

		/// <summary>
		/// Gets or sets the schema the column paths of the filter start from.
		/// </summary>
		public EntitySchema RootSchema { get; set; }

		public FilterComparisonType ComparisonType { get; set; }

		public DataSourceFilterExpression LeftExpression { get; set; }

		public DataSourceFilterExpression RightExpression { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether parameters are compared by their display text.
		/// </summary>
		public bool UseDisplayValue { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether date-time parameters are cut to the date.
		/// </summary>
		public bool TrimDateTimeParameterToDate { get; set; }

		/// <summary>
		/// Gets a value indicating whether the filter checks that records exist.
		/// </summary>
		public bool IsComparisonTypeExists {
			get {
				return ComparisonType == FilterComparisonType.Exists || ComparisonType == FilterComparisonType.NotExists;
			}
		}

		/// <summary>
		/// Gets or sets the sub filters; null when the filter has none.
		/// </summary>
		public DataSourceFilterCollection SubFilters {
			get {
				return _subFilters;
			}
			set {
				_subFilters = value;
				if (value != null) {
					// This back link tells the group which filter it filters for. RemoveSubFilters
					// clears it again before dropping the group.
					value.ParentItem = this;
				}
			}
		}

		public bool IsInherited {
			get {
				return false;
			}
		}

		public bool IsOverride {
			get {
				return false;
			}
		}

		public Guid CreatedInSchemaUId { get; set; }

		public Guid ModifiedInSchemaUId { get; set; }

		public IMetaSchema ParentSchema { get; set; }

		public bool IsDesignMode {
			get {
				// When the owner is a page control, its design mode wins and the stored value is
				// ignored.
				var pageControl = Owner as PageControl;
				return pageControl == null ? _isDesignMode : pageControl.IsDesignMode;
			}
			set {
				_isDesignMode = value;
			}
		}

		#endregion

		#region Methods: Private

		private object GetParameterValue(DataSourceFilterExpressionParameterValue parameter) {
			// UseDisplayValue chooses the text shown to the user over the stored value. With
			// trimming on, a DateTime of 14:30 on some day becomes midnight of that day, so the
			// comparison covers only the date part.
			object value = UseDisplayValue ? parameter.DisplayValue : parameter.Value;
			if (TrimDateTimeParameterToDate && value is DateTime) {
				value = ((DateTime)value).Date;
			}
			return value;
		}

		private EntitySchemaQueryExpression CreateFunctionExpression(EntitySchemaQuery query,
				DataSourceFilterExpression expression) {
			switch (expression.Function) {
				case DataSourceFilterFunction.Upper:
					return new EntitySchemaQueryExpression(query.CreateUpperFunction(expression.TargetColumnPath));
				case DataSourceFilterFunction.DatePart:
					// The DatePart interval comes from the expression's FunctionParameters under
					// this key.
					var interval = (EntitySchemaDatePartQueryFunctionInterval)
						expression.FunctionParameters["DatePartFunctionInterval"];
					return new EntitySchemaQueryExpression(query.CreateDatePartFunction(interval,
						expression.TargetColumnPath));
				// Upper and DatePart are the only functions that can be turned into query
				// expressions.
				default:
					throw new NotSupportedException(string.Format("Filter function {0} is not supported.",
						expression.Function));
			}
		}

		private EntitySchemaQueryExpression CreateExpression(EntitySchemaQuery query,
				DataSourceFilterExpression expression) {
			switch (expression.Type) {
				case DataSourceFilterExpressionType.SchemaColumn:
					return query.CreateSchemaColumnExpression(expression.TargetColumnPath);
				case DataSourceFilterExpressionType.Aggregation:
					// An aggregation over a back reference has a sub query, and the sub filters
					// narrow the records it aggregates.
					EntitySchemaQueryExpression aggregation =
						query.CreateAggregationEntitySchemaExpression(expression.TargetColumnPath, expression.AggregationType);
					AddSubFilters(aggregation);
					return aggregation;
				case DataSourceFilterExpressionType.Function:
					return CreateFunctionExpression(query, expression);
				default:
					// Parameter and None expressions reach this default only if a caller passes
					// them. ToEntitySchemaQueryFilter handles both itself before it calls this
					// method.
					throw new NotSupportedException(string.Format("Filter expression {0} is not supported here.",
						expression.Type));
			}
		}

		private void AddSubFilters(EntitySchemaQueryExpression subQueryExpression) {
			// Nothing is added when there are no sub filters or the expression has no sub query to
			// filter.
			if (_subFilters == null || _subFilters.Count == 0 || subQueryExpression.SubQuery == null) {
				return;
			}
			EntitySchemaQuery subQuery = subQueryExpression.SubQuery;
			// The whole sub filter group becomes one nested group of the sub query and is built
			// against that sub query, not the outer one.
			subQuery.Filters.Add(_subFilters.ToEntitySchemaQueryFilterCollection(subQuery));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates the empty sub filters of the filter.
		/// </summary>
		public void InitializeSubFilters() {
			// The new group takes the filter's owner, and the setter makes this filter its
			// ParentItem.
			SubFilters = new DataSourceFilterCollection {
				Owner = Owner
			};
		}

		/// <summary>
		/// Removes the sub filters of the filter.
		/// </summary>
		public void RemoveSubFilters() {
			if (_subFilters != null) {
				_subFilters.ParentItem = null;
			}
			_subFilters = null;
		}

		/// <summary>
		/// Converts the filter into a filter of the query.
		/// </summary>
		/// <param name="query">Query the filter is built for.</param>
		public EntitySchemaQueryFilter ToEntitySchemaQueryFilter(EntitySchemaQuery query) {
			EntitySchemaQueryFilter filter;
			// An exists filter uses only the right expression's column path, and the left
			// expression is not read at all.
			if (IsComparisonTypeExists) {
				filter = query.CreateExistsFilter(RightExpression.TargetColumnPath);
				// The comparison type is set after creation so that NotExists is kept as
				// NotExists.
				filter.ComparisonType = ComparisonType;
				// Each right expression's sub query receives the sub filters.
				foreach (EntitySchemaQueryExpression right in filter.RightExpressions) {
					AddSubFilters(right);
				}
			} else {
				filter = new EntitySchemaQueryFilter(ComparisonType) {
					LeftExpression = CreateExpression(query, LeftExpression)
				};
				if (RightExpression != null) {
					if (RightExpression.Type == DataSourceFilterExpressionType.Parameter) {
						// Every parameter value becomes its own right expression, so three values
						// give three right expressions.
						foreach (DataSourceFilterExpressionParameterValue parameter in RightExpression.Parameters) {
							object value = GetParameterValue(parameter);
							// Without a DataValueType, the parameter expression is created from
							// the value alone.
							filter.RightExpressions.Add(RightExpression.DataValueType == null
								? EntitySchemaQuery.CreateParameterExpression(value)
								: EntitySchemaQuery.CreateParameterExpression(value, RightExpression.DataValueType));
						}
					} else if (RightExpression.Type != DataSourceFilterExpressionType.None) {
						filter.RightExpressions.Add(CreateExpression(query, RightExpression));
					}
				}
			}
			// Both branches copy IsEnabled and Name onto the result.
			filter.IsEnabled = IsEnabled;
			filter.Name = Name;
			return filter;
		}

		#endregion
	}

	#endregion
}

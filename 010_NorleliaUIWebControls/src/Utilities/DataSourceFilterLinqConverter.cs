/*
 * Translates a tree of data source filters into a LINQ expression over an EntityCollection, then
 * either returns it as a filtered, sorted and size-limited IQueryable<Entity> or runs one
 * aggregate over it. Both public entry points start from the collection's AsQueryable expression,
 * create one parameter named entity, and wrap the root in Queryable.Where, then OrderBy/ThenBy and
 * Take, or in a single aggregate call. The filter tree is walked recursively. Each enabled filter
 * becomes a boolean node, and each collection's nodes are folded with AndAlso or OrElse. Macro
 * operands such as relative periods become pairs of constant bounds, computed from system values
 * read through the user connection at build time. Column values are read through
 * Entity.GetTypedColumnValue or GetColumnValue, bound by reflection.
 */
namespace Norlelia.UI.WebControls.Utilities {
	#region Using Directives
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Controls;
	#endregion

	/// <summary>
	/// Представляет конвертер набора фильтров в LINQ-выражение.
	/// </summary>
	public class DataSourceFilterLinqConverter {
		#region Constants: Private
		/// <summary>
		/// System value name read by every date, week, month, quarter, half-year and year macro;
		/// hour macros read "CurrentDateTime" instead.
		/// </summary>
		private const string CurrentDateSystemValueName = "CurrentDate";
		#endregion

		#region Constructors: Public
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DataSourceFilterLinqConverter"/>.
		/// </summary>
		/// <param name="userConnection">Пользовательское подключение.</param>
		///<exception cref="ArgumentNullOrEmptyException"><paramref name="userConnection"/> is <see langword="null"/>.
		/// </exception>
		public DataSourceFilterLinqConverter(UserConnection userConnection) {
			// The connection is the only source of system values such as the current user and
			// current date, so every macro would fail later without it.
			if (userConnection == null) {
				throw new ArgumentNullOrEmptyException("userConnection");
			}
			// Kept for the lifetime of the converter; every macro evaluation reads system values
			// through it again.
			UserConnection = userConnection;
		}
		#endregion

		#region Properties: Private

		/// <summary>
		/// Пользовательское подключение.
		/// </summary>
		[NotNull]
		private UserConnection UserConnection { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Looks the system value up by name in the connection's SystemValueManager and evaluates
		/// it for that connection; the result is captured as a constant when the expression is
		/// built, not when the query runs.
		/// </summary>
		[ItemNotNull]
		private object GetCurrentSystemValue([NotNull] string systemValueName) {
			return UserConnection.SystemValueManager.GetInstanceByName(systemValueName).GetValue(UserConnection);
		}

		/// <summary>
		/// Rejects Aggregation and SchemaColumn expressions whose TargetColumnPath is null or
		/// empty, before any column lookup by path is attempted. Parameter, Function and Macros
		/// expressions pass unchecked. Aggregation passes this check only to reach the
		/// NotSupportedException branch in BuildExpression.
		/// </summary>
		private void CheckDataSourceFilterExpression([NotNull] DataSourceFilterExpression dataSourceFilterExpression) {
			var isSchemaColumnExpression = dataSourceFilterExpression.Type == DataSourceFilterExpressionType.Aggregation
				|| dataSourceFilterExpression.Type == DataSourceFilterExpressionType.SchemaColumn;
			if (isSchemaColumnExpression) {
				bool columnPathIsEmpty = string.IsNullOrEmpty(dataSourceFilterExpression.TargetColumnPath);
				if (columnPathIsEmpty) {
					throw new InvalidObjectStateException();
				}
			}
		}

		/// <summary>
		/// Every lambda built from one call to BuildQuery or ExecuteQuery must reuse the same
		/// ParameterExpression instance, because expression trees bind parameters by reference, not
		/// by name.
		/// </summary>
		[NotNull]
		private ParameterExpression BuildParameterExpression([NotNull] string parameterName) {
			return Expression.Parameter(typeof(Entity), parameterName);
		}

		/// <summary>
		/// Offset 0 returns the system value exactly as read. Any other offset goes through
		/// DateTimeToDate(currentDate, offset, false), so the bound for offset 0 and the bound for
		/// offset 1 come from different code paths.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentDateMacrosExpression(int offset) {
			var currentDate = (DateTime)GetCurrentSystemValue(CurrentDateSystemValueName);
			var valueExpression = Expression.Constant(offset == 0
				? currentDate
				: DateTimeUtilities.DateTimeToDate(currentDate, offset, false));
			return valueExpression;
		}

		/// <summary>
		/// Bound for a week macro: the current date passed with the offset to
		/// DateTimeUtilities.StartOfWeek; offset 0 is the reference week, positive offsets later,
		/// negative earlier.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentWeekMacrosExpression(int offset) {
			var currentDate = (DateTime)GetCurrentSystemValue(CurrentDateSystemValueName);
			var valueExpression = Expression.Constant(DateTimeUtilities.StartOfWeek(currentDate, offset));
			return valueExpression;
		}

		/// <summary>
		/// Same pattern as the week builder, using StartOfMonth; the system value is cast to
		/// DateTime, so it must be one.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentMonthMacrosExpression(int offset) {
			var currentDate = (DateTime)GetCurrentSystemValue(CurrentDateSystemValueName);
			var valueExpression = Expression.Constant(DateTimeUtilities.StartOfMonth(currentDate, offset));
			return valueExpression;
		}

		/// <summary>
		/// Same pattern using StartOfQuarter with the given offset.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentQuarterMacrosExpression(int offset) {
			var currentDate = (DateTime)GetCurrentSystemValue(CurrentDateSystemValueName);
			var valueExpression = Expression.Constant(DateTimeUtilities.StartOfQuarter(currentDate, offset));
			return valueExpression;
		}

		/// <summary>
		/// Same pattern using StartOfHalfYear with the given offset.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentHalfYearMacrosExpression(int offset) {
			var currentDate = (DateTime)GetCurrentSystemValue(CurrentDateSystemValueName);
			var valueExpression = Expression.Constant(DateTimeUtilities.StartOfHalfYear(currentDate, offset));
			return valueExpression;
		}

		/// <summary>
		/// Same pattern using StartOfYear with the given offset.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentYearMacrosExpression(int offset) {
			var currentDate = (DateTime)GetCurrentSystemValue(CurrentDateSystemValueName);
			var valueExpression = Expression.Constant(DateTimeUtilities.StartOfYear(currentDate, offset));
			return valueExpression;
		}

		/// <summary>
		/// Hour bounds read the "CurrentDateTime" system value rather than CurrentDate, then shift
		/// it through StartOfHour by the offset.
		/// </summary>
		[NotNull]
		private Expression BuildCurrentHourMacrosExpression(int offset) {
			var currentDate = (DateTime) GetCurrentSystemValue("CurrentDateTime");
			var valueExpression = Expression.Constant(DateTimeUtilities.StartOfHour(currentDate, offset));
			return valueExpression;
		}

		/// <summary>
		/// Turns a macro into a single constant bound. Previous and Next variants reuse the base
		/// builder with the offset shifted by -1 or +1. For example, CurrentNextWeek with offset 2
		/// calls BuildCurrentWeekMacrosExpression(3), and CurrentPreviousMonth with offset 0 calls
		/// it for month -1. CurrentUser and CurrentUserContact ignore the offset. Interval macros
		/// are not handled here and throw; the overload below maps them onto these cases first.
		/// </summary>
		[NotNull]
		private Expression BuildMacrosExpression(EntitySchemaQueryMacrosType macrosType, int offset = 0) {
			switch (macrosType) {
				case EntitySchemaQueryMacrosType.CurrentUser:
					return Expression.Constant(GetCurrentSystemValue("CurrentUser"));
				case EntitySchemaQueryMacrosType.CurrentUserContact:
					return Expression.Constant(GetCurrentSystemValue("CurrentUserContact"));
				case EntitySchemaQueryMacrosType.CurrentPreviousDate:
					return BuildCurrentDateMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentDate:
					return BuildCurrentDateMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextDate:
					return BuildCurrentDateMacrosExpression(offset + 1);
				case EntitySchemaQueryMacrosType.CurrentPreviousWeek:
					return BuildCurrentWeekMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentWeek:
					return BuildCurrentWeekMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextWeek:
					return BuildCurrentWeekMacrosExpression(offset + 1);
				case EntitySchemaQueryMacrosType.CurrentPreviousMonth:
					return BuildCurrentMonthMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentMonth:
					return BuildCurrentMonthMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextMonth:
					return BuildCurrentMonthMacrosExpression(offset + 1);
				case EntitySchemaQueryMacrosType.CurrentPreviousQuarter:
					return BuildCurrentQuarterMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentQuarter:
					return BuildCurrentQuarterMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextQuarter:
					return BuildCurrentQuarterMacrosExpression(offset + 1);
				case EntitySchemaQueryMacrosType.CurrentPreviousHalfYear:
					return BuildCurrentHalfYearMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentHalfYear:
					return BuildCurrentHalfYearMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextHalfYear:
					return BuildCurrentHalfYearMacrosExpression(offset + 1);
				case EntitySchemaQueryMacrosType.CurrentPreviousYear:
					return BuildCurrentYearMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentYear:
					return BuildCurrentYearMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextYear:
					return BuildCurrentYearMacrosExpression(offset + 1);
				case EntitySchemaQueryMacrosType.CurrentPreviousHour:
					return BuildCurrentHourMacrosExpression(offset - 1);
				case EntitySchemaQueryMacrosType.CurrentHour:
					return BuildCurrentHourMacrosExpression(offset);
				case EntitySchemaQueryMacrosType.CurrentNextHour:
					return BuildCurrentHourMacrosExpression(offset + 1);
				default:
					throw new Common.UnsupportedTypeException(macrosType.ToString());
			}
		}

		/// <summary>
		/// Half-open range [macro(0), macro(N)) for next-N intervals. With CurrentNextDate and N =
		/// 3, the lower bound is the date at offset 1 and the upper is the date at offset 4, so the
		/// range covers the next three days. Each BuildMacrosExpression call reads the system value
		/// again.
		/// </summary>
		[NotNull]
		private Expression BuildNextNPeriodsEqualExpression([NotNull] Expression leftExpression, EntitySchemaQueryMacrosType macrosType,
				int periodsCount) {
			Expression moreThanCurrentDateExpression = BuildComparisonExpression(leftExpression,
				BuildMacrosExpression(macrosType), FilterComparisonType.GreaterOrEqual);
			Expression lessThanCurrentDaysExpression = BuildComparisonExpression(leftExpression,
				BuildMacrosExpression(macrosType, periodsCount), FilterComparisonType.Less);
			Expression resultExpression = BuildLogicalExpressionAnd(moreThanCurrentDateExpression,
				lessThanCurrentDaysExpression);
			return resultExpression;
		}

		/// <summary>
		/// Half-open range [macro(-N), macro(0)) for previous-N intervals. With CurrentDate and N =
		/// 3, this keeps values from the date at offset -3 up to, but not including, the date at
		/// offset 0.
		/// </summary>
		[NotNull]
		private Expression BuildPreviousNPeriodsEqualExpression([NotNull] Expression 
			leftExpression, EntitySchemaQueryMacrosType macrosType, int periodsCount) {
			Expression moreThanCurrentDateExpression = BuildComparisonExpression(leftExpression,
				BuildMacrosExpression(macrosType, -periodsCount), FilterComparisonType.GreaterOrEqual);
			Expression lessThanCurrentDaysExpression = BuildComparisonExpression(leftExpression,
				BuildMacrosExpression(macrosType), FilterComparisonType.Less);
			Expression resultExpression = BuildLogicalExpressionAnd(moreThanCurrentDateExpression,
				lessThanCurrentDaysExpression);
			return resultExpression;
		}

		/// <summary>
		/// Half-open range covering exactly one period of the macro. For CurrentMonth it is [month
		/// 0, month 1). For CurrentPreviousMonth both offsets shift down by one, giving [month -1,
		/// month 0).
		/// </summary>
		[NotNull]
		private Expression BuildStandartPeriodEqualExpression([NotNull] Expression leftExpression,
				EntitySchemaQueryMacrosType macrosType) {
			Expression moreThanCurrentDateExpression = BuildComparisonExpression(leftExpression,
				BuildMacrosExpression(macrosType), FilterComparisonType.GreaterOrEqual);
			Expression lessThanCurrentDaysExpression = BuildComparisonExpression(leftExpression,
				BuildMacrosExpression(macrosType, 1), FilterComparisonType.Less);
			Expression resultExpression = BuildLogicalExpressionAnd(moreThanCurrentDateExpression,
				lessThanCurrentDaysExpression);
			return resultExpression;
		}

		/// <summary>
		/// Maps each comparison onto the period's half-open range [macro(0), macro(1)). Less means
		/// before the start and LessOrEqual means before the next start. GreaterOrEqual means at or
		/// after the start, and Greater means at or after the next start. Equal and NotEqual test
		/// membership in the range. Every other comparison type throws.
		/// </summary>
		[NotNull]
		private Expression BuildStandartPeriodExpression([NotNull] Expression leftExpression, 
				FilterComparisonType comparisonType, EntitySchemaQueryMacrosType macrosType) {
			switch (comparisonType) {
				case FilterComparisonType.Less:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType), comparisonType);
				case FilterComparisonType.LessOrEqual:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType, 1),
						FilterComparisonType.Less);
				case FilterComparisonType.Equal:
					return BuildStandartPeriodEqualExpression(leftExpression, macrosType);
				case FilterComparisonType.NotEqual:
					return Expression.Not(BuildStandartPeriodEqualExpression(leftExpression, macrosType));
				case FilterComparisonType.GreaterOrEqual:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType),
						FilterComparisonType.GreaterOrEqual);
				case FilterComparisonType.Greater:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType, 1),
						FilterComparisonType.GreaterOrEqual);
				default:
					throw new UnsupportedTypeException(comparisonType.ToString());
			}
		}

		/// <summary>
		/// Same mapping as the single-period case, but the range is [macro(0), macro(N)). With N =
		/// 3 and CurrentNextDate, Less becomes &lt; date+1 and LessOrEqual becomes &lt; date+4.
		/// GreaterOrEqual becomes &gt;= date+1, and Greater becomes &gt;= date+4. N = 0 makes both
		/// bounds the same and Equal matches nothing.
		/// </summary>
		[NotNull]
		private Expression BuildNextNPeriodsExpression([NotNull] Expression leftExpression, 
				FilterComparisonType comparisonType, EntitySchemaQueryMacrosType macrosType, int periodsCount) {
			switch (comparisonType) {
				case FilterComparisonType.Less:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType), comparisonType);
				case FilterComparisonType.LessOrEqual:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType, periodsCount),
						FilterComparisonType.Less);
				case FilterComparisonType.Equal:
					return BuildNextNPeriodsEqualExpression(leftExpression, macrosType, periodsCount);
				case FilterComparisonType.NotEqual:
					return Expression.Not(BuildNextNPeriodsEqualExpression(leftExpression, macrosType, periodsCount));
				case FilterComparisonType.GreaterOrEqual:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType),
						FilterComparisonType.GreaterOrEqual);
				case FilterComparisonType.Greater:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType, periodsCount),
						FilterComparisonType.GreaterOrEqual);
				default:
					throw new UnsupportedTypeException(comparisonType.ToString());
			}
		}

		/// <summary>
		/// Mirror of the next-N mapping over [macro(-N), macro(0)). With N = 3 and CurrentDate,
		/// Less becomes &lt; date-3 and LessOrEqual becomes &lt; date+0. GreaterOrEqual becomes
		/// &gt;= date-3, and Greater becomes &gt;= date+0.
		/// </summary>
		[NotNull]
		private Expression BuildPreviousNPeriodsExpression([NotNull] Expression leftExpression,
				FilterComparisonType comparisonType, EntitySchemaQueryMacrosType macrosType, int periodsCount) {
			switch (comparisonType) {
				case FilterComparisonType.Less:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType, -periodsCount),
						comparisonType);
				case FilterComparisonType.LessOrEqual:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType),
						FilterComparisonType.Less);
				case FilterComparisonType.Equal:
					return BuildPreviousNPeriodsEqualExpression(leftExpression, macrosType, periodsCount);
				case FilterComparisonType.NotEqual:
					return Expression.Not(BuildPreviousNPeriodsEqualExpression(leftExpression, macrosType, 
						periodsCount));
				case FilterComparisonType.GreaterOrEqual:
					return BuildComparisonExpression(leftExpression,
						BuildMacrosExpression(macrosType, -periodsCount), FilterComparisonType.GreaterOrEqual);
				case FilterComparisonType.Greater:
					return BuildComparisonExpression(leftExpression, BuildMacrosExpression(macrosType), 
						FilterComparisonType.GreaterOrEqual);
				default:
					throw new UnsupportedTypeException(comparisonType.ToString());
			}
		}

		/// <summary>
		/// Chooses how a macro on the right side becomes a boolean node. User macros are compared
		/// directly with the requested operator. Day intervals count from CurrentNextDate going
		/// forward and from CurrentDate going back. Hour intervals count from CurrentHour in both
		/// directions, with daysCount holding the number of hours. Every other macro is treated as
		/// a single period.
		/// </summary>
		[NotNull]
		private Expression BuildMacrosExpression(
			[NotNull] Expression leftExpression, FilterComparisonType comparisonType, EntitySchemaQueryMacrosType macrosType,
			int daysCount = 0) {
			switch (macrosType) {
				case EntitySchemaQueryMacrosType.CurrentUser:
				case EntitySchemaQueryMacrosType.CurrentUserContact:
					return BuildComparisonExpression(leftExpression, 
						BuildMacrosExpression(macrosType), comparisonType);
				case EntitySchemaQueryMacrosType.CurrentDaysInterval:
					return BuildNextNPeriodsExpression(leftExpression, comparisonType, 
						EntitySchemaQueryMacrosType.CurrentNextDate, daysCount);
				case EntitySchemaQueryMacrosType.CurrentPreviousDaysInterval:
					return BuildPreviousNPeriodsExpression(leftExpression, comparisonType, 
						EntitySchemaQueryMacrosType.CurrentDate, daysCount);
				case EntitySchemaQueryMacrosType.CurrentHoursInterval:
					return BuildNextNPeriodsExpression(leftExpression, comparisonType,
						EntitySchemaQueryMacrosType.CurrentHour, daysCount);
				case EntitySchemaQueryMacrosType.CurrentPreviousHoursInterval:
					return BuildPreviousNPeriodsExpression(leftExpression, comparisonType,
						EntitySchemaQueryMacrosType.CurrentHour, daysCount);
				default:
					return BuildStandartPeriodExpression(leftExpression, comparisonType, macrosType);
			}
		}

		/// <summary>
		/// Only the first parameter of the expression is read. UseDisplayValue decides whether its
		/// Value or its DisplayValue becomes the operand.
		/// </summary>
		private object GetParameterValue([NotNull] DataSourceFilter dataSourceFilter, 
				[NotNull] DataSourceFilterExpression dataSourceFilterExpression) {
			DataSourceFilterExpressionParametersCollection expressionParameters =
				dataSourceFilterExpression.Parameters;
			if (!dataSourceFilter.UseDisplayValue) {
				return expressionParameters[0].Value;
			}
			return expressionParameters[0].DisplayValue;
		}

		/// <summary>
		/// Finds Entity.GetTypedColumnValue by its single string parameter, closes it over the
		/// column's value type, and emits entity.GetTypedColumnValue&lt;T&gt;(columnName). The
		/// node's type is therefore T, which the comparison and sort lambdas rely on.
		/// </summary>
		[NotNull]
		private Expression BuildGetTypedColumnValueExpression(
				[NotNull] ParameterExpression parameterExpression, [NotNull] string columnName,
				[NotNull] Type columnValueType) {
			MethodInfo methodInfo = typeof(Entity).GetMethod("GetTypedColumnValue", new[] { typeof(string) });
			MethodInfo genericMethodInfo = methodInfo.MakeGenericMethod(columnValueType);
			return Expression.Call(parameterExpression, genericMethodInfo, Expression.Constant(columnName));
		}

		/// <summary>
		/// Builds one operand. A SchemaColumn resolves its path against the filter's root schema
		/// and reads the typed value by ColumnValueName. A Parameter becomes a constant, trimmed
		/// through DateTimeToDate at offset 0 when requested, which requires a DateTime value.
		/// Comparison nodes need both operand types to match, so a parameter value whose runtime
		/// type differs from the column's value type makes Expression.Equal and the others throw.
		/// </summary>
		private Expression BuildExpression(ParameterExpression parameterExpression, DataSourceFilter dataSourceFilter, 
				DataSourceFilterExpression dataSourceFilterExpression, bool isNeededTrimDateTimeToDateCondition = false) {
			CheckDataSourceFilterExpression(dataSourceFilterExpression);
			switch (dataSourceFilterExpression.Type) {
				case DataSourceFilterExpressionType.SchemaColumn:
					var columnValueType = dataSourceFilterExpression.DataValueType.ValueType;
					string columnName = dataSourceFilter.RootSchema.GetSchemaColumnByPath(
						dataSourceFilterExpression.TargetColumnPath).ColumnValueName;
					return BuildGetTypedColumnValueExpression(parameterExpression, columnName, columnValueType);
				case DataSourceFilterExpressionType.Parameter:
					object parameterValue = GetParameterValue(dataSourceFilter, dataSourceFilterExpression);
					// Trimming the right operand matters for Less, Greater and the other ordering
					// comparisons; Equal and NotEqual rebuild their own day range from the raw
					// parameter value instead.
					if (isNeededTrimDateTimeToDateCondition) {
						parameterValue = DateTimeUtilities.DateTimeToDate((DateTime)parameterValue, 0, false);
					}
					return Expression.Constant(parameterValue);
				case DataSourceFilterExpressionType.Function:
				default:
					throw new NotSupportedException(dataSourceFilterExpression.Type.ToString());
			}
		}

		/// <summary>
		/// The left operand must be string-typed, because the method is bound to
		/// string.StartsWith(string).
		/// </summary>
		[NotNull]
		private Expression BuildComparisonExpressionStartsWith([NotNull] Expression leftExpression, 
			[NotNull] Expression rightExpression) {
			MethodInfo methodInfo = typeof(string).GetMethod("StartsWith", new[] { typeof(string) });
			return Expression.Call(leftExpression, methodInfo, rightExpression);
		}

		/// <summary>
		/// Same requirement as StartsWith, bound to string.EndsWith(string).
		/// </summary>
		[NotNull]
		private Expression BuildComparisonExpressionEndsWith([NotNull] Expression leftExpression, 
			[NotNull] Expression rightExpression) {
			MethodInfo methodInfo = typeof(string).GetMethod("EndsWith", new[] { typeof(string) });
			return Expression.Call(leftExpression, methodInfo, rightExpression);
		}

		/// <summary>
		/// Same requirement, bound to string.Contains(string).
		/// </summary>
		[NotNull]
		private Expression BuildComparisonExpressionContains([NotNull] Expression leftExpression,
				[NotNull] Expression rightExpression) {
			MethodInfo methodInfo = typeof(string).GetMethod("Contains", new[] { typeof(string) });
			return Expression.Call(leftExpression, methodInfo, rightExpression);
		}

		/// <summary>
		/// Null tests read the untyped GetColumnValue, so they work for any column type, and pass
		/// the result to DataTypeUtilities.ValueIsNullOrEmpty. Any right operand is ignored. The
		/// column path is not passed through CheckDataSourceFilterExpression on this route.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
			Justification = "Проще читается всей логикой")]
		private Expression BuildComparisonExpressionIsNull([NotNull] ParameterExpression parameterExpression, 
				DataSourceFilter dataSourceFilter, DataSourceFilterExpression dataSourceFilterExpression) {
			MethodInfo valueIsNullOrEmptyMethodInfo = typeof(DataTypeUtilities).GetMethod("ValueIsNullOrEmpty", 
				new[] { typeof(object) });
			MethodInfo getColumnValueMethodInfo = typeof(Entity).GetMethod("GetColumnValue", 
				new[] { typeof(string) });
			string columnValueName = dataSourceFilter.RootSchema.GetSchemaColumnByPath(
				dataSourceFilterExpression.TargetColumnPath).ColumnValueName;
			var columnNameExpression = Expression.Constant(columnValueName);
			var getColumnValueExpression = Expression.Call(parameterExpression, getColumnValueMethodInfo, 
				columnNameExpression);
			return Expression.Call(valueIsNullOrEmptyMethodInfo, getColumnValueExpression);
		}

		/// <summary>
		/// Maps a comparison type onto an expression node. IsNull and IsNotNull are not handled
		/// here and throw, so BuildWhereExpression routes them elsewhere first. When trimming is
		/// requested, Equal and NotEqual ignore rightExpression and use the filter's parameter to
		/// build a whole-day range, so dataSourceFilter must not be null in that case.
		/// </summary>
		private Expression BuildComparisonExpression(Expression leftExpression, Expression rightExpression,
				FilterComparisonType comparisonType, bool isNeededTrimDateTimeToDateCondition = false,
				DataSourceFilter dataSourceFilter = null) {
			switch (comparisonType) {
				case FilterComparisonType.Equal:
					if (isNeededTrimDateTimeToDateCondition) {
						return BuildTrimDateTimeToDateEqualComparisonExpression(dataSourceFilter, leftExpression);
					}
					return Expression.Equal(leftExpression, rightExpression);
				case FilterComparisonType.NotEqual:
					if (isNeededTrimDateTimeToDateCondition) {
						return Expression.Not(BuildTrimDateTimeToDateEqualComparisonExpression(dataSourceFilter, leftExpression));
					}
					return Expression.NotEqual(leftExpression, rightExpression);
				case FilterComparisonType.Less:
					return Expression.LessThan(leftExpression, rightExpression);
				case FilterComparisonType.LessOrEqual:
					return Expression.LessThanOrEqual(leftExpression, rightExpression);
				case FilterComparisonType.Greater:
					return Expression.GreaterThan(leftExpression, rightExpression);
				case FilterComparisonType.GreaterOrEqual:
					return Expression.GreaterThanOrEqual(leftExpression, rightExpression);
				case FilterComparisonType.StartWith:
					return BuildComparisonExpressionStartsWith(leftExpression, rightExpression);
				case FilterComparisonType.NotStartWith:
					return Expression.Not(BuildComparisonExpressionStartsWith(leftExpression, rightExpression));
				case FilterComparisonType.EndWith:
					return BuildComparisonExpressionEndsWith(leftExpression, rightExpression);
				case FilterComparisonType.NotEndWith:
					return Expression.Not(BuildComparisonExpressionEndsWith(leftExpression, rightExpression));
				case FilterComparisonType.Contain:
					return BuildComparisonExpressionContains(leftExpression, rightExpression);
				case FilterComparisonType.NotContain:
					return Expression.Not(BuildComparisonExpressionContains(leftExpression, rightExpression));
				default:
					throw new UnsupportedTypeException(comparisonType.ToString());
			}
		}

		/// <summary>
		/// Left fold over the list. [a, b, c] with And gives AndAlso(AndAlso(a, b), c). The list
		/// must hold at least one item, because the first element is read unconditionally; callers
		/// return null before reaching here when nothing was collected.
		/// </summary>
		[NotNull]
		private Expression GroupeExpressionByLogicalOperation([NotNull] List<Expression> expressions, 
				[NotNull] Func<Expression, Expression, Expression> func) {
			Expression expression = expressions[0];
			for (int i = 1; i < expressions.Count; i++) {
				expression = func(expression, expressions[i]);
			}
			return expression;
		}

		/// <summary>
		/// AndAlso short-circuits, so the upper bound of a range is skipped when the lower bound
		/// already fails.
		/// </summary>
		[NotNull]
		private Expression BuildLogicalExpressionAnd([NotNull] Expression leftExpression, 
			[NotNull] Expression rightExpression) {
			return Expression.AndAlso(leftExpression, rightExpression);
		}

		[NotNull]
		private Expression BuildLogicalExpressionOr([NotNull] Expression leftExpression, 
			[NotNull] Expression rightExpression) {
			return Expression.OrElse(leftExpression, rightExpression);
		}

		/// <summary>
		/// Folds with AndAlso when the collection's LogicalOperation is And and with OrElse
		/// otherwise. IsNot then negates the whole group, not each item.
		/// </summary>
		private Expression GroupeExpressions([NotNull] List<Expression> expressions, 
				[NotNull] DataSourceFilterCollection dataSourceFilters) {
			Expression resultExpression;
			if (dataSourceFilters.LogicalOperation == LogicalOperationStrict.And) {
				resultExpression = GroupeExpressionByLogicalOperation(expressions, BuildLogicalExpressionAnd);
			} else {
				resultExpression = GroupeExpressionByLogicalOperation(expressions, BuildLogicalExpressionOr);
			}
			if (dataSourceFilters.IsNot) {
				return Expression.Not(resultExpression);
			}
			return resultExpression;
		}

		/// <summary>
		/// Returns null rather than a constant true when the collection is null, disabled or empty,
		/// and also when every item was skipped. Callers test for null, so no Where call is added
		/// at all.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
			Justification = "Проще читается всей логикой")]
		private Expression BuildWhereExpression(ParameterExpression parameterExpression, DataSourceFilterCollection dataSourceFilters) {
			if (dataSourceFilters == null || !dataSourceFilters.IsEnabled || dataSourceFilters.Count == 0) {
				return null;
			}
			var expressions = new List<Expression>(8);
			foreach (IDataSourceFilterItem dataSourceFilterItem in dataSourceFilters) {
				if (!dataSourceFilterItem.IsEnabled) {
					continue;
				}
				// Any item that is not a DataSourceFilter is treated as a nested
				// DataSourceFilterCollection; the cast throws if it is neither. A nested group
				// that yields null is dropped, not treated as true or false.
				var dataSourceFilter = dataSourceFilterItem as DataSourceFilter;
				if (dataSourceFilter == null) {
					Expression nestedFilterExpression = BuildWhereExpression(parameterExpression, 
						(DataSourceFilterCollection)dataSourceFilterItem);
					if (nestedFilterExpression != null) {
						expressions.Add(nestedFilterExpression);
					}
					continue;
				}
				if (dataSourceFilter.ComparisonType == FilterComparisonType.IsNull) {
					expressions.Add(BuildComparisonExpressionIsNull(parameterExpression, dataSourceFilter, 
						dataSourceFilter.LeftExpression));
					continue;
				}
				if (dataSourceFilter.ComparisonType == FilterComparisonType.IsNotNull) {
					expressions.Add(Expression.Not(BuildComparisonExpressionIsNull(parameterExpression, 
						dataSourceFilter, dataSourceFilter.LeftExpression)));
					continue;
				}
				// The left operand is built before the right one is inspected, so an invalid left
				// side throws even for filters that would otherwise be skipped.
				Expression leftExpression = BuildExpression(parameterExpression, dataSourceFilter,
					dataSourceFilter.LeftExpression);
				DataSourceFilterExpression rightFilterExpression = dataSourceFilter.RightExpression;
				// With no right side, the left operand itself is used as the predicate, so it must
				// already be a boolean-typed column.
				if (rightFilterExpression == null) {
					expressions.Add(leftExpression);
					continue;
				} 
				if (rightFilterExpression.Type == DataSourceFilterExpressionType.Macros) {
					DataSourceFilterExpressionParametersCollection targetExpressionParameters =
						rightFilterExpression.Parameters;
					// The first parameter of a macro expression carries its count for the N-period
					// intervals. It must be a boxed int, because the cast is an unboxing. Without
					// parameters, the count defaults to 0.
					int daysCount = targetExpressionParameters != null && targetExpressionParameters.Count > 0
						? (int)targetExpressionParameters[0].Value
						: 0;
					Expression macrosExpression = BuildMacrosExpression(leftExpression, 
						dataSourceFilter.ComparisonType, rightFilterExpression.MacrosType, daysCount);
					expressions.Add(macrosExpression);
				} else {
					// Decided once per filter, so the right constant and the comparison both agree
					// on whether the parameter is trimmed to a date.
					bool isNeededTrimDateTimeToDateCondition = GetIsNeededTrimDateTimeToDateCondition(dataSourceFilter);
					Expression rightExpression = BuildExpression(parameterExpression, dataSourceFilter, 
						dataSourceFilter.RightExpression, isNeededTrimDateTimeToDateCondition);
					Expression comparisonExpression = BuildComparisonExpression(leftExpression, rightExpression,
						dataSourceFilter.ComparisonType, isNeededTrimDateTimeToDateCondition, dataSourceFilter);
					expressions.Add(comparisonExpression);
				}
			}
			// Reached when every item was disabled or every nested group produced nothing.
			if (expressions.Count == 0) {
				return null;
			}
			return GroupeExpressions(expressions, dataSourceFilters);
		}

		/// <summary>
		/// Wraps the root in Queryable.Where(root, entity =&gt; predicate) only when a predicate
		/// exists. Otherwise the same root instance is returned, and BuildQuery relies on that
		/// reference to detect an unchanged query.
		/// </summary>
		[NotNull]
		private Expression BuildWhereExpression([NotNull] Expression rootExpression, [NotNull] ParameterExpression parameterExpression,
				[NotNull] DataSourceFilterCollection dataSourceFilters) {
			Expression whereExpression = BuildWhereExpression(parameterExpression, dataSourceFilters);
			if (whereExpression != null) {
				rootExpression = Expression.Call(typeof(Queryable), "Where", new[] { typeof(Entity) }, rootExpression,
					Expression.Lambda<Func<Entity, bool>>(whereExpression, parameterExpression));
			}
			return rootExpression;
		}

		/// <summary>
		/// Equal on a trimmed date becomes [date at offset 0, date at offset 1), built from the raw
		/// parameter through DateTimeToDate. A column value at any time of day inside that date
		/// matches, and the next date's first instant does not.
		/// </summary>
		[NotNull]
		private Expression BuildTrimDateTimeToDateEqualComparisonExpression(DataSourceFilter dataSourceFilter,
			[NotNull] Expression leftExpression) {
			var datetime = (DateTime)GetParameterValue(dataSourceFilter, dataSourceFilter.RightExpression);
			var moreThanCurrentDateExpression = Expression.GreaterThanOrEqual(leftExpression,
				Expression.Constant(DateTimeUtilities.DateTimeToDate(datetime, 0, false)));
			var lessThanCurrentDaysExpression = Expression.LessThan(leftExpression,
				Expression.Constant(DateTimeUtilities.DateTimeToDate(datetime, 1, false)));
			return Expression.AndAlso(moreThanCurrentDateExpression, lessThanCurrentDaysExpression);
		}

		/// <summary>
		/// Trimming applies only when the filter asks for it, the left side is a DateTime schema
		/// column, and the right side is a plain parameter. Macros and column-to-column comparisons
		/// never qualify.
		/// </summary>
		private bool GetIsNeededTrimDateTimeToDateCondition([NotNull] DataSourceFilter dataSourceFilter) {
			DataSourceFilterExpression leftExpression = dataSourceFilter.LeftExpression;
			DataSourceFilterExpression rightExpression = dataSourceFilter.RightExpression;
			return dataSourceFilter.TrimDateTimeParameterToDate
				&& leftExpression.Type == DataSourceFilterExpressionType.SchemaColumn
				&& leftExpression.DataValueType is DateTimeDataValueType && rightExpression != null
				&& rightExpression.Type == DataSourceFilterExpressionType.Parameter;
		}

		/// <summary>
		/// Picks the only Queryable method with the given name and parameter count; Single throws
		/// unless exactly one matches. One-parameter methods such as Count are closed over Entity
		/// alone and ignore type. Two-parameter methods such as OrderBy, Max and Min are closed
		/// over Entity and the selector result type.
		/// </summary>
		[NotNull]
		private MethodInfo MakeGenericMethod(string methodName, int parametersCount, Type type) {
			MethodInfo methodInfo = typeof(Queryable).GetMethods().Single(
				method => method.Name == methodName && method.GetParameters().Length == parametersCount);
			if (parametersCount == 1) {
				return methodInfo.MakeGenericMethod(typeof(Entity));
			}
			return methodInfo.MakeGenericMethod(typeof(Entity), type);
		}

		/// <summary>
		/// Sum and Average have one two-parameter overload per numeric result type, so this method
		/// searches instead of matching by count. For Sum with decimal, the second parameter is
		/// Expression&lt;Func&lt;TSource, decimal&gt;&gt;. Its single generic argument is
		/// Func&lt;TSource, decimal&gt;, whose arguments are [TSource, decimal], and the second of
		/// these equals decimal. The open TSource is why ContainsGenericParameters is required. The
		/// match is then closed over Entity.
		/// </summary>
		[NotNull]
		private MethodInfo GetGenericMethodInfo([NotNull] string methodName, Type type) {
			MethodInfo[] methodInfos = typeof(Queryable).GetMethods();
			MethodInfo resultMethodInfo = null;
			for (int i = 0; i < methodInfos.Length; i++) {
				MethodInfo methodInfo = methodInfos[i];
				if (methodInfo.Name != methodName) {
					continue;
				}
				ParameterInfo[] parameterInfos = methodInfo.GetParameters();
				if (parameterInfos.Length != 2) {
					continue;
				}
				ParameterInfo parameterInfo = parameterInfos[1];
				if (!parameterInfo.ParameterType.ContainsGenericParameters) {
					continue;
				}
				Type[] genericArguments = parameterInfo.ParameterType.GetGenericArguments();
				if (genericArguments.Length != 1) {
					continue;
				}
				genericArguments = genericArguments[0].GetGenericArguments();
				if (genericArguments.Length == 2 && genericArguments[1].UnderlyingSystemType == type) {
					resultMethodInfo = methodInfo;
					break;
				}
			}
			return resultMethodInfo.MakeGenericMethod(typeof(Entity));
		}

		/// <summary>
		/// The Queryable methods need a strongly typed Expression&lt;Func&lt;Entity, T&gt;&gt;, so
		/// the lambda is created with the exact T for the column type. Guid is the only
		/// TypeCode.Object type accepted. Every other object type, nullable ones included, throws
		/// NotSupportedException.
		/// </summary>
		[NotNull]
		private Expression BuildLambdaExpression([NotNull] ParameterExpression parameterExpression, 
				[NotNull] Expression expression, [NotNull] Type type) {
			TypeCode typeCode = Type.GetTypeCode(type);
			switch (typeCode) {
				case TypeCode.Boolean:
					return Expression.Lambda<Func<Entity, bool>>(expression, parameterExpression);
				case TypeCode.Byte:
					return Expression.Lambda<Func<Entity, byte>>(expression, parameterExpression);
				case TypeCode.Char:
					return Expression.Lambda<Func<Entity, char>>(expression, parameterExpression);
				case TypeCode.DateTime:
					return Expression.Lambda<Func<Entity, DateTime>>(expression, parameterExpression);
				case TypeCode.Decimal:
					return Expression.Lambda<Func<Entity, decimal>>(expression, parameterExpression);
				case TypeCode.Double:
					return Expression.Lambda<Func<Entity, double>>(expression, parameterExpression);
				case TypeCode.Int16:
					return Expression.Lambda<Func<Entity, short>>(expression, parameterExpression);
				case TypeCode.Int32:
					return Expression.Lambda<Func<Entity, int>>(expression, parameterExpression);
				case TypeCode.Int64:
					return Expression.Lambda<Func<Entity, long>>(expression, parameterExpression);
				case TypeCode.Single:
					return Expression.Lambda<Func<Entity, float>>(expression, parameterExpression);
				case TypeCode.String:
					return Expression.Lambda<Func<Entity, string>>(expression, parameterExpression);
				case TypeCode.Object:
					if (type == typeof(Guid)) {
						return Expression.Lambda<Func<Entity, Guid>>(expression, parameterExpression);
					} else {
						throw new NotSupportedException(type.ToString());
					}
				default:
					throw new NotSupportedException(type.ToString());
			}
		}

		/// <summary>
		/// Builds a call such as Queryable.OrderBy&lt;Entity, T&gt;(root, entity =&gt;
		/// entity.GetTypedColumnValue&lt;T&gt;(name)). The selector's T, the method's second
		/// generic argument and the lambda type all come from columnValueType, so they stay
		/// consistent.
		/// </summary>
		[NotNull]
		private Expression BuildSortExpression([NotNull] Expression rootExpression, 
				[NotNull] ParameterExpression parameterExpression, [NotNull] string orderByColumnName, 
				Type columnValueType, string orderByMethodName) {
			Expression getTypedColumnValueExpression = BuildGetTypedColumnValueExpression(parameterExpression, 
				orderByColumnName, columnValueType);
			MethodInfo methodInfo = MakeGenericMethod(orderByMethodName, 2, columnValueType);
			Expression lambdaExpression = BuildLambdaExpression(parameterExpression, getTypedColumnValueExpression, 
				columnValueType);
			return Expression.Call(methodInfo, rootExpression, lambdaExpression);
		}

		/// <summary>
		/// Only Descending maps to OrderByDescending; every other direction value sorts ascending.
		/// </summary>
		[NotNull]
		private Expression BuildOrderByExpression(Expression rootExpression, 
				ParameterExpression parameterExpression, string orderByColumnName, 
				Type columnValueType, OrderDirectionStrict orderDirection) {
			string orderByDirection 
				= orderDirection == OrderDirectionStrict.Descending ? "OrderByDescending" : "OrderBy";
			return BuildSortExpression(rootExpression, parameterExpression, orderByColumnName, columnValueType, orderByDirection);
		}

		/// <summary>
		/// ThenBy variants must follow an OrderBy call, because they take an IOrderedQueryable; the
		/// caller guarantees that order.
		/// </summary>
		[NotNull]
		private Expression BuildThenByExpression(Expression rootExpression, 
			 ParameterExpression parameterExpression, string orderByColumnName,
			 Type columnValueType, OrderDirectionStrict orderDirection) {
			string orderByDirection 
				= orderDirection == OrderDirectionStrict.Descending ? "ThenByDescending" : "ThenBy";
			return BuildSortExpression(rootExpression, parameterExpression, orderByColumnName, 
				columnValueType, orderByDirection);
		}

		/// <summary>
		/// The first dictionary entry starts the ordering with OrderBy, and each later entry adds a
		/// ThenBy in the dictionary's enumeration order. Keys are looked up by column name in the
		/// schema, and each selector reads the column's ColumnValueName. A null or empty dictionary
		/// leaves the root unchanged.
		/// </summary>
		[NotNull]
		private Expression BuildOrderByExpression([NotNull] Expression rootExpression, 
				[NotNull] ParameterExpression parameterExpression, [NotNull] EntitySchema entitySchema, 
				Dictionary<string, OrderDirectionStrict> orderByInfo) {
			if (orderByInfo == null) {
				return rootExpression;
			}
			bool useOrderByExpression = true;
			foreach (KeyValuePair<string, OrderDirectionStrict> orderInfo in orderByInfo) {
				EntitySchemaColumn entitySchemaColumn =
					entitySchema.Columns.GetByName(orderInfo.Key);
				var columnValueType = entitySchemaColumn.DataValueType.ValueType;
				var orderByColumnName = entitySchemaColumn.ColumnValueName;
				if (useOrderByExpression) {
					rootExpression = BuildOrderByExpression(rootExpression, parameterExpression,
						orderByColumnName, columnValueType, orderInfo.Value);
					useOrderByExpression = false;
				} else {
					rootExpression = BuildThenByExpression(rootExpression, parameterExpression,
						orderByColumnName, columnValueType, orderInfo.Value);
				}
			}
			return rootExpression;
		}

		/// <summary>
		/// Applies a closed aggregate method to the root with a typed selector over the named
		/// column. The selector's result type must match the type the method was closed over.
		/// </summary>
		[NotNull]
		private Expression BuildAggregateExpression([NotNull] Expression rootExpression, 
				[NotNull] ParameterExpression parameterExpression, [NotNull] string columnName, 
				Type columnValueType, [NotNull] MethodInfo genericMethodInfo) {
			Expression getTypedColumnValueExpression = BuildGetTypedColumnValueExpression(parameterExpression, 
				columnName, columnValueType);
			Expression lambdaExpression = BuildLambdaExpression(parameterExpression, 
				getTypedColumnValueExpression, columnValueType);
			return Expression.Call(genericMethodInfo, rootExpression, lambdaExpression);
		}

		/// <summary>
		/// Count needs no selector, so it calls the one-parameter Queryable.Count&lt;Entity&gt;
		/// directly on the root.
		/// </summary>
		[NotNull]
		private Expression BuildCountAggregateExpression(Expression rootExpression) {
			MethodInfo countMethodInfo = MakeGenericMethod("Count", 1, null);
			return Expression.Call(countMethodInfo, rootExpression);
		}

		/// <summary>
		/// The column type is looked up only when a name is given; Count is the only aggregate that
		/// can run without one. Average and Sum pick the overload for the column's numeric type.
		/// Max and Min are generic over the result type. Any other aggregation type throws
		/// NotSupportedException.
		/// </summary>
		[NotNull]
		private Expression BuildAggregateExpression(Expression rootExpression, ParameterExpression parameterExpression, 
				EntitySchema entitySchema, string columnName, AggregationTypeStrict aggregationType) {
			Type columnValueType = null;
			if (!string.IsNullOrEmpty(columnName)) {
				columnValueType = entitySchema.Columns.GetByName(columnName).DataValueType.ValueType;
			}
			MethodInfo aggregationMethodInfo = null;
			switch (aggregationType) {
				case AggregationTypeStrict.Average:
					aggregationMethodInfo = GetGenericMethodInfo("Average", columnValueType);
					break;
				case AggregationTypeStrict.Maximal:
					aggregationMethodInfo = MakeGenericMethod("Max", 2, columnValueType);
					break;
				case AggregationTypeStrict.Minimal:
					aggregationMethodInfo = MakeGenericMethod("Min", 2, columnValueType);
					break;
				case AggregationTypeStrict.Sum:
					aggregationMethodInfo = GetGenericMethodInfo("Sum", columnValueType);
					break;
				case AggregationTypeStrict.Count:
					return BuildCountAggregateExpression(rootExpression);
				default:
					throw new NotSupportedException(aggregationType.ToString());
			}
			return BuildAggregateExpression(rootExpression, parameterExpression, columnName, columnValueType,
				aggregationMethodInfo);
		}

		/// <summary>
		/// A count of 0 means no limit and leaves the root unchanged; any other value is passed to
		/// Queryable.Take as is.
		/// </summary>
		private Expression BuildTakePartitioningExpression(Expression rootExpression, int count) {
			if (count == 0) {
				return rootExpression;
			}
			MethodInfo takePartitioningMethodInfo = typeof(Queryable).GetMethods().Single(
				method => method.Name == "Take" && method.GetParameters().Length == 2);
			MethodInfo takePartitioningGenericMethodInfo 
				= takePartitioningMethodInfo.MakeGenericMethod(typeof(Entity));
			return Expression.Call(takePartitioningGenericMethodInfo, rootExpression, 
				Expression.Constant(count));
		}
		#endregion

		#region Methods: Public
		/// <summary>
		/// Формирует запрос на основе переданной коллекции сущностей и настроек фильтров подчиненных подсхем.
		/// </summary>
		/// <param name="entityCollection">Коллекция сущностей.</param>
		/// <param name="dataSourceFilters">Настройки фильтров подчиненных подсхем.</param>
		/// <param name="orderByInfo">Настройки сортировки.</param>
		/// <param name="topCount">Количество позиций выборки. Значение по умолчанию – 0. В таком случае ограничение на
		/// количество позиций выборки отсутствует.</param>
		/// <returns>Запрос, на основе переданной коллекции сущностей, с учетом настроек фильтров подчиненных подсхем</returns>
		[NotNull, ItemNotNull]
		public IQueryable<Entity> BuildQuery([NotNull] EntityCollection entityCollection, [CanBeNull] DataSourceFilterCollection dataSourceFilters,
				[CanBeNull] Dictionary<string, OrderDirectionStrict> orderByInfo = null, int topCount = 0) {
			// Builds the query in a fixed order: filtering, then sorting, then Take. Applying Take
			// before the sort would limit an unsorted set.
			if (entityCollection == null) {
				throw new ArgumentNullException("entityCollection");
			}
			IQueryable<Entity> query = entityCollection.AsQueryable();
			ParameterExpression parameterExpression = BuildParameterExpression("entity");
			Expression rootExpression = BuildWhereExpression(query.Expression, parameterExpression, dataSourceFilters);
			rootExpression = BuildOrderByExpression(rootExpression, parameterExpression, entityCollection.Schema,
				orderByInfo);
			rootExpression = BuildTakePartitioningExpression(rootExpression, topCount);
			// Reference comparison: when no filter, sort or limit added a node, the original
			// queryable is returned, and no new query is created through the provider.
			if (rootExpression != query.Expression) {
				return query.Provider.CreateQuery<Entity>(rootExpression);
			}
			return query;
		}

		/// <summary>
		/// Вычисляет агрегат к исходной коллекции сущностей с учетом фильтров.
		/// </summary>
		/// <param name="entityCollection">Исходная коллекция.</param>
		/// <param name="dataSourceFilters">Фильтры.</param>
		/// <param name="columnName">Имя колонки на которую необходимо применить агрегат.</param>
		/// <param name="aggregationType">Тип агрегата.</param>
		/// <returns>Результат агрегации.</returns>
		[ItemCanBeNull]
		public object ExecuteQuery([NotNull] EntityCollection entityCollection, [CanBeNull] DataSourceFilterCollection dataSourceFilters,
				[CanBeNull] string columnName, AggregationTypeStrict aggregationType) {
			// Every aggregate except Count reads a column, so a missing column name is rejected
			// before any expression is built.
			if (entityCollection == null) {
				throw new ArgumentNullException("entityCollection");
			}
			if (aggregationType != AggregationTypeStrict.Count && string.IsNullOrEmpty(columnName)) {
				throw new NullOrEmptyException("columnName");
			}
			IQueryable<Entity> query = entityCollection.AsQueryable();
			ParameterExpression parameterExpression = BuildParameterExpression("entity");
			Expression rootExpression = BuildWhereExpression(query.Expression, parameterExpression, dataSourceFilters);
			rootExpression = BuildAggregateExpression(rootExpression, parameterExpression, entityCollection.Schema,
				columnName, aggregationType);
			// Execute runs the filtered aggregate at once and returns its boxed scalar, unlike
			// BuildQuery, which returns a deferred query.
			return query.Provider.Execute(rootExpression);
		}
		#endregion
	}
}

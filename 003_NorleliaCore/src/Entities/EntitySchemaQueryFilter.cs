/*
 * Holds one filter condition (a left expression, a list of right expressions, a comparison type
 * and an enabled flag) and turns it into a database QueryCondition. CreateQueryCondition switches
 * on ComparisonType and hands off to private builders. These read the DB engine's flags (empty
 * string equals null, LIKE-only comparison, upper-case wrapping) and the left expression's data
 * value type to choose the shape of the condition. When TrimDateTimeParameterToDate is set, a
 * date-time column compared with one parameter is rewritten into whole-day range comparisons.
 * ApplyMetaDataValue and WriteMetaData read and write the state under short keys, and Clone goes
 * through the copy constructor.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	public class EntitySchemaQueryFilter : MetaItem, IEntitySchemaQueryFilterItem,
			ICloneable, IMetaDataSerializable
	{
		/// <summary>
		/// Serialized key names for the four persisted properties; ApplyMetaDataValue and
		/// WriteMetaData must use the same keys, so changing one makes previously written metadata
		/// unreadable.
		/// </summary>
		private const string LeftExpressionPropertyName = "M1";
		private const string RightExpressionsPropertyName = "M2";
		private const string ComparisonTypePropertyName = "M3";
		private const string IsEnabledPropertyName = "M4";
		#region Constructors: Public
		public EntitySchemaQueryFilter()
		{
		}

		/// <summary>
		/// Sets only the comparison type; LeftExpression stays null and must be assigned before
		/// CreateQueryCondition, since most builders dereference it.
		/// </summary>
		public EntitySchemaQueryFilter(FilterComparisonType comparisonType)
		{
			ComparisonType = comparisonType;
		}

		/// <summary>
		/// Builds new expression objects from the source's own ones. It tests the _rightExpressions
		/// field rather than the property so copying does not force an empty collection into
		/// existence on the source. ParentQuery is shared by reference.
		/// </summary>
		public EntitySchemaQueryFilter(EntitySchemaQueryFilter source) : base(source)
		{
			if (source.LeftExpression != null) {
				LeftExpression = new EntitySchemaQueryExpression(source.LeftExpression);
			}
			if (source._rightExpressions != null) {
				_rightExpressions = new EntitySchemaQueryExpressionCollection(source.RightExpressions);
			}
			ComparisonType = source.ComparisonType;
			_isEnabled = source.IsEnabled;
			ParentQuery = source.ParentQuery;
		}
		#endregion

		#region Properties: Public

		public EntitySchemaQueryExpression LeftExpression { get; set; }

		/// <summary>
		/// Lazily created on first read; the collection is constructed with whatever ParentQuery
		/// holds at that moment, so ParentQuery should be set before anything touches this
		/// property.
		/// </summary>
		public EntitySchemaQueryExpressionCollection RightExpressions {
			get
			{
				return _rightExpressions ?? (_rightExpressions = new EntitySchemaQueryExpressionCollection(ParentQuery));
			}
		}

		public FilterComparisonType ComparisonType { get; set; }

		public FilterAggregationType AggregationType { get; set; }

		/// <summary>
		/// Defaults to true; WriteMetaData passes true as the default value for this key.
		/// </summary>
		private bool _isEnabled = true;
		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				_isEnabled = value;
			}
		}

		/// <summary>
		/// Passed into the right-expression collection when it is lazily created.
		/// </summary>
		public EntitySchemaQuery ParentQuery { get; set; }

		/// <summary>
		/// Read only by IsNeededTrimDateTimeParameterCondition, which gates every date-range
		/// rewrite.
		/// </summary>
		private bool _trimDateTimeParameterToDate;

		/// <summary>
		/// Индикатор отсечения времени в значении параметра для условия типа DateColumn = ParameterValue
		/// </summary>
		public bool TrimDateTimeParameterToDate {
			get {
				return _trimDateTimeParameterToDate;
			}
			set {
				_trimDateTimeParameterToDate = value;
			}
		}
		#endregion

		#region Private: Methods

		/// <summary>
		/// Builds the null test used by IsNull and, negated, by IsNotNull. Text columns on engines
		/// that keep empty strings distinct from null, and numeric columns, are compared with the
		/// type's DefValue using Equal; every other type gets a plain IS NULL. LeftExpression must
		/// be non-null because it is dereferenced before any check.
		/// </summary>
		private QueryCondition CreateIsNullQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			QueryCondition queryCondition = new QueryCondition {
				LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine)
			};
			UserConnection userConnection = dbSecurityEngine.UserConnection;
			DataValueType expressionDataValueType = LeftExpression.GetResultDataValueType(userConnection.DataValueTypeManager);
			if (IsNeedUseEqualForEmptyString(userConnection) || expressionDataValueType is NumericDataValueType) {
				queryCondition.ConditionType = Core.DB.QueryConditionType.Equal;
				queryCondition.RightExpressions.Add(Column.Parameter(expressionDataValueType.DefValue));
			} else {
				queryCondition.ConditionType = Core.DB.QueryConditionType.IsNull;
			}
			return queryCondition;
		}

		/// <summary>
		/// For max-size text the emptiness test is DATALENGTH(column) = 0 with an Integer
		/// parameter; IsNotNull wraps it in Not().
		/// </summary>
		private QueryCondition CreateMaxSizeTextIsNullQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			DataLengthQueryFunction dataLengthQueryFunction =
				new DataLengthQueryFunction(LeftExpression.CreateQueryColumnExpression(dbSecurityEngine));
			return new QueryCondition {
				LeftExpression = new QueryColumnExpression(dataLengthQueryFunction),
				ConditionType = Core.DB.QueryConditionType.Equal,
				RightExpressions = {
					Column.Parameter(0, "Integer")}
			};
		}

		/// <summary>
		/// Produces a Block holding one LIKE condition per right expression. The first keeps its
		/// default logical operation and each later one is set to Or, so two values A and B give
		/// (col LIKE A OR col LIKE B). An empty collection yields an empty block.
		/// </summary>
		private QueryCondition CreateBlockLikeConditions(DBSecurityEngine dbSecurityEngine)
		{
			var result = new QueryCondition {
				ConditionType = Core.DB.QueryConditionType.Block
			};
			LeftExpression.GetResultDataValueType(dbSecurityEngine.UserConnection.DataValueTypeManager);
			foreach (EntitySchemaQueryExpression expression in RightExpressions) {
				QueryCondition queryCondition = CreateComparisonQueryCondition(dbSecurityEngine,
					Core.DB.QueryConditionType.Like, expression);
				if (result.Count > 0) {
					queryCondition.LogicalOperation = LogicalOperation.Or;
				}
				result.Add(queryCondition);
			}
			return result;
		}

		/// <summary>
		/// The order of checks matters: the date-range rewrite wins first, then the
		/// empty-string-as-null case, then LIKE-only engines; only when none apply is a normal
		/// Equal or IN built.
		/// </summary>
		private QueryCondition CreateEqualQueryCondition(DBSecurityEngine dbSecurityEngine, bool isNot = false)
		{
			if (IsNeededTrimDateTimeParameterCondition(dbSecurityEngine.UserConnection)) {
				return CreateEqualSchemaColumnDateQueryCondition(dbSecurityEngine);
			}
			// On engines that treat '' as null, comparing a text column with the empty default
			// would never match with Equal, so IS NULL is emitted with no right expressions.
			if (IsNeededUseIsNullForEmptyString(dbSecurityEngine.UserConnection)) {
				return new QueryCondition {
					LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine),
					ConditionType = Core.DB.QueryConditionType.IsNull,
				};
			}
			if (IsNeededUseOnlyLikeComparison(dbSecurityEngine.UserConnection)) {
				if (RightExpressions.Count > 1) {
					return CreateBlockLikeConditions(dbSecurityEngine);
				}
				return CreateComparisonQueryCondition(dbSecurityEngine, Core.DB.QueryConditionType.Like);
			}
			// One subquery expression, or two and more expressions of any kind, become IN; a
			// single plain expression becomes Equal.
			bool hasSubQuery = RightExpressions.Count == 1 &&
				RightExpressions[0].ExpressionType == EntitySchemaQueryExpressionType.SubQuery;
			QueryCondition queryCondition = new QueryCondition {
				LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine),
				ConditionType = RightExpressions.Count > 1 || hasSubQuery
					? Core.DB.QueryConditionType.In
					: Core.DB.QueryConditionType.Equal
			};
			queryCondition.RightExpressions.AddRange(RightExpressions.CreateQueryColumnExpression(dbSecurityEngine));
			// Wrapping runs after the right expressions are added so that every one of them is
			// wrapped along with the left side.
			WrapInUpperFunctionIfNeed(dbSecurityEngine.UserConnection, queryCondition);
			return queryCondition;
		}

		private QueryColumnExpression WrapInUpperFunction(QueryColumnExpression expression) {
			return new QueryColumnExpression(new UpperQueryFunction(expression));
		}

		/// <summary>
		/// Only text left expressions on engines with NeedWrapInUpperFunction are wrapped; both
		/// sides are replaced in place with UPPER(...).
		/// </summary>
		private void WrapInUpperFunctionIfNeed(UserConnection userConnection, QueryCondition condition) {
			if (IsNeedWrapInUpperFunction(userConnection)) {
				condition.LeftExpression = WrapInUpperFunction(condition.LeftExpression);
				if (condition.HasRightExpressions) {
					QueryColumnExpressionCollection rightExpressions = condition.RightExpressions;
					for (int i = 0; i < rightExpressions.Count; i++) {
						rightExpressions[i] = WrapInUpperFunction(rightExpressions[i]);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors CreateEqualQueryCondition with negated shapes: NOT IS NULL, NOT LIKE, NOT IN for
		/// several values, NotEqual for one.
		/// </summary>
		private QueryCondition CreateNotEqualQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			UserConnection userConnection = dbSecurityEngine.UserConnection;
			// Computed before the early returns because the lookup check near the end needs it.
			DataValueType expressionDataValueType = LeftExpression.GetResultDataValueType(userConnection.DataValueTypeManager);
			if (IsNeededTrimDateTimeParameterCondition(dbSecurityEngine.UserConnection)) {
				return CreateNotEqualSchemaColumnDateQueryCondition(dbSecurityEngine);
			}
			if (IsNeededUseIsNullForEmptyString(dbSecurityEngine.UserConnection)) {
				return new QueryCondition {
					LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine),
					ConditionType = Core.DB.QueryConditionType.IsNull,
					IsNot = true
				};
			}
			if (IsNeededUseOnlyLikeComparison(dbSecurityEngine.UserConnection)) {
				return CreateComparisonQueryCondition(dbSecurityEngine, Core.DB.QueryConditionType.Like).Not();
			}
			QueryCondition queryCondition = new QueryCondition {
				LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine)
			};
			if (RightExpressions.Count > 1) {
				queryCondition.ConditionType = Core.DB.QueryConditionType.In;
				queryCondition.IsNot = true;
			} else {
				queryCondition.ConditionType = Core.DB.QueryConditionType.NotEqual;
			}
			queryCondition.RightExpressions.AddRange(RightExpressions.CreateQueryColumnExpression(dbSecurityEngine));
			WrapInUpperFunctionIfNeed(dbSecurityEngine.UserConnection, queryCondition);
			// Collects right expressions whose ParameterValue is null; the OR-null extension below
			// is added only when there are none.
			var parameterExpressions = RightExpressions.Where(expression => expression.ParameterValue == null);
			// For lookup columns, when the global setting is on, the result becomes (col <> x OR
			// <null test>), so rows with an empty lookup also pass. The null test is whatever
			// CreateIsNullQueryCondition produces for this column.
			if (expressionDataValueType.IsLookup && !parameterExpressions.Any() &&
					GlobalAppSettings.UseLookupNotEqualOrNullQueryCondition) {
				var blockCondition = new QueryCondition(Core.DB.QueryConditionType.Block);
				var isNullQueryCondition = CreateIsNullQueryCondition(dbSecurityEngine);
				isNullQueryCondition.LogicalOperation = LogicalOperation.Or;
				blockCondition.Add(queryCondition);
				blockCondition.Add(isNullQueryCondition);
				return blockCondition;
			}
			return queryCondition;
		}

		/// <summary>
		/// Makes a single comparison of the left column with one DateTime parameter; the
		/// parameter's ValueTypeName is "DateTime" unless a type is passed, in which case that
		/// type's Name is used.
		/// </summary>
		private QueryCondition CreateSchemaColumnDateComparisonQueryCondition(DBSecurityEngine dbSecurityEngine,
				QueryConditionType conditionType, DateTime parameterValue, DataValueType parameterType = null) {
			return new QueryCondition {
				LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine),
				ConditionType = conditionType,
				RightExpressions = {
					new QueryParameter(parameterValue) {
						ValueTypeName = parameterType == null ? "DateTime" : parameterType.Name
					}}
			};
		}

		/// <summary>
		/// Compares the left expression with one given right expression and applies upper-case
		/// wrapping if the engine needs it.
		/// </summary>
		private QueryCondition CreateComparisonQueryCondition(DBSecurityEngine dbSecurityEngine, QueryConditionType
				conditionType, EntitySchemaQueryExpression rightExpression)
		{
			QueryCondition queryCondition = new QueryCondition {
				LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine),
				ConditionType = conditionType
			};
			queryCondition.RightExpressions.Add(rightExpression.CreateQueryColumnExpression(dbSecurityEngine));
			WrapInUpperFunctionIfNeed(dbSecurityEngine.UserConnection, queryCondition);
			return queryCondition;
		}

		/// <summary>
		/// Expects exactly one right expression; more than one throws InvalidObjectStateException
		/// naming the condition type, and the first element is used otherwise.
		/// </summary>
		private QueryCondition CreateComparisonQueryCondition(DBSecurityEngine dbSecurityEngine, QueryConditionType
				conditionType)
		{
			if (RightExpressions.Count > 1) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"EntitySchemaQueryFilter.Exception.MoreThanOneRightExpression"), conditionType.ToString());
			}
			return CreateComparisonQueryCondition(dbSecurityEngine, conditionType, RightExpressions[0]);
		}

		/// <summary>
		/// Between needs exactly two right expressions, taken in collection order as the lower and
		/// upper bounds.
		/// </summary>
		private QueryCondition CreateBetweenQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			if (RightExpressions.Count != 2) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"EntitySchemaQueryFilter.Exception.MustHaveTwoExpressions"), Core.DB.QueryConditionType.Between.ToString());
			}
			QueryCondition queryCondition = new QueryCondition {
				LeftExpression = LeftExpression.CreateQueryColumnExpression(dbSecurityEngine),
				ConditionType = Core.DB.QueryConditionType.Between
			};
			queryCondition.RightExpressions.AddRange(RightExpressions.CreateQueryColumnExpression(dbSecurityEngine));
			WrapInUpperFunctionIfNeed(dbSecurityEngine.UserConnection, queryCondition);
			return queryCondition;
		}

		/// <summary>
		/// EXISTS has no left expression; at most one right expression is allowed, otherwise
		/// InvalidObjectStateException is thrown.
		/// </summary>
		private QueryCondition CreateExistsQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			if (RightExpressions.Count > 1) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"EntitySchemaQueryFilter.Exception.MoreThanOneRightExpression"), Core.DB.QueryConditionType.Exist.ToString());
			}
			QueryCondition queryCondition = new QueryCondition(Core.DB.QueryConditionType.Exist);
			queryCondition.RightExpressions.AddRange(RightExpressions.CreateQueryColumnExpression(dbSecurityEngine));
			WrapInUpperFunctionIfNeed(dbSecurityEngine.UserConnection, queryCondition);
			return queryCondition;
		}

		/// <summary>
		/// Создает условие проверки равенства для условия DateColumn = ParameterValue, с преобразованием условия.
		/// </summary>
		/// <param name="dbSecurityEngine">Движок.</param>
		/// <returns>Возвращает объект типа <see cref="QueryCondition"/>.</returns>
		private QueryCondition CreateEqualSchemaColumnDateQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			AppConnection appConnection = dbSecurityEngine.UserConnection.AppConnection;
			EntitySchemaQueryExpression expression = RightExpressions[0];
			// The cast assumes the single parameter holds a DateTime;
			// IsNeededTrimDateTimeParameterCondition has already required exactly one Parameter
			// expression.
			var parameterDate = (DateTime)expression.ParameterValue;
			QueryCondition conditionBlock = new QueryCondition(Core.DB.QueryConditionType.Block);
			// When the parameter is forced to a Date type, one equality against the trimmed date
			// suffices and no range is needed.
			if (expression.ParameterValueForcedType is DateDataValueType) {
				conditionBlock.Add(CreateSchemaColumnDateComparisonQueryCondition(
					dbSecurityEngine, Core.DB.QueryConditionType.Equal,
					parameterDate.DateTimeToDate(0, appConnection.UseUtcForDate), expression.ParameterValueForcedType));
				return conditionBlock;
			}
			DataValueType dateTimeDataValueType = GetDateTimeDataValueType(dbSecurityEngine);
			// Otherwise equality with a day becomes a half-open range: a parameter at 15:30 on day
			// D gives col >= D 00:00 AND col < (D+1) 00:00. The day boundaries come from
			// DateTimeToDate with 0 and 1, honouring UseUtcForDate.
			conditionBlock.Add(CreateSchemaColumnDateComparisonQueryCondition(
				dbSecurityEngine, Core.DB.QueryConditionType.GreaterOrEqual,
				parameterDate.DateTimeToDate(0, appConnection.UseUtcForDate), dateTimeDataValueType));
			QueryCondition lessConditionBlock = CreateSchemaColumnDateComparisonQueryCondition(
				dbSecurityEngine, Core.DB.QueryConditionType.Less,
				parameterDate.DateTimeToDate(1, appConnection.UseUtcForDate), dateTimeDataValueType);
			lessConditionBlock.LogicalOperation = LogicalOperation.And;
			conditionBlock.Add(lessConditionBlock);
			return conditionBlock;
		}

		/// <summary>
		/// Создает условие проверки неравенства для условия DateColumn &lt;&gt; ParameterValue, с преобразованием условия.
		/// </summary>
		/// <param name="dbSecurityEngine">Движок.</param>
		/// <returns>Возвращает объект типа <see cref="QueryCondition"/>.</returns>
		private QueryCondition CreateNotEqualSchemaColumnDateQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			AppConnection appConnection = dbSecurityEngine.UserConnection.AppConnection;
			EntitySchemaQueryExpression expression = RightExpressions[0];
			var parameterDate = (DateTime)expression.ParameterValue;
			QueryCondition conditionBlock = new QueryCondition(Core.DB.QueryConditionType.Block);
			if (expression.ParameterValueForcedType is DateDataValueType) {
				conditionBlock.Add(CreateSchemaColumnDateComparisonQueryCondition(
					dbSecurityEngine, Core.DB.QueryConditionType.NotEqual,
					parameterDate.DateTimeToDate(0, appConnection.UseUtcForDate), expression.ParameterValueForcedType));
				return conditionBlock;
			}
			DataValueType dateTimeDataValueType = GetDateTimeDataValueType(dbSecurityEngine);
			conditionBlock.Add(CreateSchemaColumnDateComparisonQueryCondition(
				dbSecurityEngine, Core.DB.QueryConditionType.Less,
				parameterDate.DateTimeToDate(0, appConnection.UseUtcForDate), dateTimeDataValueType));
			var greaterOrEqualConditionBlock = CreateSchemaColumnDateComparisonQueryCondition(
				dbSecurityEngine, Core.DB.QueryConditionType.GreaterOrEqual,
				parameterDate.DateTimeToDate(1, appConnection.UseUtcForDate), dateTimeDataValueType);
			greaterOrEqualConditionBlock.LogicalOperation = LogicalOperation.Or;
			conditionBlock.Add(greaterOrEqualConditionBlock);
			return conditionBlock;
		}

		/// <summary>
		/// True only when trimming is switched on, there is exactly one right expression, it is a
		/// Parameter whose value is not a TimeSpan, and the left expression's type is
		/// DateTimeDataValueType.
		/// </summary>
		private bool IsNeededTrimDateTimeParameterCondition(UserConnection userConnection)
		{
			if (!_trimDateTimeParameterToDate || RightExpressions.Count != 1) {
				return false;
			}
			var expression = RightExpressions[0];
			if (expression.ParameterValue is TimeSpan) {
				return false;
			}
			return LeftExpression.GetResultDataValueType(userConnection.DataValueTypeManager) is DateTimeDataValueType &&
				expression.ExpressionType == EntitySchemaQueryExpressionType.Parameter;
		}

		/// <summary>
		/// Defers to the DB engine, which decides from the left type whether only LIKE can be used;
		/// a null LeftExpression gives false.
		/// </summary>
		private bool IsNeededUseOnlyLikeComparison(UserConnection userConnection)
		{
			if (LeftExpression != null) {
				DataValueType leftExpressionDataValueType = LeftExpression.
					GetResultDataValueType(userConnection.DataValueTypeManager);
				return userConnection.DBEngine.GetIsOnlyLikeComparison(leftExpressionDataValueType);
			}
			return false;
		}

		/// <summary>
		/// True when the engine treats '' as null, the left type is text, and the single right
		/// expression is a parameter whose value equals the type's DefValue, or String.Empty when
		/// DefValue is null.
		/// </summary>
		private bool IsNeededUseIsNullForEmptyString(UserConnection userConnection)
		{
			if (LeftExpression != null && userConnection.DBEngine.IsEmptyStringEqualNull) {
				DataValueType leftExpressionDataValueType = LeftExpression.
					GetResultDataValueType(userConnection.DataValueTypeManager);
				if (leftExpressionDataValueType is TextDataValueType && RightExpressions.Count == 1) {
					EntitySchemaQueryExpression expression = RightExpressions[0];
					if (expression.ExpressionType == EntitySchemaQueryExpressionType.Parameter) {
						return expression.ParameterValue == (leftExpressionDataValueType.DefValue ?? String.Empty);
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Holds when the engine keeps empty strings distinct from null and the left type is text;
		/// it then makes CreateIsNullQueryCondition compare with DefValue.
		/// </summary>
		private bool IsNeedUseEqualForEmptyString(UserConnection userConnection) {
			return LeftExpression != null && !userConnection.DBEngine.IsEmptyStringEqualNull &&
				LeftExpression.GetResultDataValueType(userConnection.DataValueTypeManager) is TextDataValueType;
		}

		private bool IsNeedWrapInUpperFunction(UserConnection userConnection) {
			return userConnection.DBEngine.NeedWrapInUpperFunction && (LeftExpression != null) &&
				LeftExpression.GetResultDataValueType(userConnection.DataValueTypeManager) is TextDataValueType;
		}

		/// <summary>
		/// Detects unlimited-length text, for which the null test switches to a data-length
		/// comparison.
		/// </summary>
		private bool IsMaxSizeTextDataValueType(DBSecurityEngine dbSecurityEngine)
		{
			var dataValueType =
				LeftExpression.GetResultDataValueType(dbSecurityEngine.UserConnection.DataValueTypeManager) as
				TextDataValueType;
			return dataValueType != null && dataValueType.IsMaxSize;
		}

		/// <summary>
		/// Looks up the DateTime type instance by its UId; date-range parameters use it so they are
		/// typed as DateTime.
		/// </summary>
		private DataValueType GetDateTimeDataValueType(DBSecurityEngine dbSecurityEngine)
		{
			return dbSecurityEngine.UserConnection.DataValueTypeManager.
				GetInstanceByUId(DataValueType.DateTimeDataValueTypeUId);
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Overrides base method for deserialization MetaItem item from reader.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName)
			{
				// A fresh left expression is created, and its nested object is read between
				// ReadInto and ReadOut.
				case LeftExpressionPropertyName:
					LeftExpression = new EntitySchemaQueryExpression();
					reader.ReadInto();
					LeftExpression.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// Reads into the lazily created collection, so existing right expressions are kept
				// and the read ones are added to them.
				case RightExpressionsPropertyName:
					reader.ReadInto();
					RightExpressions.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ComparisonTypePropertyName:
					ComparisonType = reader.GetEnumValue<FilterComparisonType>();
					break;
				case IsEnabledPropertyName:
					IsEnabled = reader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// Overrides base method for serialization object MetaItem to DataWriter.
		/// </summary>
		/// <param name="writer">Target writer.</param>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(ComparisonTypePropertyName, ComparisonType, FilterComparisonType.IsNull);
			writer.WriteValue(IsEnabledPropertyName, IsEnabled, true);
			if (LeftExpression != null)
			{
				writer.WriteStartObject(LeftExpressionPropertyName);
				LeftExpression.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			writer.WriteStartObject(RightExpressionsPropertyName);
			RightExpressions.WriteMetaData(writer);
			writer.WriteFinishObject();
		}

		/// <summary>
		/// Returns a copy made by the copy constructor, so it shares ParentQuery but has its own
		/// expression objects.
		/// </summary>
		public override object Clone()
		{
			return new EntitySchemaQueryFilter(this);
		}

		/// <summary>
		/// Maps each FilterComparisonType to a QueryCondition; each negated text or existence type
		/// reuses the positive builder and wraps the result with Not(). Any unlisted type throws
		/// UnsupportedTypeException.
		/// </summary>
		public QueryCondition CreateQueryCondition(DBSecurityEngine dbSecurityEngine)
		{
			UserConnection userConnection = dbSecurityEngine.UserConnection;
			AppConnection appConnection = userConnection.AppConnection;
			switch (ComparisonType)
			{
				case FilterComparisonType.IsNull:
					if (IsMaxSizeTextDataValueType(dbSecurityEngine)) {
						return CreateMaxSizeTextIsNullQueryCondition(dbSecurityEngine);
					}
					return CreateIsNullQueryCondition(dbSecurityEngine);
				case FilterComparisonType.IsNotNull:
					if (IsMaxSizeTextDataValueType(dbSecurityEngine)) {
						return CreateMaxSizeTextIsNullQueryCondition(dbSecurityEngine).Not();
					}
					return CreateIsNullQueryCondition(dbSecurityEngine).Not();
				case FilterComparisonType.Equal:
					return CreateEqualQueryCondition(dbSecurityEngine);
				case FilterComparisonType.NotEqual:
					return CreateNotEqualQueryCondition(dbSecurityEngine);
				case FilterComparisonType.Less:
					// With trimming, each ordering comparison is turned into a boundary on day D:
					// Less is col < D, LessOrEqual is col < D+1, Greater is col >= D+1 and
					// GreaterOrEqual is col >= D, so the time part of the parameter never matters.
					if (IsNeededTrimDateTimeParameterCondition(userConnection)) {
						EntitySchemaQueryExpression expression = RightExpressions[0];
						return CreateSchemaColumnDateComparisonQueryCondition(
							dbSecurityEngine,
							QueryConditionType.Less,
							((DateTime)expression.ParameterValue).DateTimeToDate(0, appConnection.UseUtcForDate),
							GetDateTimeDataValueType(dbSecurityEngine));
					}
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.Less);
				case FilterComparisonType.LessOrEqual:
					if (IsNeededTrimDateTimeParameterCondition(userConnection)) {
						EntitySchemaQueryExpression expression = RightExpressions[0];
						return CreateSchemaColumnDateComparisonQueryCondition(
							dbSecurityEngine,
							QueryConditionType.Less,
							((DateTime)expression.ParameterValue).DateTimeToDate(1, appConnection.UseUtcForDate),
							GetDateTimeDataValueType(dbSecurityEngine));
					}
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.LessOrEqual);
				case FilterComparisonType.Greater:
					if (IsNeededTrimDateTimeParameterCondition(userConnection)) {
						EntitySchemaQueryExpression expression = RightExpressions[0];
						return CreateSchemaColumnDateComparisonQueryCondition(
							dbSecurityEngine,
							QueryConditionType.GreaterOrEqual,
							((DateTime)expression.ParameterValue).DateTimeToDate(1, appConnection.UseUtcForDate),
							GetDateTimeDataValueType(dbSecurityEngine));
					}
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.Greater);
				case FilterComparisonType.GreaterOrEqual:
					if (IsNeededTrimDateTimeParameterCondition(userConnection)) {
						EntitySchemaQueryExpression expression = RightExpressions[0];
						return CreateSchemaColumnDateComparisonQueryCondition(
							dbSecurityEngine,
							QueryConditionType.GreaterOrEqual,
							((DateTime)expression.ParameterValue).DateTimeToDate(0, appConnection.UseUtcForDate),
							GetDateTimeDataValueType(dbSecurityEngine));
					}
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.GreaterOrEqual);
				case FilterComparisonType.StartWith:
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.StartWith);
				case FilterComparisonType.NotStartWith:
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.StartWith).Not();
				case FilterComparisonType.Contain:
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.Contain);
				case FilterComparisonType.NotContain:
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.Contain).Not();
				case FilterComparisonType.EndWith:
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.EndWith);
				case FilterComparisonType.NotEndWith:
					return CreateComparisonQueryCondition(dbSecurityEngine, QueryConditionType.EndWith).Not();
				case FilterComparisonType.Between:
					return CreateBetweenQueryCondition(dbSecurityEngine);
				case FilterComparisonType.Exists:
					return CreateExistsQueryCondition(dbSecurityEngine);
				case FilterComparisonType.NotExists:
					return CreateExistsQueryCondition(dbSecurityEngine).Not();
				default:
					throw new UnsupportedTypeException(ComparisonType.ToString());
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Fluent setter that returns this instance so calls can be chained.
		/// </summary>
		public EntitySchemaQueryFilter SetEnabled(bool isEnabled)
		{
			IsEnabled = isEnabled;
			return this;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Gathers joined expressions from both sides; the field is checked directly so that an
		/// unused right collection is not created.
		/// </summary>
		void IEntitySchemaQueryFilterItem.AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions)
		{
			if (LeftExpression != null) {
				LeftExpression.AddUsingJoinedExpressions(expressions);
			}
			if (_rightExpressions != null && _rightExpressions.Count > 0) {
				_rightExpressions.AddUsingJoinedExpressions(expressions);
			}
		}

		/// <summary>
		/// A single filter yields only itself as its filter instance.
		/// </summary>
		IEnumerable<EntitySchemaQueryFilter> IEntitySchemaQueryFilterItem.GetFilterInstances()
		{
			yield return this;
		}

		#endregion

		#region Fields: Private
		/// <summary>
		/// Null until RightExpressions is first read or the copy constructor fills it.
		/// </summary>
		private EntitySchemaQueryExpressionCollection _rightExpressions;
		#endregion
	}
}

namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Store;

	#region Class: EntitySchemaQuery

	/// <summary>
	/// Query over an entity schema: columns given by paths from the root schema (a path goes on
	/// through lookup columns, e.g. "Account.Name"), filters, order, paging and aggregations. It builds
	/// the <see cref="Select"/> that joins the referenced schemas and turns the rows into entities.
	/// </summary>
	public class EntitySchemaQuery : ICloneable
	{

		#region Class: JoinInfo

		/// <summary>
		/// One joined schema: reached from the parent alias through a lookup column (or a back
		/// reference).
		/// </summary>
		private class JoinInfo
		{
			public string Path;
			public EntitySchema Schema;
			public string Alias;
			public string ParentAlias;
			public string ParentColumnName;
			public string ColumnName;
			public string TableName;
			public Guid CultureId;
		}

		#endregion

		#region Constants: Private

		private const char PathSeparator = '.';
		private const string DisplayValueAliasSuffix = "DisplayValue";

		#endregion

		#region Fields: Private

		private readonly EntitySchema _rootSchema;
		private EntitySchemaQueryColumnCollection _columns;
		private EntitySchemaQueryFilterCollection _filters;
		private Select _selectQuery;
		private List<JoinInfo> _joins;
		private int _subQueryCount;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates a query over the given schema.
		/// </summary>
		public EntitySchemaQuery(EntitySchema rootSchema) {
			ValidateUtilities.CheckArgumentNull(rootSchema, "rootSchema");
			_rootSchema = rootSchema;
			_columns = new EntitySchemaQueryColumnCollection(this);
			_filters = new EntitySchemaQueryFilterCollection(this);
			UseAdminRights = true;
			RowCount = -1;
		}

		/// <summary>
		/// Creates a query over the given schema whose reads stop when the token is cancelled.
		/// </summary>
		public EntitySchemaQuery(EntitySchema rootSchema, CancellationToken cancellationToken) : this(rootSchema) {
			CancellationToken = cancellationToken;
		}

		/// <summary>
		/// Creates a query over the schema with the given name of the manager.
		/// </summary>
		public EntitySchemaQuery(EntitySchemaManager entitySchemaManager, string sourceSchemaName)
			: this(entitySchemaManager.GetInstanceByName(sourceSchemaName)) {
		}

		/// <summary>
		/// Creates a copy of the source query with copies of its columns and filters.
		/// </summary>
		public EntitySchemaQuery(EntitySchemaQuery source) : this(source.RootSchema) {
			RootSchemaAlias = source.RootSchemaAlias;
			UseAdminRights = source.UseAdminRights;
			IgnoreDisplayValues = source.IgnoreDisplayValues;
			HideSecurityValue = source.HideSecurityValue;
			IsDistinct = source.IsDistinct;
			SchemaAliasPrefix = source.SchemaAliasPrefix;
			CancellationToken = source.CancellationToken;
			UseLocalization = source.UseLocalization;
			LocalizationCultureId = source.LocalizationCultureId;
			RowCount = source.RowCount;
			RowsOffset = source.RowsOffset;
			Caption = source.Caption;
			CacheItemName = source.CacheItemName;
			JoinRightState = source.JoinRightState;
			Cache = source.Cache;
			QueryKind = source.QueryKind;
			UseRecordDeactivation = source.UseRecordDeactivation;
			QueryOptimize = source.QueryOptimize;
			AdminUnitRoleSources = source.AdminUnitRoleSources;
			ChunkSize = source.ChunkSize;
			foreach (EntitySchemaQueryColumn column in source.Columns) {
				_columns.Add(new EntitySchemaQueryColumn(column));
			}
			_filters = new EntitySchemaQueryFilterCollection(source.Filters) { ParentQuery = this };
		}

		#endregion

		#region Properties: Public

		public EntitySchema RootSchema {
			get {
				return _rootSchema;
			}
		}

		public string RootSchemaName {
			get {
				return _rootSchema.Name;
			}
		}

		/// <summary>
		/// Alias of the root schema in the select; the schema name when not set.
		/// </summary>
		public string RootSchemaAlias { get; set; }

		public EntitySchemaManager EntitySchemaManager {
			get {
				return _rootSchema.EntitySchemaManager;
			}
		}

		public DataValueTypeManager DataValueTypeManager {
			get {
				return _rootSchema.DataValueTypeManager;
			}
		}

		public EntitySchemaQueryColumnCollection Columns {
			get {
				return _columns;
			}
		}

		public EntitySchemaQueryFilterCollection Filters {
			get {
				return _filters;
			}
		}

		/// <summary>
		/// Query column of the root schema's primary column, added by <see cref="AddColumn(string)"/>
		/// or <see cref="AddAllSchemaColumns()"/>. A query that has none gets it here, hidden: it is read only
		/// once <see cref="EntitySchemaQueryColumn.IsAlwaysSelect"/> is set. Null for a root schema without a
		/// primary column.
		/// </summary>
		public EntitySchemaQueryColumn PrimaryQueryColumn {
			get {
				string primaryColumnName = _rootSchema.PrimaryColumn?.Name;
				if (primaryColumnName == null) {
					return null;
				}
				EntitySchemaQueryColumn primaryColumn = _columns.FirstOrDefault(column => column.Path == primaryColumnName);
				if (primaryColumn == null) {
					primaryColumn = AddColumn(primaryColumnName);
					primaryColumn.IsVisible = false;
				}
				return primaryColumn;
			}
		}

		public string Caption { get; set; }

		/// <summary>
		/// Whether the rights of the user are applied to the columns (true by default).
		/// </summary>
		public bool UseAdminRights { get; set; }

		/// <summary>
		/// Whether lookup columns are read without the display values of the referenced records.
		/// </summary>
		public bool IgnoreDisplayValues { get; set; }

		/// <summary>
		/// Whether values of secure columns are replaced by null.
		/// </summary>
		public bool HideSecurityValue { get; set; }

		public bool IsDistinct { get; set; }

		/// <summary>
		/// Prefix of the aliases of the joined schemas ("T" when not set).
		/// </summary>
		public string SchemaAliasPrefix { get; set; }

		/// <summary>
		/// Token that stops the reading of the rows.
		/// </summary>
		public CancellationToken CancellationToken { get; set; }

		/// <summary>
		/// Whether localizable columns are read in the culture of <see cref="LocalizationCultureId"/>.
		/// </summary>
		public bool UseLocalization { get; set; }

		/// <summary>
		/// Culture (SysCulture record) whose values localizable columns read.
		/// </summary>
		public Guid LocalizationCultureId { get; private set; }

		/// <summary>
		/// Number of rows to read; -1 reads all rows.
		/// </summary>
		public int RowCount { get; set; }

		/// <summary>
		/// Number of rows to skip before the rows read.
		/// </summary>
		public int RowsOffset { get; set; }

		/// <summary>
		/// Name under which the callers keep the results of the query (see <see cref="ClearDefCach"/>).
		/// </summary>
		public string CacheItemName { get; set; }

		/// <summary>
		/// How the record rights of the joined schemas apply to the query.
		/// </summary>
		public QueryJoinRightLevel JoinRightState { get; set; }

		/// <summary>
		/// Store that keeps the entity collection read by <see cref="GetEntityCollection(UserConnection)"/>
		/// under <see cref="CacheItemName"/>; a later read with the same name returns the kept collection.
		/// Null keeps nothing.
		/// </summary>
		public ICacheStore Cache { get; set; }

		/// <summary>
		/// Kind of the query: the rows are read through the connection's executor of this kind.
		/// </summary>
		public QueryKind QueryKind { get; set; }

		/// <summary>
		/// Whether the client asks for the deactivated records of the root schema to be left out; carried
		/// for the callers that read it.
		/// </summary>
		public bool UseRecordDeactivation { get; set; }

		/// <summary>
		/// Whether the client asks for an optimized query; carried for the callers that read it.
		/// </summary>
		public bool QueryOptimize { get; set; }

		/// <summary>
		/// Sources of the roles of the user that the record rights take in; carried for the callers
		/// that read it.
		/// </summary>
		public AdminUnitRoleSources AdminUnitRoleSources { get; set; }

		/// <summary>
		/// Number of rows a pageable client reads at once; carried for the callers that read it.
		/// </summary>
		public int ChunkSize { get; set; }

		#endregion

		#region Events: Public

		/// <summary>
		/// Raised before the select is executed; a handler may replace the select.
		/// </summary>
		public event EntitySchemaQueryLoadingEventHandler Loading;

		#endregion

		#region Methods: Private

		private static IList<string> SplitPath(string path) {
			var parts = new List<string>();
			int start = 0;
			int depth = 0;
			for (int i = 0; i < path.Length; i++) {
				char c = path[i];
				if (c == '[') {
					depth++;
				} else if (c == ']') {
					depth--;
				} else if (c == PathSeparator && depth == 0) {
					parts.Add(path.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(path.Substring(start));
			return parts;
		}

		private string GetRootAlias() {
			return string.IsNullOrEmpty(RootSchemaAlias) ? _rootSchema.Name : RootSchemaAlias;
		}

		/// <summary>
		/// Returns the schema column at the path, with the path written so that its last part names
		/// the table column: a lookup column "Account" becomes "AccountId".
		/// </summary>
		/// <exception cref="ItemNotFoundException">The path leads to no column of the root schema.</exception>
		private EntitySchemaColumn GetSchemaColumn(string path, out string columnPath) {
			EntitySchemaColumn column = _rootSchema.GetSchemaColumnByPath(path);
			string joinPath = EntitySchemaQueryExpression.GetJoinPath(path);
			columnPath = string.IsNullOrEmpty(joinPath)
				? column.ColumnValueName
				: joinPath + PathSeparator + column.ColumnValueName;
			return column;
		}

		/// <summary>
		/// Returns the alias of the joined schema at the join path, adding the joins of the path that
		/// are missing.
		/// </summary>
		private JoinInfo EnsureJoin(string joinPath) {
			JoinInfo parent = null;
			EntitySchema schema = _rootSchema;
			string parentAlias = GetRootAlias();
			string currentPath = null;
			foreach (string part in SplitPath(joinPath)) {
				currentPath = currentPath == null ? part : currentPath + PathSeparator + part;
				JoinInfo join = _joins.FirstOrDefault(item => item.Path == currentPath);
				if (join == null) {
					join = new JoinInfo {
						Path = currentPath,
						ParentAlias = parentAlias,
						Alias = (RootSchemaAlias ?? string.Empty) + (SchemaAliasPrefix ?? "T") + (_joins.Count + 1)
					};
					if (part.StartsWith("[", StringComparison.Ordinal)) {
						// "[SchemaName:ColumnName:ParentColumnName]": rows of SchemaName whose column
						// references the parent record.
						string[] backReference = part.Trim('[', ']').Split(':');
						join.Schema = EntitySchemaManager.GetInstanceByName(backReference[0]);
						join.ColumnName = join.Schema.Columns.GetByName(backReference[1]).ColumnValueName;
						join.ParentColumnName = backReference.Length > 2 && !string.IsNullOrEmpty(backReference[2])
							? schema.Columns.GetByName(backReference[2]).ColumnValueName
							: schema.PrimaryColumn.ColumnValueName;
					} else {
						EntitySchemaColumn column = schema.Columns.FindByName(part) ??
							schema.Columns.GetByColumnValueName(part);
						if (!column.IsLookupType || column.ReferenceSchema == null) {
							throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
								"EntitySchemaQuery.Exception.JoinColumnIsNotLookup"), joinPath, column.Name);
						}
						join.Schema = column.ReferenceSchema;
						join.ColumnName = join.Schema.PrimaryColumn.ColumnValueName;
						join.ParentColumnName = column.ColumnValueName;
					}
					_joins.Add(join);
				}
				parent = join;
				schema = join.Schema;
				parentAlias = join.Alias;
			}
			return parent;
		}

		/// <summary>
		/// Gives every schema column expression that goes through joins the alias of its joined
		/// schema, and the left expressions of the filters that belong to no query this query.
		/// </summary>
		private void PrepareJoins() {
			_joins = new List<JoinInfo>();
			foreach (EntitySchemaQueryFilter filter in ((IEntitySchemaQueryFilterItem)_filters).GetFilterInstances()) {
				if (filter.LeftExpression != null && filter.LeftExpression.ParentQuery == null) {
					filter.LeftExpression.ParentQuery = this;
				}
			}
			var expressions = new Collection<EntitySchemaQueryExpression>();
			_columns.AddUsingJoinedExpressions(expressions);
			_filters.AddUsingJoinedExpressions(expressions);
			foreach (EntitySchemaQueryExpression expression in expressions) {
				if (expression.ParentQuery != null && expression.ParentQuery != this) {
					continue;
				}
				JoinInfo join = EnsureJoin(expression.JoinPath);
				expression.SourceName = join.Schema.Name;
				expression.SourceAlias = join.Alias;
			}
			if (!UseLocalization || LocalizationCultureId == Guid.Empty) {
				return;
			}
			foreach (EntitySchemaQueryExpression expression in _columns.GetSelectingExpressions()) {
				if (expression.ExpressionType == EntitySchemaQueryExpressionType.SchemaColumn &&
						(expression.ParentQuery == null || expression.ParentQuery == this) && expression.IsLocalizable) {
					PrepareLocalization(expression);
				}
			}
		}

		private void AddJoins(Select select) {
			foreach (JoinInfo join in _joins) {
				Query query = select.LeftOuterJoin(join.TableName ?? join.Schema.Name).As(join.Alias)
					.On(join.Alias, join.ColumnName).IsEqual(join.ParentAlias, join.ParentColumnName);
				if (join.CultureId != Guid.Empty) {
					query.And(join.Alias, "SysCultureId").IsEqual(Column.Parameter(join.CultureId));
				}
			}
		}

		/// <summary>
		/// Makes a localizable column expression read the value of the culture from the localization
		/// table of its schema ("SysContactLcz"), and the column's own value when there is none.
		/// </summary>
		private void PrepareLocalization(EntitySchemaQueryExpression expression) {
			EntitySchema schema = string.IsNullOrEmpty(expression.JoinPath)
				? _rootSchema
				: _joins.First(item => item.Path == expression.JoinPath).Schema;
			string baseAlias = string.IsNullOrEmpty(expression.JoinPath)
				? GetRootAlias()
				: _joins.First(item => item.Path == expression.JoinPath).Alias;
			string path = expression.LocalizationJoinPath;
			JoinInfo join = _joins.FirstOrDefault(item => item.Path == path);
			if (join == null) {
				join = new JoinInfo {
					Path = path,
					TableName = schema.LocalizationSchemaName,
					Alias = (RootSchemaAlias ?? string.Empty) + (SchemaAliasPrefix ?? "T") + (_joins.Count + 1),
					ParentAlias = baseAlias,
					ParentColumnName = schema.PrimaryColumn.ColumnValueName,
					ColumnName = "RecordId",
					CultureId = LocalizationCultureId
				};
				_joins.Add(join);
			}
			expression.SourceName = join.TableName;
			expression.SourceAlias = join.Alias;
			expression.ReplacementSourceAlias = baseAlias;
			expression.UseIsNullFunction = true;
		}

		private static LogicalOperation ToLogicalOperation(LogicalOperationStrict operation) {
			return (LogicalOperation)Enum.Parse(typeof(LogicalOperation), operation.ToString());
		}

		/// <summary>
		/// Turns a filter group into a condition block; null when no filter of the group is enabled.
		/// </summary>
		private QueryCondition CreateQueryCondition(EntitySchemaQueryFilterCollection filters,
				DBSecurityEngine dbSecurityEngine) {
			var block = new QueryCondition(QueryConditionType.Block) {
				IsNot = filters.IsNot
			};
			LogicalOperation logicalOperation = ToLogicalOperation(filters.LogicalOperation);
			foreach (IEntitySchemaQueryFilterItem item in filters) {
				if (!item.IsEnabled) {
					continue;
				}
				var filter = item as EntitySchemaQueryFilter;
				QueryCondition condition = filter != null
					? filter.CreateQueryCondition(dbSecurityEngine)
					: CreateQueryCondition((EntitySchemaQueryFilterCollection)item, dbSecurityEngine);
				if (condition == null) {
					continue;
				}
				condition.LogicalOperation = logicalOperation;
				block.Add(condition);
			}
			return block.Count == 0 ? null : block;
		}

		private void SetQueryColumnAliases() {
			foreach (EntitySchemaQueryColumn column in _columns) {
				if (column.ValueExpression != null) {
					column.ValueExpression.QueryColumnAlias = column.ValueExpression.ForcedQueryColumnAlias ?? column.Name;
				}
				if (column.DisplayExpression != null) {
					column.DisplayExpression.QueryColumnAlias = column.DisplayExpression.ForcedQueryColumnAlias ??
						column.Name + DisplayValueAliasSuffix;
				}
			}
		}

		private QueryColumnExpression CreateOrderExpression(EntitySchemaQueryColumn column,
				DBSecurityEngine dbSecurityEngine) {
			EntitySchemaQueryExpression expression = column.UseDisplayValue && column.DisplayExpression != null
				? column.DisplayExpression
				: column.ValueExpression;
			QueryColumnExpression result = expression.CreateQueryColumnExpression(dbSecurityEngine);
			result.Alias = null;
			return result;
		}

		/// <summary>
		/// Returns the entity value name and, for a lookup, the display value name of a query column:
		/// the column value names of a column of the root schema, the query column name otherwise.
		/// </summary>
		private void GetEntityValueNames(EntitySchemaQueryColumn column, out string valueName,
				out string displayValueName) {
			EntitySchemaQueryExpression expression = column.ValueExpression;
			EntitySchemaColumn schemaColumn = expression.ExpressionType == EntitySchemaQueryExpressionType.SchemaColumn
				? expression.SchemaColumn
				: null;
			if (schemaColumn != null && string.IsNullOrEmpty(expression.JoinPath) && column.Name == schemaColumn.Name) {
				valueName = schemaColumn.ColumnValueName;
				displayValueName = schemaColumn.IsLookupType ? schemaColumn.DisplayColumnValueName : null;
			} else {
				valueName = column.Name;
				displayValueName = column.Name + DisplayValueAliasSuffix;
			}
		}

		private EntitySchemaQueryExpression CreateAggregationExpression(AggregationTypeStrict aggregationType,
				string columnPath) {
			EntitySchemaQueryExpression argument = string.IsNullOrEmpty(columnPath)
				? null
				: CreateSchemaColumnExpression(columnPath);
			return new EntitySchemaQueryExpression(
				new EntitySchemaAggregationQueryFunction(aggregationType, argument, this));
		}

		/// <summary>
		/// Creates the query over the schema of a back reference path "[Schema:Column:ParentColumn].Path"
		/// whose rows reference the current row of this query: Schema.Column equals the ParentColumn
		/// (the primary column when not given) of this query's root schema.
		/// </summary>
		private EntitySchemaQuery CreateBackReferenceSubQuery(string columnPath, out string subColumnPath) {
			IList<string> parts = SplitPath(columnPath);
			if (!parts[0].StartsWith("[", StringComparison.Ordinal)) {
				throw new ArgumentException(columnPath, nameof(columnPath));
			}
			string[] backReference = parts[0].Trim('[', ']').Split(':');
			_subQueryCount++;
			var subQuery = new EntitySchemaQuery(EntitySchemaManager, backReference[0]) {
				RootSchemaAlias = GetRootAlias() + "Sub" + _subQueryCount,
				UseAdminRights = UseAdminRights,
				IgnoreDisplayValues = true
			};
			subColumnPath = parts.Count > 1
				? string.Join(PathSeparator.ToString(), parts.Skip(1))
				: subQuery.RootSchema.PrimaryColumn.Name;
			string parentColumnName = backReference.Length > 2 && !string.IsNullOrEmpty(backReference[2])
				? backReference[2]
				: _rootSchema.PrimaryColumn.Name;
			EntitySchemaQueryExpression parentExpression = CreateSchemaColumnExpression(parentColumnName);
			parentExpression.SourceName = _rootSchema.Name;
			parentExpression.SourceAlias = GetRootAlias();
			subQuery.Filters.Add(subQuery.CreateFilter(FilterComparisonType.Equal,
				subQuery.CreateSchemaColumnExpression(backReference[1]), parentExpression));
			return subQuery;
		}

		/// <summary>
		/// Returns, for each selected value of the query, the entity value name and the schema column.
		/// </summary>
		private List<KeyValuePair<string, EntitySchemaColumn>> GetEntityValues() {
			var values = new List<KeyValuePair<string, EntitySchemaColumn>>();
			foreach (EntitySchemaQueryColumn column in _columns) {
				if (!column.IsSelecting) {
					continue;
				}
				string valueName, displayValueName;
				GetEntityValueNames(column, out valueName, out displayValueName);
				values.Add(new KeyValuePair<string, EntitySchemaColumn>(valueName,
					column.ValueExpression.ExpressionType == EntitySchemaQueryExpressionType.SchemaColumn
						? column.ValueExpression.SchemaColumn
						: null));
				if (column.UseDisplayValue && column.DisplayExpression != null) {
					values.Add(new KeyValuePair<string, EntitySchemaColumn>(displayValueName,
						column.DisplayExpression.SchemaColumn));
				}
			}
			return values;
		}

		private EntitySchemaQueryExpression CreateDatePartExpression(EntitySchemaDatePartQueryFunctionInterval interval,
				EntitySchemaQueryExpression expression) {
			return new EntitySchemaQueryExpression(new EntitySchemaDatePartQueryFunction(this, interval, expression));
		}

		private EntitySchemaQueryFilter CreateMacrosPeriodFilter(FilterComparisonType comparisonType,
				EntitySchemaQueryExpression leftExpression, DateTime value) {
			EntitySchemaQueryExpression parameter = leftExpression.SchemaColumn != null
				? CreateParameterExpression(value, leftExpression.SchemaColumn.DataValueType)
				: CreateParameterExpression(value);
			return CreateFilter(comparisonType, leftExpression, parameter);
		}

		/// <summary>
		/// Start (inclusive) and end (exclusive) of the period of a macro at the given time. Weeks
		/// start on Monday.
		/// </summary>
		private static void GetMacrosPeriod(EntitySchemaQueryMacrosType macrosType, DateTime dateTime, int count,
				out DateTime start, out DateTime end) {
			DateTime hour = dateTime.Date.AddHours(dateTime.Hour);
			DateTime today = dateTime.Date;
			DateTime week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
			DateTime month = new DateTime(today.Year, today.Month, 1);
			DateTime quarter = month.AddMonths(-((today.Month - 1) % 3));
			DateTime halfYear = month.AddMonths(-((today.Month - 1) % 6));
			DateTime year = new DateTime(today.Year, 1, 1);
			switch (macrosType) {
				case EntitySchemaQueryMacrosType.CurrentHour: start = hour; end = hour.AddHours(1); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousHour: start = hour.AddHours(-1); end = hour; break;
				case EntitySchemaQueryMacrosType.CurrentNextHour: start = hour.AddHours(1); end = hour.AddHours(2); break;
				case EntitySchemaQueryMacrosType.CurrentHoursInterval: start = dateTime; end = dateTime.AddHours(count); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousHoursInterval:
					start = dateTime.AddHours(-count); end = dateTime; break;
				case EntitySchemaQueryMacrosType.CurrentDate: start = today; end = today.AddDays(1); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousDate: start = today.AddDays(-1); end = today; break;
				case EntitySchemaQueryMacrosType.CurrentNextDate: start = today.AddDays(1); end = today.AddDays(2); break;
				case EntitySchemaQueryMacrosType.CurrentDaysInterval: start = today; end = today.AddDays(count + 1); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousDaysInterval:
					start = today.AddDays(-count); end = today.AddDays(1); break;
				case EntitySchemaQueryMacrosType.CurrentWeek: start = week; end = week.AddDays(7); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousWeek: start = week.AddDays(-7); end = week; break;
				case EntitySchemaQueryMacrosType.CurrentNextWeek: start = week.AddDays(7); end = week.AddDays(14); break;
				case EntitySchemaQueryMacrosType.CurrentMonth: start = month; end = month.AddMonths(1); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousMonth: start = month.AddMonths(-1); end = month; break;
				case EntitySchemaQueryMacrosType.CurrentNextMonth: start = month.AddMonths(1); end = month.AddMonths(2); break;
				case EntitySchemaQueryMacrosType.CurrentQuarter: start = quarter; end = quarter.AddMonths(3); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousQuarter: start = quarter.AddMonths(-3); end = quarter; break;
				case EntitySchemaQueryMacrosType.CurrentNextQuarter:
					start = quarter.AddMonths(3); end = quarter.AddMonths(6); break;
				case EntitySchemaQueryMacrosType.CurrentHalfYear: start = halfYear; end = halfYear.AddMonths(6); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousHalfYear:
					start = halfYear.AddMonths(-6); end = halfYear; break;
				case EntitySchemaQueryMacrosType.CurrentNextHalfYear:
					start = halfYear.AddMonths(6); end = halfYear.AddMonths(12); break;
				case EntitySchemaQueryMacrosType.CurrentYear: start = year; end = year.AddYears(1); break;
				case EntitySchemaQueryMacrosType.CurrentPreviousYear: start = year.AddYears(-1); end = year; break;
				case EntitySchemaQueryMacrosType.CurrentNextYear: start = year.AddYears(1); end = year.AddYears(2); break;
				default:
					throw new NotSupportedException(macrosType.ToString());
			}
		}

		/// <summary>
		/// Executes the select (after the <see cref="Loading"/> handlers) and passes each row to the
		/// reader function until it returns false.
		/// </summary>
		private void ReadRows(UserConnection userConnection, EntitySchemaQueryOptions options,
				Func<IDataReader, bool> readRow) {
			Select select = GetSelectQuery(userConnection, options);
			var loadingEventArgs = new EntitySchemaQueryLoadingEventArgs(select);
			OnLoading(loadingEventArgs);
			select = loadingEventArgs.SelectQuery;
			using (DBExecutor dbExecutor = QueryKind == QueryKind.Default
					? userConnection.EnsureDBConnection()
					: userConnection.EnsureDBConnection(QueryKind)) {
				using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
					while (dataReader.Read() && readRow(dataReader)) {
					}
				}
			}
		}

		/// <summary>
		/// Sets the values of the current row as the loaded values of the entity, then raises the
		/// entity's Loaded event with the reader on that row.
		/// </summary>
		private void LoadRow(Entity entity, IDataReader dataReader) {
			EntitySchemaColumnMap columnMap = GetColumnMap();
			entity.Schema = _rootSchema;
			entity.ColumnValues.Clear();
			foreach (KeyValuePair<string, EntitySchemaColumn> item in GetEntityValues()) {
				entity.SetLoadedColumnValue(item.Key, item.Value, dataReader[columnMap[item.Key]]);
			}
			entity.StoringState = Configuration.StoringObjectState.NotChanged;
			entity.RaiseLoaded(dataReader);
		}

		/// <summary>
		/// Creates the select of the root schema's table with the joins the column paths need.
		/// </summary>
		private Select CreateSelect(UserConnection userConnection) {
			PrepareJoins();
			SetQueryColumnAliases();
			var select = new Select(userConnection);
			if (string.IsNullOrEmpty(RootSchemaAlias)) {
				select.From(_rootSchema.Name);
			} else {
				select.From(_rootSchema.Name).As(RootSchemaAlias);
			}
			AddJoins(select);
			return select;
		}

		private void AddWhere(Select select, DBSecurityEngine dbSecurityEngine) {
			QueryCondition condition = CreateQueryCondition(_filters, dbSecurityEngine);
			if (condition != null) {
				select.Where(condition);
			}
		}

		#endregion

		#region Methods: Protected

		protected virtual void OnLoading(EntitySchemaQueryLoadingEventArgs e) {
			Loading?.Invoke(this, e);
		}

		#endregion

		#region Methods: Internal

		internal void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			_columns.AddUsingJoinedExpressions(expressions);
			_filters.AddUsingJoinedExpressions(expressions);
		}

		/// <summary>
		/// Loads the first row of the query into the entity; false when the query has no rows.
		/// </summary>
		internal bool LoadEntity(UserConnection userConnection, Entity entity) {
			bool isLoaded = false;
			ReadRows(userConnection, null, dataReader => {
				LoadRow(entity, dataReader);
				isLoaded = true;
				return false;
			});
			return isLoaded;
		}

		/// <summary>
		/// Returns, for each entity value name the query fills, the alias of its select column.
		/// </summary>
		internal EntitySchemaColumnMap GetColumnMap() {
			var map = new EntitySchemaColumnMap();
			foreach (EntitySchemaQueryColumn column in _columns) {
				if (!column.IsSelecting) {
					continue;
				}
				string valueName, displayValueName;
				GetEntityValueNames(column, out valueName, out displayValueName);
				map[valueName] = column.ValueExpression.QueryColumnAlias ?? column.Name;
				if (column.UseDisplayValue && column.DisplayExpression != null) {
					map[displayValueName] = column.DisplayExpression.QueryColumnAlias ?? column.Name + DisplayValueAliasSuffix;
				}
			}
			return map;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates an expression of the column at the path from the root schema of the query.
		/// </summary>
		public static EntitySchemaQueryExpression CreateSchemaColumnExpression(EntitySchemaQuery parentQuery,
				EntitySchema rootSchema, string columnPath) {
			string path;
			EntitySchemaColumn column;
			if (parentQuery != null && rootSchema == parentQuery.RootSchema) {
				column = parentQuery.GetSchemaColumn(columnPath, out path);
			} else {
				column = rootSchema.GetSchemaColumnByPath(columnPath);
				string joinPath = EntitySchemaQueryExpression.GetJoinPath(columnPath);
				path = string.IsNullOrEmpty(joinPath) ? column.ColumnValueName : joinPath + PathSeparator + column.ColumnValueName;
			}
			return new EntitySchemaQueryExpression(rootSchema, column, path) {
				ParentQuery = parentQuery
			};
		}

		/// <summary>
		/// Creates an expression of the column at the path from the root schema, of no query yet: the query whose
		/// columns or filters take it in reads it as its own (see <see cref="PrepareJoins"/>).
		/// </summary>
		public static EntitySchemaQueryExpression CreateSchemaColumnExpression(EntitySchema rootSchema,
				string columnPath) {
			return CreateSchemaColumnExpression(null, rootSchema, columnPath);
		}

		/// <summary>
		/// Clears the results kept under the cache name of a query (<see cref="CacheItemName"/>).
		/// The query reads its rows anew each time and keeps none under the name, so there is
		/// nothing to clear here; the callers call it after a save.
		/// </summary>
		public static void ClearDefCach(string cacheItemName) {
		}

		/// <summary>
		/// Creates an expression of a parameter value; its type comes from the value.
		/// </summary>
		public static EntitySchemaQueryExpression CreateParameterExpression(object parameterValue) {
			return new EntitySchemaQueryExpression(EntitySchemaQueryExpressionType.Parameter) {
				ParameterValue = parameterValue
			};
		}

		/// <summary>
		/// Creates an expression of a parameter value of the given type.
		/// </summary>
		public static EntitySchemaQueryExpression CreateParameterExpression(object parameterValue,
				DataValueType valueType) {
			return new EntitySchemaQueryExpression(EntitySchemaQueryExpressionType.Parameter) {
				ParameterValue = parameterValue,
				ParameterValueForcedType = valueType
			};
		}

		/// <summary>
		/// Creates an expression of the column at the path from the root schema.
		/// </summary>
		/// <exception cref="ItemNotFoundException">The path leads to no column of the root schema.</exception>
		public EntitySchemaQueryExpression CreateSchemaColumnExpression(string columnPath) {
			return CreateSchemaColumnExpression(this, _rootSchema, columnPath);
		}

		public EntitySchemaLengthQueryFunction CreateLengthFunction(string columnPath) {
			return new EntitySchemaLengthQueryFunction(CreateSchemaColumnExpression(columnPath), this);
		}

		public EntitySchemaQueryFunction CreateUpperFunction(string columnPath) {
			return new EntitySchemaUpperQueryFunction(CreateSchemaColumnExpression(columnPath), this);
		}

		public EntitySchemaQueryFunction CreateTrimFunction(string columnPath) {
			return new EntitySchemaTrimQueryFunction(CreateSchemaColumnExpression(columnPath), this);
		}

		public EntitySchemaQueryFunction CreateDatePartFunction(EntitySchemaDatePartQueryFunctionInterval interval,
				string columnPath) {
			return new EntitySchemaDatePartQueryFunction(this, interval, CreateSchemaColumnExpression(columnPath));
		}

		public EntitySchemaQueryFunction CreateDayFunction(string columnPath) {
			return CreateDatePartFunction(EntitySchemaDatePartQueryFunctionInterval.Day, columnPath);
		}

		public EntitySchemaQueryFunction CreateMonthFunction(string columnPath) {
			return CreateDatePartFunction(EntitySchemaDatePartQueryFunctionInterval.Month, columnPath);
		}

		public EntitySchemaQueryFunction CreateYearFunction(string columnPath) {
			return CreateDatePartFunction(EntitySchemaDatePartQueryFunctionInterval.Year, columnPath);
		}

		/// <summary>
		/// Creates an expression of an aggregation of the column at the path: over the rows of a back
		/// reference path ("[Contact:Account].Id") as a sub query, over the rows of this query otherwise.
		/// </summary>
		public EntitySchemaQueryExpression CreateAggregationEntitySchemaExpression(string columnPath,
				AggregationTypeStrict aggregationType) {
			if (string.IsNullOrEmpty(columnPath) || !columnPath.StartsWith("[", StringComparison.Ordinal)) {
				return CreateAggregationExpression(aggregationType, columnPath);
			}
			string subColumnPath;
			EntitySchemaQuery subQuery = CreateBackReferenceSubQuery(columnPath, out subColumnPath);
			subQuery.AddColumn(subColumnPath, aggregationType);
			return new EntitySchemaQueryExpression(subQuery) { ParentQuery = this };
		}

		/// <summary>
		/// Creates an expression of the first value of the column of a back reference path
		/// ("[Contact:Account].Name") as a sub query.
		/// </summary>
		public EntitySchemaQueryExpression CreateSubEntitySchemaExpression(string columnPath) {
			string subColumnPath;
			EntitySchemaQuery subQuery = CreateBackReferenceSubQuery(columnPath, out subColumnPath);
			subQuery.AddColumn(subColumnPath);
			subQuery.RowCount = 1;
			return new EntitySchemaQueryExpression(subQuery) { ParentQuery = this };
		}

		/// <summary>
		/// Adds a column of the given path. A lookup column also reads the display value of the
		/// referenced record unless <see cref="IgnoreDisplayValues"/> is set.
		/// </summary>
		/// <returns>The query column; its name is the last part of the path, made unique.</returns>
		/// <exception cref="ItemNotFoundException">The path leads to no column of the root schema.</exception>
		public EntitySchemaQueryColumn AddColumn(string columnPath) {
			EntitySchemaQueryExpression valueExpression = CreateSchemaColumnExpression(columnPath);
			EntitySchemaColumn schemaColumn = valueExpression.SchemaColumn;
			var column = new EntitySchemaQueryColumn(_columns.GetUniqueName(schemaColumn.Name)) {
				Path = columnPath,
				IsLookup = schemaColumn.IsLookupType,
				ValueExpression = valueExpression
			};
			if (schemaColumn.IsLookupType && schemaColumn.ReferenceSchema?.PrimaryDisplayColumn != null) {
				column.DisplayExpression = CreateSchemaColumnExpression(
					columnPath + PathSeparator + schemaColumn.ReferenceSchema.PrimaryDisplayColumn.Name);
			}
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds the given query column.
		/// </summary>
		public EntitySchemaQueryColumn AddColumn(EntitySchemaQueryColumn column) {
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds a column of the value of the function.
		/// </summary>
		public EntitySchemaQueryColumn AddColumn(EntitySchemaQueryFunction function) {
			function.ParentQuery = this;
			var column = new EntitySchemaQueryColumn(_columns.GetUniqueName(function.GetType().Name.Replace("EntitySchema", string.Empty))) {
				ValueExpression = new EntitySchemaQueryExpression(function)
			};
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds a column of a parameter value of the given type.
		/// </summary>
		public EntitySchemaQueryColumn AddColumn(object parameterValue, DataValueType valueType) {
			var column = new EntitySchemaQueryColumn(_columns.GetUniqueName("Parameter")) {
				ValueExpression = CreateParameterExpression(parameterValue, valueType)
			};
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds a column of the aggregation of the column at the path over the rows.
		/// </summary>
		public EntitySchemaQueryColumn AddColumn(string columnPath, AggregationTypeStrict aggregationType) {
			EntitySchemaQueryExpression expression = CreateAggregationExpression(aggregationType, columnPath);
			string name = string.IsNullOrEmpty(columnPath)
				? aggregationType.ToString()
				: _rootSchema.GetSchemaColumnByPath(columnPath).Name + aggregationType;
			var column = new EntitySchemaQueryColumn(_columns.GetUniqueName(name)) {
				Path = columnPath,
				ValueExpression = expression
			};
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds a column of the aggregation of the column at the path. A back reference path
		/// ("[Contact:Account].Id") is aggregated by a sub query, which is given back so that its
		/// filters can be added; for any other path <paramref name="subQuery"/> is null.
		/// </summary>
		public EntitySchemaQueryColumn AddColumn(string columnPath, AggregationTypeStrict aggregationType,
				out EntitySchemaQuery subQuery) {
			EntitySchemaQueryExpression expression = CreateAggregationEntitySchemaExpression(columnPath, aggregationType);
			subQuery = expression.IsSubQuery ? expression.SubQuery : null;
			var column = new EntitySchemaQueryColumn(_columns.GetUniqueName(aggregationType.ToString())) {
				Path = columnPath,
				ValueExpression = expression
			};
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds a column for every column of the root schema.
		/// </summary>
		public void AddAllSchemaColumns() {
			AddAllSchemaColumns(false);
		}

		/// <summary>
		/// Adds a column for every column of the root schema; with
		/// <paramref name="skipSystemColumns"/> the system columns are left out.
		/// </summary>
		public void AddAllSchemaColumns(bool skipSystemColumns) {
			foreach (EntitySchemaColumn column in _rootSchema.Columns) {
				if (column.IsVirtual || (skipSystemColumns && column.IsSystem) || _columns.ExistsByPath(column.Name)) {
					continue;
				}
				AddColumn(column.Name);
			}
		}

		/// <summary>
		/// Creates a filter comparing the column at the path with parameter values.
		/// </summary>
		/// <exception cref="ItemNotFoundException">The path leads to no column of the root schema.</exception>
		public EntitySchemaQueryFilter CreateFilterWithParameters(FilterComparisonType comparisonType,
				string leftExpressionColumnPath, params object[] rightExpressionParameterValues) {
			var filter = new EntitySchemaQueryFilter(comparisonType) {
				ParentQuery = this,
				LeftExpression = CreateSchemaColumnExpression(leftExpressionColumnPath)
			};
			DataValueType valueType = filter.LeftExpression.SchemaColumn.DataValueType;
			if (rightExpressionParameterValues != null) {
				foreach (object value in rightExpressionParameterValues) {
					filter.RightExpressions.Add(CreateParameterExpression(value, valueType));
				}
			}
			return filter;
		}

		/// <summary>
		/// Creates a filter comparing the column at the path with columns at other paths.
		/// </summary>
		public EntitySchemaQueryFilter CreateFilter(FilterComparisonType comparisonType,
				string leftExpressionColumnPath, params string[] rightExpressionColumnPaths) {
			var filter = new EntitySchemaQueryFilter(comparisonType) {
				ParentQuery = this,
				LeftExpression = CreateSchemaColumnExpression(leftExpressionColumnPath)
			};
			foreach (string path in rightExpressionColumnPaths) {
				filter.RightExpressions.Add(CreateSchemaColumnExpression(path));
			}
			return filter;
		}

		/// <summary>
		/// Creates a filter comparing two expressions.
		/// </summary>
		public EntitySchemaQueryFilter CreateFilter(FilterComparisonType comparisonType,
				EntitySchemaQueryExpression leftExpression, params EntitySchemaQueryExpression[] rightExpressions) {
			var filter = new EntitySchemaQueryFilter(comparisonType) {
				ParentQuery = this,
				LeftExpression = leftExpression
			};
			foreach (EntitySchemaQueryExpression expression in rightExpressions) {
				filter.RightExpressions.Add(expression);
			}
			return filter;
		}

		/// <summary>
		/// Creates a filter comparing the expression with a macro taken at the current time: a period
		/// (current, previous or next hour, day, week, month, quarter, half year, year; for the
		/// intervals <paramref name="macrosValue"/> hours or days).
		/// </summary>
		/// <exception cref="NotSupportedException">The macro is not a period of time.</exception>
		public IEntitySchemaQueryFilterItem CreateFilter(FilterComparisonType comparisonType,
				EntitySchemaQueryExpression leftExpression, EntitySchemaQueryMacrosType macrosType, int macrosValue) {
			return CreateFilter(comparisonType, leftExpression, macrosType, DateTime.Now, macrosValue);
		}

		/// <summary>
		/// Creates a filter comparing the expression with a macro taken at the given time: a period
		/// around it (Equal: within the period, NotEqual: outside it, Less: before its start, Greater:
		/// after its end), the hour and minute of the time (HourMinuteValue), the month and day of the
		/// time moved by <paramref name="macrosValue"/> days (YearDayValue) or its day of month
		/// (MonthDayValue).
		/// </summary>
		/// <exception cref="NotSupportedException">The macro is not one of those.</exception>
		public IEntitySchemaQueryFilterItem CreateFilter(FilterComparisonType comparisonType,
				EntitySchemaQueryExpression leftExpression, EntitySchemaQueryMacrosType macrosType, DateTime dateTime,
				int macrosValue) {
			switch (macrosType) {
				case EntitySchemaQueryMacrosType.HourMinuteValue:
					return CreateFilter(comparisonType, CreateDatePartExpression(
							EntitySchemaDatePartQueryFunctionInterval.HourMinute, leftExpression),
						CreateParameterExpression(dateTime.Hour * 100 + dateTime.Minute));
				case EntitySchemaQueryMacrosType.YearDayValue:
					DateTime day = dateTime.Date.AddDays(macrosValue);
					var dayFilters = new EntitySchemaQueryFilterCollection(this) {
						IsNot = comparisonType == FilterComparisonType.NotEqual
					};
					dayFilters.Add(CreateFilter(FilterComparisonType.Equal, CreateDatePartExpression(
						EntitySchemaDatePartQueryFunctionInterval.Month, leftExpression), CreateParameterExpression(day.Month)));
					dayFilters.Add(CreateFilter(FilterComparisonType.Equal, CreateDatePartExpression(
						EntitySchemaDatePartQueryFunctionInterval.Day, leftExpression), CreateParameterExpression(day.Day)));
					return dayFilters;
				case EntitySchemaQueryMacrosType.MonthDayValue:
					return CreateFilter(comparisonType, CreateDatePartExpression(
							EntitySchemaDatePartQueryFunctionInterval.Day, leftExpression),
						CreateParameterExpression(dateTime.Day));
			}
			DateTime start, end;
			GetMacrosPeriod(macrosType, dateTime, macrosValue, out start, out end);
			var filters = new EntitySchemaQueryFilterCollection(this);
			switch (comparisonType) {
				case FilterComparisonType.Equal:
				case FilterComparisonType.NotEqual:
					filters.IsNot = comparisonType == FilterComparisonType.NotEqual;
					filters.Add(CreateMacrosPeriodFilter(FilterComparisonType.GreaterOrEqual, leftExpression, start));
					filters.Add(CreateMacrosPeriodFilter(FilterComparisonType.Less, leftExpression, end));
					break;
				case FilterComparisonType.Less:
					filters.Add(CreateMacrosPeriodFilter(FilterComparisonType.Less, leftExpression, start));
					break;
				case FilterComparisonType.LessOrEqual:
					filters.Add(CreateMacrosPeriodFilter(FilterComparisonType.Less, leftExpression, end));
					break;
				case FilterComparisonType.Greater:
					filters.Add(CreateMacrosPeriodFilter(FilterComparisonType.GreaterOrEqual, leftExpression, end));
					break;
				case FilterComparisonType.GreaterOrEqual:
					filters.Add(CreateMacrosPeriodFilter(FilterComparisonType.GreaterOrEqual, leftExpression, start));
					break;
				default:
					throw new NotSupportedException(comparisonType.ToString());
			}
			return filters;
		}

		/// <summary>
		/// Creates a filter that holds when a record of the back reference path exists, e.g.
		/// "[Contact:Account].Id": a contact references the account.
		/// </summary>
		public EntitySchemaQueryFilter CreateExistsFilter(string columnPath) {
			string subColumnPath;
			EntitySchemaQuery subQuery = CreateBackReferenceSubQuery(columnPath, out subColumnPath);
			subQuery.AddColumn(subColumnPath);
			var filter = new EntitySchemaQueryFilter(FilterComparisonType.Exists) {
				ParentQuery = this
			};
			filter.RightExpressions.Add(new EntitySchemaQueryExpression(subQuery));
			return filter;
		}

		public EntitySchemaQueryFilter CreateNotExistsFilter(string columnPath) {
			EntitySchemaQueryFilter filter = CreateExistsFilter(columnPath);
			filter.ComparisonType = FilterComparisonType.NotExists;
			return filter;
		}

		/// <summary>
		/// Returns a schema of the query's result: the root schema's name and primary column and one
		/// column per query column, named as the query column.
		/// </summary>
		public EntitySchema GetSchema() {
			var schema = new EntitySchema(EntitySchemaManager) {
				UId = _rootSchema.UId,
				Name = _rootSchema.Name,
				IsVirtual = true
			};
			foreach (EntitySchemaQueryColumn queryColumn in _columns) {
				EntitySchemaQueryExpression expression = queryColumn.ValueExpression;
				EntitySchemaColumn column;
				if (expression.ExpressionType == EntitySchemaQueryExpressionType.SchemaColumn) {
					column = new EntitySchemaColumn(expression.SchemaColumn) {
						Name = queryColumn.Name,
						ParentMetaSchema = schema
					};
				} else {
					column = new EntitySchemaColumn(schema, expression.GetResultDataValueType(DataValueTypeManager)) {
						UId = queryColumn.UId == Guid.Empty ? Guid.NewGuid() : queryColumn.UId,
						Name = queryColumn.Name
					};
				}
				schema.Columns.Add(column);
				if (expression.SchemaColumn == _rootSchema.PrimaryColumn && string.IsNullOrEmpty(expression.JoinPath)) {
					schema.PrimaryColumn = column;
				}
			}
			return schema;
		}

		/// <summary>
		/// Drops the select built before, so that the next read builds it again.
		/// </summary>
		public void ResetSelectQuery() {
			_selectQuery = null;
		}

		public Select GetSelectQuery(UserConnection userConnection) {
			return GetSelectQuery(userConnection, null);
		}

		/// <summary>
		/// Builds the select of the query: the root schema's table, the joins the column paths
		/// need, the selected columns, the filters as WHERE, the order, distinct, the row count and,
		/// when some column aggregates, GROUP BY of the other columns.
		/// </summary>
		public Select GetSelectQuery(UserConnection userConnection, EntitySchemaQueryOptions options) {
			if (_selectQuery != null && options == null) {
				return _selectQuery;
			}
			DBSecurityEngine dbSecurityEngine = userConnection.DBSecurityEngine;
			Select select = CreateSelect(userConnection);
			EntitySchemaQueryExpressionCollection selectingExpressions = _columns.GetSelectingExpressions();
			foreach (EntitySchemaQueryExpression expression in selectingExpressions) {
				select.Columns.Add(expression.CreateQueryColumnExpression(dbSecurityEngine));
			}
			AddWhere(select, dbSecurityEngine);
			if (_columns.HasAggregationSelectingColumn()) {
				foreach (EntitySchemaQueryExpression expression in selectingExpressions) {
					if (!expression.IsAggregationFunction) {
						QueryColumnExpression groupByExpression = expression.CreateQueryColumnExpression(dbSecurityEngine);
						groupByExpression.Alias = null;
						select.GroupByItems.Add(groupByExpression);
					}
				}
			}
			IEnumerable<EntitySchemaQueryColumn> orderedColumns = _columns
				.Where(column => column.IsSelecting && column.OrderDirection != OrderDirection.None)
				.OrderBy(column => column.OrderPosition);
			foreach (EntitySchemaQueryColumn column in orderedColumns) {
				OrderDirectionStrict direction = column.OrderDirection == OrderDirection.Descending
					? OrderDirectionStrict.Descending
					: OrderDirectionStrict.Ascending;
				select.OrderBy(direction, CreateOrderExpression(column, dbSecurityEngine));
			}
			if (IsDistinct) {
				select.Distinct();
			}
			int rowCount = options != null && options.PageableRowCount > 0 ? options.PageableRowCount : RowCount;
			int rowsOffset = options != null && options.RowsOffset > 0 ? options.RowsOffset : RowsOffset;
			if (rowCount > 0) {
				select.Top(rowCount + Math.Max(rowsOffset, 0));
			}
			if (options == null) {
				_selectQuery = select;
			}
			return select;
		}

		/// <summary>
		/// Builds the select of the summaries of the query: for each column that has a summary type,
		/// its aggregation over the rows the filters give.
		/// </summary>
		public Select GetSummarySelectQuery(UserConnection userConnection) {
			DBSecurityEngine dbSecurityEngine = userConnection.DBSecurityEngine;
			Select select = CreateSelect(userConnection);
			foreach (EntitySchemaQueryColumn column in _columns) {
				if (!column.IsSelecting || column.SummaryType == AggregationType.None) {
					continue;
				}
				QueryColumnExpression summaryExpression = column.CreateSummaryQueryColumnExpression(
					column.ValueExpression.CreateQueryColumnExpression(dbSecurityEngine));
				summaryExpression.Alias = column.Name;
				select.Columns.Add(summaryExpression);
			}
			AddWhere(select, dbSecurityEngine);
			return select;
		}

		/// <summary>
		/// Reads the summaries of the query; the entity keeps each summary under its column name.
		/// </summary>
		public Entity GetSummaryEntity(UserConnection userConnection) {
			Select select = GetSummarySelectQuery(userConnection);
			Entity entity = _rootSchema.CreateEntity(userConnection);
			entity.Schema = _rootSchema;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
					if (dataReader.Read()) {
						entity.LoadShallow(dataReader);
					}
				}
			}
			return entity;
		}

		/// <summary>
		/// Sets the culture whose values localizable columns read when <see cref="UseLocalization"/>
		/// is set.
		/// </summary>
		public void SetLocalizationCultureId(Guid cultureId) {
			LocalizationCultureId = cultureId;
			ResetSelectQuery();
		}

		/// <summary>
		/// Reads the rows of the query as entities of the root schema. The values of the root
		/// schema's columns are kept under their column value names ("Name", "AccountId", and
		/// "AccountName" for the display value); other columns under the query column name.
		/// </summary>
		public EntityCollection GetEntityCollection(UserConnection userConnection) {
			return GetEntityCollection(userConnection, null);
		}

		public EntityCollection GetEntityCollection(UserConnection userConnection, EntitySchemaQueryOptions options) {
			bool useCache = Cache != null && !string.IsNullOrEmpty(CacheItemName);
			if (useCache && Cache[CacheItemName] is EntityCollection cachedResult) {
				return cachedResult;
			}
			int rowsOffset = options != null && options.RowsOffset > 0 ? options.RowsOffset : RowsOffset;
			var result = new EntityCollection(userConnection, _rootSchema);
			ReadRows(userConnection, options, dataReader => {
				CancellationToken.ThrowIfCancellationRequested();
				if (rowsOffset-- > 0) {
					return true;
				}
				Entity entity = _rootSchema.CreateEntity(userConnection);
				LoadRow(entity, dataReader);
				result.Add(entity);
				return true;
			});
			if (useCache) {
				Cache[CacheItemName] = result;
			}
			return result;
		}

		public Task<EntityCollection> GetEntityCollectionAsync(UserConnection userConnection) {
			return GetEntityCollectionAsync(userConnection, null);
		}

		/// <summary>
		/// Reads the rows of the query on a worker thread.
		/// </summary>
		public Task<EntityCollection> GetEntityCollectionAsync(UserConnection userConnection,
				EntitySchemaQueryOptions options) {
			return Task.Run(() => GetEntityCollection(userConnection, options), CancellationToken);
		}

		/// <summary>
		/// Whether the root schema or a schema the column paths join is one of the given names.
		/// </summary>
		public bool HasRestrictedSchemaName(UserConnection userConnection, ICollection<string> schemaNames,
				out string restrictedSchemaName) {
			PrepareJoins();
			restrictedSchemaName = new[] { _rootSchema.Name }.Concat(_joins.Select(join => join.Schema.Name))
				.FirstOrDefault(schemaNames.Contains);
			return restrictedSchemaName != null;
		}

		/// <summary>
		/// Reads the entity with the given primary column value; null when there is none.
		/// </summary>
		public Entity GetEntity(UserConnection userConnection, object primaryColumnValue) {
			var query = new EntitySchemaQuery(this);
			query.PrimaryQueryColumn.IsAlwaysSelect = true;
			query.Filters.Add(query.CreateFilterWithParameters(FilterComparisonType.Equal,
				_rootSchema.PrimaryColumn.Name, primaryColumnValue));
			EntityCollection entities = query.GetEntityCollection(userConnection);
			return entities.Count > 0 ? entities[0] : null;
		}

		public virtual object Clone() {
			return new EntitySchemaQuery(this);
		}

		#endregion

	}

	#endregion

}

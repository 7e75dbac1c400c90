namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.ServiceModelContract;
	using Norlelia.Core.Store;
	using Norlelia.Nui.ServiceModel.DataContract;
	using EntitySchema = Norlelia.Core.Entities.EntitySchema;
	using EntitySchemaColumn = Norlelia.Core.Entities.EntitySchemaColumn;
	using FilterType = Norlelia.Nui.ServiceModel.DataContract.FilterType;
#if !NETSTANDARD2_0
	using System.Web;
#else
	using Web.Http.Abstractions;
#endif

	/// <summary>
	/// Represents class of extended methods of and for the <see cref="SelectQuery"/> class.
	/// </summary>
	public static class QueryExtension
	{
		private const int _sspColummnQuantity = 5;

		#region Methods: private

		private static Core.Entities.EntityCollection ExecuteCoreEntities(SelectQuery source, UserConnection userConnection,
				CancellationToken? cancellationToken, EntitySchemaQuery esq, EntitySchemaQueryOptions options) {
			return ExecuteGetEntityCollection(esq, options, userConnection);
		}

		private static async Task<Core.Entities.EntityCollection> ExecuteCoreEntitiesAsync(SelectQuery source, UserConnection userConnection,
				CancellationToken? cancellationToken, EntitySchemaQuery esq, EntitySchemaQueryOptions options) {
			return await ExecuteGetEntityCollectionAsync(esq, options, userConnection).ConfigureAwait(false);
		}

		private static EntitySchemaQueryOptions ExecuteEntitySchemaQueryOptions(SelectQuery source, UserConnection userConnection,
				Dictionary<string, string> serverToClientColumnNameMap, EntitySchemaQuery esq) {
			EntitySchemaQueryOptions options = null;
			if (source.IsPageable || source.IsHierarchical) {
				options = GetEntitySchemaQueryOptions(source, serverToClientColumnNameMap, userConnection);
			} else {
				esq.RowCount = source.RowCount;
			}
			return options;
		}

		private static string GetColumnNameByPath(Dictionary<string, string> serverToClientColumnNameMap, string path) {
			string result = string.Empty;
			foreach (KeyValuePair<string, string> item in serverToClientColumnNameMap) {
				if (item.Value == path) {
					result = item.Key;
					break;
				}
			}
			return result;
		}

		private static long GetQueryTimeout(UserConnection userConnection) {
			return (int)Core.Configuration.SysSettings.GetValue(userConnection, "DataServiceQueryTimeout");
		}

		private static Core.Entities.EntityCollection ExecuteGetEntityCollection(EntitySchemaQuery esq, EntitySchemaQueryOptions options,
				UserConnection userConnection) {
			if (options == null) {
				return esq.GetEntityCollection(userConnection);
			}
			return esq.GetEntityCollection(userConnection, options);
		}

		private static async Task<Core.Entities.EntityCollection> ExecuteGetEntityCollectionAsync(EntitySchemaQuery esq,
				EntitySchemaQueryOptions options, UserConnection userConnection) {
			return options != null
				? await esq.GetEntityCollectionAsync(userConnection, options).ConfigureAwait(false)
				: await esq.GetEntityCollectionAsync(userConnection).ConfigureAwait(false);
		}

		private static bool CheckFilterGroup(Filter filters, EntitySchema schema, Norlelia.Core.DB.DBSecurityEngine dbSecurityEngine) {
			foreach (var filter in filters.Items.Values) {
				if (CheckFilter(filter, schema, dbSecurityEngine)) {
					return true;
				}
			}
			return false;
		}

		private static bool CheckFilter(Filter filter, EntitySchema schema, Norlelia.Core.DB.DBSecurityEngine dbSecurityEngine) {
			if (filter.FilterType == FilterType.FilterGroup) {
				return CheckFilterGroup(filter, schema, dbSecurityEngine);
			}
			if (filter.FilterType == FilterType.CompareFilter) {
				return CheckCompareFilter(filter.LeftExpression, schema, dbSecurityEngine);
			}
			return false;
		}

		private static bool CheckCompareFilter(BaseExpression leftExpression, EntitySchema schema,
			Norlelia.Core.DB.DBSecurityEngine dbSecurityEngine) {
			if (IsPrimaryMacrosExpression(leftExpression)) {
				return true;
			}
			if (StringUtilities.IsNullOrEmpty(leftExpression.ColumnPath)) {
				return false;
			}
			var columnRestrictions = schema.GetSchemaColumnByPath(leftExpression.ColumnPath);
			if (columnRestrictions.IsLookupType) {
				return GetIsSchemaAvailableOnSsp(columnRestrictions.ReferenceSchema.Name, dbSecurityEngine);
			}
			return IsPrimaryColumn(leftExpression.ColumnPath, schema);
		}

		private static bool IsPrimaryMacrosExpression(BaseExpression expression) {
			return expression.ExpressionType == EntitySchemaQueryExpressionType.Function
				&& expression.FunctionType == FunctionType.Macros
				&& (expression.MacrosType == EntitySchemaQueryMacrosType.PrimaryColumnValue
					|| expression.MacrosType == EntitySchemaQueryMacrosType.PrimaryDisplayColumnValue);
		}

		private static bool IsPrimaryColumn(string columnPath, EntitySchema schema) {
			return columnPath == schema.GetPrimaryColumnName();
		}

		private static Dictionary<string, object> GetSerializedEntity(Entity coreEntity, Dictionary<string, string> serverToClientColumnNameMap,
				IEntitySerializer serializer) {
			var resultEntityValues = new Dictionary<string, object>();
			serializer.Serialize(coreEntity, serverToClientColumnNameMap).ForEach(column => {
				object columnValue = column.Value;
				if (column.Value is LookupValue lookupColumnValue) {
					columnValue = new LookupColumnValue {
						Value = lookupColumnValue.Value.ToString(),
						DisplayValue = lookupColumnValue.DisplayValue,
						PrimaryImageValue = GuidUtilities.IsEmpty(lookupColumnValue.PrimaryImageValue) ?
								string.Empty : lookupColumnValue.PrimaryImageValue.ToString()
					};
				}
				resultEntityValues.Add(column.Key, columnValue);
			});
			return resultEntityValues;
		}

		private static async Task<SelectQueryResponse> ExecuteSelectQueryAsync(SelectQuery source, UserConnection userConnection,
				System.Nullable<CancellationToken> cancellationToken, bool sync) {
			var builder = new EsqBuilder(userConnection, cancellationToken ?? CancellationToken.None);
			EntitySchemaQuery esq = builder.Build(source, out Dictionary<string, string> serverToClientColumnNameMap);
			EntitySchemaQueryOptions options = ExecuteEntitySchemaQueryOptions(source, userConnection, serverToClientColumnNameMap, esq);
			Core.Entities.EntityCollection coreEntities = sync
				? ExecuteCoreEntities(source, userConnection, cancellationToken, esq, options)
				: await ExecuteCoreEntitiesAsync(source, userConnection, cancellationToken, esq, options).ConfigureAwait(false);
			DataContract.EntityCollection entities = GetEntityCollection(coreEntities, serverToClientColumnNameMap);
			Dictionary<string, object> rowConfig = GetColumnConfig(esq, serverToClientColumnNameMap);
			return new SelectQueryResponse {
				QueryId = source.QueryId,
				Rows = entities,
				RowsAffected = entities.Count,
				RowConfig = rowConfig,
				NotFoundColumns = builder.NotFoundColumns.ToArray(),
				Success = true
			};
		}

		private static async Task<SelectQueryResponse> ExecuteSelectQueryAsync(this SelectLocalizationQuery source, UserConnection userConnection,
				System.Nullable<CancellationToken> cancellationToken, bool sync) {
			var builder = new EsqBuilder(userConnection, cancellationToken ?? CancellationToken.None);
			EntitySchema schema = userConnection.EntitySchemaManager.GetInstanceByName(source.RootSchemaName).GetLocalizationSchema();
			EntitySchemaQuery esq = builder.Build(source, schema, out Dictionary<string, string> serverToClientColumnNameMap);
			EntitySchemaQueryOptions options = ExecuteEntitySchemaQueryOptions(source, userConnection, serverToClientColumnNameMap, esq);
			Core.Entities.EntityCollection coreEntities = sync
				? ExecuteCoreEntities(source, userConnection, cancellationToken, esq, options)
				: await ExecuteCoreEntitiesAsync(source, userConnection, cancellationToken, esq, options).ConfigureAwait(false);
			DataContract.EntityCollection entities = GetEntityCollection(coreEntities, serverToClientColumnNameMap);
			Dictionary<string, object> rowConfig = GetColumnConfig(esq, serverToClientColumnNameMap);
			return new SelectQueryResponse {
				QueryId = source.QueryId,
				Rows = entities,
				RowsAffected = entities.Count,
				RowConfig = rowConfig,
				NotFoundColumns = builder.NotFoundColumns.ToArray(),
				Success = true
			};
		}

		#endregion

		#region Methods: internal

		internal static bool GetIsSelectQueryAllow(SelectQuery query, UserConnection userConnection) {
			return GetIsSchemaAvailableOnSsp(query.RootSchemaName, userConnection.DBSecurityEngine)
				|| GetIsFilterToAvailableSchemaExist(query, userConnection)
				|| GetIsColumnsCountSatisfied(query);
		}

		internal static bool GetIsFilterToAvailableSchemaExist(SelectQuery query, UserConnection userConnection) {
			if (query.Filters == null || !query.Filters.IsEnabled) {
				return false;
			}
			EntitySchema schema = userConnection.EntitySchemaManager.GetInstanceByName(query.RootSchemaName);
			return CheckFilter(query.Filters, schema, userConnection.DBSecurityEngine);
		}

		internal static bool GetIsSchemaAvailableOnSsp(string schemaName, Norlelia.Core.DB.DBSecurityEngine dbSecurityEngine) {
			return dbSecurityEngine.GetIsAvailableOnSsp(schemaName);
		}

		internal static bool GetIsColumnsCountSatisfied(SelectQuery query) {
			if (!GlobalAppSettings.UseSspColumnsCountRestriction) {
				return true;
			}
			return !query.AllColumns && !(query.Columns.Items.Count > _sspColummnQuantity);
		}

		internal static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, EntitySchemaQuery esq,
				UserConnection userConnection, bool useAdminRights) {
			var builder = new EsqBuilder(userConnection);
			return builder.BuildFilter(source, esq, useAdminRights);
		}

		internal static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, string rootSchemaName,
				UserConnection userConnection, bool useAdminRights) {
			var builder = new EsqBuilder(userConnection);
			return builder.BuildFilter(source, rootSchemaName, useAdminRights);
		}

		internal static async Task<SelectQueryResponse> ExecuteSspSelectQueryAsync(this  SelectQuery source, UserConnection userConnection) {
			if (GetIsSelectQueryAllow(source, userConnection)) {
				return await source.ExecuteSelectQueryAsync(userConnection).ConfigureAwait(false);
			}
			return new SelectQueryResponse();
		}

		internal static async Task<SelectQueryResponse> ExecuteSspSelectQueryAsync(this SspListSelectQuery source, UserConnection userConnection) {
			if (QueryExtension.GetIsSchemaAvailableOnSsp(source.RootSchemaName, userConnection.DBSecurityEngine)) {
				return await source.ExecuteSelectQueryAsync(userConnection).ConfigureAwait(false);
			}
			return new SelectQueryResponse();
		}

		internal static async Task<SelectQueryResponse> ExecuteSspSelectQueryAsync(this SspFilteredSelectQuery source,
				UserConnection userConnection) {
			if (GetIsFilterToAvailableSchemaExist(source, userConnection)) {
				return await source.ExecuteSelectQueryAsync(userConnection).ConfigureAwait(false);
			}
			return new SelectQueryResponse();
		}

		internal static async Task<SelectQueryResponse> ExecuteSspSelectQueryAsync(this SspLookupSelectQuery source, UserConnection userConnection) {
			if (GetIsColumnsCountSatisfied(source)) {
				return await source.ExecuteSelectQueryAsync(userConnection).ConfigureAwait(false);
			}
			return new SelectQueryResponse();
		}

		internal static Task<SelectQueryResponse> ExecuteSelectQueryAsync(this SelectLocalizationQuery source,
			UserConnection userConnection, System.Nullable<CancellationToken> cancellationToken = null) {
			return source.ExecuteSelectQueryAsync(userConnection, cancellationToken, false);
		}

		internal static Task<SelectQueryResponse> ExecuteSelectQueryAsync(this SelectQuery source,
			UserConnection userConnection, System.Nullable<CancellationToken> cancellationToken = null) {
			return ExecuteSelectQueryAsync(source, userConnection, cancellationToken, false);
		}

		#endregion

		#region Methods: static

		/// <summary>
		/// Creates a new EsqQuery instance based on values of EntitySchemaQuery, sec level and server query serialization levels columns.
		/// </summary>
		/// <param name="source">Instance of <see cref="SelectQuery" /> configuration.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection"/>.</param>
		public static EntitySchemaQuery BuildEsq(this BaseFilterableQuery source,
				UserConnection userConnection) {
			var builder = new EsqBuilder(userConnection);
			return builder.Build(source, out Dictionary<string, string> serverToClientColumnNameMap);
		}

		/// <summary>
		/// Creates a new EsqQuery instance based on values of EntitySchemaQuery, sec level and server query serialization levels columns.
		/// </summary>
		/// <param name="source">Instance of <see cref="SelectQuery" /> configuration.</param>
		/// <param name="serverToClientColumnNameMap">Dictionary of columns configuration.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection"/>.</param>
		public static EntitySchemaQuery BuildEsq(this BaseFilterableQuery source,
				UserConnection userConnection, out Dictionary<string, string> serverToClientColumnNameMap) {				
			var builder = new EsqBuilder(userConnection);
			return builder.Build(source, out serverToClientColumnNameMap);
		}

		/// <summary>
		/// Creates a new EsqQuery instance based on values of EntitySchemaQuery, sec level and server query serialization levels columns.
		/// </summary>
		/// <param name="source">Instance of <see cref="SelectQuery" /> configuration.</param>
		/// <param name="serverToClientColumnNameMap">Dictionary of columns configuration.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection"/>.</param>
		public static EntitySchemaQuery BuildEsq(this BaseFilterableQuery source, EntitySchema schema, UserConnection userConnection,
				out Dictionary<string, string> serverToClientColumnNameMap) {
			var builder = new EsqBuilder(userConnection);
			return builder.Build(source, schema, out serverToClientColumnNameMap);
		}

		/// <summary>
		/// Applies configuration of pagebless query to the <see cref="EntitySchemaQuery"/>.
		/// </summary>
		/// <param name="source">Instance <see cref="EntitySchemaQuery"/>.</param>
		/// <param name="selectQuery">Configuration of <see cref="SelectQuery"/>.</param>
		public static EntitySchemaQuery ApplyPagebleOptions(this EntitySchemaQuery source, SelectQuery selectQuery) {
			source.RowCount = selectQuery.RowCount;
			source.ChunkSize = selectQuery.ChunkSize;
			return source;
		}

		/// <summary>
		/// Extended method executes <see cref="SelectQuery"/> and returns <see cref="SelectQueryResponse"/>.
		/// </summary>
		/// <param name="source">Instance of <see cref="SelectQuery"/>.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection"/>.</param>
		/// <param name="cancellationToken">Token of request cancelation from client side.</param>
		public static SelectQueryResponse ExecuteSelectQuery(this SelectQuery source,
				UserConnection userConnection, System.Nullable<CancellationToken> cancellationToken = null) {
			return ExecuteSelectQueryAsync(source, userConnection, cancellationToken, true).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Extended method executes <see cref="SelectLocalizationQuery"/> and returns <see cref="SelectQueryResponse"/>.
		/// </summary>
		/// <param name="source">Instance of <see cref="SelectLocalizationQuery"/>.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection"/>.</param>
		/// <param name="cancellationToken">Token of request cancelation from client side.</param>
		public static SelectQueryResponse ExecuteSelectQuery(this SelectLocalizationQuery source,
				UserConnection userConnection, System.Nullable<CancellationToken> cancellationToken = null) {
			return ExecuteSelectQueryAsync(source, userConnection, cancellationToken, true).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Extended method executes <see cref="SelectQuery" /> and returns <see cref="SelectQueryResponse" />.
		/// </summary>
		/// <param name="source">Instance of <see cref="SelectQuery" />.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection" />.</param>
		public static SelectQueryResponse ExecuteSspSelectQuery(this SelectQuery source, UserConnection userConnection) {
			if (GetIsSelectQueryAllow(source, userConnection)) {
				return source.ExecuteSelectQuery(userConnection);
			}
			return new SelectQueryResponse();
		}

		/// <summary>
		/// Extended method executes <see cref="SspListSelectQuery"/> and returns <see cref="SelectQueryResponse"/>.
		/// </summary>
		/// <param name="source">Instance of <see cref="SspListSelectQuery" />.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection" />.</param>
		public static SelectQueryResponse ExecuteSspSelectQuery(this SspListSelectQuery source, UserConnection userConnection) {
			if (QueryExtension.GetIsSchemaAvailableOnSsp(source.RootSchemaName, userConnection.DBSecurityEngine)) {
				return source.ExecuteSelectQuery(userConnection);
			}
			return new SelectQueryResponse();
		}


		/// <summary>
		/// Extended method executes <see cref="SspFilteredSelectQuery"/> and returns <see cref="SelectQueryResponse"/>.
		/// </summary>
		/// <param name="source">Instance of <see cref="SspFilteredSelectQuery" />.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection" />.</param>
		public static SelectQueryResponse ExecuteSspSelectQuery(this SspFilteredSelectQuery source, UserConnection userConnection) {
			if (GetIsFilterToAvailableSchemaExist(source, userConnection)) {
				return source.ExecuteSelectQuery(userConnection);
			}
			return new SelectQueryResponse();
		}

		/// <summary>
		/// Extended method executes <see cref="SspLookupSelectQuery"/> and returns <see cref="SelectQueryResponse"/>.
		/// </summary>
		/// <param name="source">Instance of <see cref="SspLookupSelectQuery" />.</param>
		/// <param name="userConnection">Instance of <see cref="UserConnection" />.</param>
		public static SelectQueryResponse ExecuteSspSelectQuery(this SspLookupSelectQuery source, UserConnection userConnection) {
			if (GetIsColumnsCountSatisfied(source)) {
				return source.ExecuteSelectQuery(userConnection);
			}
			return new SelectQueryResponse();
		}

		/// <summary>
		/// Gets the config of the row view columns as caption-value pairs.
		/// </summary>
		/// <param name="esq">Instance of <see cref="EntitySchemaQuery" />.</param>
		/// <param name="serverToClientColumnNameMap"> Dictionary of columns serialization configuration.</param>
		public static Dictionary<string, object> GetColumnConfig(EntitySchemaQuery esq,
				Dictionary<string, string> serverToClientColumnNameMap) {
			var columns = new Dictionary<string, object>();
			foreach (EntitySchemaQueryColumn esqCol in esq.Columns) {
				if (!serverToClientColumnNameMap.TryGetValue(esqCol.Name, out string columnCaption)) {
					continue;
				}
				DataContract.DataValueType dataValueType = esqCol.GetResultDataValueType(esq.DataValueTypeManager).ToEnum();
					
				object columnValue;
				if (esqCol.IsLookup) {
					EntitySchemaColumn primaryImageColumn = esqCol.ValueExpression.SchemaColumn.ReferenceSchema.PrimaryImageColumn;
					columnValue = (primaryImageColumn == null)
							? new { DataValueType = dataValueType, IsLookup = true, LookupSchema = esqCol.ValueExpression.SchemaColumn.ReferenceSchema.Name }
							: new { DataValueType = dataValueType, IsLookup = true, LookupSchema =
							esqCol.ValueExpression.SchemaColumn.ReferenceSchema.Name, LookupImageColumn = primaryImageColumn.Name };
				} else {
					if (esqCol.ValueExpression.GetResultDataValueType(esq.DataValueTypeManager) is FloatDataValueType floatType) {
						columnValue = new { DataValueType = dataValueType, Precision = floatType.Precision };
					} else {
						columnValue = new { DataValueType = dataValueType };
					}
				}

				columns.Add(columnCaption, columnValue);
			}
			return columns;
		}

		/// <summary>
		/// Extended method returns collection of serialized EntityValuesCollection.
		/// </summary>
		/// <param name="coreEntities">collection of Norlelia core entities.</param>
		/// <param name="serverToClientColumnNameMap">Dictionary of columns serialization configuration.</param>
		public static DataContract.EntityCollection GetEntityCollection(Core.Entities.EntityCollection coreEntities,
				Dictionary<string, string> serverToClientColumnNameMap) {
			var serializer = CoreApiContainer.Resolve<IEntitySerializer>();
			var entities = new DataContract.EntityCollection();
			entities.AddRange(from entity in coreEntities select GetSerializedEntity(entity, serverToClientColumnNameMap, serializer));
			return entities;
		}

		[Obsolete("7.12.0 | Use GetDateTimeColumnValue(object, TimeZoneInfo) instead")]
		public static string GetDateTimeColumnValue(object columnValue, DateTimeValueKind dateTimeValueType, TimeZoneInfo timeZoneInfo) {
			return DateTimeDataValueType.Serialize(columnValue, timeZoneInfo);
		}

		public static string GetDateTimeColumnValue(object columnValue, TimeZoneInfo timeZoneInfo) {
			return DateTimeDataValueType.Serialize(columnValue, timeZoneInfo);
		}

		public static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, Guid rootSchemaUId, UserConnection userConnection) {
			return source.BuildEsqFilter(rootSchemaUId, userConnection, null);
		}

		public static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, Guid rootSchemaUId, UserConnection userConnection,
				string schemaAliasPrefix) {
			return source.BuildEsqFilter(rootSchemaUId, userConnection, schemaAliasPrefix, null);
		}

		public static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, Guid rootSchemaUId, UserConnection userConnection,
				string schemaAliasPrefix, string rootSchemaAlias) {
			var builder = new EsqBuilder(userConnection);
			return builder.BuildFilter(source, rootSchemaUId, schemaAliasPrefix, rootSchemaAlias);
		}

		public static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, EntitySchemaQuery esq, UserConnection userConnection) {
			return source.BuildEsqFilter(esq, userConnection, true);
		}
		public static IEntitySchemaQueryFilterItem BuildEsqFilter(this Filters source, string rootSchemaName,
				UserConnection userConnection) {
			return source.BuildEsqFilter(rootSchemaName, userConnection, true);
		}

		public static EntitySchemaQueryOptions GetEntitySchemaQueryOptions(SelectQuery source,
				Dictionary<string, string> serverToClientColumnNameMap, UserConnection userConnection) {
			var options = new EntitySchemaQueryOptions();
			if (source.IsPageable) {
				options.PageableRowCount = source.RowCount;
				options.RowsOffset = source.RowsOffset;
				var conditionValues = new Dictionary<string, object>();
				if (source.ConditionalValues != null) {
					foreach (KeyValuePair<string, ColumnExpression> conditionalParam in source.ConditionalValues.Items) {
						string columnName = GetColumnNameByPath(serverToClientColumnNameMap, conditionalParam.Key);
						object value = conditionalParam.Value.Parameter.GetValue(userConnection);
						conditionValues.Add(columnName, value);
					}
					options.PageableDirection = PageableSelectDirection.FirstPage | PageableSelectDirection.GoToPage;
				} else {
					options.PageableDirection = PageableSelectDirection.FirstPage;
				}
				options.PageableConditionValues = conditionValues;
			}
			if (source.IsHierarchical) {
				options.HierarchicalMaxDepth = source.HierarchicalMaxDepth;
				options.HierarchicalColumnName = GetColumnNameByPath(serverToClientColumnNameMap, source.HierarchicalColumnName);
				options.HierarchicalColumnValue = Guid.Parse(source.HierarchicalColumnValue);
			}
			return options;
		}

		#endregion

		#region Class: EsqBuilder


		internal class EsqBuilder
		{
			#region Constants: Private

			private const string canManageSolutionOperationName = "CanManageSolution";

			#endregion

			#region Fields: Private

			private static readonly ILog _log = global::Common.Logging.LogManager.GetLogger(typeof(QueryExtension));
			/// <summary>
			/// Gets or sets the <see cref="EntitySchemaQuery"/> being processed.
			/// </summary>
			private EntitySchemaQuery _esq;

			private readonly UserConnection _userConnection;
			private readonly Core.DataValueTypeManager _dataValueTypeManager;

			/// <summary>
			/// Gets or sets the dictionary where the key is the server name and the value is the 
			/// name of the query <see cref="SelectQuery.ConditionalValues"/>.
			/// </summary>
			private Dictionary<string, string> _serverToClientColumnNameMap;

			/// <summary>
			/// Gets or sets a value indicating whether the query contains aggregation columns.
			/// </summary>
			private bool _hasAggregationColumns;

			/// <summary>
			/// Gets or sets the data type of left expression of a current filter. 
			/// </summary>
			private Core.DataValueType _currentFilterLeftExprDataValueType;

			private readonly CancellationToken _cancellationToken;

			private bool _isSSPSecurityEngineInitialized;
			private SSPSecurityEngine _sspSecurityEngine;
			private List<string> _notFoundColumns;

			#endregion

			#region Constructors: Public

			public EsqBuilder(UserConnection userConnection) {
				_userConnection = userConnection ?? throw new ArgumentNullException(nameof(userConnection));
				_dataValueTypeManager = _userConnection.DataValueTypeManager;
			}

			public EsqBuilder(UserConnection userConnection, CancellationToken cancellationToken) : this(userConnection) {
				_cancellationToken = cancellationToken;
			}

			#endregion

			#region Properties: Private

			private static CancellationToken CancellationToken {
				get {
					if (HttpContext.Current?.Response == null) {
						return CancellationToken.None;
					}
					try {
						return GetClientDisconnectedToken();
					} catch (Exception) {
						return CancellationToken.None;
					}
				}
			}

			// A runtime without the member (Mono) fails when this is compiled, which the caller's catch takes in.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private static CancellationToken GetClientDisconnectedToken() {
				return HttpContext.Current.Response.ClientDisconnectedToken;
			}

			private SSPSecurityEngine SSPSecurityEngine {
				get {
					if (_isSSPSecurityEngineInitialized) {
						return _sspSecurityEngine;
					}
					_sspSecurityEngine = null;
					var user = _userConnection.CurrentUser;
					if (user != null && user.ConnectionType == UserType.SSP) {
						_sspSecurityEngine = _userConnection.DBSecurityEngine as SSPSecurityEngine;
					}
					_isSSPSecurityEngineInitialized = true;
					return _sspSecurityEngine;
				}
			}

			#endregion

			#region Properties: Public

			public List<string> NotFoundColumns {
				get => _notFoundColumns;
				private set => _notFoundColumns = value;
			}

			#endregion

			#region Methods: Private

			private static HashSet<string> GetRestrictedSchemaAccessNames(QueryType queryType) {
				switch (queryType) {
					case QueryType.Select:
						return GlobalAppSettings.RestrictedSelectSchemaAccessNames;
					case QueryType.Insert:
					case QueryType.Update:
						return GlobalAppSettings.RestrictedModifySchemaAccessNames;
			
					default:
						throw new UnsupportedTypeException(queryType.ToString());
				}
			}

			private void AddQueryColumns(SelectQueryColumns columnConfigs) {
				
				EntitySchemaQueryColumn primaryColumn = _esq.PrimaryQueryColumn;
				if (columnConfigs == null || columnConfigs.Items == null || columnConfigs.Items.Count == 0) {
					SelectPrimaryColumn(addToResponseColumnMap: true);
					return;
				}
				foreach (KeyValuePair<string, SelectQueryColumn> columnConfig in columnConfigs.Items) {
					try {
						EntitySchemaQueryColumn esqCol = AddQueryColumn(columnConfig.Value);
						_serverToClientColumnNameMap[esqCol.Name] = columnConfig.Key;
					} catch (ItemNotFoundException ex) {
						_log.Error(ex);
						NotFoundColumns.Add(columnConfig.Key);
					}
				}
				if (_hasAggregationColumns) {
					return;
				}
				if (!_esq.IsDistinct && !primaryColumn.IsAlwaysSelect) {
					SelectPrimaryColumn(addToResponseColumnMap: true);
				}
				if (!GlobalAppSettings.AlwaysAddPrimaryImageColumnInQuery) {
					return;
				}
				EntitySchemaColumn primaryImageColumn = _esq.RootSchema.PrimaryImageColumn;
				if (primaryImageColumn == null || _serverToClientColumnNameMap.ContainsKey(primaryImageColumn.Name)
					|| _esq.IsDistinct || !(primaryImageColumn.DataValueType is ImageLookupDataValueType)) {
					return;
				}
				EntitySchemaQueryColumn imageColumn = _esq.AddColumn(primaryImageColumn.Name);
				_serverToClientColumnNameMap.Add(imageColumn.Name, imageColumn.Name);
			}

			private EntitySchemaQueryColumn AddQueryColumn(SelectQueryColumn columnConfig) {
				EntitySchemaQueryColumn esqCol = null;
				ColumnExpression expressionConfig = columnConfig.Expression;
				switch (expressionConfig.ExpressionType) {
					case EntitySchemaQueryExpressionType.Function:
						esqCol = AddFunctionQueryColumn(columnConfig);
						break;
					case EntitySchemaQueryExpressionType.SchemaColumn:
						esqCol = expressionConfig.ColumnPath == _esq.RootSchema.GetPrimaryColumnName()
							? SelectPrimaryColumn(false)
							: _esq.AddColumn(expressionConfig.ColumnPath);
						break;
					case EntitySchemaQueryExpressionType.Parameter:
						esqCol = _esq.AddColumn(expressionConfig.Parameter.GetValue(_userConnection),
							expressionConfig.Parameter.GetDataType(_userConnection));
						break;
					case EntitySchemaQueryExpressionType.SubQuery:
						EntitySchemaQueryExpression columnValueExpr;
						EntitySchemaQuery queryForFilters;
						if (expressionConfig.AggregationType != AggregationType.None) {
							esqCol = _esq.AddColumn(expressionConfig.ColumnPath,
								expressionConfig.AggregationType.ToStrict(),
								out queryForFilters);
						} else {
							columnValueExpr = _esq.CreateSubEntitySchemaExpression(expressionConfig.ColumnPath);
							// Should generate unique UIds because this instance could be execution parallel.
							columnValueExpr.UId = Guid.NewGuid();
							esqCol = new EntitySchemaQueryColumn {
								UId = Guid.NewGuid(),
								ValueExpression = columnValueExpr
							};
							queryForFilters = columnValueExpr.SubQuery;
							_esq.AddColumn(esqCol);
						}
						AddQueryFilters(queryForFilters, expressionConfig.SubFilters);
						break;
					case EntitySchemaQueryExpressionType.ArithmeticOperation:
						columnValueExpr = CreateEsqExpression(expressionConfig);
						esqCol = new EntitySchemaQueryColumn {
							ValueExpression = columnValueExpr
						};
						_esq.AddColumn(esqCol);
						break;
					default:
						throw new NotSupportedException(expressionConfig.ExpressionType.ToString());
				}
				esqCol.OrderDirection = columnConfig.OrderDirection;
				esqCol.OrderPosition = columnConfig.OrderPosition + 1;
				esqCol.IsVisible = columnConfig.IsVisible;
				if (!string.IsNullOrEmpty(columnConfig.Caption)) {
					esqCol.Caption = columnConfig.Caption;
				}
				return esqCol;
			}

			private EntitySchemaQueryColumn AddFunctionQueryColumn(SelectQueryColumn columnConfig) {
				ColumnExpression expressionConfig = columnConfig.Expression;
				if (expressionConfig.FunctionType == FunctionType.Macros) {
					return AddMacrosQueryColumn(columnConfig);
				}
				if (expressionConfig.FunctionType == FunctionType.Length) {
					return AddLengthFunctionColumn(expressionConfig);
				}
				if (expressionConfig.FunctionType == FunctionType.Aggregation) {
					_hasAggregationColumns = true;
				}

				EntitySchemaQueryExpression conditionExpression = CreateFunctionEntitySchemaExpression(columnConfig.Expression);
				return _esq.AddColumn(conditionExpression.Function);
			}

			private EntitySchemaQueryColumn AddMacrosQueryColumn(SelectQueryColumn columnConfig) {
				EntitySchemaQueryColumn esqCol;
				switch (columnConfig.Expression.MacrosType) {
					case EntitySchemaQueryMacrosType.PrimaryColumnValue:
						esqCol = SelectPrimaryColumn(false);
						break;
					case EntitySchemaQueryMacrosType.PrimaryDisplayColumnValue:
						esqCol = _esq.AddColumn(_esq.RootSchema.GetPrimaryDisplayColumnName());
						break;
					case EntitySchemaQueryMacrosType.PrimaryImageColumnValue:
						if (_esq.RootSchema.PrimaryImageColumn == null) {
							throw new ItemNotFoundException("PrimaryImageColumn");
						}
						esqCol = _esq.AddColumn(_esq.RootSchema.PrimaryImageColumn.Name);
						break;
					default:
						throw new NotSupportedException(columnConfig.Expression.MacrosType.ToString());
				}
				return esqCol;
			}
			

			private EntitySchemaQueryColumn AddLengthFunctionColumn(BaseExpression expression) {
				BaseExpression argumentExpression = expression.FunctionArgument;
				ValidateUtilities.CheckArgumentNull(argumentExpression, nameof(expression.FunctionArgument));
				EntitySchemaLengthQueryFunction function = _esq.CreateLengthFunction(argumentExpression.ColumnPath);
				return _esq.AddColumn(function);
			}

			private void SelectAllColumns() {
				_esq.AddAllSchemaColumns(false);
				foreach (EntitySchemaQueryColumn column in _esq.Columns) {
					string columnName = column.Name;
					_serverToClientColumnNameMap[columnName] = columnName;
				}
				
			}

			private EntitySchemaQueryColumn SelectPrimaryColumn(bool addToResponseColumnMap) {
				EntitySchemaQueryColumn primaryColumn = _esq.PrimaryQueryColumn;
				primaryColumn.IsAlwaysSelect = true;
				if (addToResponseColumnMap) {
					_serverToClientColumnNameMap[primaryColumn.Name] = _esq.RootSchema.GetPrimaryColumnName();
				}
				return primaryColumn;
			}

			private void AddQueryFilters(EntitySchemaQuery currentEsq, Filters filterConfigs) {
				if (currentEsq == null || filterConfigs == null || !filterConfigs.IsEnabled) {
					return;
				}
				EntitySchemaQuery oldEsq = _esq;
				_esq = currentEsq;
				IEntitySchemaQueryFilterItem filterItem = CreateFilter(filterConfigs);
				if (filterItem is EntitySchemaQueryFilterCollection filterCollection && !_esq.Filters.Any()) {
					_esq.Filters.LogicalOperation = filterCollection.LogicalOperation;
					_esq.Filters.IsNot = filterCollection.IsNot;
					foreach (IEntitySchemaQueryFilterItem filter in filterCollection) {
						_esq.Filters.Add(filter);
					}
				} else {
					_esq.Filters.Add(filterItem);
				}
				_esq = oldEsq;
			}

			private IEntitySchemaQueryFilterItem CreateFilter(Filter filterConfig) {
				IEntitySchemaQueryFilterItem filter = null;
				Core.DataValueType parentLeftValueType = _currentFilterLeftExprDataValueType;
				_currentFilterLeftExprDataValueType = null;
				switch (filterConfig.FilterType) {
					case FilterType.CompareFilter:
						filter = CreateCompareFilter(filterConfig);
						break;
					case FilterType.IsNullFilter:
						filter = CreateIsNullFilter(filterConfig);
						break;
					case FilterType.Exists:
						filter = CreateExistFilter(filterConfig);
						break;
					case FilterType.Between:
						filter = CreateBetweenEsqFilter(filterConfig);
						break;
					case FilterType.InFilter:
						filter = CreateInEsqFilter(filterConfig);
						break;
					case FilterType.FilterGroup:
						filter = CreateFilterGroupFilter(filterConfig);
						break;
					default:
						throw new NotSupportedException(filterConfig.FilterType.ToString());
				}
				_currentFilterLeftExprDataValueType = parentLeftValueType;
				if (filter is EntitySchemaQueryFilter esqFilter) {
					esqFilter.TrimDateTimeParameterToDate = filterConfig.TrimDateTimeParameterToDate;
				}
				if (filter != null) {
					filter.IsEnabled = filterConfig.IsEnabled;
				}

				return filter;
			}

			private EntitySchemaQueryFilter CreateInEsqFilter(Filter filterConfig) {
				BaseExpression[] rightExpressionsConfig = filterConfig.RightExpressions;
				ValidateUtilities.CheckArgumentNull(rightExpressionsConfig, nameof(filterConfig.RightExpressions));
				EntitySchemaQueryFilter filter = CreateFilterWithLeftPart(filterConfig);
				EntitySchemaQueryExpressionCollection rightParameters = filter.RightExpressions;
				foreach (BaseExpression rightExpression in rightExpressionsConfig) {
					rightParameters.Add(CreateEsqExpression(rightExpression));
				}
				return filter;
			}

			private EntitySchemaQueryFilter CreateBetweenEsqFilter(Filter filterConfig) {
				BaseExpression rightLessExpression = filterConfig.RightLessExpression;
				BaseExpression rightGreaterExpression = filterConfig.RightGreaterExpression;
				ValidateUtilities.CheckArgumentNull(rightLessExpression, nameof(filterConfig.RightLessExpression));
				ValidateUtilities.CheckArgumentNull(rightGreaterExpression, nameof(filterConfig.RightGreaterExpression));
				EntitySchemaQueryFilter filter = CreateFilterWithLeftPart(filterConfig);
				Collection<EntitySchemaQueryExpression> rightParameters = filter.RightExpressions;
				rightParameters.Add(CreateEsqExpression(rightLessExpression));
				rightParameters.Add(CreateEsqExpression(rightGreaterExpression));
				return filter;
			}

			private EntitySchemaQueryFilter CreateFilterWithLeftPart(Filter filterConfig) {
				BaseExpression leftExpressionConfig = filterConfig.LeftExpression;
				ValidateUtilities.CheckArgumentNull(leftExpressionConfig, nameof(filterConfig.LeftExpression));
				var filter = new EntitySchemaQueryFilter(filterConfig.ComparisonType) {
					LeftExpression = CreateEsqExpression(leftExpressionConfig)
				};
				_currentFilterLeftExprDataValueType = filter.LeftExpression.GetResultDataValueType(_dataValueTypeManager);
				return filter;
			}

			private bool GetIsPrimaryMacros(EntitySchemaQueryMacrosType macrosType) {
				switch (macrosType) {
					case EntitySchemaQueryMacrosType.PrimaryColumnValue:
					case EntitySchemaQueryMacrosType.PrimaryDisplayColumnValue:
					case EntitySchemaQueryMacrosType.PrimaryImageColumnValue:
						return true;
					default:
						return false;
				}
			}

			private IEntitySchemaQueryFilterItem CreateMacrosFilter(Filter filterConfig, EntitySchemaQueryExpression leftExpression) {
				BaseExpression rightExpressionConfig = filterConfig.RightExpression;
				EntitySchemaQueryMacrosType macrosType = rightExpressionConfig.MacrosType;
				FilterComparisonType comparisonType = filterConfig.ComparisonType;
				if (GetIsPrimaryMacros(macrosType)) {
					return GetPrimaryFilter(filterConfig, leftExpression);
				}
				if (GetIsDayOfYearMacros(macrosType)) {
					return GetDayOfYearFilter(filterConfig, leftExpression);
				}
				object functionParameterValue = GetFunctionParameterValue(rightExpressionConfig);
				if (functionParameterValue == null) {
					return _esq.CreateFilter(comparisonType, leftExpression, macrosType, 0);
				}
				if (functionParameterValue is int) {
					return _esq.CreateFilter(comparisonType, leftExpression, macrosType, (int)functionParameterValue);
				}
				if (functionParameterValue is DateTime) {
					return _esq.CreateFilter(comparisonType, leftExpression, macrosType, (DateTime)functionParameterValue, 0);
				}
				throw new NotSupportedException();
			}

			private EntitySchemaQueryFilter GetPrimaryFilter(Filter filterConfig, EntitySchemaQueryExpression leftExpression) {
				EntitySchemaQueryExpression rightExpression = CreateColumnMacrosExpression(filterConfig.RightExpression);
				var filter = new EntitySchemaQueryFilter(filterConfig.ComparisonType) {
					LeftExpression = leftExpression
				};
				filter.RightExpressions.Add(rightExpression);
				return filter;
			}

			private IEntitySchemaQueryFilterItem GetDayOfYearFilter(Filter filterConfig, EntitySchemaQueryExpression leftExpression) {
				FilterComparisonType comparisonType = filterConfig.ComparisonType;
				BaseExpression rightExpressionConfig = filterConfig.RightExpression;
				EntitySchemaQueryMacrosType macrosType = rightExpressionConfig.MacrosType;
				int functionParameterValue = macrosType == EntitySchemaQueryMacrosType.MonthDayValue
						? 0 : (int)GetFunctionParameterValue(rightExpressionConfig);
				DateTime dateTimeNow = leftExpression.SchemaColumn.DataValueType is DateDataValueType
					? GetUserDateTime(DateTimeKind.Utc)
					: System.DateTime.UtcNow.Date;
				return _esq.CreateFilter(comparisonType, leftExpression, macrosType, dateTimeNow, functionParameterValue);
			}

			private DateTime GetUserDateTime(DateTimeKind dateTimeKind) {
				return DateTime.SpecifyKind(_userConnection.CurrentUser.GetCurrentDateTime(), dateTimeKind);
			}

			private object GetFunctionParameterValue(BaseExpression rightExpressionConfig) {
				return rightExpressionConfig.FunctionArgument?.Parameter?.GetValue(_userConnection);
			}

			private IEntitySchemaQueryFilterItem CreateFilterGroupFilter(Filter filterConfig) {
				var filterGroup = new EntitySchemaQueryFilterCollection(_esq) {
					IsNot = filterConfig.IsNot,
					LogicalOperation = filterConfig.LogicalOperation
				};
				foreach (Filter childFilterConfig in filterConfig.Items.Values.Where(v => v.IsEnabled)) {
					filterGroup.Add(CreateFilter(childFilterConfig));
				}
				return filterGroup;
			}

			private bool GetIsDayOfYearMacros(EntitySchemaQueryMacrosType macrosType) {
				return macrosType == EntitySchemaQueryMacrosType.YearDayValue
					|| macrosType == EntitySchemaQueryMacrosType.YearWeekValue
					|| macrosType == EntitySchemaQueryMacrosType.MonthDayValue
					|| macrosType == EntitySchemaQueryMacrosType.MonthWeekValue;
			}

			private bool GetIsUtcTimeForColumnEnabled(string columnPath) {
				var appConnection = _userConnection.AppConnection;
				if (string.IsNullOrEmpty(columnPath) || _esq == null || !appConnection.UseUtcForDate) {
					return false;
				}
				var entityWithDate = appConnection.GetEntitiesWithDateColumn();
				string rootSchemaName = _esq.RootSchema.Name;
				return entityWithDate.Keys.Contains(rootSchemaName) && entityWithDate[rootSchemaName].Contains(columnPath);
			}

			private IEntitySchemaQueryFilterItem CreateCompareFilter(Filter filterConfig) {
				BaseExpression leftExpressionConfig = filterConfig.LeftExpression;
				BaseExpression rightExpressionConfig = filterConfig.RightExpression;
				ValidateUtilities.CheckArgumentNull(leftExpressionConfig, nameof(filterConfig.LeftExpression));
				ValidateUtilities.CheckArgumentNull(rightExpressionConfig, nameof(filterConfig.RightExpression));
				EntitySchemaQueryExpression leftExpression = CreateExpression(leftExpressionConfig);
				_currentFilterLeftExprDataValueType = leftExpression.GetResultDataValueType(_dataValueTypeManager);
				if (rightExpressionConfig.ExpressionType == EntitySchemaQueryExpressionType.Function
						&& rightExpressionConfig.FunctionType == FunctionType.Macros) {
					return CreateMacrosFilter(filterConfig, leftExpression);
				}
				bool useUtc = GetIsUtcTimeForColumnEnabled(leftExpressionConfig.ColumnPath);
				EntitySchemaQueryExpression rightExpression = CreateExpression(rightExpressionConfig, useUtc);
				if (leftExpressionConfig.DatePartType == DataContract.DatePart.HourMinute) {
					var functionParameterValue = rightExpression.ParameterValue as DateTime?;
					return _esq.CreateFilter(filterConfig.ComparisonType, leftExpression, EntitySchemaQueryMacrosType.HourMinuteValue,
						functionParameterValue.Value, 0);
				}
				var filter = new EntitySchemaQueryFilter(filterConfig.ComparisonType) {
					LeftExpression = leftExpression
				};
				filter.RightExpressions.Add(rightExpression);
				return filter;
			}

			private IEntitySchemaQueryFilterItem CreateIsNullFilter(Filter filterConfig) {
				BaseExpression leftExpressionConfig = filterConfig.LeftExpression;
				ValidateUtilities.CheckArgumentNull(leftExpressionConfig, nameof(filterConfig.LeftExpression));
				EntitySchemaQueryExpression leftExpression = CreateEsqExpression(leftExpressionConfig);
				return new EntitySchemaQueryFilter(filterConfig.IsNull
					? FilterComparisonType.IsNull : FilterComparisonType.IsNotNull) {
					LeftExpression = leftExpression
				};
			}

			private IEntitySchemaQueryFilterItem CreateExistFilter(Filter filterConfig) {
				BaseExpression columnExpressionConfig = filterConfig.LeftExpression;
				ValidateUtilities.CheckArgumentNull(columnExpressionConfig, nameof(filterConfig.LeftExpression));
				EntitySchemaQueryFilter filter;
				switch (filterConfig.ComparisonType) {
					case FilterComparisonType.Exists:
						filter = _esq.CreateExistsFilter(columnExpressionConfig.ColumnPath);
						break;
					case FilterComparisonType.NotExists:
						filter = _esq.CreateNotExistsFilter(columnExpressionConfig.ColumnPath);
						break;
					default:
						throw new NotSupportedException("Mismatch between filter type and comparison type");
				}
				if (filterConfig.SubFilters != null) {
					AddQueryFilters(filter.RightExpressions[0].SubQuery, filterConfig.SubFilters);
				}
				return filter;
			}

			private EntitySchemaQueryExpression CreateEsqExpression(BaseExpression expression) {
				EntitySchemaQueryExpression esqExpression;
				switch (expression.ExpressionType) {
					case EntitySchemaQueryExpressionType.Function:
						esqExpression = CreateFunctionEntitySchemaExpression(expression);
						break;
					case EntitySchemaQueryExpressionType.SchemaColumn:
						esqExpression = CreateSchemaColumnEntitySchemaExpression(expression);
						break;
					case EntitySchemaQueryExpressionType.Parameter:
						esqExpression = CreateParameterEntitySchemaExpression(expression);
						break;
					case EntitySchemaQueryExpressionType.SubQuery:
						esqExpression = CreateSubQueryEntitySchemaExpression(expression);
						break;
					case EntitySchemaQueryExpressionType.ArithmeticOperation:
						esqExpression = CreateArithmeticOperationEntitySchemaExpression(expression);
						break;
					default:
						throw new NotSupportedException(expression.ExpressionType.ToString());
				}

				esqExpression.IsBlock = expression.IsBlock;
				if (GuidUtilities.IsEmpty(esqExpression.UId)) {
					esqExpression.UId = Guid.NewGuid();
				}

				return esqExpression;
			}

			private EntitySchemaQueryExpression CreateFunctionEntitySchemaExpression(BaseExpression expression) {
				switch (expression.FunctionType) {
					case FunctionType.Macros:
						return CreateColumnMacrosExpression(expression);
					case FunctionType.Aggregation:
						return CreateAggregationExpression(expression);
					case FunctionType.DatePart:
						return CreateDatePartExpression(expression);
					case FunctionType.DateAdd:
						return CreateDateAddExpression(expression);
					case FunctionType.DateDiff:
						return CreateDateDiffExpression(expression);
					case FunctionType.Window:
						return CreateWindowFunctionExpression(expression);
					case FunctionType.Length:
						return CreateLengthFunctionExpression(expression);
					default:
						throw new NotSupportedException(expression.FunctionType.ToString());
				}
			}

			private EntitySchemaQueryExpression CreateLengthFunctionExpression(BaseExpression expression) {
				return new EntitySchemaQueryExpression(_esq.CreateLengthFunction(expression.FunctionArgument.ColumnPath));
			}

			private EntitySchemaQueryExpression CreateSchemaColumnEntitySchemaExpression(BaseExpression expression) {
				return EntitySchemaQuery.CreateSchemaColumnExpression(_esq.RootSchema, expression.ColumnPath);
			}

			private EntitySchemaQueryExpression CreateParameterEntitySchemaExpression(BaseExpression expression) {
				bool useUtc = GetIsUtcTimeForColumnEnabled(expression.ColumnPath);
				var type = _currentFilterLeftExprDataValueType ?? expression.Parameter.GetDataType(_userConnection);
				return EntitySchemaQuery.CreateParameterExpression(expression.Parameter.GetValue(_userConnection, type, useUtc), type);
			}

			private EntitySchemaQueryExpression CreateSubQueryEntitySchemaExpression(BaseExpression expression) {
				string columnPath = expression.ColumnPath;
				AggregationType aggregationType = expression.AggregationType;
				EntitySchemaQueryExpression esqExpression = aggregationType == AggregationType.None
						? _esq.CreateSubEntitySchemaExpression(columnPath)
						: _esq.CreateAggregationEntitySchemaExpression(columnPath, aggregationType.ToStrict());
				// Should generate unique UIds because this instance could be execution parallel.
				esqExpression.UId = Guid.NewGuid();
				AddQueryFilters(esqExpression.SubQuery, expression.SubFilters);
				return esqExpression;
			}

			private EntitySchemaQueryExpression CreateArithmeticOperationEntitySchemaExpression(BaseExpression expression) {
				BaseExpression leftArithmeticOperand = expression.LeftArithmeticOperand;
				BaseExpression rightArithmeticOperand = expression.RightArithmeticOperand;
				ValidateUtilities.CheckArgumentNull(leftArithmeticOperand, nameof(expression.LeftArithmeticOperand));
				ValidateUtilities.CheckArgumentNull(rightArithmeticOperand, nameof(expression.RightArithmeticOperand));
				EntitySchemaQueryExpression left = CreateEsqExpression(leftArithmeticOperand);
				EntitySchemaQueryExpression right = CreateEsqExpression(rightArithmeticOperand);
				return new EntitySchemaQueryExpression(expression.ArithmeticOperation, left, right);
			}

			[Obsolete("7.17 | Use EsqBuilder.CreateEsqExpression instead")]
			private EntitySchemaQueryExpression CreateExpression(BaseExpression expression, bool useUtcTime = false) {
				if (expression == null) {
					return null;
				}
				switch (expression.ExpressionType) {
					case EntitySchemaQueryExpressionType.Parameter:
						var type = _currentFilterLeftExprDataValueType ?? expression.Parameter.GetDataType(_userConnection);
						return EntitySchemaQuery.CreateParameterExpression(expression.Parameter.GetValue(_userConnection, type,
							useUtcTime), type);
					case EntitySchemaQueryExpressionType.SchemaColumn:
						// Should generate unique UIds because this instance could be execution parallel.
						EntitySchemaQueryExpression schemaColumnExpr = EntitySchemaQuery.CreateSchemaColumnExpression(_esq.RootSchema, expression.ColumnPath);
						schemaColumnExpr.UId = Guid.NewGuid();
						return schemaColumnExpr;
					case EntitySchemaQueryExpressionType.Function:
						return CreateFunctionExpression(expression);
					case EntitySchemaQueryExpressionType.SubQuery:
						EntitySchemaQueryExpression subqueryExpression = _esq.CreateAggregationEntitySchemaExpression(expression.ColumnPath,
							expression.AggregationType.ToStrict());
						AddQueryFilters(subqueryExpression.SubQuery, expression.SubFilters);
						return subqueryExpression;
					case EntitySchemaQueryExpressionType.ArithmeticOperation:
						return CreateEsqExpression(expression);
					default:
						throw new NotSupportedException(expression.ExpressionType.ToString());
				}
			}

			private EntitySchemaQueryExpression CreateFunctionExpression(BaseExpression expression) {
				switch (expression.FunctionType) {
					case FunctionType.Macros:
						return CreateMacrosExpression(expression);
					case FunctionType.Aggregation:
						return CreateAggregationExpression(expression);
					case FunctionType.DatePart:
						return CreateDatePartExpression(expression);
					case FunctionType.Window:
						return CreateWindowFunctionExpression(expression);
					default:
						throw new NotSupportedException(expression.FunctionType.ToString());
				}
			}

			private EntitySchemaQueryExpression CreateMacrosExpression(BaseExpression expression) {
				if (expression.MacrosType >= EntitySchemaQueryMacrosType.PrimaryColumnValue) {
					return CreateColumnMacrosExpression(expression);
				}
				throw new NotSupportedException(expression.MacrosType.ToString());
			}

			private EntitySchemaQueryExpression CreateColumnMacrosExpression(BaseExpression expression) {
				string columnName;
				switch (expression.MacrosType) {
					case EntitySchemaQueryMacrosType.PrimaryColumnValue:
						columnName = _esq.RootSchema.GetPrimaryColumnName();
						break;
					case EntitySchemaQueryMacrosType.PrimaryDisplayColumnValue:
						columnName = _esq.RootSchema.GetPrimaryDisplayColumnName();
						break;
					case EntitySchemaQueryMacrosType.PrimaryImageColumnValue:
						if (_esq.RootSchema.PrimaryImageColumn == null) {
							throw new ItemNotFoundException("PrimaryImageColumn");
						}
						columnName = _esq.RootSchema.PrimaryImageColumn.Name;
						break;
					default:
						throw new NotSupportedException(expression.MacrosType.ToString());
				}
				// Should generate unique UIds because this instance could be execution parallel.
				EntitySchemaQueryExpression schemaColumnExpr = EntitySchemaQuery.CreateSchemaColumnExpression(_esq.RootSchema, columnName);
				schemaColumnExpr.UId = Guid.NewGuid();
				return schemaColumnExpr;
			}

			private EntitySchemaQueryExpression CreateDatePartExpression(BaseExpression expression) {
				ValidateUtilities.CheckArgumentNull(expression.FunctionArgument, nameof(expression.FunctionArgument));
				EntitySchemaQueryExpression innerExpression = CreateEsqExpression(expression.FunctionArgument);
				var function = new EntitySchemaDatePartQueryFunction(_esq, expression.DatePartType.ToStrict(), innerExpression);
				if (innerExpression != null) {
					innerExpression.ParentQuery = function.ParentQuery;
				}
				Core.DataValueType dataValueType = innerExpression.GetResultDataValueType(_dataValueTypeManager);
				function.CheckIsSupportedDataValueType(dataValueType);
				return new EntitySchemaQueryExpression(function) {
					// Should generate unique UIds because this instance could be execution parallel.
					UId = Guid.NewGuid()
				};
			}

			private EntitySchemaQueryExpression CreateDateAddExpression(BaseExpression expression) {
				ValidateUtilities.CheckArgumentNull(expression.FunctionArguments, nameof(expression.FunctionArguments));
				EntitySchemaQueryExpression arg1 = CreateEsqExpression(expression.FunctionArguments[0]);
				EntitySchemaQueryExpression arg2 = CreateEsqExpression(expression.FunctionArguments[1]);
				// Should generate unique UIds because this instance could be execution parallel.
				return new EntitySchemaQueryExpression(new EntitySchemaDateAddQueryFunction(_esq, expression.DatePartType.ToStrict(), arg1, arg2)) {
					UId = Guid.NewGuid()
				};
			}

			private EntitySchemaQueryExpression CreateDateDiffExpression(BaseExpression expression) {
				ValidateUtilities.CheckArgumentNull(expression.FunctionArguments, nameof(expression.FunctionArguments));
				EntitySchemaQueryExpression arg1 = CreateEsqExpression(expression.FunctionArguments[0]);
				EntitySchemaQueryExpression arg2 = CreateEsqExpression(expression.FunctionArguments[1]);
				// Should generate unique UIds because this instance could be execution parallel.
				return new EntitySchemaQueryExpression(
						new EntitySchemaDateDiffQueryFunction(_esq, expression.DateDiffInterval, arg1, arg2)) {
					UId = Guid.NewGuid()
				};
			}

			private EntitySchemaQueryExpression CreateAggregationExpression(BaseExpression expression) {
				ValidateUtilities.CheckArgumentNull(expression.FunctionArgument, nameof(expression.FunctionArgument));
				EntitySchemaQueryExpression innerExpression = CreateExpression(expression.FunctionArgument);
				var aggregationFunction = new EntitySchemaAggregationQueryFunction(expression.AggregationType.ToStrict(), innerExpression, _esq);
				if (expression.AggregationEvalType != AggregationEvalType.None) {
					aggregationFunction.AggregationEvalType = expression.AggregationEvalType;
				}
				Core.DataValueType dataValueType = innerExpression.GetResultDataValueType( _dataValueTypeManager);
				aggregationFunction.CheckIsSupportedDataValueType(dataValueType);
				// Should generate unique UIds because this instance could be execution parallel.
				return new EntitySchemaQueryExpression(aggregationFunction) {
					UId = Guid.NewGuid()
				};
			}

			private EntitySchemaQueryExpression CreateWindowFunctionExpression(BaseExpression expression) {
				BaseExpression innerExpression = expression.FunctionArgument;
				ValidateUtilities.CheckArgumentNull(innerExpression, nameof(expression.FunctionArgument));
				string columnPath = string.IsNullOrWhiteSpace(innerExpression.ColumnPath)
					? innerExpression?.FunctionArgument.ColumnPath
					: innerExpression.ColumnPath;
				var newArgument = new BaseExpression {
					AggregationEvalType = innerExpression.AggregationEvalType,
					AggregationType = innerExpression.AggregationType,
					ExpressionType = EntitySchemaQueryExpressionType.Function,
					FunctionType = innerExpression.FunctionType,
					FunctionArgument = new BaseExpression {
						ExpressionType = EntitySchemaQueryExpressionType.SchemaColumn,
						ColumnPath = columnPath
					}
				};
				EntitySchemaQueryExpression innerEsqExpression = CreateExpression(newArgument);
				var function = new EntitySchemaWindowQueryFunction(innerEsqExpression, _esq);
				Core.DataValueType dataValueType = innerEsqExpression.GetResultDataValueType(_dataValueTypeManager);
				function.CheckIsSupportedDataValueType(dataValueType);
				// Should generate unique UIds because this instance could be execution parallel.
				return new EntitySchemaQueryExpression(function) {
					UId = Guid.NewGuid()
				};
			}

			private void CheckSchemasAccess(EntitySchemaQuery esq, QueryType queryType) {
				if (queryType == QueryType.Select && _userConnection.DBSecurityEngine.GetCanExecuteOperation(canManageSolutionOperationName)) {
					return;
				}
				HashSet<string> restrictedAccessSchemaNames = GetRestrictedSchemaAccessNames(queryType);
				if (esq.HasRestrictedSchemaName(_userConnection, restrictedAccessSchemaNames, out string restrictedSchemaName)) {
					throw new System.Security.SecurityException(
						string.Format(new LocalizableString("Norlelia.Core",
							"DBSecurityEngine.Exception.CurrentUserHasNotRightsForObject"), restrictedSchemaName));
				}
			}

			private void InitCache(EntitySchemaQuery esq, ServerESQCacheParameters serverESQCacheParameters) {
				if (serverESQCacheParameters == null || string.IsNullOrEmpty(serverESQCacheParameters.CacheGroup)
						|| string.IsNullOrEmpty(serverESQCacheParameters.CacheItemName)) {
					return;
				}
				string cacheGroup = serverESQCacheParameters.CacheGroup;
				switch (serverESQCacheParameters.CacheLevel) {
					case DataContract.CacheLevel.Session:
						esq.Cache = _userConnection.SessionCache.WithLocalCaching(cacheGroup);
						break;
					case DataContract.CacheLevel.Workspace:
						esq.Cache = _userConnection.WorkspaceCache.WithLocalCaching(cacheGroup);
						break;
					case DataContract.CacheLevel.Application:
						esq.Cache = _userConnection.ApplicationCache.WithLocalCaching(cacheGroup);
						break;
				}
				esq.CacheItemName = serverESQCacheParameters.CacheItemName;
			}

			#endregion

			#region Methods: Internal

			internal IEntitySchemaQueryFilterItem BuildFilter(Filters filterConfig, Guid rootSchemaUId,
					string schemaAliasPrefix, bool useAdminRights, string rootSchemaAlias) {

				EntitySchema rootSchema = _userConnection.EntitySchemaManager.GetInstanceByUId(rootSchemaUId);
				_esq = new EntitySchemaQuery(rootSchema) {
					UseAdminRights = useAdminRights
				};

				if (schemaAliasPrefix != null) {
					_esq.SchemaAliasPrefix = schemaAliasPrefix;
				}
				if (rootSchemaAlias != null) {
					_esq.RootSchemaAlias = rootSchemaAlias;
				}
				return CreateFilter(filterConfig);
			}


			internal IEntitySchemaQueryFilterItem BuildFilter(Filters filterConfig, EntitySchemaQuery esq, bool useAdminRights) {
				_esq = esq;
				_esq.UseAdminRights = useAdminRights;
				return CreateFilter(filterConfig);
			}

			internal IEntitySchemaQueryFilterItem BuildFilter(Filters filterConfig, string rootSchemaName, bool useAdminRights) {
				EntitySchema rootSchema = _userConnection.EntitySchemaManager.GetInstanceByName(rootSchemaName);
				_esq = new EntitySchemaQuery(rootSchema) {
					UseAdminRights = useAdminRights
				};
				return CreateFilter(filterConfig);
			}

			#endregion

			#region Methods: Public

			public EntitySchemaQuery Build(BaseFilterableQuery queryConfig, out Dictionary<string, string> serverToClientColumnNameMap) {
				ValidateUtilities.CheckArgumentNull(queryConfig, "queryConfig");
				var rootSchema = _userConnection.EntitySchemaManager.GetInstanceByName(queryConfig.RootSchemaName);
				return Build(queryConfig, rootSchema, out serverToClientColumnNameMap);
			}

			public EntitySchemaQuery Build(BaseFilterableQuery queryConfig, EntitySchema schema, out Dictionary<string, string> serverToClientColumnNameMap) {
				ValidateUtilities.CheckArgumentNull(queryConfig, "queryConfig");
				serverToClientColumnNameMap = _serverToClientColumnNameMap = new Dictionary<string, string>();
				NotFoundColumns = new List<string>();
				CancellationToken cancellationToken = _cancellationToken == CancellationToken.None ?
					CancellationToken : _cancellationToken;
				_esq = new EntitySchemaQuery(schema, cancellationToken) {
					HideSecurityValue = true,
					QueryKind = queryConfig.QueryKind
				};
				var source = queryConfig as SelectQuery;
				if (source != null) {
					_esq.IsDistinct = source.IsDistinct;
					_esq.IgnoreDisplayValues = source.IgnoreDisplayValues;
					_esq.UseLocalization = source.UseLocalization;
					_esq.UseRecordDeactivation = source.UseRecordDeactivation;
					_esq.QueryOptimize = source.QueryOptimize;
					_esq.AdminUnitRoleSources = source.AdminUnitRoleSources;
					if (source.AllColumns) {
						SelectAllColumns();
					}
					else {
						AddQueryColumns(source.Columns);
					}
					InitCache(_esq, source.ServerESQCacheParameters);
				}
				else {
					SelectPrimaryColumn(false);
				}
				AddQueryFilters(_esq, queryConfig.Filters);
				CheckSchemasAccess(_esq, queryConfig.QueryType);
				return _esq;
			}

			public IEntitySchemaQueryFilterItem BuildFilter(Filters filterConfig, Guid rootSchemaUId, string schemaAliasPrefix) {
				return BuildFilter(filterConfig, rootSchemaUId, schemaAliasPrefix, true, null);
			}

			public IEntitySchemaQueryFilterItem BuildFilter(Filters filterConfig, Guid rootSchemaUId, string schemaAliasPrefix,
					string rootSchemaAlias) {
				return BuildFilter(filterConfig, rootSchemaUId, schemaAliasPrefix, true, rootSchemaAlias);
			}

			#endregion
		}

		#endregion
	}
}

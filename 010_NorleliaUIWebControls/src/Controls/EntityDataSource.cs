/*
 * Connects a web page to an entity schema on the server: it resolves the schema by UId through a
 * named schema manager, builds entity queries from the current structure's columns and filters,
 * and loads, saves and deletes entities for the client control. The resolved schema is cached in
 * `_schema` behind `_isSchemaInitialized`. `SchemaUId`, `ManagerName`, `HierarchicalDepth` and
 * `CacheItemName` live in ViewState and invalidate the cached schema, manager or client script
 * when they change. `OnInit` wires the internal Ajax load event to `LoadRows`. Metadata reading
 * sets properties through `ApplyMetaDataValue`, and `CompleteApplyingMetaDataValues` then fills an
 * empty design-time structure. Results reach the browser as scripts added to `ScriptManager`.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespaces

	#region System
	using System;
	using System.CodeDom;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Collections;
	using System.Collections.Generic;
	using System.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI.Design;
	using System.Web.UI.Design.WebControls;
	#endregion

	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Norlelia.Common.Json;
	using Newtonsoft.Json;
	using Core.Entities;
	using Common;
	using Core;
	using Core.DB;
	using Core.Configuration;
	#endregion

	#region Attributes

	/// <exclude/>
	[DesignModeProperty(Name = "ManagerName", Group = "Data", UsageType = DesignModeUsageType.Server,
		MetaPropertyName = "AM2")]
	[DesignModeProperty(Name = "HierarchicalDepth", Group = "Behaviour", UsageType = DesignModeUsageType.Display,
		MetaPropertyName = "AM3")]
	[DesignModeProperty(Name = "AjaxEvents", MetaPropertyName = "AM4", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "SchemaUId", Group = "Data", MetaPropertyName = "AM5",
		ValuesProvider = "EntitySchemaManagerExceptedUIdValuesProvider")]
	[InstanceOf(ClassName = "Norlelia.EntityDataSource")]
	#endregion

	public class EntityDataSource : DataSource
	{
		#region Constants

		/// <summary>
		/// These keys are shared by `ApplyMetaDataValue` and `WriteMetaData`, and they match the
		/// `MetaPropertyName` values in the class attributes, so both sides must change together or
		/// saved metadata will no longer be read back.
		/// </summary>
		private const string ManagerNamePropertyName = "AM2";
		private const string HierarchicalDepthPropertyName = "AM3";
		private const string AjaxEventsPropertyName = "AM4";
		private const string SchemaUIdPropertyName = "AM5";

		#endregion

		#region Events

		/// <summary>
		/// Key under which `Loading` handlers are kept in the `Events` list; it is static, so every
		/// instance uses the same key object.
		/// </summary>
		private static readonly object _loading = new object();

		#endregion

		#region Fields

		/// <exclude/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultSchemaName = string.Empty;

		/// <exclude/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultSchemaUId = Guid.Empty;

		/// <exclude/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultManagerName = "EntitySchemaManager";

		/// <exclude/>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected int _defaultHierarchicalDepth = 1;

		/// <summary>
		/// UId the schema was last set for; the `SchemaUId` setter compares against it to decide
		/// whether the cached schema, rows and structure must be dropped.
		/// </summary>
		private Guid _oldSchemaUId = Guid.Empty;
		/// <summary>
		/// Set only when `CacheItemName` really changes, and cleared by
		/// `RegisterCacheItemNameScript`, so the client script is emitted once per change.
		/// </summary>
		private bool _isCacheItemNameChanged;
		private bool _isPackageUIdInitialized;
		private Guid _packageUId;
		private bool _isSchemaInitialized;
		/// <summary>
		/// Cached manager resolved by `SchemaManager`; the `ManagerName` setter nulls it so the
		/// next read resolves the manager under the new name.
		/// </summary>
		private EntitySchemaManager _schemaManager;
		private EntityDataSourceAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Every instance deletes the matching entity when a row is removed; see
		/// `EntityDataSource_OnRemoveRow`.
		/// </summary>
		public EntityDataSource()
		{
			RemoveRow += EntityDataSource_OnRemoveRow;
		}

		/// <summary>
		/// Copy constructor used by `Clone`. The def structure and Ajax events are rebuilt for the
		/// new owner, and the schema itself is not copied but resolved lazily from the copied
		/// `SchemaUId`.
		/// </summary>
		public EntityDataSource(EntityDataSource source)
			: base(source)
		{
			// The cast relies on the source's def structure being an `EntityDataSourceStructure`,
			// which is the type the `DefStructure` getter creates when none is set.
			DefStructure = new EntityDataSourceStructure((EntityDataSourceStructure)source.DefStructure, this);
			ManagerName = source.ManagerName;
			SchemaUId = source.SchemaUId;
			HierarchicalDepth = source.HierarchicalDepth;
			AjaxEvents = new EntityDataSourceAjaxEvents(source.AjaxEvents);
			RemoveRow += EntityDataSource_OnRemoveRow;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Resolved once. Its value is `Guid.Empty` when the parent schema is not a `PageSchema`,
		/// and it is used only for the design-time lookup from metadata.
		/// </summary>
		private Guid PackageUId {
			get {
				if (_isPackageUIdInitialized) {
					return _packageUId;
				}
				var pageSchema = ParentSchema as PageSchema;
				_packageUId = pageSchema == null ? Guid.Empty : pageSchema.PackageUId;
				_isPackageUIdInitialized = true;
				return _packageUId;
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get { return "entitydatasource"; }
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[PageDesigner(typeof(EntityDataSourceStructureCollectionPageDesigner))]
		public override DataSourceStructureCollection Structures {
			get { return base.Structures; }
		}

		///<exception cref="Norlelia.Common.ArgumentNullException"></exception>
		///<exception cref="System.InvalidCastException"></exception>
		public override EntitySchema Schema {
			// In design mode the getter first tries the design instance through the user
			// connection. It then falls back to metadata by package, or a plain lookup by UId. At
			// run time the schema is loaded only when `SchemaUId` is not empty. The result, even
			// null, is cached until `SchemaUId` changes or view state is loaded.
			get {
				if (_isSchemaInitialized) {
					return _schema;
				}
				if (IsDesignMode) {
					if (UserConnection != null) {
						_schema = SchemaManager.FindDesignInstance(UserConnection, SchemaUId);
					}
					if (_schema == null) {
						_schema = IsSerializedFromMetaData
							? SchemaManager.FindInstanceFromMetaDataByPackageUId(SchemaUId, PackageUId, AppConnection.SystemUserConnection) as EntitySchema
							: SchemaManager.FindInstanceByUId(SchemaUId) as EntitySchema;
					}
				} else if (GuidUtilities.IsNotEmpty(SchemaUId)) {
					_schema = SchemaManager.GetInstanceByUId(SchemaUId) as EntitySchema;
				}
				if (_schema != null) {
					_schema.LoadLocalizableValues();
					// `SchemaKind` swaps in a derived schema (record rights, change tracking or
					// localization); any other kind keeps the schema as loaded.
					switch (SchemaKind) {
						case EntitySchemaKind.RecordRights:
							_schema = UserConnection.DBSecurityEngine.GetRecordRightsSchema(_schema);
							break;
						case EntitySchemaKind.TrackChangesInDB:
							_schema = _schema.GetTrackChangesInDBSchema();
							break;
						case EntitySchemaKind.Localization:
							_schema = _schema.GetLocalizationSchema();
							break;
					}
				}
				_isSchemaInitialized = true;
				return _schema;
			}
			set {
				// `_oldSchemaUId` is set before `SchemaUId`, so the setter sees an unchanged UId
				// and keeps the schema just assigned. When the value is null, its else branch
				// clears the flag, which the next line sets again.
				base.Schema = value;
				_oldSchemaUId = value == null ? Guid.Empty : value.UId;
				SchemaUId = _oldSchemaUId;
				_isSchemaInitialized = true;
			}
		}

		public override DataSourceStructure DefStructure {
			get {
				// If the base class holds no def structure, one named "DefStructure" is created
				// and hooked to `DefStructure_OnColumnsChanged`.
				DataSourceStructure defStructure = base.DefStructure;
				if (defStructure == null) {
					_defStructure = new EntityDataSourceStructure {Name = "DefStructure", Owner = this};
					_defStructure.ColumnsChanged += DefStructure_OnColumnsChanged;
				}
				return _defStructure;
			}
			internal set { base.DefStructure = value; }
		}

		[AjaxEventUpdate(Script = "{0}.schemaUId = {1};")]
		[DefaultValue("00000000-0000-0000-0000-000000000000")]
		public Guid SchemaUId {
			get {
				// If nothing is stored in ViewState, the result is `_defaultSchemaUId`, which is
				// empty.
				var value = ViewState["SchemaUId"];
				if (value == null) {
					return _defaultSchemaUId;
				}
				return (Guid)value;
			}
			set {
				if (GuidUtilities.IsNotEmpty(_oldSchemaUId) && !_oldSchemaUId.Equals(value)) {
					foreach (DataSourceStructureColumn column in CurrentStructure.Columns) {
						string newInvertedPath = column.Path;
					}
					foreach (DataSourceStructureColumn column in CurrentStructure.QuickViewColumns) {
						string newInvertedPath = column.Path;
					}
				}
				// The new UId is stored before invalidation, so the `Schema` getter that runs
				// later reads the new value.
				ViewState["SchemaUId"] = value;
				// Example: with a schema loaded for A and the value set to B, rows and schema are
				// dropped, structure columns are rebuilt from the schema and the load-structure
				// script is re-registered. Setting A again returns early. With no cached schema,
				// only the flags are reset.
				if (_schema != null) {
					if (_oldSchemaUId.Equals(value)) {
						return;
					}
					_rows = null;
					_schema = null;
					_isSchemaInitialized = false;
					UpdateStructureColumnsBySchemaColumns();
					IsLoadStructureScriptRegistered = false;
					_oldSchemaUId = value;
				} else {
					_isSchemaInitialized = false;
					IsLoadStructureScriptRegistered = false;
					_oldSchemaUId = value;
				}
			}
		}

		[DefaultValue("EntitySchemaManager")]
		public string ManagerName {
			get {
				return (string)ViewState["ManagerName"] ?? _defaultManagerName;
			}
			set {
				// A "_New" suffix is removed, so "EntitySchemaManager_New" becomes
				// "EntitySchemaManager"; `Replace` removes every occurrence of the text, not just
				// the ending.
				if (!string.IsNullOrEmpty(value) && value.EndsWith("_New")) {
					ViewState["ManagerName"] = value.Replace("_New", string.Empty);
				} else {
					ViewState["ManagerName"] = value;
				}
				_schemaManager = null;
			}
		}

		[DefaultValue(1)]
		public int HierarchicalDepth {
			get {
				// The default is 1. A value of -1 makes `GetEntityCollection` skip the
				// hierarchical query options entirely.
				var value = ViewState["HierarchicalDepth"];
				return value == null
						? _defaultHierarchicalDepth
						: (int) value;
			}
			set {
				ViewState["HierarchicalDepth"] = value;
			}
		}

		public EntitySchemaManager SchemaManager {
			get {
				// The manager is looked up by `ManagerName` through the parent page schema's
				// manager provider when there is a parent schema, and otherwise through the
				// application workspace. The result is cached until `ManagerName` is set.
				return (_schemaManager ?? (_schemaManager = ParentSchema != null
						? (EntitySchemaManager)((PageSchemaManager)ParentSchema.Manager).SchemaManagerProvider.GetManager(ManagerName)
						: (EntitySchemaManager)AppConnection.Workspace.SchemaManagerProvider.GetManager(ManagerName)));
			}
		}

		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public EntityDataSourceAjaxEvents AjaxEvents {
			get {
				// The Ajax events are created on first use. If view state is already being
				// tracked, tracking starts on the new collection at once so later changes to it
				// are persisted.
				if (_ajaxEvents == null) {
					_ajaxEvents = new EntityDataSourceAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor. The copied events are rebound to this control as
			// parent and owner before tracking starts.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager) _ajaxEvents).TrackViewState();
				}
			}
		}

		public string CacheItemName {
			get {
				// An unset value reads as an empty string, never null.
				var value = (string)ViewState["CacheItemName"];
				return value == null ? string.Empty : value;
			}
			set {
				if ((string)ViewState["CacheItemName"] != value) {
					ViewState["CacheItemName"] = value;
					_isCacheItemNameChanged = true;
				}
			}
		}

		/// <summary>
		/// A plain auto-property that is not kept in ViewState. It is copied onto queries in
		/// `GetEntities` and `GetEntitySchemaQueryWithFilters`.
		/// </summary>
		public bool IsDistinct { get;	set;	}

		#endregion

		#region Events: Public
		public event DataSourceEventHandler Loading {
			add { Events.AddHandler(_loading, value); }
			remove { Events.RemoveHandler(_loading, value); }
		}

		/// <summary>
		/// Raised from the query `Loading` hooks. A handler may replace `SelectQuery` in the args,
		/// and the callers write that value back into the query.
		/// </summary>
		internal virtual void OnLoading(DataSourceEventArgs e) {
			DataSourceEventHandler handler = (DataSourceEventHandler)Events[_loading];
			if (handler != null) {
				handler(this, e);
			}
		}
		#endregion

		#region Methods: Private

		/// <summary>
		/// A single filter group named "DataServiceFilters" is kept, and it is cleared when reused
		/// so repeated loads on one query start it empty. A null request leaves only that empty
		/// group. The request's own filters are added by the public overload directly to
		/// `query.Filters`.
		/// </summary>
		private static void ApplyFilters(EntitySchemaQuery query, DataSourceRequest requestParams) {
			var dataServiceFilters = query.Filters.FindByName("DataServiceFilters") as EntitySchemaQueryFilterCollection;
			if (dataServiceFilters == null) {
				dataServiceFilters = new EntitySchemaQueryFilterCollection(query) { Name = "DataServiceFilters" };
				query.Filters.Add(dataServiceFilters);
			} else {
				dataServiceFilters.Clear();
			}
			if (requestParams == null) {
				return;
			}
			ApplyFilters(query, requestParams.Filters);
		}

		/// <summary>
		/// For each structure column, a query column of the same name is reused or a new one is
		/// added. Plain columns are added by path. Aggregated columns become subquery columns whose
		/// optional JSON sub-filters are parsed against the subquery's root schema. Either way the
		/// caption, UId, visibility, ordering and summary settings are then copied over.
		/// </summary>
		private static void AddColumns(EntitySchemaQuery query, IEnumerable<DataSourceStructureColumn> columns,
				DataSource dataSource = null) {
			foreach (var structureColumn in columns) {
				var optionsColumn = query.Columns.FindByName(structureColumn.Name);
				if (optionsColumn == null) {
					if (structureColumn.AggregationType == AggregationType.None) {
						optionsColumn = query.AddColumn(structureColumn.Path);
					} else {
						EntitySchemaQuery subQuery;
						optionsColumn = query.AddColumn(structureColumn.Path,
							structureColumn.AggregationType.ToStrict(), out subQuery);
						if (!string.IsNullOrEmpty(structureColumn.SubFilters)) {
							// The converter reads `dataSource.UserConnection`; every caller in
							// this class passes `this`.
							var converter = new DataSourceFiltersJsonConverter(dataSource.UserConnection, subQuery.RootSchema) {
								PreventRegisteringClientScript = true
							};
							var subFilters = JsonConvert.DeserializeObject<DataSourceFilterCollection>(structureColumn.SubFilters,
								converter);
							var filtersCollection = subFilters.ToEntitySchemaQueryFilterCollection(subQuery);
							DisableEmptyEntitySchemaQueryFilters(filtersCollection);
							subQuery.Filters.Add(filtersCollection);
						}
						optionsColumn.Name = structureColumn.Name;
					}
				}
				// A column without a UId receives a new random one on each call.
				optionsColumn.UId = !GuidUtilities.IsEmpty(structureColumn.UId)
					? structureColumn.UId
					: Guid.NewGuid();
				if (structureColumn.Caption != null) {
					optionsColumn.Caption = structureColumn.Caption;
				}
				optionsColumn.IsAlwaysSelect = structureColumn.IsAlwaysSelect;
				optionsColumn.IsVisible = structureColumn.IsVisible;
				optionsColumn.OrderDirection = structureColumn.OrderDirection;
				optionsColumn.OrderPosition = structureColumn.OrderPosition;
				optionsColumn.SummaryType = structureColumn.SummaryAggregationType;
			}
		}

		/// <summary>
		/// Works recursively. A filter with no right-hand values is disabled unless its comparison
		/// is `IsNull` or `IsNotNull`, which need none. Example: `Equal` with no values is
		/// disabled, while `IsNull` with no values stays active. Filters inside subquery
		/// expressions are visited too, and non-filter items are treated as nested collections.
		/// </summary>
		private static void DisableEmptyEntitySchemaQueryFilters(IEnumerable<IEntitySchemaQueryFilterItem> queryFilterCollection) {
			foreach (var filter in queryFilterCollection) {
				var queryFilter = filter as EntitySchemaQueryFilter;
				if (queryFilter != null) {
					if (queryFilter.RightExpressions.Count == 0 &&
						queryFilter.ComparisonType != FilterComparisonType.IsNull &&
						queryFilter.ComparisonType != FilterComparisonType.IsNotNull) {
						queryFilter.IsEnabled = false;
					} else {
						if (queryFilter.LeftExpression != null &&
							queryFilter.LeftExpression.ExpressionType == EntitySchemaQueryExpressionType.SubQuery) {
							DisableEmptyEntitySchemaQueryFilters(queryFilter.LeftExpression.SubQuery.Filters);
						}
						foreach (var rightExpression in queryFilter.RightExpressions) {
							if (rightExpression.ExpressionType == EntitySchemaQueryExpressionType.SubQuery) {
								DisableEmptyEntitySchemaQueryFilters(rightExpression.SubQuery.Filters);
							}
						}
					}
				} else {
					DisableEmptyEntitySchemaQueryFilters((EntitySchemaQueryFilterCollection)filter);
				}
			}
		}

		/// <summary>
		/// Runs only in design mode and only when the current structure has no columns. Every
		/// schema column is added by its UId meta path, and `General` columns are also added to the
		/// quick view. Sorting is ascending at position 1 on the primary display column.
		/// </summary>
		private void InitializeAutoDefStructure() {
			if (!IsDesignMode) {
				return;
			}
			var currentStructure = CurrentStructure;
			if (currentStructure.Columns.Count > 0) {
				return;
			}
			EntitySchema schema = Schema;
			if (schema == null) {
				return;
			}
			foreach (var column in schema.Columns) {
				currentStructure.AddColumnByMetaPath(column.UId.ToString());
				if (column.UsageType == EntitySchemaColumnUsageType.General) {
					currentStructure.AddQuickViewColumnByMetaPath(column.UId.ToString());
				}
			}
			var displayColumn = currentStructure.Columns.FindByName(currentStructure.PrimaryDisplayColumnName);
			if (displayColumn != null) {
				displayColumn.OrderByAsc(1);
			}
			var quickViewColumn = currentStructure.QuickViewColumns.FindByName(currentStructure.PrimaryDisplayColumnName);
			if (quickViewColumn != null) {
				quickViewColumn.OrderByAsc(1);
			}
		}

		/// <summary>
		/// Bound to `InternalLoad` in `OnInit`; the request is built from the Ajax event arguments
		/// and passed to `LoadRows` on the sending control.
		/// </summary>
		private void InternalLoadRowsHandler(object sender, AjaxEventArgs e) {
			var dataSource = (EntityDataSource)sender;
			var requestParams = GetDataSourceRequest(e);
			dataSource.LoadRows(requestParams);
		}

		private EntityCollection GetEntities(DataSourceRequest requestParams) {
			var query = GetEntitySchemaQuery();
			query.IsDistinct = IsDistinct;
			// Subscribers of `Loading` may replace the select query, and the replacement is
			// written back into the query event args.
			query.Loading += (sender, e) => {
				var args = new DataSourceEventArgs {
					Request = requestParams,
					SelectQuery = e.SelectQuery
				};
				OnLoading(args);
				e.SelectQuery = args.SelectQuery;
			};
			ApplyFilters(query, requestParams);
			query.ResetSelectQuery();
			return GetEntityCollection(query, requestParams);
		}

		private EntityCollection GetEntityCollection(EntitySchemaQuery entitySchemaQuery, DataSourceRequest requestParams) {
			// A `PageRowsCount` of -1 loads all rows without paging. Otherwise one row more than
			// the page is requested: for example, 20 becomes 21.
			if (PageRowsCount == -1) {
				return entitySchemaQuery.GetEntityCollection(UserConnection);
			}
			var options = new EntitySchemaQueryOptions {
				PageableRowCount = PageRowsCount + 1
			};
			if (HierarchicalDepth != -1) {
				options.HierarchicalMaxDepth = HierarchicalDepth;
				options.HierarchicalColumnName = CurrentStructure.HierarchicalColumnName;
				options.HierarchicalColumnValue = requestParams == null
					? Guid.Empty
					: requestParams.HierarchicalColumnValue;
			}
			// Without a request, the first page is read downward with no paging condition values.
			if (requestParams != null) {
				options.PageableDirection = requestParams.PageableDirection;
				options.PageableConditionValues = requestParams.Values;
			} else {
				options.PageableDirection = PageableSelectDirection.Down;
				options.PageableConditionValues = new Dictionary<string, object>();
			}
			return entitySchemaQuery.GetEntityCollection(UserConnection, options);
		}

		private EntitySchemaQuery GetEntitySchemaQuery() {
			var currentStructure = CurrentStructure;
			// When the current structure has no columns, a cached structure for the current
			// context is tried. If that is also empty, a localized exception naming the structure
			// and the control `ID` is thrown.
			if (currentStructure.Columns.Count == 0) {
				currentStructure = FindCachedStructure(CurrentStructureContextId) ?? currentStructure;
				if (currentStructure.Columns.Count == 0) {
					throw new InvalidObjectStateException(
						string.Format(new LocalizableString("Norlelia.UI.WebControls",
								"EntityDataSource.Exception.PropertyColumnsIsEmptyException"),
							currentStructure.Name, ID));
				}
			}
			var query = new EntitySchemaQuery(Schema);
			AddColumns(query, currentStructure.Columns, this);
			query.CacheItemName = CacheItemName;
			if (JoinRightState != null) {
				query.JoinRightState = (QueryJoinRightLevel)JoinRightState;
			}
			return query;
		}

		/// <summary>
		/// Builds a query for the given columns with the given filters wrapped in one collection.
		/// Unlike `GetEntitySchemaQuery`, it does not set `CacheItemName`. `LoadQuickView` uses it.
		/// </summary>
		private EntitySchemaQuery CreateEntitySchemaQuery(IEnumerable<DataSourceStructureColumn> columns,
				params DataSourceFilter[] source) {
			var entitySchemaQuery = new EntitySchemaQuery(Schema);
			if (JoinRightState != null) {
				entitySchemaQuery.JoinRightState = (QueryJoinRightLevel)JoinRightState;
			}
			AddColumns(entitySchemaQuery, columns, this);
			var filters = new DataSourceFilterCollection(source);
			ApplyFilters(entitySchemaQuery, filters);
			return entitySchemaQuery;
		}

		private bool DeleteEntity(string primaryColumnValue) {
			var entity = GetEntity(primaryColumnValue);
			// The method returns true when no entity is found; otherwise it returns the result of
			// `Delete`.
			return entity == null || entity.Delete();
		}

		private void RegisterCacheItemNameScript() {
			if (!_isCacheItemNameChanged) {
				return;
			}
			// Sends the new name to the client object as JSON and clears the flag, so nothing is
			// sent again until the next change.
			ScriptManager.AddScript("{0}.cacheItemName = {1};", new object[] {ClientID, Json.Serialize(CacheItemName) });
			_isCacheItemNameChanged = false;
		}
		#endregion

		#region Methods: Protected
		protected override void OnLoad(EventArgs e) {
			// Resolves the schema before the base load when a UId is set but not yet resolved; the
			// local variable exists only to run the `Schema` getter.
			if (_schema == null && !GuidUtilities.IsEmpty(SchemaUId) && !_isSchemaInitialized) {
				var schema = Schema;
			}
			base.OnLoad(e);
		}

		protected override void OnUnload(EventArgs e) {
			// Loaded rows are dropped at unload so they are not held past the request.
			if ((_rows != null) && (_rows.Count > 0)) {
				Rows.Clear();
				_rows = null;
			}
			base.OnUnload(e);
		}

		/// <exclude />
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// Runs after `base.OnInit`. `InternalLoad` includes view state and receives the client
			// request as a raw parameter named "request".
			InitializeInternalAjaxEvents(AjaxEvents);
			AjaxEvents.InternalLoad.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;
			AjaxEvents.InternalLoad.Event += InternalLoadRowsHandler;
			AjaxEvents.InternalLoad.ExtraParameters.Add(new Parameter("request", "request", ParameterMode.Raw));
		}

		protected override void OnBeforeClientInit(Observable sender) {
			base.OnBeforeClientInit(sender);
			// `managerName` is added to the client config only when it differs from the default
			// name.
			if (!string.Equals(ManagerName, _defaultManagerName)) {
				CustomConfig.Add(new ConfigItem("managerName", Json.Serialize(ManagerName)));
			}
		}

		protected override Entity DoCreateRow() {
			// The entity is created for the query's schema, so the same empty-structure exception
			// as `GetEntitySchemaQuery` applies, and it starts with the schema's default column
			// values.
			var query = GetEntitySchemaQuery();
			var entity = query.GetSchema().CreateEntity(UserConnection);
			entity.SetDefColumnValues();
			return entity;
		}

		protected override EntityCollection GetRows(DataSourceRequest request) {
			_rows = GetEntities(request);
			return Rows;
		}

		protected override void SaveRowHandler(DataSourceEventArgs e) {
			DataSourceRequest request = e.Request;
			var modifiedColumns = request.Values;
			// Returns early when the request carries no values and there is no active row, or the
			// active row has neither a modified flag nor changed columns.
			if (modifiedColumns.Count == 0 && (ActiveRow == null || !ActiveRowModified && ActiveRowChangedColumns.Count == 0)) {
				return;
			}
			Entity entity;
			// The active row is reused when its primary value matches the request. Otherwise the
			// entity is loaded, or created with the requested primary value when none exists.
			if (ActiveRow != null && request.PrimaryColumnValue == ActiveRow.PrimaryColumnValue) {
				entity = ActiveRow;
			} else {
				entity = GetEntity(request.PrimaryColumnValue);
			}
			if (entity == null) {
				entity = DoCreateRow();
				entity.PrimaryColumnValue = request.PrimaryColumnValue;
			}
			foreach (var columnValue in modifiedColumns) {
				// Request keys are matched by column value name; keys with no matching column are
				// skipped.
				EntitySchemaColumn schemaColumn = entity.Schema.Columns.FindByColumnValueName(columnValue.Key);
				if (schemaColumn != null) {
					if (schemaColumn.DataValueType is ColorDataValueType) {
						entity.SetColumnValue(schemaColumn.ColumnValueName, columnValue.Value);
					} else if (schemaColumn.DataValueType is DateTimeDataValueType) {
						// Date values are serialized to JSON and read back as the column's value
						// type, while null stays null.
						object serialized = null;
						if (columnValue.Value != null) {
							var json = Json.Serialize(columnValue.Value);
							serialized = JsonConvert.DeserializeObject(json, schemaColumn.DataValueType.ValueType);
						}
						entity.SetColumnValue(schemaColumn.ColumnValueName, serialized);
					} else {
						entity.SetColumnValue(schemaColumn.ColumnValueName, columnValue.Value);
					}
				}
			}
			e.Row = entity;
			BeforeSaveRowHandler(e);
			// A handler that cancelled, or a failed `Validate`, stops the save. Unchanged entities
			// and failed saves also end here, so the cache clear and the base handler run only
			// after a successful save.
			e.Cancel = e.Cancel || !Validate(e.Row);
			if (e.Cancel) {
				return;
			}
			if (entity.StoringState == StoringObjectState.NotChanged) {
				return;
			}
			if (!entity.Save()) {
				return;
			}
			if (!String.IsNullOrEmpty(CacheItemName)) {
				EntitySchemaQuery.ClearDefCach(CacheItemName);
			}
			base.SaveRowHandler(e);
		}

		///<exception cref="Norlelia.Common.ArgumentNullException"></exception>
		///<exception cref="Norlelia.Common.ArgumentOutOfRangeException"></exception>
		protected override void LoadActiveRow(Guid primaryColumnValue) {
			// If no entity exists for the value, a new row is created, and the primary column is
			// then set so that a new row carries the requested id.
			ActiveRow = GetEntity(primaryColumnValue) ?? CreateRow(true);
			ActiveRow.SetColumnValue(Schema.PrimaryColumn.Name, primaryColumnValue);
		}

		///<exception cref="System.IndexOutOfRangeException"></exception>
		///<exception cref="System.Web.HttpException"></exception>
		protected override object SaveViewState() {
			// The resolved schema's kind is stored, so after a postback the `Schema` getter
			// applies the same derived schema again.
			if (_schema != null) {
				SchemaKind = _schema.Kind;
			}
			return base.SaveViewState();
		}

		protected override void LoadViewState(object savedState) {
			// Clearing the flag makes the schema resolve again from the restored `SchemaUId` and
			// `SchemaKind`.
			_isSchemaInitialized = false;
			base.LoadViewState(savedState);
		}

		/// <exception cref="System.FormatException">Строка имеет неверный формат.</exception>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// Known keys set this class's properties, and `AjaxEvents` is read as a nested object
			// between `ReadInto` and `ReadOut`. The base class then handles the value, and the
			// structures get a new UId and an `ID` of "c" plus the 32 hex digits of that UId after
			// every value read.
			switch(reader.CurrentName) {
				case SchemaUIdPropertyName:
					SchemaUId = reader.GetGuidValue();
					break;
				case ManagerNamePropertyName:
					 ManagerName = reader.GetStringValue();
					break;
				case HierarchicalDepthPropertyName:
					HierarchicalDepth = reader.GetIntValue();
					break;
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				default:
					break;
			}
			base.ApplyMetaDataValue(reader);
			Structures.UId = Guid.NewGuid();
			Structures.ID = "c" + Structures.UId.ToString("N");
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Once metadata is applied and a schema UId is known, an empty design-time structure
			// is filled from the schema.
			if (!GuidUtilities.IsEmpty(SchemaUId)) {
				InitializeAutoDefStructure();
			}
		}

		protected override void Page_PreRender(object sender, EventArgs e) {
			base.Page_PreRender(sender, e);
			// Called after the base pre-render step, so the cache name script is added only once
			// per page render.
			RegisterCacheItemNameScript();
		}

		protected override void SetColumnsRightLevel(DataSourceStructure currentStructure) {
			// Column rights are set only at run time and only for the schema's default kind;
			// derived kinds are left unchanged.
			if (IsDesignMode || Schema.Kind != default(EntitySchemaKind))
			{
				return;
			}
			DBSecurityEngine securityEngine = UserConnection.DBSecurityEngine;
			foreach (DataSourceStructureColumn column in currentStructure.Columns)
			{
				// Each column's right level comes from the security engine. The engine is given
				// the column's owning schema name, its column value name and the operation right
				// level of this schema.
				EntitySchemaColumn schemaColumn = Schema.GetSchemaColumnByMetaPath(column.MetaPath);
				column.ColumnRightLevel = securityEngine.GetEntitySchemaColumnRightLevel
					(schemaColumn.ParentMetaSchema.Name, schemaColumn.ColumnValueName,
						securityEngine.GetEntitySchemaOperationsRightLevel(Schema.Name));
			}
		}

		protected virtual void EntityDataSource_OnRemoveRow(object sender, DataSourceEventArgs e) {
			// The primary value is passed as a string to `GetEntity`.
			DeleteEntity(e.Request.PrimaryColumnValue.ToString());
		}
		#endregion

		#region Methods: Public
		/// <exception cref="System.ArgumentNullException"><paramref name="query"/> is <see langword="null"/>.</exception>
		public static void ApplyFilters(EntitySchemaQuery query, DataSourceFilterCollection source) {
			if (query == null) {
				throw new ArgumentNullException("query");
			}
			// The whole source becomes one filter collection, with empty filters disabled, added
			// to the query's filters.
			EntitySchemaQueryFilterCollection additionalFilters = source.ToEntitySchemaQueryFilterCollection(query);
			DisableEmptyEntitySchemaQueryFilters(additionalFilters);
			query.Filters.Add(additionalFilters);
		}

		/// <exclude />
		public static EntitySchemaQueryFilter CreateViewFilter(EntitySchemaQuery query, DataSourceFilterCollection source)
		{
			if (query == null) {
				throw new ArgumentNullException("query");
			}
			// The filters are added without disabling empty ones, and the method returns null.
			query.Filters.Add(source.ToEntitySchemaQueryFilterCollection(query));
			return null;
		}

		/// <exception cref="Norlelia.Common.ArgumentNullException"><paramref name="writer"/> is <see langword="null"/>.</exception>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// Each value is written together with its default for the client's initial
			// configuration.
			writer.WriteValue("schemaUId", SchemaUId, _defaultSchemaUId);
			writer.WriteValue("managerName", ManagerName, _defaultManagerName);
			writer.WriteValue("hierarchicalDepth", HierarchicalDepth, _defaultHierarchicalDepth);
		}

		/// <exception cref="Norlelia.Common.ArgumentNullOrEmptyException"><paramref name="request"/> is <see langword="null"/>.</exception>
		/// <exception cref="Norlelia.Common.InvalidObjectStateException"><see cref="DataSource.CurrentStructure"/> is <see langword="null"/> and
		/// <see cref="DataSource.FindCachedStructure"/> method could not resolve a structure based on the <paramref name="request"/><c>.</c><see cref="DataSourceRequest.StructureContextId"/>.</exception>
		/// <exception cref="System.Exception">Schema Query does not contain selected columns.</exception>
		public override void LoadQuickView(DataSourceRequest request)
		{
			if (request == null) {
				throw new ArgumentNullOrEmptyException("request");
			}
			// The structure comes from `CurrentStructure`, or from the cache by the request's
			// structure context id when that is null.
			DataSourceStructure currentStructure = CurrentStructure ?? FindCachedStructure(request.StructureContextId);
			if (currentStructure == null) {
				throw new InvalidObjectStateException("structure");
			}
			// Only the row whose primary column equals the request's value is queried, using the
			// quick view columns.
			DataSourceFilter filter = CreateFilterWithParameters(FilterComparisonType.Equal, currentStructure.PrimaryColumnName, 
				new object[] {request.PrimaryColumnValue});
			EntitySchemaQuery query = CreateEntitySchemaQuery(currentStructure.QuickViewColumns, filter);
			EntityCollection collection = query.GetEntityCollection(UserConnection);
			if (collection.Count == 0) {
				throw new Exception();
			}
			// The rows go to the client's `onLoadQuickViewResponse` together with the request
			// `Id`.
			string dataJson = Json.Serialize(collection, new EntityCollectionJsonConverter());
			ScriptManager.AddScript("{0}.onLoadQuickViewResponse({1}, {2});", new object[] {ClientID, 
				dataJson, Json.Serialize(request.Id)});
		}

		///<exception cref="Norlelia.Common.ArgumentNullException"></exception>
		///<exception cref="Norlelia.Common.InvalidObjectStateException"></exception>
		///<exception cref="System.Reflection.AmbiguousMatchException"></exception>
		public override void LoadSummary(DataSourceRequest request) {
			if (request == null) {
				request = new DataSourceRequest();
			}
			// No script is sent when the summary entity is null, which happens when there are no
			// summary columns.
			Entity entity = GetSummaryEntity(request);
			if (entity == null) {
				return;
			}
			string dataJson = Json.Serialize(entity, new EntityJsonConverter());
			ScriptManager.AddScript("{0}.onLoadSummaryResponse({1}, {2});",
				new object[] { ClientID, dataJson, Json.Serialize(request.Id) });
		}

		public override object Clone() {
			return new EntityDataSource(this);
		}

		/// <exception cref="Norlelia.Common.ArgumentNullException"><paramref name="writer"/> is <see langword="null"/>.</exception>
		/// <exception cref="Norlelia.Common.RequiredException"><paramref name="writer"/> is required.</exception>
		public override void WriteMetaData(DataWriter writer) {
			// The properties are written in a fixed order: schema UId, manager name, depth, then
			// the Ajax events as a nested object, then the base data. Here the default for
			// `ManagerName` is an empty string, not `_defaultManagerName`.
			writer.WriteValue(SchemaUIdPropertyName, SchemaUId, Guid.Empty);
			writer.WriteValue(ManagerNamePropertyName, ManagerName, String.Empty);
			writer.WriteValue(HierarchicalDepthPropertyName, HierarchicalDepth, 1);
			writer.WriteStartObject(AjaxEventsPropertyName);
			AjaxEvents.WriteMetaData(writer);
			writer.WriteFinishObject();
			base.WriteMetaData(writer);
		}

		///<exception cref="System.ArgumentNullException"></exception>
		///<exception cref="System.ArgumentException"></exception>
		public Entity GetEntity(object primaryColumnValue) {
			var query = GetEntitySchemaQuery();
			// The entity is loaded with the current structure's columns, not all schema columns.
			return query.GetEntity(UserConnection, primaryColumnValue);
		}

		/// <exception cref="Norlelia.Common.ArgumentNullException"><paramref name="request"/> is <see langword="null"/>
		///  and method could not instantiate a new object.</exception>
		/// <exception cref="Norlelia.Common.ArgumentOutOfRangeException">Parameter cannot be less than zero and greater
		/// than or equal to items count in the collection.</exception>
		/// <exception cref="Norlelia.Common.InvalidObjectStateException"><see cref="DataSource.CurrentStructure"/> is <see langword="null"/> and
		/// <see cref="DataSource.FindCachedStructure"/> method could not resolve a structure based on the <paramref name="request"/><c>.</c><see cref="DataSourceRequest.SummaryColumnName"/>.</exception>
		/// <exception cref="System.IndexOutOfRangeException">Indexer count less than zero and greater or than equals items count.</exception>
		/// <exception cref="System.ArgumentException"><see cref="DataSource.CurrentStructure"/> is <see langword="null"/>.</exception>
		public Entity GetSummaryEntity(DataSourceRequest request) {
			if (request == null) {
				request = new DataSourceRequest();
			}
			DataSourceStructure currentStructure = CurrentStructure;
			if (currentStructure == null) {
				throw new InvalidObjectStateException("structure");
			}
			DataSourceStructureColumnCollection columns;
			// With a `SummaryColumnName`, summary columns come only from the column found by that
			// display name; otherwise they come from all structure columns.
			if (!string.IsNullOrEmpty(request.SummaryColumnName)) {
				DataSourceStructureColumn column = currentStructure.Columns.FindByDisplayColumnName(request.SummaryColumnName);
				columns = currentStructure.GetSummaryColumns(new[] { column });
			} else {
				columns = currentStructure.GetSummaryColumns(currentStructure.Columns);
			}
			if (columns.Count == 0) {
				return null;
			}
			DataSourceEventArgs args = new DataSourceEventArgs {Request = request};
			// Subscribers can prepare filters on the request before the query is built.
			OnPrepareFilters(args);
            // The schema is loaded again by UId and the SchemaKind change is applied to it.
            EntitySchema workSchema = SchemaManager.GetInstanceByUId(SchemaUId);
		    switch (SchemaKind) {
				case EntitySchemaKind.TrackChangesInDB :
                    workSchema = workSchema.GetTrackChangesInDBSchema();
					break;
				case EntitySchemaKind.RecordRights :
					workSchema = UserConnection.DBSecurityEngine.GetRecordRightsSchema(workSchema);
					break;
				case EntitySchemaKind.Localization :
					workSchema = workSchema.GetLocalizationSchema();
					break;
			}
            var query = new EntitySchemaQuery(workSchema);
            // The `Loading` hook works as in `GetEntities`, so subscribers can replace the summary
            // select too.
            query.Loading += (sender, e) => {
                var args1 = new DataSourceEventArgs
                {
                    Request = request,
                    SelectQuery = e.SelectQuery
                };
                OnLoading(args1);
                e.SelectQuery = args1.SelectQuery;
            };
			if (JoinRightState != null) {
				query.JoinRightState = (QueryJoinRightLevel)JoinRightState;
			}
			AddColumns(query, columns, this);
			// Structure filters and request filters are added as two separate collections.
			ApplyFilters(query, currentStructure.Filters);
			ApplyFilters(query, request.Filters);
			return query.GetSummaryEntity(UserConnection);
		}

		public void LoadStructure() {
			// The load-structure script is registered with a null argument.
			RegisterLoadStructureScript(null);
		}

		/// <exception cref="Norlelia.Common.ArgumentNullException"><paramref name="request"/> is <see langword="null"/>
		///  and method could not instantiate a new object.</exception>
		public EntitySchemaQuery GetEntitySchemaQueryWithFilters(DataSourceRequest request = null) {
			if (request == null) {
				// A default request carries this control's `HierarchicalColumnValue`.
				request = new DataSourceRequest {HierarchicalColumnValue = HierarchicalColumnValue};
			}
			// The current structure's filters are merged into the request before the query is
			// built. The method then repeats the `GetEntities` steps but returns the query without
			// running it.
			ApplyCurrentStructureFilters(request);
			var query = GetEntitySchemaQuery();
			query.IsDistinct = IsDistinct;
			ApplyFilters(query, request);
			query.ResetSelectQuery();
			return query;
		}
		#endregion
	}
}

/*
 * Edits the filter tree of a page data source. The control looks the source up by client id, makes
 * sure a named filter group exists in it, and answers client AJAX requests by opening column
 * pickers: a StructureExplorer for entity columns and a SchemaStructureExplorer for custom
 * right-hand expressions bound to a process schema. When a picker reports a choice, the
 * edit-complete handlers turn its meta path into a new or changed DataSourceFilter. The edited
 * filter, target side, aggregation mode and created windows are kept in ViewState between
 * requests, so a show-window request must come before its edit-complete request. Tools and
 * settings are also read from and written to metadata and the client config.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Web.Configuration;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;
	using Norlelia.Common;
	using System.Drawing;
	using System.Web;
	using System.Text.RegularExpressions;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.Common.Json;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Newtonsoft.Json.Serialization;
	using Norlelia.Core.Process.Configuration;
	using Norlelia.Core.Process;

	/// <summary>
	/// Редактор фильтрации данных в источнике.
	/// </summary>
	[DesignModeProperty(Name = "Height", UsageType = DesignModeUsageType.Server, DefValue = "150"),
	DesignModeProperty(Name = "Tools", InnerProperty = true,
		UsageType = DesignModeUsageType.Serverless, MetaPropertyName = ToolsPropertyName),
	DesignModeProperty(Name = "Width", UsageType = DesignModeUsageType.Server, DefValue = "300"),
	DesignModeProperty(Name = "DataSourceId", UsageType = DesignModeUsageType.Server,
		ValuesProvider = "PageSchemaControlProvider", DefValue = "", Group = "Data",
		MetaPropertyName = DataSourceIdPropertyName),
	DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.Server),
	PageDesigner(typeof(FilterEditToolsPageDesigner)), InstanceOf(ClassName = "Norlelia.FilterEdit")]
	public class FilterEdit : Container
	{
		/// <summary>
		/// Имя свойства <see cref="ToolbarVisible"/> для чтения/записи метаданных.
		/// </summary>
		private const string ToolbarVisiblePropertyName = "ET1";

		/// <summary>
		/// Имя свойства <see cref="AjaxEvents"/> для чтения/записи метаданных.
		/// </summary>
		private const string AjaxEventsPropertyName = "ET2";

		/// <summary>
		/// Имя свойства, для чтения/записи идентификатора источника данных для чтения/записи метаданных.
		/// </summary>
		private const string DataSourceIdPropertyName = "ET3";

		/// <summary>
		/// Имя свойства, для чтения/записи панели инструментов для чтения/записи метаданных.
		/// </summary>
		private const string ToolsPropertyName = "ET4";

		/// <summary>
		/// Имя свойства, для чтения/записи уникальных идентификаторов дочерних элементов
		/// панели инструментов для чтения/записи метаданных.
		/// </summary>
		private const string ToolUIdPropertyName = "ET5";

		/// <summary>
		/// Имя свойства, для чтения/записи разрешения агрегации в условиях.
		/// </summary>
		private const string AggregationEnablePropertyName = "ET6";

		/// <summary>
		/// Наименование единицы навигации по умолчанию.
		/// </summary>
		private const string DefaultFilterEditGroupName = "FilterEdit";

		#region Fields: Private

		/// <summary>
		/// Tool UIds read by ApplyMetaDataValue, in stored order; CompleteApplyingMetaDataValues
		/// later resolves them into controls in Tools.
		/// </summary>
		private Collection<Guid> _toolsUIds;
		/// <summary>
		/// Set once a lookup has run with a Page present, even if it found nothing, so the
		/// DataSource getter does not search again; stays false while Page is null so the lookup is
		/// retried.
		/// </summary>
		private bool _isDataSourceInitialized;
		private DataSource _dataSource;
		private FilterEditAjaxEvents _ajaxEvents;

		/// <summary>
		/// Value SchemaUId returns when nothing is stored; CustomFilterEnable and SetProcessSchema
		/// compare against or restore it.
		/// </summary>
		private Guid _defaultSchemaUId = Guid.Empty;

		/// <summary>
		/// Value SchemaManagerName returns when nothing is stored; used the same way as
		/// _defaultSchemaUId.
		/// </summary>
		private string _defaultSchemaManagerName = string.Empty;

		/// <summary>
		/// Default for ToolbarVisible; the copy constructor copies the value only when it differs
		/// from this, and the metadata and config writers receive it as the default.
		/// </summary>
		[CLSCompliant(false), SuppressMessage("Microsoft.Design",
			"CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: " +
			"Оптимизация выполнения запросов")]
		protected bool _defaultToolbarVisible = true;

		/// <summary>
		/// Default for AggregationEnable, passed as the default to the metadata and config writers.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов"), CLSCompliant(false)]
		protected bool _defaultAggregationEnable = true;

		/// <summary>
		/// Default for DataSourceId; the copy constructor copies the id only when it differs from
		/// this.
		/// </summary>
		[CLSCompliant(false), SuppressMessage("Microsoft.Design",
			"CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: " +
			"Оптимизация выполнения запросов")]
		protected string _defaultDataSourceId = string.Empty;

		#endregion

		#region Constructors: Public

		public FilterEdit() {
			// The two string lists are registered only by this constructor; the copy constructor
			// relies on its base for them.
			StringLists.Add("Norlelia.UI.WebControls.FilterEdit");
			StringLists.Add("Norlelia.UI.WebControls.StructureExplorer");
			// 300 by 150 pixels matches the DefValue of the Width and Height design-mode
			// attributes.
			_defaultWidth = new Unit(300.0, UnitType.Pixel);
			_defaultHeight = new Unit(150.0, UnitType.Pixel);
		}

		/// <summary>
		/// Copies only ToolbarVisible and DataSourceId, and only when they differ from the
		/// defaults; going through the DataSourceId setter also runs InitializeDataSource for the
		/// copy.
		/// </summary>
		public FilterEdit(FilterEdit source) : base(source) {
			_defaultWidth = new Unit(300.0, UnitType.Pixel);
			_defaultHeight = new Unit(150.0, UnitType.Pixel);
			if (source.ToolbarVisible != _defaultToolbarVisible) {
				ToolbarVisible = source.ToolbarVisible;
			}
			if (source.DataSourceId != _defaultDataSourceId) {
				DataSourceId = source.DataSourceId;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Key under which BeforeCustomFilterEdit handlers are stored in the shared Events list.
		/// </summary>
		private static readonly object _beforeCustomFilterEdit = new object();
		public event BeforeCustomFilterEditEventHandler BeforeCustomFilterEdit {
			add { Events.AddHandler(_beforeCustomFilterEdit, value); }
			remove { Events.RemoveHandler(_beforeCustomFilterEdit, value); }
		}

		/// <summary>
		/// Raised by ShowRightExpressionCustomFilterEditWindow after the right expression is made
		/// custom but before the picker opens; a handler can set Cancel to stop the picker.
		/// </summary>
		internal void OnBeforeCustomFilterEdit(BeforeCustomFilterEditEventArgs e) {
			var handler = Events[_beforeCustomFilterEdit] as BeforeCustomFilterEditEventHandler;
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Key under which AfterCustomFilterEdit handlers are stored in the shared Events list.
		/// </summary>
		private static readonly object _afterCustomFilterEdit = new object();
		public event AfterCustomFilterEditEventHandler AfterCustomFilterEdit {
			add { Events.AddHandler(_afterCustomFilterEdit, value); }
			remove { Events.RemoveHandler(_afterCustomFilterEdit, value); }
		}

		/// <summary>
		/// Raised by HandleSchemaStructureExplorerEditComplete once the filter's right expression
		/// has been replaced.
		/// </summary>
		internal void OnAfterCustomFilterEdit(AfterCustomFilterEditEventArgs e) {
			var handler = Events[_afterCustomFilterEdit] as AfterCustomFilterEditEventHandler;
			if (handler != null) {
				handler(this, e);
			}
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// True once StructureExplorer.Register has run; stored in ViewState so a picker rebuilt on
		/// a later request is not registered again.
		/// </summary>
		private bool EditWindowRegistered {
			get {
				var value = ViewState["EditWindowRegistered"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["EditWindowRegistered"] = value;
			}
		}

		/// <summary>
		/// True once the column picker has been created; OnLoad reads it to rebuild the picker, and
		/// its AJAX handlers, on each later request.
		/// </summary>
		private bool EditWindowCreated {
			get {
				var value = ViewState["EditWindowCreated"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["EditWindowCreated"] = value;
			}
		}

		/// <summary>
		/// Same role as EditWindowCreated, for the schema structure picker.
		/// </summary>
		private bool SchemaStructureExplorerWindowCreated {
			get {
				var value = ViewState["SchemaStructureExplorerWindowCreated"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["SchemaStructureExplorerWindowCreated"] = value;
			}
		}

		/// <summary>
		/// Same role as EditWindowRegistered, for the schema structure picker.
		/// </summary>
		private bool SchemaStructureExplorerWindowRegistered {
			get {
				var value = ViewState["SchemaStructureExplorerWindowRegistered"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["SchemaStructureExplorerWindowRegistered"] = value;
			}
		}

		/// <summary>
		/// Group that receives a new filter; set to Guid.Empty when an existing filter is being
		/// edited.
		/// </summary>
		private Guid EditFilterParentGroupUId {
			get {
				var value = ViewState["EditFilterParentGroupUId"];
				return value != null ? (Guid)value : Guid.Empty;
			}
			set {
				ViewState["EditFilterParentGroupUId"] = value;
			}
		}

		/// <summary>
		/// Filter being edited; Guid.Empty means the next picker result creates a new filter.
		/// </summary>
		private Guid EditFilterUId {
			get {
				var value = ViewState["EditFilterUId"];
				return value != null ? (Guid)value : Guid.Empty;
			}
			set {
				ViewState["EditFilterUId"] = value;
			}
		}

		/// <summary>
		/// True when the picker chooses a right-hand value rather than the filter's column;
		/// HandleEditComplete and the included-type rules branch on it.
		/// </summary>
		private bool CalledForRightExpression {
			get {
				var value = ViewState["CalledForRightExpression"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["CalledForRightExpression"] = value;
			}
		}

		/// <summary>
		/// Aggregated mode: the left expression becomes an aggregation and the picker shows reverse
		/// references.
		/// </summary>
		private bool EditFilterIsAggregated {
			get {
				var value = ViewState["EditFilterIsAggregated"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["EditFilterIsAggregated"] = value;
			}
		}

		/// <summary>
		/// Root schema for columns of a subfilter. ShowSubFilterColumnEditWindow fills it once per
		/// session, and ShowEditWindow resets it to Guid.Empty.
		/// </summary>
		private Guid SubFilterRootSchemaUId {
			get {
				var value = ViewState["SubFilterRootSchemaUId"];
				return value != null ? (Guid)value : Guid.Empty;
			}
			set {
				ViewState["SubFilterRootSchemaUId"] = value;
			}
		}

		/// <summary>
		/// Process schema the custom-expression picker is rooted at; set by SetProcessSchema.
		/// </summary>
		private Guid SchemaUId {
			get {
				var value = ViewState["SchemaUId"];
				return value != null ? (Guid)value : _defaultSchemaUId;
			}
			set {
				ViewState["SchemaUId"] = value;
			}
		}

		private string SchemaManagerName {
			get {
				var value = ViewState["SchemaManagerName"];
				return value != null ? (string)value : _defaultSchemaManagerName;
			}
			set {
				ViewState["SchemaManagerName"] = value;
			}
		}

		/// <summary>
		/// Defaults to true; CreateSchemaStructureExplorerWindow sets it false when the schema
		/// picker is created before the column picker, so OnLoad rebuilds both in the order they
		/// were first created.
		/// </summary>
		private bool IsEditWindowCreatedFirst {
			get {
				var value = ViewState["IsEditWindowCreatedFirst"];
				return value == null || (bool)value;
			}
			set {
				ViewState["IsEditWindowCreatedFirst"] = value;
			}
		}
		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "filteredit";
			}
		}

		/// <summary>
		/// Missing ViewState entry reads as true.
		/// </summary>
		[Category("Config Options"), DefaultValue(true)]
		public virtual bool ToolbarVisible {
			get {
				var value = ViewState["ToolbarVisible"];
				return value == null || (bool)value;
			}
			set {
				ViewState["ToolbarVisible"] = value;
			}
		}

		/// <summary>
		/// Признак разрешения агрегации в условиях.
		/// </summary>
		[Category("Config Options"), DefaultValue(true), IDReferenceProperty(typeof(EntityDataSource))]
		public bool AggregationEnable {
			// Missing ViewState entry reads as true.
			get {
				var value = ViewState["AggregationEnable"];
				return value == null || (bool)value;
			}
			set {
				ViewState["AggregationEnable"] = value;
			}
		}

		[Category("Config Options"), DefaultValue(""), IDReferenceProperty(typeof(EntityDataSource))]
		public virtual string DataSourceId {
			// Falls back to _defaultDataSourceId when nothing is stored.
			get {
				var value = ViewState["DataSourceId"];
				return value != null ? (string)value : _defaultDataSourceId;
			}
			set {
				// Compares with the raw stored entry, so the first assignment of an empty string
				// still stores it and triggers the lookup; an unchanged value skips the lookup.
				if ((ViewState["DataSourceId"] as string) != value) {
					ViewState["DataSourceId"] = value;
					InitializeDataSource();
				}
			}
		}

		/// <summary>
		/// Lazy: the first read looks the source up. Before the page is set the lookup is deferred
		/// and the result is null.
		/// </summary>
		public DataSource DataSource {
			get {
				if (!_isDataSourceInitialized) {
					InitializeDataSource();
				}
				return _dataSource;
			}
			protected set {
				_dataSource = value;
				_isDataSourceInitialized = true;
			}
		}

		/// <summary>
		/// Passed to the StructureExplorer constructor when the column picker is built.
		/// </summary>
		public bool IsColumnsExplorerRootMode {
			get {
				var value = ViewState["IsColumnsExplorerRootMode"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["IsColumnsExplorerRootMode"] = value;
			}
		}

		/// <summary>
		/// Passed to the SchemaStructureExplorer constructor when the schema picker is built.
		/// </summary>
		public bool IsRightExpressionSchemaStructureExplorerRootMode {
			get {
				var value = ViewState["IsRightExpressionSchemaStructureExplorerRootMode"];
				return value != null ? (bool)value : false;
			}
			set {
				ViewState["IsRightExpressionSchemaStructureExplorerRootMode"] = value;
			}
		}

		public virtual StructureExplorer StructureExplorer { get; set; }

		public virtual SchemaStructureExplorer SchemaStructureExplorer { get; set; }

		/// <summary>
		/// Событие, возникающее при ответе сервера на AJAX-запрос.
		/// </summary>
		[Category("Events"), NotifyParentProperty(true), Themeable(false), ViewStateMember,
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public FilterEditAjaxEvents AjaxEvents {
			get {
				// Created on first access; if view state tracking has already started, the new
				// object starts tracking too, so its later changes are persisted.
				if (_ajaxEvents == null) {
					_ajaxEvents = new FilterEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		/// <summary>
		/// Example: after SetProcessSchema(null) both values equal their defaults and the result is
		/// false; a non-empty schema UId and manager name make it true.
		/// </summary>
		public bool CustomFilterEnable {
			get {
				var result = !SchemaUId.Equals(_defaultSchemaUId) &&
							 !SchemaManagerName.Equals(_defaultSchemaManagerName);
				return result;
			}
		}

		[DefaultValue(null),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual FilterEditToolsCollection Tools {
			get {
				// Created on first access with a fresh UId, and its ID is "c" plus the UId as 32
				// hex digits. The item handlers keep Controls and LazyItems in step with the
				// collection.
				if (_tools == null) {
					_tools = new FilterEditToolsCollection { UId = Guid.NewGuid() };
					_tools.ID = "c" + _tools.UId.ToString("N");
					_tools.AfterItemAdd += AfterToolItemAdd;
					_tools.AfterItemInsert += AfterToolItemInsert;
					_tools.AfterItemRemove += AfterToolItemRemove;
				}
				return _tools;
			}
		}

		private FilterEditToolsCollection _tools;

		/// <summary>
		/// Наименование единицы навигации.
		/// </summary>
		public string FilterEditGroupName {
			// Defaults to "FilterEdit"; CheckFilterEditGroup and SetDataSource look the group up
			// by this name.
			get {
				var value = ViewState["FilterEditGroupName"];
				return value != null ? (string)value : DefaultFilterEditGroupName;
			}
			set {
				ViewState["FilterEditGroupName"] = value;
			}
		}

		/// <summary>
		/// Признак автоматического создания единицы навигации.
		/// </summary>
		public bool AutoInitializeFilterEditGroup {
			// Missing ViewState entry reads as true, so the group is created unless this is turned
			// off.
			get {
				var value = ViewState["AutoInitializeFilterEditGroup"];
				return value == null || (bool)value;
			}
			set {
				ViewState["AutoInitializeFilterEditGroup"] = value;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Checks every dot-separated segment except the last for the form [Table:Column] or
		/// [Table:Column:Primary]. Example: "Contact.[Activity:Contact].Owner" gives true, and
		/// "Account.Name" gives false. The pattern is anchored only at the end, so a segment such
		/// as "x[A:B]" also matches.
		/// </summary>
		private bool IsPathContainOppositeReference(string metaPath) {
			string[] path = metaPath.Split('.');
			int count = path.Length - 1;
			string pattern = @"\[(?<TableName>[\w\-]+):(?<ColumnName>[\w\-]+):?(?<PrimaryColumnName>[\w\-]*)\]$";
			var reg = new Regex(pattern);
			for (int i = 0; i < count; i++) {
				string item = path[i];
				Match match = reg.Match(item);
				if (match.Success) {
					return true;
				}
			}
			return false;
		}

		private void UpdateIncludedDataTypesToStructureExplorer(StructureExplorer explorer) {
			// Cleared first so a restriction from an earlier edit does not carry over when a new
			// filter or a left-hand column is chosen.
			explorer.IncludedDataValueTypes.Clear();
			DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
			if (filter == null) {
				return;
			}
			if (!CalledForRightExpression) {
				return;
			}
			// For a right-hand value only the left expression's type is offered; for Lookup it is
			// also tied to the referenced schema.
			if (filter.LeftExpression.DataValueType.Name == "Lookup") {
				explorer.IncludedDataValueTypes.Add(filter.LeftExpression.DataValueType.UId,
					filter.LeftExpression.ReferenceSchemaUId);
			} else {
				explorer.IncludedDataValueTypes.Add(filter.LeftExpression.DataValueType.UId, Guid.Empty);
			}
		}

		private void UpdateIncludedDataTypesToSchemaStructureExplorer(StructureExplorer explorer) {
			// Applies the same restriction as the column picker, then also allows Guid values when
			// the left side is a Lookup.
			UpdateIncludedDataTypesToStructureExplorer(explorer);
			DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
			if (filter == null) {
				return;
			}
			if (CalledForRightExpression) {
				if (filter.LeftExpression.DataValueType.Name == "Lookup") {
					explorer.IncludedDataValueTypes.Add(UserConnection.DataValueTypeManager.GetItemByName("Guid").UId,
					Guid.Empty);
				}
			}
		}

		/// <summary>
		/// Starts from the group itself, or from the filter's group, and climbs until a group owned
		/// by a filter is found. The result is that owning filter, or null for filters in top-level
		/// groups.
		/// </summary>
		private DataSourceFilter GetParentItem(IDataSourceFilterItem filter) {
			if (filter == null) {
				return null;
			}
			var rootFilter = filter as DataSourceFilterCollection;
			if (rootFilter == null) {
				rootFilter = filter.ParentGroup;
			}
			if (rootFilter == null) {
				return null;
			}
			while (rootFilter.ParentItem == null && rootFilter.ParentGroup != null) {
				rootFilter = rootFilter.ParentGroup;
			}
			return rootFilter.ParentItem;
		}

		private bool IsSubFilter(IDataSourceFilterItem filter) {
			return GetParentItem(filter) != null;
		}

		private void InitializeDataSource() {
			// Without a page the flag stays false, so HandlePagePreload or the DataSource getter
			// can retry later.
			if (Page == null) {
				_isDataSourceInitialized = false;
				return;
			}
			// Searches by client id, not server id.
			_dataSource = Norlelia.UI.WebControls.Page.FindControlByClientId(Page, DataSourceId, false) as DataSource;
			// Set before CheckFilterEditGroup, which reads the DataSource property; otherwise that
			// getter would run this method again.
			_isDataSourceInitialized = true;
			CheckFilterEditGroup();
		}

		/// <summary>
		/// Проверяет наличие единицы навигации с заранее определенным именем.
		/// </summary>
		private void CheckFilterEditGroup() {
			// With auto-initialization a missing group is created and appended to the current
			// structure's filters; otherwise the control is disabled while the group is absent.
			if (DataSource == null) {
				return;
			}
			var filterEditGroup = DataSource.FindFiltersGroupByName(FilterEditGroupName);
			if (AutoInitializeFilterEditGroup) {
				if (filterEditGroup == null) {
					filterEditGroup = DataSource.CreateFiltersGroup(FilterEditGroupName);
					DataSource.CurrentStructure.Filters.Add(filterEditGroup);
				}
			} else {
				SetEnabled((filterEditGroup != null));
			}
		}

		private void HandlePagePreload(object sender, EventArgs args) {
			// Retries a lookup that could not run before the page existed.
			if (!_isDataSourceInitialized) {
				InitializeDataSource();
			}
		}

		private DataSourceFilter CreateDataSourceFilter(EntitySchema rootSchema, string metaPath) {
			// Converts the picker's meta path into a column path of the given schema and builds an
			// Equal filter with an empty parameter array.
			string schemaColumnPath = rootSchema.GetSchemaColumnPathByMetaPath(metaPath);
			var dummyObjectsToCallContainsNullorEmpty = new string[0];
			DataSourceStructure structure = DataSource.CurrentStructure;
			DataSourceFilter newFilter = structure.CreateFilterWithParameters(rootSchema,
				FilterComparisonType.Equal, schemaColumnPath, false, dummyObjectsToCallContainsNullorEmpty);
			return newFilter;
		}

		private AggregationTypeStrict GetAggregationTypeStrict(JObject column) {
			string aggregationTypeString = column.Value<string>("aggregationType");
			// Enum.Parse is case-sensitive and throws for unknown names; a missing or empty value
			// gives None.
			if (!(aggregationTypeString).IsNullOrEmpty()) {
				return (AggregationTypeStrict)Enum.Parse(typeof(AggregationTypeStrict), aggregationTypeString);
			}
			return AggregationTypeStrict.None;
		}

		private FilterComparisonType GetFilterComparisonType(JObject column) {
			string filterComparisonType = column.Value<string>("comparisonType");
			// A missing value gives Between; HandleEditComplete treats only Exists and NotExists
			// specially.
			if (!filterComparisonType.IsNullOrEmpty()) {
				return (FilterComparisonType)Enum.Parse(typeof(FilterComparisonType), filterComparisonType);
			}
			return FilterComparisonType.Between;
		}

		#endregion

		#region Methods: Protected

		protected override void CloneChildControls(PageControl source) {
			var filterEdit = (FilterEdit)source;
			// Each clone goes through Tools.Add, so AfterToolItemAdd also puts it into Controls
			// and LazyItems.
			foreach (LayoutControl tool in filterEdit.Tools) {
				Tools.Add((LayoutControl)tool.Clone());
			}
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// Deferred lookup: InitializeDataSource runs at PreLoad if it has not run already.
			Page.PreLoad += HandlePagePreload;
			AjaxEvents.EditFilter.Event += ShowEditWindow;
			// The raw extra parameters are the keys ShowEditWindow reads from e.ExtraParameters.
			AjaxEvents.EditFilter.ExtraParameters.Add(new Parameter("parentGroupUId", "parentGroupUId",
					ParameterMode.Raw));
			AjaxEvents.EditFilter.ExtraParameters.Add(new Parameter("filterUId", "filterUId",
					ParameterMode.Raw));
			AjaxEvents.EditFilter.ExtraParameters.Add(new Parameter("isAggregated", "isAggregated",
					ParameterMode.Raw));

			// The right-hand column and custom-expression requests carry only the filter UId.
			AjaxEvents.EditRightExpressionColumn.Event += ShowRightExpressionColumnEditWindow;
			AjaxEvents.EditRightExpressionColumn.ExtraParameters.Add(new Parameter("filterUId", "filterUId",
					ParameterMode.Raw));

			AjaxEvents.EditRightExpressionCustomFilter.Event += ShowRightExpressionCustomFilterEditWindow;
			AjaxEvents.EditRightExpressionCustomFilter.ExtraParameters.Add(new Parameter("filterUId", "filterUId",
				ParameterMode.Raw));
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ToolbarVisiblePropertyName:
					ToolbarVisible = reader.GetBoolValue();
					break;
				case AggregationEnablePropertyName:
					AggregationEnable = reader.GetBoolValue();
					break;
				case DataSourceIdPropertyName:
					DataSourceId = reader.GetStringValue();
					break;
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// Reads the nested entries in order until an empty name ends them. Only the
				// values, as Guids, are kept; keys written by WriteMetaData are not checked.
				case ToolsPropertyName:
					var currentName = string.Empty;
					_toolsUIds = new Collection<Guid>();
					for (currentName = reader.ReadInto();
						!string.IsNullOrEmpty(currentName);
						currentName = reader.Read()) {
						Guid childItemUId = reader.GetGuidValue();
						_toolsUIds.Add(childItemUId);
					}
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Without stored UIds the existing Tools are left as they are.
			if (_toolsUIds == null || _toolsUIds.Count == 0) {
				return;
			}
			Tools.Clear();
			foreach (Guid childItemUId in _toolsUIds) {
				// UIds that resolve to nothing or to a non-LayoutControl are skipped.
				var childItem = FindPageControlByUId(childItemUId) as LayoutControl;
				if (childItem != null) {
					Tools.Add(childItem);
				}
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Rebuilds the pickers created on earlier requests so their edit-complete events are
			// wired again, in the order they were first created.
			if (IsEditWindowCreatedFirst) {
				if (EditWindowCreated) {
					CreateEditWindowControl();
				}
				if (SchemaStructureExplorerWindowCreated) {
					CreateSchemaStructureExplorerWindow();
				}
			} else {
				if (SchemaStructureExplorerWindowCreated) {
					CreateSchemaStructureExplorerWindow();
				}
				if (EditWindowCreated) {
					CreateEditWindowControl();
				}
			}
		}

		/// <summary>
		/// Вызывается после добавления дочернего элемента панели инструментов.
		/// </summary>
		/// <param name="item">Дочерний элемент панели инструментов.</param>
		protected virtual void AfterToolItemAdd(LayoutControl item) {
			// Guards keep repeated adds from putting the item in Controls or LazyItems twice.
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Вызывается после вставки дочернего элемента панели инструментов.
		/// </summary>
		/// <param name="position">Позиция дочернего элемента панели инструментов.</param>
		/// <param name="item">Дочерний элемент панели инструментов.</param>
		protected virtual void AfterToolItemInsert(int position, LayoutControl item) {
			// Uses the same position in both lists, so Controls and LazyItems are expected to line
			// up.
			if (!Controls.Contains(item)) {
				Controls.AddAt(position, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(position, item);
			}
		}

		/// <summary>
		/// Вызывается после удаления дочернего элемента панели инструментов.
		/// </summary>
		/// <param name="item">Дочерний элемент панели инструментов.</param>
		protected virtual void AfterToolItemRemove(LayoutControl item) {
			// Counterpart of AfterToolItemAdd for LazyItems.
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		protected void CreateEditWindowControl() {
			// Binary, file, image and color columns are never offered for filtering.
			string[] excludeDataValueTypes = new string[] { "Binary", "File", "Image", "Color" };
			bool isColumnsExplorerRootMode = IsColumnsExplorerRootMode;
			// A new explorer is built on every call, including rebuilds from OnLoad. Reverse
			// references are shown only in aggregated mode.
			StructureExplorer = new StructureExplorer(this, "filterColumns", false, isColumnsExplorerRootMode, string.Empty, true, false) {
				ExcludeDataValueTypes = excludeDataValueTypes,
				IsShowOppositeReference = EditFilterIsAggregated
			};
			UpdateIncludedDataTypesToStructureExplorer(StructureExplorer);
			StructureExplorer.BeforeStructureItemsLoad += HandleBeforeStructureItemsLoad;
			ComponentAjaxEvent editCompleteEvent = StructureExplorer.AjaxEvents.EditComplete;
			editCompleteEvent.Event += HandleEditComplete;
			// The client sends the picked item as "itemsInfo", and HandleEditComplete reads it as
			// "column".
			editCompleteEvent.ExtraParameters.Add(new Parameter("column", "itemsInfo", ParameterMode.Raw));
			EditWindowCreated = true;
			// Registered only on the first creation.
			if (!EditWindowRegistered) {
				StructureExplorer.Register();
				EditWindowRegistered = true;
			}
		}

		protected void CreateSchemaStructureExplorerWindow() {
			// Records that this picker came first, so OnLoad rebuilds it before the column picker.
			if (!EditWindowCreated) {
				IsEditWindowCreatedFirst = false;
			}
			SchemaStructureExplorer = new SchemaStructureExplorer(this, "customFilterColumns", false,
				IsRightExpressionSchemaStructureExplorerRootMode) {
				IsShowOppositeReference = EditFilterIsAggregated
			};
			UpdateIncludedDataTypesToSchemaStructureExplorer(SchemaStructureExplorer);
			// The manager name scopes the picker to the schema kind set by SetProcessSchema.
			SchemaStructureExplorer.ManagerName = SchemaManagerName;
			ComponentAjaxEvent editCompleteEvent = SchemaStructureExplorer.AjaxEvents.EditComplete;
			editCompleteEvent.Event += HandleSchemaStructureExplorerEditComplete;
			editCompleteEvent.ExtraParameters.Add(new Parameter("column", "itemsInfo", ParameterMode.Raw));
			SchemaStructureExplorerWindowCreated = true;
			if (!SchemaStructureExplorerWindowRegistered) {
				SchemaStructureExplorer.Register();
				SchemaStructureExplorerWindowRegistered = true;
			}
		}

		protected void HandleBeforeStructureItemsLoad(StructureExplorerEventArgs e) {
			// In aggregated mode, loading items outside a reverse relation is cancelled unless the
			// selected path already crosses a reverse reference, so aggregation columns are
			// reached only through reverse links.
			if (EditFilterIsAggregated && !e.IsPartOfBackRelation) {
				if ((string.IsNullOrEmpty(e.StructureTreeSelectedItemMetaPath) || !IsPathContainOppositeReference(e.StructureTreeSelectedItemMetaPath))) {
					e.Cancel = true;
				}
			}
		}

		protected void HandleEditComplete(object sender, AjaxEventArgs e) {
			// Dispatch order: Exists and NotExists first, then a right-hand value, then a new left
			// column for the edited filter, and otherwise a new filter in the stored parent group.
			JObject column = (JObject)Json.Deserialize(e.ExtraParameters["column"]);
			string metaPath = column.Value<string>("metaPath");
			string caption = column.Value<string>("caption");
			FilterComparisonType filterComparisonType = GetFilterComparisonType(column);
			if (filterComparisonType == FilterComparisonType.Exists ||
				filterComparisonType == FilterComparisonType.NotExists) {
				SetFilterExists(metaPath, caption);
				return;
			}
			if (CalledForRightExpression) {
				SetFilterRightExpressionColumn(metaPath, caption);
				return;
			}

			AggregationTypeStrict aggregationType = GetAggregationTypeStrict(column);
			bool editFilterExists = GuidUtilities.IsNotEmpty(EditFilterUId);
			if (editFilterExists) {
				SetFilterColumnPath(metaPath, caption, aggregationType);
			} else {
				DataSourceFilter item;
				DataSourceFilterCollection filters = DataSource.FindFiltersGroupByUId(EditFilterParentGroupUId);
				// A subfilter's columns belong to the root schema that
				// ShowSubFilterColumnEditWindow stored, not to the data source schema.
				if (IsSubFilter(filters)) {
					EntitySchemaManager schemaManager = UserConnection.EntitySchemaManager;
					EntitySchema schema = schemaManager.GetInstanceByUId(SubFilterRootSchemaUId);
					item = CreateDataSourceFilter(schema, metaPath);
					item.LeftExpression.Caption = caption;
				} else {
					item = CreateDataSourceFilter(metaPath, caption, aggregationType);
				}
				filters.Add(item);
			}
		}

		protected void HandleSchemaStructureExplorerEditComplete(object sender, AjaxEventArgs e) {
			// The right expression becomes a custom expression with two parameters: first the
			// caption and the picked meta path, which ShowRightExpressionCustomFilterEditWindow
			// reads back from Parameters[0].Value to preselect, then the meta path converted by
			// the process schema generator for the schema in SchemaUId.
			string columnJson = e.ExtraParameters["column"];
			var columnItemInfo = Json.Deserialize(columnJson) as JObject;
			string metaPath = columnItemInfo["metaPath"].Value<string>();
			string caption = columnItemInfo["caption"].Value<string>();
			DataSourceFilter filter =
				DataSource.CurrentStructure.Filters.FindByUId(EditFilterUId) as DataSourceFilter;
			DataSourceFilterExpression rightExpression = new DataSourceFilterExpression(DataSourceFilterExpressionType.Custom);
			rightExpression.Parameters.Add(new DataSourceFilterExpressionParameterValue(caption, metaPath));
			ProcessSchemaManager processSchemaManager = UserConnection.ProcessSchemaManager;
			var schemaGenerator = (ProcessSchemaGenerator)processSchemaManager.GetGenerator(UserConnection);
			var schema = processSchemaManager.GetDesignInstance(UserConnection, SchemaUId);
			metaPath = schemaGenerator.GetMetaPath(schema , metaPath);
			rightExpression.Parameters.Add(new DataSourceFilterExpressionParameterValue(string.Empty, metaPath));
			filter.RightExpression = rightExpression;
			var args = new AfterCustomFilterEditEventArgs(filter);
			OnAfterCustomFilterEdit(args);
		}

		protected void SetFilterExists(string metaPath, string caption = "") {
			// Both branches use the data source root schema for the column path.
			bool editFilterNotExists = GuidUtilities.IsEmpty(EditFilterUId);
			string schemaColumnPath = DataSource.Schema.GetSchemaColumnPathByMetaPath(metaPath);
			// New filter: an exists filter with an empty left expression and new subfilters, added
			// to the stored parent group.
			if (editFilterNotExists) {
				DataSourceFilterCollection parentFilterGroup = DataSource.FindFiltersGroupByUId(EditFilterParentGroupUId);
				DataSourceFilter filter = DataSource.CurrentStructure.CreateExistsFilter(DataSource.Schema, schemaColumnPath);
				filter.LeftExpression = new DataSourceFilterExpression(DataSourceFilterExpressionType.None);
				filter.RightExpression.Caption = caption;
				filter.InitializeSubFilters();
				parentFilterGroup.Add(filter);
			} else {
				// Existing filter: converted in place, with its subfilters dropped and the change
				// reported to its group.
				DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
				filter.LeftExpression = new DataSourceFilterExpression(DataSourceFilterExpressionType.None);
				filter.ComparisonType = FilterComparisonType.Exists;
				filter.RightExpression = DataSource.CurrentStructure.CreateDataSourceFilterExistsExpression(schemaColumnPath);
				filter.RightExpression.Caption = caption;
				filter.RemoveSubFilters();
				filter.ParentGroup.AddFilterItemToUpdatedFilterItemList(filter);
			}
		}

		protected void SetFilterRightExpressionColumn(string metaPath, string caption = "") {
			// Uses the filter's own root schema, so subfilter paths resolve against their schema.
			// Example: caption "Owner" is shown as "[Owner]".
			DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
			string schemaColumnPath = filter.RootSchema.GetSchemaColumnPathByMetaPath(metaPath);
			filter.RightExpression = new DataSourceFilterExpression(DataSourceFilterExpressionType.SchemaColumn) {
				TargetColumnPath = schemaColumnPath,
				Caption = "[" + caption + "]"
			};
			filter.ParentGroup.AddFilterItemToUpdatedFilterItemList(filter);
		}

		protected void SetFilterColumnPath(string metaPath, string caption, AggregationTypeStrict aggregationType) {
			// A new left column makes the old condition meaningless, so comparison, right
			// expression, data type and subfilters are reset and the change is reported to the
			// group.
			DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
			filter.LeftExpression.TargetColumnPath = filter.RootSchema.GetSchemaColumnPathByMetaPath(metaPath);
			filter.LeftExpression.Caption = caption;
			if (EditFilterIsAggregated) {
				filter.LeftExpression.Type = DataSourceFilterExpressionType.Aggregation;
				filter.LeftExpression.AggregationType = aggregationType;
			}
			filter.RemoveSubFilters();
			filter.LeftExpression.DataValueType = null;
			filter.TrimDateTimeParameterToDate = true;
			filter.ComparisonType = FilterComparisonType.Equal;
			filter.RightExpression = null;
			filter.ParentGroup.AddFilterItemToUpdatedFilterItemList(filter);
		}

		protected DataSourceFilter CreateDataSourceFilter(string metaPath, string caption, AggregationTypeStrict aggregationType) {
			var rootSchema = DataSource.Schema;
			DataSourceFilter newFilter = CreateDataSourceFilter(rootSchema, metaPath);
			// Aggregated filters also need subfilters when the path crosses a reverse reference,
			// such as "[Activity:Contact]".
			if (EditFilterIsAggregated) {
				newFilter.LeftExpression.Type = DataSourceFilterExpressionType.Aggregation;
				newFilter.LeftExpression.AggregationType = aggregationType;
				newFilter.LeftExpression.Caption = caption;
				if (IsPathContainOppositeReference(metaPath)) {
					newFilter.InitializeSubFilters();
				}
				return newFilter;
			}
			var schemaColumn = rootSchema.GetSchemaColumnByMetaPath(metaPath);
			DataValueType dataValueType = schemaColumn.DataValueType;
			Guid dataValueTypeUId = dataValueType.UId;
			// Trims to a date for Date columns and for DateTime columns of Utc kind, and not for
			// Time or other types. Example: a Utc DateTime column gives true, and a Time column
			// gives false.
			newFilter.TrimDateTimeParameterToDate = dataValueTypeUId != DataValueType.TimeDataValueTypeUId &&
					(dataValueTypeUId == DataValueType.DateDataValueTypeUId ||
					(dataValueTypeUId == DataValueType.DateTimeDataValueTypeUId &&
					((DateTimeDataValueType)dataValueType).Kind == DateTimeValueKind.Utc));
			return newFilter;
		}

		/// <summary>
		/// Вызывается после добавления дочернего элемента.
		/// </summary>
		/// <param name="item">Дочерний элемент.</param>
		protected virtual void AfterItemAdd(ToolButtonBase item) {
			// Guards keep repeated adds from putting the item in Controls or LazyItems twice.
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Вызывается после вставки дочернего элемента.
		/// </summary>
		/// <param name="index">Позиция дочернего элемента.</param>
		/// <param name="item">Дочерний элемент.</param>
		protected virtual void AfterItemInsert(int index, ToolButtonBase item) {
			// Uses one index for both lists, as AfterToolItemInsert does.
			if (!Controls.Contains(item)) {
				Controls.AddAt(index, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(index, item);
			}
		}

		/// <summary>
		/// Вызывается после удаления дочернего элемента.
		/// </summary>
		/// <param name="item">Дочерний элемент.</param>
		protected virtual void AfterItemRemove(ToolButtonBase item) {
			// Counterpart of AfterItemAdd for LazyItems.
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		#endregion

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// dataSource is written through the client-id converter. customFilterEnable is
			// computed on each write from the stored schema values.
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("toolbarVisible", ToolbarVisible, _defaultToolbarVisible);
			writer.WriteValue("dataSource", new ToClientIdJsonConverter{ IsCustom = true }, DataSourceId, _defaultDataSourceId,
				ConfigOwner);
			writer.WriteValue("customFilterEnable", CustomFilterEnable, false);
			writer.WriteValue("aggregationEnable", AggregationEnable, _defaultAggregationEnable);
			writer.WriteValue("toolsConfig", new ItemCollectionJsonConverter(), Tools);
		}

		public override object Clone() {
			// Goes through the copy constructor, which copies only non-default settings.
			return new FilterEdit(this);
		}

		/// <summary>
		/// Записывает MetaData в <paramref name="writer"/>.
		/// </summary>
		/// <param name="writer">Где нужно записывать MetaData.</param>
		public override void WriteMetaData(DataWriter writer) {
			// Tool UIds are written as a nested object keyed by ToolUIdPropertyName plus a running
			// number from 1; ApplyMetaDataValue reads them back in that order.
			base.WriteMetaData(writer);
			writer.WriteValue(ToolbarVisiblePropertyName, ToolbarVisible, _defaultToolbarVisible);
			writer.WriteValue(AggregationEnablePropertyName, AggregationEnable, _defaultAggregationEnable);
			writer.WriteValue(DataSourceIdPropertyName, DataSourceId, _defaultDataSourceId);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			writer.WriteStartObject(ToolsPropertyName);
			int number = 1;
			foreach (LayoutControl childItem in Tools) {
				writer.WriteValue(ToolUIdPropertyName + number, childItem.UId.ToString(), string.Empty);
				number++;
			}
			writer.WriteFinishObject();
		}

		public override void AddItem(PageControl pageControl) {
			// Casts to LayoutControl, so other control types throw InvalidCastException; the Tools
			// handlers then update Controls and LazyItems.
			Tools.Add((LayoutControl)pageControl);
		}

		public override void InsertItem(int index, PageControl pageControl) {
			Tools.Insert(index, (LayoutControl)pageControl);
		}

		public override void RemoveItem(PageControl pageControl) {
			Tools.Remove((LayoutControl)pageControl);
		}

		/// <summary>
		/// Запускает окно редактирования колонки,
		/// с условием, что подзаписи не редактируются.
		/// </summary>
		/// <param name="filterUId">Уникальный идентификатор фильтра.</param>
		/// <param name="parentGroupUId">Уникальный идентификатор группы фильтра.</param>
		public void ShowSubFilterColumnEditWindow(Guid filterUId, Guid parentGroupUId) {
			// Finds the owning filter of the target group. On the first call of a session it
			// derives the subfilter root schema as the parent schema of the owner's column (right
			// side for exists filters, left side otherwise). Expects the group to belong to a
			// subfilter and the column picker to exist already, as ShowEditWindow ensures.
			CalledForRightExpression = false;
			var filter = GuidUtilities.IsEmpty(filterUId) ? null : DataSource.FindFilterByUId(filterUId);
			DataSourceFilterCollection filters = filter == null
				? DataSource.FindFiltersGroupByUId(parentGroupUId)
				: filter.ParentGroup;
			DataSourceFilter parent = GetParentItem(filters);
			string metaSchemaPath = "";
			if (GuidUtilities.IsEmpty(SubFilterRootSchemaUId)) {
				metaSchemaPath = parent.IsComparisonTypeExists
					? parent.RightExpression.TargetColumnPath
					: parent.LeftExpression.TargetColumnPath;
				SubFilterRootSchemaUId = DataSource.Schema.GetSchemaColumnByPath(
					metaSchemaPath).ParentMetaSchema.UId;

			}
			EditFilterIsAggregated = false;

			EntitySchemaManager entitySchemaManager = UserConnection.EntitySchemaManager;
			EntitySchema schema = entitySchemaManager.GetInstanceByUId(SubFilterRootSchemaUId);
			string metaPath = string.Empty;
			// An existing filter is preselected by converting its column path back to a meta path
			// in the subfilter schema.
			if (filter != null) {
				metaSchemaPath = filter.IsComparisonTypeExists
					? filter.RightExpression.TargetColumnPath
					: filter.LeftExpression.TargetColumnPath;
				metaPath = schema.GetSchemaColumnMetaPathByPath(metaSchemaPath);
			}
			StructureExplorer.IsShowOppositeReference = false;
			StructureExplorer.ShowEditWindow(schema.UId, metaPath);
		}

		public void ShowRightExpressionColumnEditWindow(object sender, AjaxEventArgs e) {
			// Set before the picker is created or updated, because the included-type rules read
			// this flag and EditFilterUId.
			CalledForRightExpression = true;
			EditFilterIsAggregated = false;
			string filterUIdClient = e.ExtraParameters["filterUId"];
			// Without a filter UId the request does nothing.
			if (!string.IsNullOrEmpty(filterUIdClient)) {
				EditFilterUId = new Guid(filterUIdClient);
				DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
				Guid rootSchemaUId = filter.RootSchema.UId;
				// Only an existing column-type right expression is preselected; otherwise the
				// picker opens with no selection.
				string path = (filter.RightExpression != null &&
							   filter.RightExpression.Type == DataSourceFilterExpressionType.SchemaColumn)
					? filter.RightExpression.TargetColumnPath
					: string.Empty;
				if (!EditWindowCreated) {
					CreateEditWindowControl();
				} else {
					UpdateIncludedDataTypesToStructureExplorer(StructureExplorer);
				}
				string metaPath = string.IsNullOrEmpty(path) ? string.Empty : filter.RootSchema.GetSchemaColumnMetaPathByPath(path);
				StructureExplorer.IsShowOppositeReference = false;
				StructureExplorer.ShowEditWindow(rootSchemaUId, metaPath);
			}
		}

		/// <summary>
		/// Запускает окно редактирования колонки.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		public void ShowEditWindow(object sender, AjaxEventArgs e) {
			// The session state is reset first, so settings from a previous edit do not leak into
			// this one.
			CalledForRightExpression = false;
			SubFilterRootSchemaUId = Guid.Empty;
			string isAggregatedClient = e.ExtraParameters["isAggregated"];
			string filterUIdClient = e.ExtraParameters["filterUId"];
			string parentGroupUIdClient = e.ExtraParameters["parentGroupUId"];
			EditFilterIsAggregated = false;
			// Only a value that parses as true enables aggregation; bool.Parse throws for text
			// other than true or false.
			if (!string.IsNullOrEmpty(isAggregatedClient) && bool.Parse(isAggregatedClient)) {
				EditFilterIsAggregated = bool.Parse(isAggregatedClient);
			}
			if (!EditWindowCreated) {
				CreateEditWindowControl();
			} else {
				UpdateIncludedDataTypesToStructureExplorer(StructureExplorer);
			}
			Guid rootSchemaUId = DataSource.Schema.UId;
			string filterMetaPath = null;
			if (!string.IsNullOrEmpty(filterUIdClient)) {
				EditFilterUId = new Guid(filterUIdClient);
				DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
				// Subfilters use their own root schema, so ShowSubFilterColumnEditWindow handles
				// them.
				if (IsSubFilter(filter)) {
					ShowSubFilterColumnEditWindow(EditFilterUId, Guid.Empty);
					return;
				}
				// Exists filters keep their column on the right side.
				string path = filter.IsComparisonTypeExists
					? filter.RightExpression.TargetColumnPath
					: filter.LeftExpression.TargetColumnPath;
				filterMetaPath = DataSource.Schema.GetSchemaColumnMetaPathByPath(path);
				EditFilterParentGroupUId = Guid.Empty;
				if (!CalledForRightExpression) {
					// An existing aggregation filter keeps aggregated mode even when the client
					// did not ask for it.
					EditFilterIsAggregated |=
						(filter.LeftExpression.Type == DataSourceFilterExpressionType.Aggregation);
				}
			} else {
				EditFilterUId = Guid.Empty;
				// With no filter UId a new filter is added to the given group.
				EditFilterParentGroupUId = string.IsNullOrEmpty(parentGroupUIdClient)
					? Guid.Empty
					: new Guid(parentGroupUIdClient);
				DataSourceFilterCollection filters = DataSource.FindFiltersGroupByUId(EditFilterParentGroupUId);
				if (IsSubFilter(filters)) {
					ShowSubFilterColumnEditWindow(Guid.Empty, EditFilterParentGroupUId);
					return;
				}
			}
			StructureExplorer.IsShowOppositeReference = EditFilterIsAggregated;
			StructureExplorer.ShowEditWindow(rootSchemaUId, filterMetaPath);
		}

		/// <summary>
		/// Устанавливает идентификатор связанного источника данных.
		/// </summary>
		/// <param name="dataSource">Свойство, задающее связанный источник данных.</param>
		public void SetDataSource(DataSource dataSource, bool preserveFilters = false) {
			// Passing the current source is a no-op.
			if (dataSource == null) {
				throw new ArgumentNullException("dataSource");
			}
			if (dataSource == DataSource) {
				return;
			}
			// With preserveFilters, the items of the named group are copied into the target's
			// group after clearing it, or the whole group is added to the target when it has none.
			if (preserveFilters && DataSource != null) {
				var filterEditGroup = DataSource.FindFiltersGroupByName(FilterEditGroupName);
				var targetDataSourceFilterEditGroup = dataSource.FindFiltersGroupByName(FilterEditGroupName);
				if (targetDataSourceFilterEditGroup != null) {
					targetDataSourceFilterEditGroup.Clear();
					foreach (IDataSourceFilterItem filter in filterEditGroup) {
						targetDataSourceFilterEditGroup.Add(filter);
					}
				} else {
					dataSource.CurrentStructure.Filters.Add(filterEditGroup);
				}
			}
			// The setter looks the source up again by client id; during an AJAX request the client
			// control is also switched.
			DataSourceId = dataSource.ClientID;
			if (Ext.IsAjaxRequest) {
				ScriptManager.AddScript("{0}.setDataSource({1});", ClientID, dataSource.ClientID);
			}
		}

		public void ShowRightExpressionCustomFilterEditWindow(object sender, AjaxEventArgs e) {
			// Set before the filter is loaded so the schema picker's included-type rules apply to
			// the right side.
			CalledForRightExpression = true;
			EditFilterIsAggregated = false;
			string filterUIdClient = e.ExtraParameters["filterUId"];
			if (!string.IsNullOrEmpty(filterUIdClient)) {
				EditFilterUId = new Guid(filterUIdClient);
				DataSourceFilter filter = DataSource.FindFilterByUId(EditFilterUId);
				DataSourceFilterExpression rightExpression = filter.RightExpression;
				string metaPath = string.Empty;
				if (rightExpression != null) {
					// A right expression of another type is replaced by an empty custom one, and
					// its previous value is lost even if a handler later cancels.
					if (rightExpression.Type != DataSourceFilterExpressionType.Custom) {
						rightExpression = filter.RightExpression = new DataSourceFilterExpression(DataSourceFilterExpressionType.Custom);
						rightExpression.Parameters.Add(new DataSourceFilterExpressionParameterValue());
					} else if (rightExpression.Parameters.Count > 0) {
						// An existing custom expression preselects the meta path stored in its
						// first parameter.
						metaPath = rightExpression.Parameters[0].Value.ToString();
					}
				} else {
					rightExpression = filter.RightExpression = new DataSourceFilterExpression(DataSourceFilterExpressionType.Custom);
					rightExpression.Parameters.Add(new DataSourceFilterExpressionParameterValue());
				}
				var args = new BeforeCustomFilterEditEventArgs(filter);
				OnBeforeCustomFilterEdit(args);
				if (args.Cancel) {
					return;
				}
				// The picker is created once, then reconfigured on each request with the current
				// manager, mode and included types.
				if (!SchemaStructureExplorerWindowCreated) {
					CreateSchemaStructureExplorerWindow();
				}
				string path = metaPath;
				SchemaStructureExplorer.ManagerName = SchemaManagerName;
				SchemaStructureExplorer.IsShowOppositeReference = false;
				UpdateIncludedDataTypesToSchemaStructureExplorer(SchemaStructureExplorer);
				SchemaStructureExplorer.ShowEditWindow(SchemaUId, path);
			}
		}

		/// <summary>
		/// Устанавливает идентификатор родительской схемы.
		/// </summary>
		/// <param name="processSchema">Схема процесса, задающая родительскую схему.</param>
		public void SetProcessSchema(ProcessSchema processSchema) {
			// A process schema that belongs to an owner schema is represented by the owner's
			// manager and UId. Null restores the defaults, which turns CustomFilterEnable off.
			if (processSchema != null) {
				SchemaManagerName = processSchema.OwnerSchema == null
					? ((MetaSchema)processSchema).Manager.Name
					: ((MetaSchema)processSchema.OwnerSchema).Manager.Name;
				SchemaUId = processSchema.OwnerSchema == null
					? processSchema.UId
					: ((MetaItem) processSchema.OwnerSchema).UId;
			} else {
				SchemaManagerName = _defaultSchemaManagerName;
				SchemaUId = _defaultSchemaUId;
			}
		}
	}
}

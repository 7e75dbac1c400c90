namespace Norlelia.UI.WebControls.Controls
{
	#region Usings

	using System;
	using System.CodeDom;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Reflection;
	using System.Resources;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Profiles;
	using Norlelia.Core.Store;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Attributes

	// Designer metadata for the control; each MetaPropertyName refers to one of the private key
	// constants below, which ApplyMetaDataValue and WriteMetaData use as well, so the attribute
	// and those methods must name the same keys.
	[
		DesignModeClass(UsageType = DesignModeUsageType.NonVisual),
		DesignModeProperty(Name = "DefStructure", MetaPropertyName = DefStructurePropertyName, Position = 1,
			InnerProperty = true, UsageType = DesignModeUsageType.Control),
		DesignModeProperty(Name = "StructureName", Group = "Appearance", MetaPropertyName = StructureNamePropertyName,
			UsageType = DesignModeUsageType.Control),
		DesignModeProperty(Name = "EnableServerActiveRow", UsageType = DesignModeUsageType.Configuration,
			Group = "Behaviour", MetaPropertyName = EnableServerActiveRowPropertyName),
		PageDesigner(typeof(PageSchemaBlankControlDesigner)), ParseChildren(true)
	]

	#endregion

	/// <summary>
	/// Источник данных.
	/// </summary>
	public abstract class DataSource : Observable, IPostBackDataHandler
	{

		#region Constants: Private

		/// <summary>
		/// Meta data key for the nested DefStructure object; ApplyMetaDataValue reads it between
		/// ReadInto and ReadOut, and WriteMetaData writes it between WriteStartObject and
		/// WriteFinishObject.
		/// </summary>
		private const string DefStructurePropertyName = "CN1";

		/// <summary>
		/// Meta data key for StructureName, read by ApplyMetaDataValue and written by
		/// WriteMetaData.
		/// </summary>
		private const string StructureNamePropertyName = "CN2";

		/// <summary>
		/// Meta data key for EnableServerActiveRow, read and written the same way as the structure
		/// name.
		/// </summary>
		private const string EnableServerActiveRowPropertyName = "CN6";

		/// <summary>
		/// Key in the profile item's Values whose string value is a JSON array of column entries;
		/// InitializeProfile passes it to ApplyColumnsProfileData.
		/// </summary>
		private const string StructureProfilePropertyName = "structure";

		/// <summary>
		/// Key in the profile item's Values holding the JSON array for quick view columns, applied
		/// by ApplyQuickViewColumnsProfileData.
		/// </summary>
		private const string StructureQuickViewColumnsProfilePropertyName = "quickviewcolumns";
		
		/// <summary>
		/// Имя свойства структур источника данных.
		/// </summary>
		protected const string StructuresPropertyName = "CN3";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Set by InitializeLocalizableValues and used later by
		/// InitializeDefStructureLocalizableValue when it builds resource names for the default
		/// structure.
		/// </summary>
		private string _resourceManagerName;
		/// <summary>
		/// Resource group with the control Name appended, as built in InitializeLocalizableValues.
		/// </summary>
		private string _resourceGroupName;

		/// <summary>
		/// Fallback for EnableServerActiveRow when ViewState holds no value; WriteInitialConfig and
		/// WriteMetaData also pass it to the writer as the default value.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultEnableServerActiveRow;
		/// <summary>
		/// Column name to validation message, created on first use by ValidationInfo; filled by
		/// column validation and AddValidationInfo, and emptied by Validate after the result is
		/// reported.
		/// </summary>
		private Dictionary<string, string> _validationInfo;

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Схема данных для извлечения структуры элементов.
		/// </summary>
		[CLSCompliant(false)]
		protected EntitySchema _schema;

	#endregion

		#region Fields: Events

		/// <summary>
		/// Each static object below is the key of one event in the control's Events list; an
		/// event's add and remove accessors and its On... method must use the same key.
		/// </summary>
		private static readonly object _prepareFilters = new object();

	private static readonly object _eventBeforeLoad = new object();

	private static readonly object _eventLoaded = new object();

	private static readonly object _eventLoadRowsResponseRegistered = new object();

	private static readonly object _eventRowUpdated = new object();

	private static readonly object _eventBeforeInsert = new object();

	private static readonly object _eventBeforeRemoveRow = new object();

	private static readonly object _eventRemoveRow = new object();

	private static readonly object _eventLoadingRow = new object();

	private static readonly object _eventBeforeSaveRow = new object();

	private static readonly object _eventSaveRow = new object();

	private static readonly object _eventSaveError = new object();

	private static readonly object _eventRemoveError = new object();

	private static readonly object _eventValidating = new object();

	/// <summary>
	/// Имя события подготовки клиентских валидаторов.
	/// </summary>
	private static readonly object _prepareValidators = new object();

	#endregion

		#region Fields: Private

		/// <summary>
		/// Mirror of the ViewState entry; the CurrentStructureContextId getter reloads it from
		/// ViewState on every read, so this field is not a cache that can go stale.
		/// </summary>
		private string _currentStructureContextId;
		/// <summary>
		/// Backing value for IsBeforeClientInitScriptRegistered; true unless a subclass or caller
		/// sets it otherwise.
		/// </summary>
		private bool _isLoadBeforeClientInitScriptRegistered = true;
		/// <summary>
		/// Becomes true only when a non-empty page instance id has been read, so an empty Guid id
		/// is looked up again on the next access instead of being kept.
		/// </summary>
		private bool _isPageInstanceIdInitialized;

	private string _pageInstanceId;

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Fallback for StructureName when ViewState has no entry; also passed to the writers as
		/// the default value for the structure name.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultStructureName = string.Empty;

	#endregion

		#region Fields: Private

		/// <summary>
		/// Plain field, so it is not kept across postbacks, unlike the ViewState-backed properties.
		/// </summary>
		private bool _isLoadSummary;
		/// <summary>
		/// Cache for CurrentStructure; the StructureName setter sets it back to null so that the
		/// next read resolves the structure again.
		/// </summary>
		private DataSourceStructure _currentStructure;

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Backing field for DefStructure; while it is null the getter tries to load the structure
		/// from the session cache by DefStructureContextId.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected DataSourceStructure _defStructure = null;

		#endregion

		#region Fields: Private

		/// <summary>
		/// Created on first access by Structures, with this control as the owner.
		/// </summary>
		private DataSourceStructureCollection _structures;
		/// <summary>
		/// Key of the active row as known on the server; LoadPostData, Remove and the SetActiveRow
		/// and SetClientActiveRow overloads change it, and it is not stored in ViewState.
		/// </summary>
		private Guid _activeRowPrimaryColumnValue;
		/// <summary>
		/// Names of ActiveRow columns changed since they were last sent to the client;
		/// ActiveRowColumnValueChanged fills it, and RegisterActiveRowChangedColumnsScript, Save
		/// and DoAfterInsert empty it. A name can appear more than once.
		/// </summary>
		private readonly IList<string> _activeRowChangedColumns = new List<string>();
		/// <summary>
		/// Created on first access by SelectedItemPrimaryColumnValues with a CollectionChanged
		/// handler that raises the changed flag.
		/// </summary>
		private ObservableCollection<Guid> _selectedItemPrimaryColumnValues;

	#endregion

		#region Fields: Protected

		/// <summary>
		/// Built on first access by Rows from UserConnection and Schema; only the StructureName
		/// setter sets it back to null.
		/// </summary>
		[CLSCompliant(false)]
		protected EntityCollection _rows;

		/// <summary>
		/// Subclasses return a new entity for the data source schema; CreateRow and
		/// Insert(DataSourceRequest) call it, and only CreateRow then applies default column
		/// values.
		/// </summary>
		protected abstract Entity DoCreateRow();

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Возвращает экземпляр класса <see cref="DataSource"/>.
		/// </summary>
		protected DataSource() {
		}

		/// <summary>
		/// Возвращает экземпляр класса <see cref="DataSource"/>.
		/// </summary>
		protected DataSource(DataSource source) : base(source) {
			// Copy constructor: copies the ViewState-backed settings, then the collection
			// identifiers, then adds a Clone of every source structure, so the two controls do not
			// share structure instances.
			EnableServerActiveRow = source.EnableServerActiveRow;
			StructureName = source.StructureName;
			Structures.ID = source.Structures.ID;
			Structures.UId = source.Structures.UId;
			foreach (DataSourceStructure item in source.Structures) {
				Structures.Add(item.Clone() as DataSourceStructure);
			}
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Получает или задает флаг регистрации клиентского скрипта во время фазы AjaxInit.
		/// </summary>
		/// <remarks>
		/// Если значение true, клиентские скрипты отображаются при фазе инициализации страницы перед конфигурацией
		/// классов.
		/// Если false, клиентские скрипты рендерятся после конфигурации классов.
		/// </remarks>
		protected override bool IsBeforeClientInitScriptRegistered {
			// Subclasses or callers can turn this off so client scripts are rendered after class
			// configuration instead of during AjaxInit.
			get { return _isLoadBeforeClientInitScriptRegistered; }
			set { _isLoadBeforeClientInitScriptRegistered = value; }
		}

		/// <summary>
		/// Возвращает список колонок, который хранит измененные колонки активной строки.
		/// </summary>
		protected IList<string> ActiveRowChangedColumns {
			get { return _activeRowChangedColumns; }
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Creates the dictionary on first access, so callers never see null.
		/// </summary>
		internal Dictionary<string, string> ValidationInfo {
			get { return _validationInfo = _validationInfo ?? new Dictionary<string, string>(); }
		}

		/// <summary>
		/// Kept in ViewState; the DefStructure getter uses it as the session cache key when the
		/// backing field is null.
		/// </summary>
		internal string DefStructureContextId {
			get { return (string)ViewState["DefStructureContextId"]; }
			set { ViewState["DefStructureContextId"] = value; }
		}

		internal string CurrentStructureContextId {
			// Reads the id from ViewState; if it is empty, builds it from CurrentStructure and
			// stores it through the setter. For example, page instance id "P", ClientID "ds" and
			// structure "Main" give "PdsMain". A null structure gives an empty string.
			get {
				_currentStructureContextId = (string)ViewState["CurrentStructureContextId"];
				if (string.IsNullOrEmpty(_currentStructureContextId)) {
					CurrentStructureContextId = GetStructureContextId(CurrentStructure);
				}
				return _currentStructureContextId;
			}
			set {
				ViewState["CurrentStructureContextId"] = value;
				_currentStructureContextId = value;
			}
		}

		/// <summary>
		/// Получает или задает флаг регистрации клиентского скрипта.
		/// </summary>
		/// <remarks>Если значение true, скрипт регистрации атрибутов в структуре зарегистрирован.</remarks>
		internal bool IsLoadStructureScriptRegistered {
			// Becomes false again when Schema or StructureName changes or DefStructure columns
			// change, and true after RegisterLoadStructureScript; because it lives in ViewState,
			// it holds across postbacks.
			get {
				var result = ViewState["IsLoadStructureScriptRegistered"];
				return result != null && (bool)result;
			}
			set { ViewState["IsLoadStructureScriptRegistered"] = value; }
		}

		/// <summary>
		/// Получает или задает флаг, указывающий, проиходила ли смена первичного ключа активной строки.
		/// </summary>
		internal bool IsSelectedItemPrimaryColumnValuesChanged {
			// Set by the selection collection's CollectionChanged handler and reset once
			// RegisterSelectedItemPrimaryColumnValuesScript has sent setSelection, or by Remove.
			get {
				var result = ViewState["IsSelectedItemPrimaryColumnValuesChanged"];
				return result != null && (bool)result;
			}

			set { ViewState["IsSelectedItemPrimaryColumnValuesChanged"] = value; }
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Получает идентификатор контейнера.
		/// </summary>
		/// <value>
		/// Строка, содержащая идентификатор контейнера.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string ContainerId => ClientID + "_Container";

		/// <summary>
		/// Получает или задает схему данных для извлечения структуры атрибутов.
		/// </summary>
		/// <value>Ссылка на экземпляр <see cref="EntitySchema"/>.</value>
		public virtual EntitySchema Schema {
			get { return _schema; }
			// Setting the schema also updates SchemaKind (General for null) and clears the
			// structure script flag, so the structure is sent to the client again.
			set {
				_schema = value;
				SchemaKind = value == null ? EntitySchemaKind.General : value.Kind;
				IsLoadStructureScriptRegistered = false;
			}
		}

		/// <summary>
		/// Возвращает идентификатор экземпляра страницы.
		/// </summary>
		[SuppressMessage("Norlelia.StyleCop.Rules.CustomRules", "TS0060:GuidEmptyComparisonMustUseIsEmptyMethod",
			Justification = "Соответствует спецификации")]
		public string PageInstanceId {
			// Uses the control's Page, or the current HTTP handler when Page is null, and throws
			// if neither is the framework's own page type. The value is kept only once it differs
			// from an empty Guid.
			get {
				if (_isPageInstanceIdInitialized) {
					return _pageInstanceId;
				}
				IHttpHandler handler = Page ?? HttpContext.Current.CurrentHandler;
				var page = handler as Norlelia.UI.WebControls.Page;
				if (page == null) {
					throw new InvalidObjectStateException("page");
				}
				_pageInstanceId = page.InstanceId.ToString();
				_isPageInstanceIdInitialized = _pageInstanceId != Guid.Empty.ToString();
				return _pageInstanceId;
			}
		}
		
		/// <summary>
		/// Возвращает параметр JOIN запроса правой таблицы.
		/// </summary>
		public QueryJoinRightLevel? JoinRightState {
			get; set;
		}

		/// <summary>
		/// Получает или задает имя структуры представляемой объекта <see cref="UI.WebControls.Controls.DataSource" />.
		/// </summary>
		/// <value>Имя структуры атрибутов представляемой объекта <see cref="UI.WebControls.Controls.DataSource" />.</value>
		[DefaultValue("")]
		public string StructureName {
			get { return (string)ViewState["StructureName"] ?? _defaultStructureName; }
			// Changing the name drops the cached rows and structure and clears the structure
			// script flag, so rows, structure and client structure are all built again for the new
			// name.
			set {
				ViewState["StructureName"] = value;
				_rows = null;
				IsLoadStructureScriptRegistered = false;
				_currentStructure = null;
			}
		}

		/// <summary>
		/// Получает флаг, указывающий, что текущему источнику данных был применен профиль пользователя.
		/// </summary>
		public bool IsProfileReaded {
			// Set by InitializeProfile, so the profile is applied only once while the ViewState
			// persists.
			get {
				var result = ViewState["IsProfileReaded"];
				return result != null && (bool)result;
			}

			set { ViewState["IsProfileReaded"] = value; }
		}

		/// <summary>
		/// Получает или задает флаг, указывающий должны ли выполнятся дополнительные запросы на сервер, получающие
		/// сводные вычисления.
		/// </summary>
		public bool IsLoadSummary {
			get { return _isLoadSummary; }
			set { _isLoadSummary = value; }
		}

		/// <summary>
		/// Тип основной сущности.
		/// </summary>
		[AjaxEventUpdate(Script = "{0}.schemaKind = {1};")]
		[DefaultValue(EntitySchemaKind.General)]
		public EntitySchemaKind SchemaKind {
			// Falls back to General when ViewState has no value; the Schema setter keeps it in
			// line with the schema's Kind.
			get {
				var result = ViewState["SchemaKind"];
				return result == null ? EntitySchemaKind.General : (EntitySchemaKind)result;
			}
			set { ViewState["SchemaKind"] = value; }
		}

		/// <summary>
		/// Получает или устанавливает ссылку на экземпляр <see cref="DataSourceStructure" />, описывающий должна ли
		/// выполнятся загрузка данных для выбранной структуры атрибутов выбранной записи.
		/// </summary>
		/// <value>Ссылка на экземпляр <see cref="DataSourceStructure" />, если свойство <see cref="DataSource.StructureName"/> содержит имя зарегистрированной структуры атрибутов, иначе ссылка на экземпляр <see cref="DefStructure" />.</value>
		public DataSourceStructure CurrentStructure {
			// Resolves the structure once and caches it: an empty StructureName means
			// DefStructure, otherwise the structure is looked up in Structures by name. The cache
			// is cleared only by the StructureName setter.
			get {
				if (_currentStructure != null) {
					return _currentStructure;
				}
				if (string.IsNullOrEmpty(StructureName)) {
					return _currentStructure = DefStructure;
				}
				return _currentStructure = Structures[StructureName];
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Получает или задает <see cref="DataSourceStructure">структуру атрибутов</see>, которая будет использована для
		/// загрузки данных полей по умолчанию.
		/// </summary>
		/// <value>Ссылка на экземпляр <see cref="DataSourceStructure">структуры атрибутов</see>.</value>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual DataSourceStructure DefStructure {
			// Returns the backing field when set. Otherwise, when DefStructureContextId is set, it
			// loads the structure from the session cache and subscribes
			// DefStructure_OnColumnsChanged, so later column changes force the structure script to
			// be sent again. It returns null when there is no context id.
			get {
				if (_defStructure != null) {
					return _defStructure;
				}
				if (string.IsNullOrEmpty(DefStructureContextId)) {
					return null;
				}
				_defStructure = CacheStoreUtilities.GetValue<DataSourceStructure>(UserConnection.SessionData,
					DefStructureContextId);
				if (_defStructure != null) {
					_defStructure.ColumnsChanged += DefStructure_OnColumnsChanged;
				}
				return _defStructure;
			}
			internal set {
				// The internal setter makes this control the structure's Owner; unlike the
				// getter's cache path, it does not subscribe to ColumnsChanged.
				_defStructure = value;
				if (_defStructure != null) {
					_defStructure.Owner = this;
				}
			}
		}

		/// <summary>
		/// Возвращает или устанавливает коллекцию <see cref="DataSourceStructure">стуктур атрибутов</see>, которая будет
		/// использована для загрузки полей в зависимости от выбранной структуры.
		/// </summary>
		/// <value>
		/// Ссылка на экземпляр <see cref="DataSourceStructureCollection">коллекции структур атрибутов</see>.
		/// </value>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual DataSourceStructureCollection Structures {
			// Created on first access with this control as the owner.
			get { return _structures ?? (_structures = new DataSourceStructureCollection(this)); }
		}

		/// <summary>
		/// Возвращает первичный ключ активной строки.
		/// </summary>
		public Guid ActiveRowPrimaryColumnValue {
			get { return _activeRowPrimaryColumnValue; }
		}

		/// <summary>
		/// Возвращает активную строку.
		/// </summary>
		public Entity ActiveRow {
			get; protected set;
		}

		/// <summary>
		/// Получает или задает флаг, указывающий должен ли выполняться серверный перехват обработки запроса смены
		/// первичного ключа активной строки в клиентской логике.
		/// </summary>
		public bool EnableServerActiveRow {
			get {
				var result = ViewState["EnableServerActiveRow"];
				if (result == null) {
					return _defaultEnableServerActiveRow;
				}
				return (bool)result;
			}
			set { ViewState["EnableServerActiveRow"] = value; }
		}

		/// <summary>
		/// Было ли изменено значения активной строки.
		/// </summary>
		public bool ActiveRowModified {
			get; protected set;
		}

		/// <summary>
		/// Коллекция данных.
		/// </summary>
		public EntityCollection Rows {
			// Built on first access from UserConnection and Schema; GetRows returns this
			// collection by default, and the client row scripts always serialize it.
			get { return _rows ?? (_rows = new EntityCollection(UserConnection, Schema)); }
		}

		/// <summary>
		/// Возвращает или задает количествово строк загружаемых страницей.
		/// </summary>
		public int PageRowsCount {
			// Defaults to 40 rows per page when ViewState has no value.
			get {
				var result = ViewState["PageRowsCount"];
				if (result == null) {
					return 40;
				}
				return (int)result;
			}
			set { ViewState["PageRowsCount"] = value; }
		}

		/// <summary>
		/// Получает или задает коллекцию первичных ключей выделенных строк.
		/// </summary>
		public ObservableCollection<Guid> SelectedItemPrimaryColumnValues {
			// The collection is created on first access, together with the handler that marks it
			// as changed.
			get {
				if (_selectedItemPrimaryColumnValues == null) {
					_selectedItemPrimaryColumnValues = new ObservableCollection<Guid>();
					_selectedItemPrimaryColumnValues.CollectionChanged += OnSelectedItemPrimaryColumnValuesChanged;
				}
				return _selectedItemPrimaryColumnValues;
			}
		}

		/// <summary>
		/// Возвращает или задает значение, определяющее, требуется ли отключить запрос статистических значений полей.
		/// </summary>
		public bool IgnoreLoadSummary {
			get; set;
		}

		/// <summary>
		/// Значение колонки иерархии, ассоциированной с выбранным разделом в дереве.
		/// </summary>
		public Guid HierarchicalColumnValue {
			// Guid.Empty when unset; LoadRows puts this value into the request it builds when none
			// is passed.
			get {
				var result = ViewState["HierarchicalColumnValue"];
				if (result == null) {
					return Guid.Empty;
				}
				return (Guid)result;
			}
			set { ViewState["HierarchicalColumnValue"] = value; }
		}

		#endregion

		/// <summary>
		/// Событие, которое возникает перед загрузкой данных в источник данных для получения активного представления
		/// данных (набора актуальных фильтров, представления данных по умолчанию и подготовки клиентского скрипта
		/// подстановки начальных данных в блок формирования активного фильтра).
		/// </summary>
		public event DataSourceEventHandler PrepareFilters {
			// Every event below follows the same pattern: handlers are stored in the control's
			// Events list under the event's static key, and the matching On... method calls them
			// only if at least one is attached.
			add { Events.AddHandler(_prepareFilters, value); }
			remove { Events.RemoveHandler(_prepareFilters, value); }
		}

		internal virtual void OnPrepareFilters(DataSourceEventArgs e) {
			// LoadRows and LoadRow raise this first, before BeforeLoad, so handlers can add
			// filters to the request.
			var handler = (DataSourceEventHandler)Events[_prepareFilters];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Событие, которое возникает перед загрузкой данных в источник данных для подготовки клиентских валидаторов.
		/// </summary>
		public event DataSourceEventHandler PrepareValidators {
			add { Events.AddHandler(_prepareValidators, value); }
			remove { Events.RemoveHandler(_prepareValidators, value); }
		}

		/// <summary>
		/// LoadPostData raises this with empty arguments before it applies any posted active row
		/// values.
		/// </summary>
		internal virtual void OnPrepareValidators(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_prepareValidators];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Событие, которое возникает перед загрузкой данных в источник данных.
		/// </summary>
		public event DataSourceEventHandler BeforeLoad {
			add { Events.AddHandler(_eventBeforeLoad, value); }
			remove { Events.RemoveHandler(_eventBeforeLoad, value); }
		}

		internal virtual void OnBeforeLoad(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventBeforeLoad];
			if (handler != null) {
				handler(this, e);
			}
		}

		public event DataSourceEventHandler Loaded {
			add { Events.AddHandler(_eventLoaded, value); }
			remove { Events.RemoveHandler(_eventLoaded, value); }
		}

		internal virtual void OnLoaded(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventLoaded];
			if (handler != null) {
				handler(this, e);
			}
		}

		public event DataSourceEventHandler LoadRowsResponseRegistered {
			add { Events.AddHandler(_eventLoadRowsResponseRegistered, value); }
			remove { Events.RemoveHandler(_eventLoadRowsResponseRegistered, value); }
		}

		internal virtual void OnLoadRowsResponseRegistered(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventLoadRowsResponseRegistered];
			if (handler != null) {
				handler(this, e);
			}
		}

		public event DataSourceEventHandler RowUpdated {
			add { Events.AddHandler(_eventRowUpdated, value); }
			remove { Events.RemoveHandler(_eventRowUpdated, value); }
		}

		internal virtual void OnRowUpdated(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventRowUpdated];
			if (handler != null) {
				handler(this, e);
			}
		}

		public event DataSourceEventHandler BeforeInsert {
			add { Events.AddHandler(_eventBeforeInsert, value); }
			remove { Events.RemoveHandler(_eventBeforeInsert, value); }
		}

		internal virtual void OnBeforeInsert(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventBeforeInsert];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// There is no On... method for this event; Validate calls its handlers directly, after the
		/// structure columns are validated, so they can add further messages.
		/// </summary>
		public event DataSourceEventHandler Validating {
			add { Events.AddHandler(_eventValidating, value); }
			remove { Events.RemoveHandler(_eventValidating, value); }
		}

		public event DataSourceEventHandler LoadingRow {
			add { Events.AddHandler(_eventLoadingRow, value); }
			remove { Events.RemoveHandler(_eventLoadingRow, value); }
		}

		internal virtual void OnLoadingRow(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventLoadingRow];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Событие, которое возникает перед удалением записи.
		/// </summary>
		public event DataSourceEventHandler BeforeRemoveRow {
			add { Events.AddHandler(_eventBeforeRemoveRow, value); }
			remove { Events.RemoveHandler(_eventBeforeRemoveRow, value); }
		}

		internal virtual void OnBeforeRemoveRow(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventBeforeRemoveRow];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Событие, которое возникает во время удалеия записи.
		/// </summary>
		public event DataSourceEventHandler RemoveRow {
			add { Events.AddHandler(_eventRemoveRow, value); }
			remove { Events.RemoveHandler(_eventRemoveRow, value); }
		}

		internal virtual void OnRemoveRow(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventRemoveRow];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Событие, которое возникает перед сохранением записи.
		/// </summary>
		public event DataSourceEventHandler BeforeSaveRow {
			add { Events.AddHandler(_eventBeforeSaveRow, value); }
			remove { Events.RemoveHandler(_eventBeforeSaveRow, value); }
		}

		internal virtual void OnBeforeSaveRow(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventBeforeSaveRow];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Событие, которое возникает при сохранении записи.
		/// </summary>
		public event DataSourceEventHandler SaveRow {
			add { Events.AddHandler(_eventSaveRow, value); }
			remove { Events.RemoveHandler(_eventSaveRow, value); }
		}

		internal virtual void OnSaveRow(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventSaveRow];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Raised from the catch block in Save with the exception in the arguments; a handler that
		/// sets IsHandled stops the exception from being rethrown.
		/// </summary>
		public event DataSourceEventHandler SaveError {
			add { Events.AddHandler(_eventSaveError, value); }
			remove { Events.RemoveHandler(_eventSaveError, value); }
		}

		internal virtual void OnSaveError(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventSaveError];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Raised by Remove(Guid) when removal throws; IsHandled decides whether the exception is
		/// rethrown.
		/// </summary>
		public event DataSourceEventHandler RemoveError {
			add { Events.AddHandler(_eventRemoveError, value); }
			remove { Events.RemoveHandler(_eventRemoveError, value); }
		}

		internal virtual void OnRemoveError(DataSourceEventArgs e) {
			var handler = (DataSourceEventHandler)Events[_eventRemoveError];
			if (handler != null) {
				handler(this, e);
			}
		}

		#region Methods: Private

		/// <summary>
		/// Ajax handler: the sender is the data source that raised the event. Force is false, so
		/// nothing is sent if the structure script was already registered.
		/// </summary>
		private void InternalLoadStructureHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.LoadStructure(request, false);
		}

		/// <summary>
		/// Applies the posted column changes, then reloads rows only when the refreshData parameter
		/// is present and parses as true; bool.Parse throws on any other non-empty text.
		/// </summary>
		private void InternalUpdateStructureHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.UpdateStructure(request);
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				dataSource.LoadRows();
			}
		}

		/// <summary>
		/// The column UId arrives JSON-encoded and is deserialized before it becomes a Guid. Moving
		/// a column in CurrentStructure, e.g. index 2 to position 0 turns [A,B,C] into [C,A,B]. The
		/// structure flag is set so the whole structure is not sent again; the client gets only the
		/// move response.
		/// </summary>
		private void InternalMoveStructureColumnHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			string serializedColumnUId = e.ExtraParameters["columnUId"];
			string serializedPosition = e.ExtraParameters["position"];
			var columnUId = new Guid(Json.Deserialize(serializedColumnUId).ToString());
			var position = int.Parse(serializedPosition);
			string serializedRequestId = Json.Serialize(GetDataSourceRequest(e).Id);
			DataSourceStructure structure = dataSource.CurrentStructure;
			DataSourceStructureColumn column = structure.Columns.FindByUId(columnUId);
			int index = structure.Columns.IndexOf(column);
			structure.Columns.Move(index, position);
			IsLoadStructureScriptRegistered = true;
			ScriptManager.AddScript(string.Format("{0}.onMoveStructureColumnResponse({1}, {2}, {3});", ClientID, Json.Serialize(columnUId, new GuidJsonConverter()),
				position, serializedRequestId));
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				dataSource.LoadRows();
			}
		}

		/// <summary>
		/// The columnUId parameter holds a JSON array of Guid strings, and unknown ids are skipped.
		/// Always-select columns are only hidden, and each is reported as hidden through
		/// onUpdateStructureResponse; other columns are removed and their names collected. For
		/// example, ids of X (always-select) and Y hide X, remove Y, and send ["Y"].
		/// </summary>
		private void InternalRemoveStructureColumnsHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			string serializedColumnUIds = e.ExtraParameters["columnUId"];
			var columnUIds = JsonConvert.DeserializeObject<List<string>>(serializedColumnUIds);
			string serializedRequestId = Json.Serialize(GetDataSourceRequest(e).Id);
			DataSourceStructure structure = dataSource.CurrentStructure;
			var columnNames = new List<string>();
			foreach (string columnUIdString in columnUIds) {
				DataSourceStructureColumn column = structure.Columns.FindByUId(new Guid(columnUIdString));
				if (column == null) {
					continue;
				}
				if (column.IsAlwaysSelect) {
					column.IsVisible = false;
					ScriptManager.AddScript("{0}.onUpdateStructureResponse({1}, {2});",
						ClientID, string.Format("{{{0}: {{isVisible: false}}}}", column.Name), serializedRequestId);
					continue;
				}
				structure.Columns.Remove(column);
				columnNames.Add(Json.Serialize(column.Name));
			}
			IsLoadStructureScriptRegistered = true;
			// The structure flag is already set at this point, so even when nothing was removed
			// the full structure is not sent again.
			if (columnNames.Count <= 0) {
				return;
			}
			// The names are already JSON-serialized, so joining them with commas inside brackets
			// gives a JSON array.
			string serializedColumnNames = string.Format("[{0}]", string.Join(",", columnNames));
			ScriptManager.AddScript(string.Format("{0}.onRemoveStructureColumnsResponse({1}, {2});", ClientID, serializedColumnNames,
				serializedRequestId));
		}

		private void InternalLoadRowHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.LoadRow(request);
		}

		private void InternalLoadSummaryHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.LoadSummary(request);
		}

		private void InternalInsertHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.Insert(request);
		}

		/// <summary>
		/// Looks up the parent group by parentUId. The converter is told not to register client
		/// scripts. The item is first read as a single filter; if that throws, it is read again as
		/// a filter group. Whichever succeeded is appended to the parent.
		/// </summary>
		private void InternalAddFilterItemHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var parentUId = new Guid(e.ExtraParameters["parentUId"]);
			var parent = (DataSourceFilterCollection)dataSource.CurrentStructure.Filters.FindByUId(parentUId);
			var converter = new DataSourceFiltersJsonConverter(UserConnection, dataSource) {
				PreventRegisteringClientScript = true
			};
			string serializedItem = e.ExtraParameters["serializedItem"];
			DataSourceFilterCollection filtersGroup = null;
			DataSourceFilter filter = null;
			try {
				filter = JsonConvert.DeserializeObject<DataSourceFilter>(serializedItem, converter);
			} catch (Exception) {
				filtersGroup = JsonConvert.DeserializeObject<DataSourceFilterCollection>(serializedItem, converter);
			}
			if (filtersGroup != null) {
				parent.Add(filtersGroup);
			} else if (filter != null) {
				parent.Add(filter);
			}
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				dataSource.LoadRows();
			}
		}

		/// <summary>
		/// Copies the posted filter's settings onto the existing filter with the same UId, so the
		/// target keeps its identity and place in the tree. It returns without changes when the
		/// post is empty or no filter with that UId exists.
		/// </summary>
		private void InternalUpdateFilterHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var converter = new DataSourceFiltersJsonConverter(UserConnection, dataSource) {
				PreventRegisteringClientScript = true
			};
			string serializedFilter = e.ExtraParameters["filter"];
			var sourceFilter = JsonConvert.DeserializeObject<DataSourceFilter>(serializedFilter, converter);
			if (sourceFilter == null) {
				return;
			}
			DataSourceFilter targetFilter = dataSource.FindFilterByUId(sourceFilter.UId);
			if (targetFilter == null) {
				return;
			}
			// The posted filter takes the target's parent group so that
			// AddFilterItemToUpdatedFilterItemList below records the update in the group that
			// really holds the filter.
			sourceFilter.ParentGroup = targetFilter.ParentGroup;
			// Aggregation left expressions have their DataValueType cleared before being copied to
			// the target.
			if (sourceFilter.LeftExpression.Type == DataSourceFilterExpressionType.Aggregation) {
				sourceFilter.LeftExpression.DataValueType = null;
			}
			targetFilter.LeftExpression = sourceFilter.LeftExpression;
			targetFilter.Name = sourceFilter.Name;
			targetFilter.IsEnabled = sourceFilter.IsEnabled;
			targetFilter.ComparisonType = sourceFilter.ComparisonType;
			targetFilter.UseDisplayValue = sourceFilter.UseDisplayValue;
			targetFilter.RightExpression = sourceFilter.RightExpression;
			targetFilter.TrimDateTimeParameterToDate = sourceFilter.TrimDateTimeParameterToDate;
			sourceFilter.ParentGroup.AddFilterItemToUpdatedFilterItemList(sourceFilter);
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				LoadRows();
			}
		}

		/// <summary>
		/// Only the group's own settings are copied (enabled, logical operation, name, IsNot); its
		/// child items are left as they are.
		/// </summary>
		private void InternalUpdateFiltersGroupHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var converter = new DataSourceFiltersJsonConverter(UserConnection, dataSource) {
				PreventRegisteringClientScript = true
			};
			string serializedFilter = e.ExtraParameters["filtersGroup"];
			var sourceFilter = JsonConvert.DeserializeObject<DataSourceFilterCollection>(serializedFilter,
				converter);
			if (sourceFilter == null) {
				return;
			}
			DataSourceFilterCollection targetFilter = dataSource.FindFiltersGroupByUId(sourceFilter.UId);
			if (targetFilter == null) {
				return;
			}
			targetFilter.IsEnabled = sourceFilter.IsEnabled;
			targetFilter.LogicalOperation = sourceFilter.LogicalOperation;
			targetFilter.Name = sourceFilter.Name;
			targetFilter.IsNot = sourceFilter.IsNot;
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				LoadRows();
			}
		}

		/// <summary>
		/// Gathers the listed items of a parent group into a new group. The group is inserted at
		/// the index of the first item found, then each found item is appended to it. For example,
		/// parent [F1,F2,F3] with ids of F2 and F3 becomes [F1,G{F2,F3}]. Ids not found are
		/// skipped, and if none are found no group is inserted.
		/// </summary>
		private void InternalGroupFilterItemsHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var parentUId = new Guid(e.ExtraParameters["parentUId"]);
			DataSourceFilterCollection filters = dataSource.CurrentStructure.Filters;
			var parent = (DataSourceFilterCollection)filters.FindByUId(parentUId);
			if (parent == null) {
				return;
			}
			string serializedUIds = e.ExtraParameters["filterUIds"];
			var filterUIds = JsonConvert.DeserializeObject<List<string>>(serializedUIds);
			var group = new DataSourceFilterCollection();
			int groupIndex = -1;
			foreach (string filterUIdStr in filterUIds) {
				var filterUId = new Guid(filterUIdStr);
				IDataSourceFilterItem currentFilter = parent.FindByUId(filterUId);
				if (currentFilter == null) {
					continue;
				}
				if (groupIndex == -1) {
					groupIndex = parent.IndexOf(currentFilter);
					parent.Insert(groupIndex, group);
				}
				filters.Move(currentFilter.UId, group.UId, ItemMovePosition.Append);
			}
		}

		/// <summary>
		/// Moves each child of the group into the parent group next to an anchor, then removes the
		/// emptied group. Missing or empty groups are ignored.
		/// </summary>
		private void InternalUngroupHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var uId = new Guid(e.ExtraParameters["uId"]);
			var group = dataSource.CurrentStructure.Filters.FindByUId(uId) as DataSourceFilterCollection;
			if (group == null || group.Count == 0) {
				return;
			}
			DataSourceFilterCollection parent = group.ParentGroup;
			int index = parent.IndexOf(group);
			// The anchor is the item just before the group, or the group itself when it is first
			// in the parent.
			IDataSourceFilterItem after = parent[index > 0 ? index - 1 : index];
			// Copies the children to a list first, because moving them changes the group while the
			// loop runs.
			var temp = group.ToList<IDataSourceFilterItem>();
			foreach (IDataSourceFilterItem filter in temp) {
				parent.Move(filter.UId, after.UId, ItemMovePosition.Below);
				// The anchor advances one index after each move, so each child is placed after the
				// one moved before it.
				after = parent[++index];
			}
			parent.Remove(group);
		}

		private void InternalMoveFilterItemHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var itemUId = new Guid(e.ExtraParameters["itemUId"]);
			var targetUId = new Guid(e.ExtraParameters["targetUId"]);
			// The position is parsed by enum member name; Enum.Parse throws on an unknown name.
			var position = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), e.ExtraParameters["position"]);
			dataSource.CurrentStructure.Filters.Move(itemUId, targetUId, position);
		}

		/// <summary>
		/// Removes the item with this UId from the current structure's filter tree, then reloads
		/// rows if refreshData is true.
		/// </summary>
		private void InternalRemoveFilterItemHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var uId = new Guid(e.ExtraParameters["itemUId"]);
			dataSource.CurrentStructure.Filters.Remove(uId);
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				LoadRows();
			}
		}

		/// <summary>
		/// Empties the group but keeps it in the tree; for a missing or already empty group, rows
		/// are not reloaded either.
		/// </summary>
		private void InternalClearFilterGroupHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			var uId = new Guid(e.ExtraParameters["groupUId"]);
			var group = dataSource.CurrentStructure.Filters.FindByUId(uId) as DataSourceFilterCollection;
			if (group == null || group.Count == 0) {
				return;
			}
			group.Clear();
			string refreshData = e.ExtraParameters["refreshData"];
			if (!string.IsNullOrEmpty(refreshData) && bool.Parse(refreshData)) {
				LoadRows();
			}
		}

		/// <summary>
		/// Ajax handler for saving; the virtual Save does the work and sends the response.
		/// </summary>
		private void InternalSaveHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.Save(request);
		}

		/// <summary>
		/// Ajax handler for removing; goes through the protected Remove(DataSourceRequest), so an
		/// empty key throws here.
		/// </summary>
		private void InternalRemoveHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.Remove(request);
		}

		/// <summary>
		/// Ajax handler for the quick view; the abstract LoadQuickView sends the response.
		/// </summary>
		private void InternalLoadQuickViewHandler(object sender, AjaxEventArgs e) {
			var dataSource = (DataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			dataSource.LoadQuickView(request);
		}

		/// <summary>
		/// Применяет значения свойств колонок схемы данных к соответствующим колонкам структуры данных.
		/// </summary>
		/// <param name="structure">Структура данных.</param>
		private void ApplyColumnPropertiesByEntitySchemaColumn(DataSourceStructure structure) {
			// Columns whose meta path cannot be found by lookup (null) are kept unchanged. Columns
			// whose lookup throws ItemNotFoundException are collected and removed after the loop,
			// because the collection cannot be changed while it is being enumerated.
			var notFoundColumns = new List<DataSourceStructureColumn>();
			foreach (DataSourceStructureColumn column in structure.Columns) {
				try {
					EntitySchemaColumn schemaColumn = Schema.FindSchemaColumnByMetaPath(column.MetaPath);
					if (schemaColumn == null) {
						continue;
					}
					column.ApplyProperties(schemaColumn);
				} catch (ItemNotFoundException) {
					notFoundColumns.Add(column);
				}
			}
			foreach (DataSourceStructureColumn column in notFoundColumns) {
				structure.Columns.Remove(column);
			}
			// The same list is reused for the quick view pass. Quick view columns are looked up
			// with GetSchemaColumnByMetaPath, so every column whose lookup throws
			// ItemNotFoundException is removed.
			notFoundColumns.Clear();
			foreach (DataSourceStructureColumn column in structure.QuickViewColumns) {
				try {
					EntitySchemaColumn schemaColumn = Schema.GetSchemaColumnByMetaPath(column.MetaPath);
					column.ApplyProperties(schemaColumn);
				} catch (ItemNotFoundException) {
					notFoundColumns.Add(column);
				}
			}
			foreach (DataSourceStructureColumn column in notFoundColumns) {
				structure.QuickViewColumns.Remove(column);
			}
		}

		/// <summary>
		/// Clears direction and position on every sorted column of the current structure, leaving
		/// no sort in place.
		/// </summary>
		private void ResetSorting() {
			foreach (DataSourceStructureColumn column in CurrentStructure.Columns) {
				if (column.OrderDirection == OrderDirection.None) {
					continue;
				}
				column.OrderDirection = OrderDirection.None;
				column.OrderPosition = 0;
			}
		}

		/// <summary>
		/// Применяет данные из профиля.
		/// </summary>
		/// <param name="columnsProfileData">Колонки профиля в формате Json.</param>
		private void ApplyColumnsProfileData(JArray columnsProfileData) {
			// Reorders the current structure's columns to match the profile array. Each entry is
			// matched by columnUId, then by metaPath, and is added if neither matches. It is moved
			// to the next position, gets its layout and visual settings, and the position
			// advances. Entries without metaPath, and entries that cannot be added, are skipped.
			bool sortingReseted = false;
			int position = 0;
			DataSourceStructureColumnCollection columns = CurrentStructure.Columns;
			foreach (JObject column in columnsProfileData) {
				if (column.Property("metaPath") != null) {
					string uIdString = column.Value<string>("columnUId");
					DataSourceStructureColumn columnObj = string.IsNullOrEmpty(uIdString)
						? null
						: columns.FindByUId(new Guid(uIdString));
					string metaPath = column.Value<string>("metaPath");
					if (columnObj == null) {
						columnObj = columns.FindByMetaPath(metaPath);
						// An aggregated column with the same meta path is not reused;
						// TryAddColumnByMetaPath is asked for a column instead, and a null result
						// leaves the entry skipped.
						if (columnObj == null || columnObj.IsAggregated) {
							columnObj = CurrentStructure.TryAddColumnByMetaPath(metaPath);
						}
					}
					if (columnObj != null) {
						int oldIndex = columns.IndexOf(columnObj);
						if (oldIndex != position) {
							// The target index is capped at the last index. For example, with 3
							// columns and position 5 the column moves to index 2.
							int bottomLimit = columns.Count - 1;
							columns.Move(oldIndex, position > bottomLimit ? bottomLimit : position);
						}
						ApplyLayoutProperties(column, columnObj);
						ApplyVisualProperties(column, columnObj, ref sortingReseted);
						position++;
					}
				}
			}
			// Columns after the last placed one are removed, except always-select columns, which
			// are kept and stepped over. Example: columns [A,B,C] and profile [C,A] give [C,A,B],
			// then B is removed unless it is always-select.
			while (columns.Count > position) {
				if (columns[position].IsAlwaysSelect) {
					position++;
					continue;
				}
				columns.RemoveAt(position);
			}
		}

		/// <summary>
		/// Applies only the properties present in the profile entry. The shared ref flag makes the
		/// first entry that has orderDirection clear the sort on all columns once, so the profile's
		/// sort order replaces the existing one instead of adding to it.
		/// </summary>
		private void ApplyVisualProperties(JObject column, DataSourceStructureColumn columnObj, ref bool sortingReseted) {
			if (column.Property("isVisible") != null) {
				columnObj.IsVisible = column.Value<bool>("isVisible");
			}
			if (column.Property("orderDirection") != null) {
				if (!sortingReseted) {
					ResetSorting();
					sortingReseted = true;
				}
				columnObj.OrderDirection =
					(OrderDirection)Enum.Parse(typeof(OrderDirection), column.Value<string>("orderDirection"));
			}
			if (column.Property("orderPosition") != null) {
				columnObj.OrderPosition = column.Value<int>("orderPosition");
			}
			if (column.Property("name") != null) {
				columnObj.Name = column.Value<string>("name");
			}
			if (column.Property("aggregationType") != null) {
				columnObj.AggregationType =
					(AggregationType)Enum.Parse(typeof(AggregationType), column.Value<string>("aggregationType"));
				// A Count aggregation changes the column's value type to the Integer type from the
				// same type manager, whatever the source type was.
				if (columnObj.AggregationType == AggregationType.Count) {
					DataValueTypeManager dataValueTypeManager = columnObj.DataValueType.DataValueTypeManager;
					columnObj.DataValueType = dataValueTypeManager.GetInstanceByName("Integer");
				}
			}
			if (column.Property("summaryAggregationType") != null) {
				columnObj.SummaryAggregationType =
					(AggregationType)Enum.Parse(typeof(AggregationType),
						column.Value<string>("summaryAggregationType"));
			}
			if (column.Property("subFilters") != null) {
				columnObj.SubFilters = column.Value<string>("subFilters");
			}
		}

		/// <summary>
		/// Width and the always-select flag are read from the entry only when present.
		/// </summary>
		private void ApplyLayoutProperties(JObject column, DataSourceStructureColumn columnObj) {
			if (column.Property("width") != null) {
				columnObj.Width = column.Value<int>("width");
			}
			if (column.Property("isAlwaysSelect") != null) {
				columnObj.IsAlwaysSelect = column.Value<bool>("isAlwaysSelect");
			}
		}

		/// <summary>
		/// Применяет данные из профиля.
		/// </summary>
		/// <param name="columnsProfileData">Колонки профиля в формате Json.</param>
		private void ApplyQuickViewColumnsProfileData(JArray columnsProfileData) {
			// Same matching and ordering as ApplyColumnsProfileData, but no properties are
			// applied. Every quick view column after the last placed one is removed; there is no
			// always-select exception here.
			int position = 0;
			DataSourceStructureColumnCollection columns = CurrentStructure.QuickViewColumns;
			foreach (JObject column in columnsProfileData) {
				if (column.Property("metaPath") != null) {
					string uIdString = column.Value<string>("columnUId");
					DataSourceStructureColumn columnObj = string.IsNullOrEmpty(uIdString)
						? null
						: columns.FindByUId(new Guid(uIdString));
					string metaPath = column.Value<string>("metaPath");
					if (columnObj == null) {
						columnObj = columns.FindByMetaPath(metaPath);
						if (columnObj == null || columnObj.IsAggregated) {
							columnObj = CurrentStructure.TryAddQuickViewColumnByMetaPath(metaPath);
						}
					}
					if (columnObj != null) {
						int oldIndex = columns.IndexOf(columnObj);
						if (oldIndex != position) {
							int bottomLimit = columns.Count - 1;
							columns.Move(oldIndex, position > bottomLimit ? bottomLimit : position);
						}
						position++;
					}
				}
			}
			while (columns.Count > position) {
				columns.RemoveAt(position);
			}
		}

		/// <summary>
		/// Обром события изменения поля активной строки.
		/// </summary>
		/// <param name="sender">Экземпляр класса, инициирующий событие.</param>
		/// <param name="e">Аргументы события.</param>
		private void ActiveRowColumnValueChanged(object sender, EntityColumnAfterEventArgs e) {
			// Handler for ActiveRow's ColumnValueChanged: maps the changed value name to a schema
			// column, records the column name for the next client update, and validates the new
			// value when the current structure has a column of that name. Values that match no
			// schema column are ignored.
			var activeRow = (Entity)sender;
			EntitySchemaColumn column = activeRow.Schema.Columns.FindByColumnValueName(e.ColumnValueName);
			if (column == null) {
				return;
			}
			ActiveRowChangedColumns.Add(column.Name);
			DataSourceStructureColumn structureColumn = CurrentStructure.Columns.FindByName(column.Name);
			structureColumn?.Validate(ValidationInfo, activeRow.GetColumnValue(e.ColumnValueName));
		}

		/// <summary>
		/// Регистрирует клиентский скрипт для обновления значений изменившихся колонок активной строки.
		/// </summary>
		private void RegisterActiveRowChangedColumnsScript() {
			// Builds a JavaScript object literal with one entry per changed column, sends it with
			// the row key, and then empties the list. Binary columns and names no longer found in
			// the schema are left out.
			if (ActiveRowChangedColumns.Count == 0) {
				return;
			}
			JsonConverter[] jsonConverters = {
				new GuidJsonConverter(),
				new CtorDateTimeJsonConverter()
			};
			// The first converter in the array is the Guid converter, used here for the row key.
			string serializedPrimaryColumnValue = Json.Serialize(ActiveRow.PrimaryColumnValue, jsonConverters[0]);
			var committedValues = new StringBuilder(512);
			committedValues.Append("{");
			foreach (string columnName in ActiveRowChangedColumns) {
				EntitySchemaColumn column = ActiveRow.Schema.Columns.FindByName(columnName);
				if (column == null || column.DataValueType.IsBinary) {
					continue;
				}
				// Keys come from Json.Serialize(columnName), so an entry looks like "Name" :
				// {columnValue: "abc"}, with the inner property names unquoted.
				const string template = "{0} : {{columnValue: {1}";
				bool displayValueIsLoaded = ActiveRow.IsColumnValueLoaded(column.DisplayColumnValueName);
				object columnValue = ActiveRow.GetColumnValue(column.ColumnValueName);
				string serializedDisplayValue = string.Empty;
				HttpServerUtility server = HttpContext.Current.Server;
				// Non-lookup columns, and lookups whose display value is not loaded, send the raw
				// value, HTML-encoded (null becoming empty text) when the value type uses client
				// encoding. Loaded lookups also send their HTML-encoded display value.
				if (!column.IsLookupType || displayValueIsLoaded == false) {
					if (column.DataValueType.UseClientEncoding) {
						columnValue = columnValue == null ? string.Empty : server.HtmlEncode(columnValue.ToString());
					}
				} else {
					object value = ActiveRow.GetColumnValue(column.DisplayColumnValueName);
					value = value == null ? string.Empty : server.HtmlEncode(value.ToString());
					serializedDisplayValue = JsonConvert.SerializeObject(value, jsonConverters);
				}
				string serializedValue = JsonConvert.SerializeObject(columnValue, jsonConverters);
				committedValues.AppendFormat(template, Json.Serialize(columnName), serializedValue);
				const string additionalTemplate = ", displayColumnValue: {0}";
				// Non-lookup entries close at once; lookup entries add displayColumnValue only
				// when the display value was loaded.
				if (!column.IsLookupType) {
					committedValues.Append("},");
					continue;
				}
				if (displayValueIsLoaded) {
					committedValues.AppendFormat(additionalTemplate, serializedDisplayValue);
				}
				committedValues.Append("},");
			}
			// Removes the trailing comma. When every column was skipped, the builder holds only
			// "{", so the result is "{}".
			if (committedValues.Length > 1) {
				committedValues.Remove(committedValues.Length - 1, 1);
			}
			committedValues.Append("}");
			ScriptManager.AddScript("{0}.onActiveRowColumnValuesChangedResponse({1}, {2});",
				ClientID, serializedPrimaryColumnValue, committedValues);
			ActiveRowChangedColumns.Clear();
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Вызывается перед загрузкой страницы, в ходе фазы регистрации скриптов.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnInit(EventArgs e) {
			// The PreRender subscription made here is removed again in OnUnload.
			base.OnInit(e);
			Page.PreRender += Page_PreRender;
		}

		/// <summary>
		/// Вызывается после того как элемент управления загружает состояние представления, разбор данных в формах и
		/// состояние элемента управления.
		/// </summary>
		/// <param name="e">Объект <see cref="EventArgs"/>, содержащий данные события.</param>
		protected override void OnLoad(EventArgs e) {
			// The profile is applied at Load, after ViewState and posted data have been restored.
			base.OnLoad(e);
			InitializeProfile();
		}

		/// <summary>
		/// Применяет значение метанастройки.
		/// </summary>
		/// <param name="reader">Читатель данных.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Keys other than these three are left to the base class. The default structure reads
			// its own nested values between ReadInto and ReadOut.
			switch (reader.CurrentName) {
				case StructureNamePropertyName:
					StructureName = reader.GetStringValue();
					break;
				case DefStructurePropertyName:
					reader.ReadInto();
					DefStructure.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case EnableServerActiveRowPropertyName:
					EnableServerActiveRow = reader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// Вызывается после того, как все свойства были загружены из конфигурации метанастроек.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Runs after all meta data is read: aligns the default structure and then every named
			// structure with the properties of their schema columns. Schema and DefStructure must
			// both be set by now.
			ApplyColumnPropertiesByEntitySchemaColumn(DefStructure);
			foreach (DataSourceStructure structure in Structures) {
				ApplyColumnPropertiesByEntitySchemaColumn(structure);
			}
		}

		/// <summary>
		/// Вызывается после обновления общего доступа к данным, когда страница останавливается.
		/// </summary>
		/// <param name="e">Объект <see cref="EventArgs"/>, содержащий данные события.</param>
		protected override void OnUnload(EventArgs e) {
			// Unhooks every handler this control attached: active row changes, page PreRender and
			// default structure column changes.
			if (ActiveRow != null) {
				ActiveRow.ColumnValueChanged -= ActiveRowColumnValueChanged;
			}
			if (Page != null) {
				Page.PreRender -= Page_PreRender;
			}
			if (_defStructure != null) {
				_defStructure.ColumnsChanged -= DefStructure_OnColumnsChanged;
			}
			base.OnUnload(e);
		}

		/// <summary>
		/// сохраняет состояние представления.
		/// </summary>
		/// <returns>Состояние представления.</returns>
		protected override object SaveViewState() {
			// State is an array of named Pairs, "base" and "DefStructure", each added only when
			// non-null; null is returned when both are empty. LoadViewState reads the same names.
			var pairs = new List<Pair>();
			object viewState = base.SaveViewState();
			if (viewState != null) {
				pairs.Add(new Pair("base", viewState));
			}
			object defStructure = DefStructure.SaveViewState();
			if (defStructure != null) {
				pairs.Add(new Pair("DefStructure", defStructure));
			}
			return pairs.Count == 0 ? null : pairs.ToArray();
		}

		/// <summary>
		/// Восстанавливает состояние представления на основе значений в состоянии представления, сохраненном на предыдущем
		/// запросе страницы.
		/// </summary>
		/// <param name="savedState">Объект для восстановления состояния представления.</param>
		protected override void LoadViewState(object savedState) {
			// State that is not an array is passed whole to the base class.
			var pairs = savedState as object[];
			if (pairs == null) {
				base.LoadViewState(savedState);
				return;
			}
			foreach (Pair pair in pairs) {
				string name = (string)pair.First;
				object state = pair.Second;
				if (name == "base") {
					base.LoadViewState(state);
					continue;
				}
				// The message is built for every pair that is not "base"; it is only used when the
				// DefStructure property cannot be found by reflection.
				string exceptionMessage = string.Format(
					new LocalizableString("Norlelia.UI.WebControls", "DataSource.Exception.PropertyNotFound"),
					name);
				switch (name) {
					case "DefStructure":
						// Reading the property through reflection on the runtime type goes through
						// any subclass override of DefStructure.
						PropertyInfo property = GetType().GetProperty(name);
						if (property == null) {
							throw new InvalidOperationException(exceptionMessage);
						}
						var defStructure = (DataSourceStructure)property.GetValue(this, null);
						if (defStructure != null) {
							// The handler is detached while columns are cleared and reloaded, so
							// the restore does not clear IsLoadStructureScriptRegistered; the
							// finally block re-attaches it even if loading throws.
							defStructure.ColumnsChanged -= DefStructure_OnColumnsChanged;
							try {
								defStructure.Columns.Clear();
								defStructure.QuickViewColumns.Clear();
								defStructure.LoadViewState(state);
							} finally {
								defStructure.ColumnsChanged += DefStructure_OnColumnsChanged;
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Инициализирует свойства, которые необходимо локализовывать, используя экземпляр класса <see cref="IResourceStorage" />.
		/// </summary>
		/// <param name="storage">Экземпляр класса <see cref="IResourceStorage" />, представляющий локализуемый ресурс.</param>
		/// <param name="resourceManagerName">Имя <see cref="ResourceManager" />.</param>
		/// <param name="resourceGroupName">Имя группы ресурса.</param>
		/// <param name="resetCachedValue">Если значение true, то закешированное в свойствах значение будет сброшено.</param>
		protected override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName, bool resetCachedValue) {
			// Stores the resource names for the default structure. For example, group "Grp" and
			// Name "ds1" give "Grp.ds1", and the default structure then uses
			// "Grp.ds1.DefStructure".
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			_resourceManagerName = resourceManagerName;
			_resourceGroupName = StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, Name }, ".");
			InitializeDefStructureLocalizableValue(storage, resetCachedValue);
		}

		/// <summary>
		/// Обновляет колонки структуры соответствующими схеме данных колонками.
		/// </summary>
		protected virtual void UpdateStructureColumnsBySchemaColumns() {
			// Re-binds the current structure to Schema. With no columns nothing is done, so quick
			// view columns and filters are left as they are as well. With no schema the structure
			// is cleared. Otherwise columns whose path does not resolve are removed, and the rest
			// get their meta path and schema column.
			DataSourceStructureColumnCollection columns = CurrentStructure.Columns;
			if (columns.Count == 0) {
				return;
			}
			if (Schema == null) {
				CurrentStructure.Clear();
				return;
			}
			var invalidColumns = new Collection<DataSourceStructureColumn>();
			foreach (DataSourceStructureColumn column in columns) {
				EntitySchemaColumn schemaColumn = Schema.FindSchemaColumnByPath(column.Path);
				if (schemaColumn == null) {
					invalidColumns.Add(column);
				} else {
					column.MetaPath = Schema.GetSchemaColumnMetaPathByPath(column.Path);
					column.SchemaColumn = schemaColumn;
				}
			}
			if (invalidColumns.Count > 0) {
				foreach (DataSourceStructureColumn column in invalidColumns) {
					columns.Remove(column);
				}
			}
			// The collection is emptied so it can collect the invalid quick view columns.
			invalidColumns.Clear();
			{
				DataSourceStructureColumnCollection quickViewColumns = CurrentStructure.QuickViewColumns;
				foreach (DataSourceStructureColumn column in quickViewColumns) {
					EntitySchemaColumn schemaColumn = Schema.FindSchemaColumnByPath(column.Path);
					if (schemaColumn == null) {
						invalidColumns.Add(column);
					} else {
						column.MetaPath = Schema.GetSchemaColumnMetaPathByPath(column.Path);
						column.SchemaColumn = schemaColumn;
					}
				}
				if (invalidColumns.Count > 0) {
					foreach (DataSourceStructureColumn column in invalidColumns) {
						quickViewColumns.Remove(column);
					}
				}
				// Filters are updated only when the structure has at least one column and Schema
				// is set.
				UpdateStructureFiltersColumnsBySchemaColumns(CurrentStructure.Filters);
			}
		}
		/// <summary>
		/// Обновляет фильтры со страктуры и колонки колонками схемы.
		/// </summary>
		/// <param name="filters">Текущие фильтры.</param>
		/// <remarks>Метод работает рекурсивно.</remarks>
		protected virtual void UpdateStructureFiltersColumnsBySchemaColumns(IDataSourceFilterItem filters) {
			// Walks the filter tree recursively: groups recurse, and filters on a schema column,
			// aggregation or function have their path normalized by converting it to a meta path
			// and back. Every filter gets Schema as its root schema.
			var enumerable = filters as IEnumerable<IDataSourceFilterItem>;
			foreach (IDataSourceFilterItem item in enumerable) {
				var filter = item as DataSourceFilter;
				if (filter == null) {
					UpdateStructureFiltersColumnsBySchemaColumns(item);
					continue;
				}
				if (filter.LeftExpression.Type == DataSourceFilterExpressionType.SchemaColumn
					|| filter.LeftExpression.Type == DataSourceFilterExpressionType.Aggregation
					|| filter.LeftExpression.Type == DataSourceFilterExpressionType.Function) {
					string metaPath = Schema.GetSchemaColumnMetaPathByPath(filter.LeftExpression.TargetColumnPath);
					string path = Schema.GetSchemaColumnPathByMetaPath(metaPath);
					filter.LeftExpression.TargetColumnPath = path;
				}
				filter.RootSchema = Schema;
			}
		}

		/// <summary>
		/// Инициализирует локализуемое значение для свойства <see cref="DefStructure">локализурмого свойства</see>.
		/// </summary>
		/// <param name="storage">Экземпляр класса <see cref="IResourceStorage" />, представляющий локализуемый ресурс.</param>
		/// <param name="resetCachedValues">Если значение true, то закешированное в свойствах значение будет сброшено.</param>
		protected virtual void InitializeDefStructureLocalizableValue(IResourceStorage storage, bool resetCachedValues) {
			// The resource group is the stored group name followed by ".DefStructure", joined by
			// ConcatIfNotEmpty.
			string resourceStructureName = StringUtilities.ConcatIfNotEmpty(new[] { _resourceGroupName, "DefStructure" },
				".");
			DefStructure.InitializeLocalizableValues(storage, _resourceManagerName, resourceStructureName,
				resetCachedValues);
		}

		/// <summary>
		/// Возвращает коллекцию сущностей от источника данных.
		/// </summary>
		/// <returns>Коллекция сущностей.</returns>
		protected virtual EntityCollection GetRows(DataSourceRequest request) {
			// The default ignores the request and returns Rows; LoadRow uses the returned
			// collection, while LoadRows and the client scripts serialize Rows.
			return Rows;
		}

		/// <summary>
		/// Вставляет новую запись в источник данных.
		/// </summary>
		protected virtual void Insert(DataSourceRequest request) {
			// The row comes from DoCreateRow, so no default column values are applied, unlike
			// CreateRow. BeforeInsert handlers can change it before it is sent with the request
			// id.
			Entity row = DoCreateRow();
			var e = new DataSourceEventArgs {
				Row = row
			};
			OnBeforeInsert(e);
			string serializedRow = Json.Serialize(row, new EntityJsonConverter());
			ScriptManager.AddScript("{0}.onInsertResponse({1}, {2});",
				ClientID, serializedRow, Json.Serialize(request.Id));
		}

		/// <summary>
		/// Удаляет запись.
		/// </summary>
		protected virtual void Remove(DataSourceRequest request) {
			// An empty key throws. A BeforeRemoveRow handler can cancel the removal. Removing the
			// active row clears both the key and the server-side active row before RemoveRow runs.
			if (request.PrimaryColumnValue.Equals(Guid.Empty)) {
				throw new InvalidObjectStateException("PrimaryColumnValue");
			}
			var args = new DataSourceEventArgs {
				Request = request
			};
			OnBeforeRemoveRow(args);
			if (args.Cancel) {
				return;
			}
			if (request.PrimaryColumnValue == ActiveRowPrimaryColumnValue) {
				_activeRowPrimaryColumnValue = Guid.Empty;
				SetActiveRowNull();
			}
			OnRemoveRow(args);
			RegisterRemoveRowScript(request.PrimaryColumnValue, request.Id);
			// Clearing the selection raises CollectionChanged, which sets the changed flag; the
			// flag is then set back to false so PreRender does not send setSelection for this
			// removal.
			SelectedItemPrimaryColumnValues.Clear();
			IsSelectedItemPrimaryColumnValuesChanged = false;
		}

		/// <summary>
		/// Удаляет подстроки у записи.
		/// </summary>
		protected virtual void RemoveChilds(DataSourceRequest request) {
			// Same cancel rule as Remove, but the active row is not touched; an empty key is
			// written to the client as null.
			if (request == null) {
				throw new ArgumentNullOrEmptyException("request");
			}
			var args = new DataSourceEventArgs {
				Request = request
			};
			OnBeforeRemoveRow(args);
			if (args.Cancel) {
				return;
			}
			OnRemoveRow(args);
			var joinConverter = new GuidJsonConverter {
				WriteEmptyGuidAsNull = true
			};
			ScriptManager.AddScript("{0}.removeChildRows({1});", ClientID,
				Json.Serialize(request.PrimaryColumnValue, joinConverter));
		}

		/// <summary>
		/// Загружает строку из источника данных.
		/// </summary>
		protected virtual void LoadRow(DataSourceRequest request) {
			// Adds an equality filter on the primary column. Schema.HierarchyColumn is set to null
			// while events run and rows are fetched, and the finally block restores it even on
			// error.
			request.Filters.Add(CreateFilterWithParameters(FilterComparisonType.Equal,
				CurrentStructure.PrimaryColumnName, request.PrimaryColumnValue));
			EntitySchemaColumn hierarchyColumn = Schema.HierarchyColumn;
			EntityCollection rows;
			var args = new DataSourceEventArgs {
				Request = request
			};
			try {
				Schema.HierarchyColumn = null;
				OnPrepareFilters(args);
				OnBeforeLoad(args);
				ApplyCurrentStructureFilters(request);
				rows = GetRows(request);
			} finally {
				Schema.HierarchyColumn = hierarchyColumn;
			}
			// No matching row means the record is gone, so the client is told to remove it.
			if (rows.Count == 0) {
				RegisterRemoveRowScript(request.PrimaryColumnValue);
				return;
			}
			Entity row = rows[0];
			args.Row = row;
			OnLoaded(args);
			// For a hierarchical structure with a request that already has rows, the loaded row's
			// siblings are reloaded through LoadRows, filtered by the row's parent value;
			// otherwise only onLoadRowResponse is sent.
			if (!string.IsNullOrEmpty(CurrentStructure.HierarchicalColumnName) &&
				request.AlreadyContainsRows) {
				try {
					request = new DataSourceRequest();
					// The parent value is read with the restored hierarchy column, before the
					// column is set to null again for LoadRows.
					request.Filters.Add(CreateFilterWithParameters(FilterComparisonType.Equal,
						CurrentStructure.HierarchicalColumnName, row.GetColumnValue(Schema.HierarchyColumn.ColumnValueName)));
					Schema.HierarchyColumn = null;
					LoadRows(request);
				} finally {
					Schema.HierarchyColumn = hierarchyColumn;
				}
			} else {
				string serializedRows = Json.Serialize(Rows, new EntityCollectionJsonConverter());
				ScriptManager.AddScript("{0}.onLoadRowResponse({1}, {2});",
					ClientID, serializedRows, Json.Serialize(request.Id));
				OnLoadRowsResponseRegistered(args);
			}
		}

		/// <summary>
		/// Обработчик события <see cref="OnBeforeSaveRow"/>.
		/// </summary>
		/// <param name="e">Параметры события.</param>
		protected virtual void BeforeSaveRowHandler(DataSourceEventArgs e) {
			// Virtual hook that raises BeforeSaveRow.
			OnBeforeSaveRow(e);
		}

		/// <summary>
		/// Обработчик события <see cref="OnSaveRow"/>.
		/// </summary>
		/// <param name="e">Параметры события.</param>
		protected virtual void SaveRowHandler(DataSourceEventArgs e) {
			// Save calls this hook; the default raises SaveRow.
			OnSaveRow(e);
		}

		/// <summary>
		/// Empty hook that Insert(Entity) calls before BeforeInsert handlers run.
		/// </summary>
		protected virtual void DoBeforeInsert(Entity row) {
		}

		/// <summary>
		/// Does nothing unless server active row tracking is on. An empty key clears the active
		/// row, and the current key leaves it unchanged. Otherwise the old row's handler is
		/// detached, LoadActiveRow (a subclass hook) sets the new row, and the handler is attached
		/// to it.
		/// </summary>
		protected virtual void DoSetActiveRow(Guid primaryColumnValue) {
			if (!EnableServerActiveRow) {
				return;
			}
			if (GuidUtilities.IsEmpty(primaryColumnValue)) {
				DoSetActiveRowNull();
				return;
			}
			bool activeRowIsEmpty = ActiveRow == null;
			if (!activeRowIsEmpty && ActiveRow.PrimaryColumnValue == primaryColumnValue) {
				return;
			}
			if (!activeRowIsEmpty) {
				ActiveRow.ColumnValueChanged -= ActiveRowColumnValueChanged;
			}
			LoadActiveRow(primaryColumnValue);
			ActiveRow.ColumnValueChanged += ActiveRowColumnValueChanged;
		}

		/// <summary>
		/// Detaches the change handler before dropping the row, so a released row no longer reports
		/// changes.
		/// </summary>
		protected virtual void DoSetActiveRowNull() {
			if (ActiveRow != null) {
				ActiveRow.ColumnValueChanged -= ActiveRowColumnValueChanged;
			}
			ActiveRow = null;
		}

		/// <summary>
		/// When the inserted row is the active row, the pending column changes are dropped, since
		/// the insert response already carries the whole row.
		/// </summary>
		protected virtual void DoAfterInsert(Entity row) {
			if (ActiveRowPrimaryColumnValue == row.PrimaryColumnValue) {
				ActiveRowChangedColumns.Clear();
			}
		}

		/// <summary>
		/// Binds each client Ajax event to its handler and declares the extra parameters the
		/// handler reads; a parameter name must match the key the handler looks up. All events that
		/// carry a request share one "request" parameter. A null events object is ignored.
		/// </summary>
		protected virtual void InitializeInternalAjaxEvents(DataSourceAjaxEvents events) {
			if (events == null) {
				return;
			}
			var requestParameter = new Parameter("request", "request", ParameterMode.Raw);

			events.InternalLoadStructure.Event += InternalLoadStructureHandler;
			events.InternalLoadStructure.ExtraParameters.Add(requestParameter);

			events.InternalUpdateStructure.Event += InternalUpdateStructureHandler;
			events.InternalUpdateStructure.ExtraParameters.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalUpdateStructure.ExtraParameters.Add(requestParameter);
			// Events that change the structure or filters are set to include view state.
			events.InternalUpdateStructure.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalMoveStructureColumn.Event += InternalMoveStructureColumnHandler;
			events.InternalMoveStructureColumn.ExtraParameters.Add(new Parameter("columnUId", "columnUId", ParameterMode.Raw));
			events.InternalMoveStructureColumn.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			events.InternalMoveStructureColumn.ExtraParameters
				.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalMoveStructureColumn.ExtraParameters.Add(requestParameter);
			events.InternalMoveStructureColumn.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalRemoveStructureColumns.Event += InternalRemoveStructureColumnsHandler;
			events.InternalRemoveStructureColumns.ExtraParameters.Add(new Parameter("columnUId", "columnUId", ParameterMode.Raw));
			events.InternalRemoveStructureColumns.ExtraParameters.Add(requestParameter);
			events.InternalRemoveStructureColumns.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalLoadRow.Event += InternalLoadRowHandler;
			events.InternalLoadRow.ExtraParameters.Add(requestParameter);

			events.InternalLoadSummary.Event += InternalLoadSummaryHandler;
			events.InternalLoadSummary.ExtraParameters.Add(requestParameter);

			events.InternalLoadQuickView.Event += InternalLoadQuickViewHandler;
			events.InternalLoadQuickView.ExtraParameters.Add(requestParameter);

			events.InternalSave.Event += InternalSaveHandler;
			events.InternalSave.ExtraParameters.Add(requestParameter);

			events.InternalInsert.Event += InternalInsertHandler;
			events.InternalInsert.ExtraParameters.Add(requestParameter);

			events.InternalAddFilterItem.Event += InternalAddFilterItemHandler;
			events.InternalAddFilterItem.ExtraParameters.Add(new Parameter("parentUId", "parentUId", ParameterMode.Raw));
			events.InternalAddFilterItem.ExtraParameters.Add(new Parameter("serializedItem", "serializedItem", ParameterMode.Raw));
			events.InternalAddFilterItem.ExtraParameters.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalAddFilterItem.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalUpdateFilter.Event += InternalUpdateFilterHandler;
			events.InternalUpdateFilter.ExtraParameters.Add(new Parameter("filter", "filter", ParameterMode.Raw));
			events.InternalUpdateFilter.ExtraParameters.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalUpdateFilter.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalUpdateFiltersGroup.Event += InternalUpdateFiltersGroupHandler;
			events.InternalUpdateFiltersGroup.ExtraParameters.Add(new Parameter("filtersGroup", "filtersGroup", ParameterMode.Raw));
			events.InternalUpdateFiltersGroup.ExtraParameters.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalUpdateFiltersGroup.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalGroupFilterItems.Event += InternalGroupFilterItemsHandler;
			events.InternalGroupFilterItems.ExtraParameters.Add(new Parameter("parentUId", "parentUId", ParameterMode.Raw));
			events.InternalGroupFilterItems.ExtraParameters.Add(new Parameter("filterUIds", "filterUIds", ParameterMode.Raw));
			events.InternalGroupFilterItems.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalUngroup.Event += InternalUngroupHandler;
			events.InternalUngroup.ExtraParameters.Add(new Parameter("uId", "uId", ParameterMode.Raw));
			events.InternalUngroup.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalRemoveFilterItem.Event += InternalRemoveFilterItemHandler;
			events.InternalRemoveFilterItem.ExtraParameters.Add(new Parameter("itemUId", "itemUId", ParameterMode.Raw));
			events.InternalRemoveFilterItem.ExtraParameters.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalRemoveFilterItem.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalClearFilterGroup.Event += InternalClearFilterGroupHandler;
			events.InternalClearFilterGroup.ExtraParameters.Add(new Parameter("groupUId", "groupUId", ParameterMode.Raw));
			events.InternalClearFilterGroup.ExtraParameters.Add(new Parameter("refreshData", "refreshData", ParameterMode.Raw));
			events.InternalClearFilterGroup.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalMoveFilterItem.Event += InternalMoveFilterItemHandler;
			events.InternalMoveFilterItem.ExtraParameters.Add(new Parameter("itemUId", "itemUId", ParameterMode.Raw));
			events.InternalMoveFilterItem.ExtraParameters.Add(new Parameter("targetUId", "targetUId", ParameterMode.Raw));
			events.InternalMoveFilterItem.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			events.InternalMoveFilterItem.ViewStateMode = Norlelia.UI.WebControls.ViewStateMode.Include;

			events.InternalRemove.Event += InternalRemoveHandler;
			events.InternalRemove.ExtraParameters.Add(requestParameter);
		}

		/// <summary>
		/// Обрабатывает событие Page.PreRender.
		/// </summary>
		/// <param name="sender">Модуль динамического построения страницы, который сгенерировал событие.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void Page_PreRender(object sender, EventArgs e) {
			// In design mode only the structure and any pending column changes are sent. Otherwise
			// changed columns, filter updates, the selection and any validation messages are sent,
			// in that order.
			if (IsDesignMode) {
				RegisterLoadStructureScript();
				if (ActiveRowChangedColumns.Count > 0) {
					RegisterActiveRowChangedColumnsScript();
				}
				return;
			}
			RegisterActiveRowChangedColumnsScript();
			CurrentStructure.Filters.RegisterClientFiltersUpdateScripts();
			RegisterSelectedItemPrimaryColumnValuesScript();
			if (ValidationInfo.Count > 0) {
				RegisterValidationResultScript(ValidationInfo);
			}
		}

		/// <summary>
		/// Any change to the default structure's columns forces the structure to be sent to the
		/// client again.
		/// </summary>
		protected void DefStructure_OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e) {
			IsLoadStructureScriptRegistered = false;
		}

		/// <summary>
		/// Обрабатывает событие CollectionChanged для свойства SelectedItemPrimaryColumnValues.
		/// </summary>
		/// <param name="sender">Коллекция SelectedItemPrimaryColumnValues.</param>
		/// <param name="e">Параметры события.</param>
		protected void OnSelectedItemPrimaryColumnValuesChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Any change to the selection marks it for sending by
			// RegisterSelectedItemPrimaryColumnValuesScript.
			IsSelectedItemPrimaryColumnValuesChanged = true;
		}

		/// <summary>
		/// Загружает активную строку.
		/// </summary>
		/// <param name="primaryColumnValue">Первичный ключ активной строки.</param>
		protected virtual void LoadActiveRow(Guid primaryColumnValue) {
		}

		/// <summary>
		/// Сбрасывает активную строку, если включен серверный перехват активной строки.
		/// </summary>
		protected void SetActiveRowNull() {
			// Clears the server-side active row only when server active row tracking is enabled.
			if (EnableServerActiveRow) {
				DoSetActiveRowNull();
			}
		}

		/// <summary>
		/// Устанавливает уровни прав колонок структуры.
		/// </summary>
		/// <param name="currentStructure">Текущая структура атрибутов.</param>
		protected virtual void SetColumnsRightLevel(DataSourceStructure currentStructure) {
		}

		/// <summary>
		/// Добавляет фильтры текущей структуры в запрос.
		/// </summary>
		/// <param name="request">Запрос к источнику данных.</param>
		protected void ApplyCurrentStructureFilters(DataSourceRequest request) {
			// Appends the top-level items of the current structure's filters to the request, so a
			// group is added as a single item with its children.
			DataSourceStructure structure = CurrentStructure;
			if (structure.Filters.Count > 0) {
				request = request ?? new DataSourceRequest();
				foreach (IDataSourceFilterItem filter in structure.Filters) {
					request.Filters.Add(filter);
				}
			}
		}

		#endregion

		#region Methods: IPostBackDataHandler

		/// <summary>
		/// Reads three fields posted under ClientID-based names: the selection, the active row key
		/// with its modified flag, and the serialized active row. Returns true only when a new,
		/// different active row key was posted.
		/// </summary>
		protected bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			bool activeRowChanged = false;
			OnPrepareValidators(new DataSourceEventArgs());
			string serializedSelectedItemPrimaryColumnValues =
				ControlUtilities.HtmlDecode(postCollection[ClientID + "_SelectedItemPrimaryColumnValues"]);
			if (!string.IsNullOrEmpty(serializedSelectedItemPrimaryColumnValues)) {
				// The handler is detached while the posted selection is restored, so restoring
				// does not count as a change to send back.
				SelectedItemPrimaryColumnValues.CollectionChanged -= OnSelectedItemPrimaryColumnValuesChanged;
				SelectedItemPrimaryColumnValues.Clear();
				SelectedItemPrimaryColumnValues.AddRange(
					Json.Deserialize<IEnumerable<Guid>>(serializedSelectedItemPrimaryColumnValues));
				SelectedItemPrimaryColumnValues.CollectionChanged += OnSelectedItemPrimaryColumnValuesChanged;
			}
			string serializedActiveRowPrimaryColumnValue =
				ControlUtilities.HtmlDecode(postCollection[ClientID + "_ActiveRowPrimaryColumnValue"]);
			string serializedActiveRowModified =
				ControlUtilities.HtmlDecode(postCollection[ClientID + "_ActiveRowModified"]);
			if (!string.IsNullOrEmpty(serializedActiveRowPrimaryColumnValue)) {
				bool activeRowModified;
				// Text that does not parse as a boolean, or is missing, leaves ActiveRowModified
				// false.
				ActiveRowModified = !bool.TryParse(serializedActiveRowModified, out activeRowModified)
					? false
					: activeRowModified;
				var activeRowPrimaryColumnValue = Guid.Empty;
				// The key changes only when it parses as a Guid and differs from the current one;
				// an unparsable value keeps the old key.
				if (Guid.TryParse(serializedActiveRowPrimaryColumnValue, out activeRowPrimaryColumnValue) &&
					ActiveRowPrimaryColumnValue != activeRowPrimaryColumnValue) {
					_activeRowPrimaryColumnValue = activeRowPrimaryColumnValue;
					activeRowChanged = true;
				}
			} else {
				ActiveRowModified = false;
			}
			string serializedActiveRow = ControlUtilities.HtmlDecode(postCollection[ClientID + "_ActiveRow"]);
			if (!string.IsNullOrEmpty(serializedActiveRow)) {
				var jsonObj = Json.Deserialize(serializedActiveRow) as JObject;
				if (jsonObj == null) {
					return false;
				}
				// Expected shape: {"isNew": false, "changes": {"Name": "abc"}}. A new row is
				// created with default values; otherwise the row is loaded by the active key. If
				// that finds nothing, the client is told to remove the row, its active row is
				// cleared, and false is returned.
				bool isNew = jsonObj.Value<bool>("isNew");
				JProperty changes = jsonObj.Property("changes");
				if (isNew) {
					ActiveRow = CreateRow();
				} else {
					LoadActiveRow(ActiveRowPrimaryColumnValue);
					if (ActiveRow == null) {
						RegisterRemoveRowScript(ActiveRowPrimaryColumnValue);
						SetClientActiveRow(Guid.Empty);
						return false;
					}
				}
				if (changes != null && changes.HasValues) {
					JEnumerable<JToken> jTokens = changes.Children();
					foreach (JToken jToken in jTokens) {
						if (!jToken.HasValues) {
							continue;
						}
						JEnumerable<JToken> columnChanges = jToken.Children();
						// Each change is matched to a value column first, then to a display
						// column, whose value is converted as text. Names that match neither are
						// skipped. Values must be plain JSON values because of the JValue cast.
						foreach (JProperty changesProperty in columnChanges) {
							string columnName = changesProperty.Name;
							object columnChangedValue = ((JValue)changesProperty.Value).Value;
							DataSourceStructureColumn column = CurrentStructure.Columns.FindByValueColumnName(columnName);
							Type columnValueType;
							if (column == null) {
								column = CurrentStructure.Columns.FindByDisplayColumnName(columnName);
								if (column == null) {
									continue;
								}
								columnValueType = typeof(string);
							} else {
								columnValueType = column.DataValueType.ValueType;
							}
							ActiveRow.SetColumnValue(columnName, columnChangedValue.ValueAsType(columnValueType));
							column.Validate(ValidationInfo, columnChangedValue);
						}
					}
				}
				// The change handler is attached only after the posted values are applied, so
				// those values are not queued to be sent back to the client.
				ActiveRow.ColumnValueChanged += ActiveRowColumnValueChanged;
			}
			return activeRowChanged;
		}

		/// <summary>
		/// Empty virtual hook.
		/// </summary>
		protected virtual void RaisePostDataChangedEvent() {
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// An empty name gives an empty id; otherwise the id is page instance id + ClientID + name,
		/// whether or not a structure with that name is registered.
		/// </summary>
		internal string GetStructureContextId(string structureName) {
			if (string.IsNullOrEmpty(structureName)) {
				return string.Empty;
			}
			DataSourceStructure structure = Structures.FindByName(structureName);
			if (structure != null) {
				return GetStructureContextId(structure);
			}
			return PageInstanceId + ClientID + structureName;
		}

		internal string GetStructureContextId(DataSourceStructure structure) {
			return structure == null ? string.Empty : PageInstanceId + ClientID + structure.Name;
		}

		/// <summary>
		/// Регистрирует клиентский скрипт установки структуры атрибутов.
		/// </summary>
		/// <param name="force">Если значение true, то клиентский скрипт будет зарегистрирован, даже если уже был зарегистрирован
		/// ранее.</param>
		internal void RegisterLoadStructureScript(DataSourceRequest request = null, bool force = false) {
			// Skips if the structure script is already registered, unless force is set. Outside
			// design mode a structure without a primary column name throws. SetColumnsRightLevel
			// runs before serialization so that column rights are included in what the client
			// receives.
			if (!force && IsLoadStructureScriptRegistered) {
				return;
			}
			DataSourceStructure currentStructure = CurrentStructure;
			if (string.IsNullOrEmpty(currentStructure.PrimaryColumnName) && !IsDesignMode) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString("Norlelia.UI.WebControls",
					"EntityDataSource.Exception.PrimaryColumnNameIsEmptyException"),
					currentStructure.Name, ClientID));
			}
			SetColumnsRightLevel(currentStructure);
			string serializedStructure = Json.Serialize(currentStructure,
				new DataSourceStructureJsonConvertor(UserConnection, this));
			// A null request sends an empty request id.
			string requestId = request != null ? request.Id : string.Empty;
			ScriptManager.AddScript(string.Format("{0}.onLoadStructureResponse({1}, {2});", ClientID, serializedStructure,
				Json.Serialize(requestId)));
			IsLoadStructureScriptRegistered = true;
		}

		/// <summary>
		/// Регистрирует клиентский скрипт результата проверки корректности данных активной строки.
		/// </summary>
		/// <param name="validationInfo">Отображение сообщений валидации.</param>
		/// <param name="showMessage">Если значение true, то клиент покажет ошибки в соответствхии с настройкой
		/// RaiseEntityValidationOnSave.</param>
		internal void RegisterValidationResultScript(Dictionary<string, string> validationInfo,
			bool showMessage = false) {
			// showMessage is false from PreRender and true from Validate.
			string serializedValidationInfo = Json.Serialize(validationInfo);
			string serializedShowMessage = Json.Serialize(showMessage);
			ScriptManager.AddScript(
				$"{ClientID}.onActiveRowValidationResponse({serializedValidationInfo}, {serializedShowMessage});");
		}

		/// <summary>
		/// Регистрирует клиентский скрипт установки структуры атрибутов.
		/// </summary>
		internal void RegisterLoadRowsScript(DataSourceRequest request) {
			// The structure is sent first (a no-op if already registered), so the client has it
			// before the rows arrive.
			RegisterLoadStructureScript(request);
			string serializedRows = Json.Serialize(Rows, new EntityCollectionJsonConverter());
			string requestId = request != null ? request.Id : string.Empty;
			ScriptManager.AddScript("{0}.onLoadResponse({1}, {2});",
				ClientID, serializedRows, Json.Serialize(requestId));
		}

		/// <summary>
		/// Регистрирует клиентский скрип для задания списка выделенных строк.
		/// </summary>
		internal void RegisterSelectedItemPrimaryColumnValuesScript() {
			// setSelection is sent only when the selection changed. After this call the handler is
			// detached, so later changes in the same request no longer set the flag.
			if (IsSelectedItemPrimaryColumnValuesChanged) {
				string serializedSelectedItemPrimaryColumnValues = Json.Serialize(SelectedItemPrimaryColumnValues);
				ScriptManager.AddScript("{0}.setSelection({1});", ClientID, serializedSelectedItemPrimaryColumnValues);
				IsSelectedItemPrimaryColumnValuesChanged = false;
			}
			if (SelectedItemPrimaryColumnValues != null) {
				SelectedItemPrimaryColumnValues.CollectionChanged -= OnSelectedItemPrimaryColumnValuesChanged;
			}
		}

		/// <summary>
		/// Регистрирует клиентский скрипт для удаления записи.
		/// </summary>
		/// <param name="rowId">Первичный ключ удаляемой записи.</param>
		/// <param name="requestId">Клиентский идентификатор запроса удаления записи.</param>
		internal void RegisterRemoveRowScript(Guid rowId, string requestId = null) {
			// With no request id, null is sent as the id.
			ScriptManager.AddScript("{0}.onRemoveResponse({1}, {2});", ClientID,
				Json.Serialize(rowId, new GuidJsonConverter()),
				Json.Serialize(requestId));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Загружает данные краткого представления.
		/// </summary>
		/// <param name="request">Запрос к источнику данных.</param>
		public abstract void LoadQuickView(DataSourceRequest request);

		/// <summary>
		/// Загружает сводные вычисления.
		/// </summary>
		/// <param name="request">Запрос к источнику данных.</param>
		public abstract void LoadSummary(DataSourceRequest request);

		/// <summary>
		/// Возвращает структуру атрибутов из указанного контекста.
		/// </summary>
		/// <param name="structureContextId">Контекст структуры.</param>
		/// <returns>Ссылка на экземпляр <see cref="DataSourceStructure"/>, если контект содержит соответствующий объект, иначе null.</returns>
		public static DataSourceStructure FindCachedStructure(string structureContextId) {
			// Static lookup: reads the UserConnection stored in the session under "UserConnection"
			// and fetches the structure from its session data; returns null when the id is empty
			// or there is no connection.
			if (string.IsNullOrEmpty(structureContextId)) {
				return null;
			}
			var httpContext = HttpContext.Current.Session["UserConnection"] as UserConnection;
			if (httpContext == null) {
				return null;
			}
			return CacheStoreUtilities.GetValue<DataSourceStructure>(httpContext.SessionData, structureContextId);
		}

		/// <summary>
		/// Записывает в указанный объект необходимую информацию, для конфигурирования класса на клиенте.
		/// </summary>
		/// <param name="writer">Объект для записи значений свойств.</param>
		/// <param name="owner">Владелец свойства.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// The third argument is the default value passed to the writer; pageRowsCount uses 0
			// rather than the getter's fallback of 40.
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("structureContextId", CurrentStructureContextId, null);
			writer.WriteValue("renderTo", ContainerId, null);
			writer.WriteValue("structureName", StructureName, _defaultStructureName);
			writer.WriteValue("schemaKind", SchemaKind, EntitySchemaKind.General);
			writer.WriteValue("enableServerActiveRow", EnableServerActiveRow, _defaultEnableServerActiveRow);
			writer.WriteValue("pageRowsCount", PageRowsCount, 0);
		}

		/// <summary>
		/// Записывает мета-настройки.
		/// </summary>
		/// <param name="writer">Класс для записи мета-настроек.</param>
		public override void WriteMetaData(DataWriter writer) {
			// Writes the same three keys that ApplyMetaDataValue reads, with the default structure
			// nested in its own object.
			base.WriteMetaData(writer);
			writer.WriteValue(StructureNamePropertyName, StructureName, _defaultStructureName);
			writer.WriteValue(EnableServerActiveRowPropertyName, EnableServerActiveRow, _defaultEnableServerActiveRow);
			writer.WriteStartObject(DefStructurePropertyName);
			DefStructure.WriteMetaData(writer);
			writer.WriteFinishObject();
		}

		/// <summary>
		/// Возвращает локализуемые метанастройки контрола.
		/// </summary>
		/// <param name="values">Коллекция локализуемых настроек.</param>
		public override void GetLocalizableValues(ICollection<LocalizableValue> values) {
			// Adds the default structure's localizable values to the base values; DefStructure
			// must not be null here.
			base.GetLocalizableValues(values);
			DefStructure.GetLocalizableValues(values);
		}

		/// <summary>
		/// Метод может вызываться для загрузки локалзуемых значений при условии, что необходимо самостоятельно организовать управление
		/// локалзуемыми моделью, без его инициализации командой.
		/// </summary>
		public override void LoadLocalizableValues() {
			// Loads the base values, then the default structure's values.
			base.LoadLocalizableValues();
			DefStructure.LoadLocalizableValues();
		}

		/// <summary>
		/// Adds or replaces the message for a column, so each column keeps only its latest message.
		/// </summary>
		public void AddValidationInfo(string columnName, string validationInfo) {
			if (ValidationInfo.ContainsKey(columnName)) {
				ValidationInfo[columnName] = validationInfo;
			} else {
				ValidationInfo.Add(columnName, validationInfo);
			}
		}

		/// <summary>
		/// Validates the entity's value for every column of the current structure, then lets
		/// Validating handlers add messages. The result is sent to the client with showMessage
		/// true. The entity is valid when no messages exist, and the messages are then cleared so
		/// the next run starts empty.
		/// </summary>
		public bool Validate(Entity validationEntity) {
			foreach (DataSourceStructureColumn column in CurrentStructure.Columns) {
				column.Validate(ValidationInfo, validationEntity.GetColumnValue(column.ValueColumnName));
			}
			var handler = (DataSourceEventHandler)Events[_eventValidating];
			if (handler != null) {
				var e = new DataSourceEventArgs {
					Row = validationEntity
				};

				handler(this, e);
			}
			RegisterValidationResultScript(ValidationInfo, true);
			bool isValidated = ValidationInfo.Count <= 0;
			ValidationInfo.Clear();
			return isValidated;
		}

		/// <summary>
		/// Returns null when the arguments or the "request" parameter are missing; otherwise the
		/// request JSON is deserialized with a converter bound to this data source.
		/// </summary>
		public DataSourceRequest GetDataSourceRequest(AjaxEventArgs source) {
			if (source == null) {
				return null;
			}
			string requestSerialized = source.ExtraParameters["request"];
			if (string.IsNullOrEmpty(requestSerialized)) {
				return null;
			}
			var request = (DataSourceRequest)JsonConvert.DeserializeObject(requestSerialized,
				typeof(DataSourceRequest), new DataSourceRequestJsonConverter(this));
			return request;
		}

		/// <summary>
		/// Создает запись.
		/// </summary>
		/// <returns>Созданная запись.</returns>
		public virtual Entity CreateRow(bool setDefColumnValues = true) {
			// Builds the row through DoCreateRow and, by default, applies the schema's default
			// column values.
			Entity result = DoCreateRow();
			if (setDefColumnValues) {
				result.SetDefColumnValues();
			}
			return result;
		}

		/// <summary>
		/// Загружает структуру атрибутов.
		/// </summary>
		public virtual void LoadStructure(DataSourceRequest request = null, bool force = false) {
			// Public entry point for sending the structure; force resends it even if already
			// registered.
			RegisterLoadStructureScript(request, force);
		}

		/// <summary>
		/// Обновляет состав атрибутов.
		/// </summary>
		public virtual void UpdateStructure(DataSourceRequest request) {
			// request.Columns maps a column name to a property map; each name is looked up with
			// GetByName. Only isVisible, aggregationType, summaryAggregationType, orderPosition
			// and orderDirection are applied, and other keys are ignored. The same map is echoed
			// back to the client.
			DataSourceStructure structure = CurrentStructure;
			Dictionary<string, Dictionary<string, object>> requestColumns = request.Columns;
			foreach (KeyValuePair<string, Dictionary<string, object>> requestColumn in requestColumns) {
				DataSourceStructureColumn structureColumn = structure.Columns.GetByName(requestColumn.Key);
				Dictionary<string, object> requestColumnValues = requestColumn.Value;
				foreach (KeyValuePair<string, object> requestColumnValue in requestColumnValues) {
					switch (requestColumnValue.Key) {
						case "isVisible":
							structureColumn.IsVisible = (bool)requestColumnValue.Value;
							break;
						case "aggregationType":
							var aggregationType =
								(AggregationType)Enum.Parse(typeof(AggregationType), (string)requestColumnValue.Value);
							structureColumn.AggregationType = aggregationType;
							break;
						case "summaryAggregationType":
							var summaryAggregationType =
								(AggregationType)Enum.Parse(typeof(AggregationType), (string)requestColumnValue.Value);
							structureColumn.SummaryAggregationType = summaryAggregationType;
							break;
						case "orderPosition":
							structureColumn.OrderPosition = Convert.ToInt32(requestColumnValue.Value);
							break;
						case "orderDirection":
							structureColumn.OrderDirection = (OrderDirection)Enum.Parse(typeof(OrderDirection),
								(string)requestColumnValue.Value);
							break;
						}
				}
			}
			string serializedColumns = Json.Serialize(request.Columns);
			ScriptManager.AddScript("{0}.onUpdateStructureResponse({1}, {2});",
				ClientID, serializedColumns, Json.Serialize(request.Id));
		}

		/// <summary>
		/// Регистрирует клиентский скрипт установки структуры краткого представления.
		/// </summary>
		public virtual void RegisterUpdateQuickViewColumnsResponse() {
			// Sends the current quick view columns; unlike the structure script, no flag prevents
			// sending them again.
			string serializedColumns = Json.Serialize(CurrentStructure.QuickViewColumns,
				new DataSourceStructureColumnCollectionJsonConverter());
			ScriptManager.AddScript("{0}.onUpdateQuickViewColumnsResponse({1});", ClientID, serializedColumns);
		}

		/// <summary>
		/// Загружает строки из источника данных.
		/// </summary>
		/// <param name="request">Запрос на выполнение загрузки записей из источника данных. Если указать значение null, то
		/// задаст значение по умолчанию значения свойства <see cref="HierarchicalColumnValue"/>.</param>
		public void LoadRows(DataSourceRequest request = null) {
			// Steps, in order: PrepareFilters, BeforeLoad, the structure filters, GetRows, Loaded,
			// then the structure and row scripts, LoadRowsResponseRegistered, and finally the
			// summary. The return value of GetRows is not used; the client receives Rows.
			request = request ?? new DataSourceRequest {
				HierarchicalColumnValue = HierarchicalColumnValue
			};
			var args = new DataSourceEventArgs {
				Request = request
			};
			OnPrepareFilters(args);
			OnBeforeLoad(args);
			ApplyCurrentStructureFilters(request);
			GetRows(request);
			OnLoaded(args);
			// Computed before RegisterLoadStructureScript sets the flag, so the summary is loaded
			// only when the structure is sent in this same call. For example, the first load with
			// IsLoadSummary on loads the summary, and a later load with the flag already set does
			// not.
			bool registerLoadSummary = IsLoadSummary && !IsLoadStructureScriptRegistered;
			RegisterLoadStructureScript();
			RegisterLoadRowsScript(request);
			OnLoadRowsResponseRegistered(args);
			if (registerLoadSummary && !IgnoreLoadSummary) {
				LoadSummary(null);
			}
		}

		/// <summary>
		/// Инициализирует перезагрузку профиля.
		/// </summary>
		public void InitializeProfile() {
			var basePage = Page as Norlelia.UI.WebControls.Page;
			// Skipped in design mode, when this control or the page does not use profiles, while
			// the page is unloading, or once the profile has been applied.
			if (IsDesignMode || !UseProfile || !basePage.UseProfile || basePage.IsUnload || IsProfileReaded) {
				return;
			}
			ProfileData pageProfileData = basePage.ProfileData;
			if (pageProfileData == null) {
				return;
			}
			// The flag is set once page profile data exists, even if there is no schema or no
			// entry for this control, so there is no retry later.
			IsProfileReaded = true;
			if (_schema == null) {
				return;
			}
			// The profile entry is found by ClientID; each stored value is a JSON array string.
			ProfileDataItem profileItem = pageProfileData[ClientID];
			if (profileItem == null) {
				return;
			}
			if (profileItem.Values.ContainsKey(StructureProfilePropertyName)) {
				JArray jContent;
				var structure = (string)profileItem.Values[StructureProfilePropertyName];
				jContent = (JArray)Json.Deserialize(structure);
				ApplyColumnsProfileData(jContent);
			}
			if (profileItem.Values.ContainsKey(StructureQuickViewColumnsProfilePropertyName)) {
				JArray jContent;
				var structure = (string)profileItem.Values[StructureQuickViewColumnsProfilePropertyName];
				jContent = (JArray)Json.Deserialize(structure);
				ApplyQuickViewColumnsProfileData(jContent);
			}
		}

		/// <summary>
		/// Вставляет новую запись в источник данных.
		/// </summary>
		/// <param name="row">Сущность, которая буедт вставлена.</param>
		public void Insert(Entity row, object targetRowPrimaryColumnValue = null,
			ItemMovePosition insertPosition = ItemMovePosition.Below) {
			// A null row is ignored. DoBeforeInsert runs before BeforeInsert handlers, and the
			// structure is sent before the row. The request id is sent as null.
			if (row == null) {
				return;
			}
			var args = new DataSourceEventArgs {
				Row = row
			};
			DoBeforeInsert(row);
			OnBeforeInsert(args);
			RegisterLoadStructureScript();
			// With no target row and a hierarchical schema, the row is appended under its parent,
			// taken from its hierarchy column value.
			if (targetRowPrimaryColumnValue == null && row.Schema.HierarchyColumn != null) {
				targetRowPrimaryColumnValue = row.GetColumnValue(row.Schema.HierarchyColumn);
				insertPosition = ItemMovePosition.Append;
			}
			string serializedRow = Json.Serialize(row, new EntityJsonConverter());
			ScriptManager.AddScript("{0}.onInsertResponse({1}, {2}, {3}, {4});",
				ClientID, serializedRow, Json.Serialize(null), JsonConvert.SerializeObject(targetRowPrimaryColumnValue),
				Json.Serialize(insertPosition.ToString()));
			DoAfterInsert(row);
		}

		/// <summary>
		/// Устанавливает активную строку по первичному ключу.
		/// </summary>
		/// <param name="primaryColumnValue">Первичный ключ.</param>
		public void SetActiveRow(Guid primaryColumnValue) {
			// The key is always stored, even when server active row tracking is off and
			// DoSetActiveRow returns at once.
			if (ActiveRowPrimaryColumnValue != primaryColumnValue) {
				_activeRowPrimaryColumnValue = primaryColumnValue;
			}
			DoSetActiveRow(primaryColumnValue);
		}

		/// <summary>
		/// Устанавливает активную строку.
		/// </summary>
		/// <param name="row">Сущность, которая будет установлена в качестве текущей актиной строки.</param>
		public void SetActiveRow(Entity row) {
			// The same key keeps the current instance and sets each of its changed values on it
			// again, so the passed row is not adopted. A different row replaces the active row,
			// and the change handler moves to it. The stored key is not updated here.
			if (!EnableServerActiveRow) {
				return;
			}
			if (row == null) {
				DoSetActiveRowNull();
				return;
			}
			bool activeRowIsEmpty = ActiveRow == null;
			if (!activeRowIsEmpty && ActiveRow.PrimaryColumnValue == row.PrimaryColumnValue) {
				var changedColumnValues = ActiveRow.GetChangedColumnValues();
				foreach (EntityColumnValue columnValue in changedColumnValues) {
					ActiveRow.SetColumnValue(columnValue.Column, columnValue.Value);
				}
				return;
			}
			if (!activeRowIsEmpty && ActiveRow.PrimaryColumnValue != row.PrimaryColumnValue) {
				ActiveRow.ColumnValueChanged -= ActiveRowColumnValueChanged;
			}
			ActiveRow = row;
			ActiveRow.ColumnValueChanged += ActiveRowColumnValueChanged;
		}

		/// <summary>
		/// Устанавливает активной строкой строку с указанным индексом.
		/// </summary>
		/// <param name="index">Индекс строки, которая будет делана активной. По умолчанию равен 0.</param>
		public void SetClientActiveRow(int index = 0) {
			// Client-only: makes the row at this index active in the client; the server active row
			// is not changed.
			ScriptManager.AddScript("{0}.setActiveRow({1});", ClientID, index);
		}

		/// <summary>
		/// Устанавливает активной строкой строку с указанным первичным ключом <paramref name="primaryColumnValue"/>
		/// в клиентском коде.
		/// </summary>
		public void SetClientActiveRow(Guid primaryColumnValue, bool silentMode = false) {
			// Updates the server row first, then the key, then the client; silentMode is passed
			// through to the client call.
			DoSetActiveRow(primaryColumnValue);
			_activeRowPrimaryColumnValue = primaryColumnValue;
			ScriptManager.AddScript("{0}.setActiveRow({1}, {2});", ClientID,
				Json.Serialize(primaryColumnValue, new GuidJsonConverter()),
				Json.Serialize(silentMode));
		}

		/// <summary>
		/// Устанавливает активной строкой строку <paramref name="row"/>.
		/// </summary>
		public void SetClientActiveRow(Entity row, bool silentMode = false) {
			// Sends the whole row as JSON, after making sure the client has the structure.
			SetActiveRow(row);
			_activeRowPrimaryColumnValue = row.PrimaryColumnValue;
			RegisterLoadStructureScript();
			ScriptManager.AddScript("{0}.setActiveRow({1}, {2});", ClientID,
				Json.Serialize(row, new EntityJsonConverter()), Json.Serialize(silentMode));
		}

		/// <summary>
		/// Сохраняет незачтенные источником данных изменения в коллекции <paramref name="request.Values"/> в
		/// коллекцию строк <see cref="Rows"/>.
		/// </summary>
		/// <param name="request">Настройки запроса <see cref="DataSourceRequest"/> на сохранение записи.</param>
		public virtual void Save(DataSourceRequest request) {
			// SaveRowHandler does the work; a cancel sends no response. On success the pending
			// column changes are dropped and the posted values are echoed with the request id. On
			// error the client is told, SaveError is raised, and the exception is rethrown unless
			// a handler set IsHandled.
			if (request == null)
				throw new ArgumentNullOrEmptyException("request");
			var args = new DataSourceEventArgs {
				Request = request
			};
			try {
				SaveRowHandler(args);
				if (args.Cancel) {
					return;
				}
				ActiveRowChangedColumns.Clear();
				ScriptManager.AddScript("{0}.onSaveResponse({1}, {2});", ClientID, Json.Serialize(request.Values),
					Json.Serialize(request.Id));
			} catch(Exception e) {
				args.Exception = e;
				ScriptManager.AddScript("{0}.onSaveException({1});", ClientID, Json.Serialize(request.Id));
				OnSaveError(args);
				if (!args.IsHandled) {
					throw;
				}
			}
		}

		/// <summary>
		/// Client-only removal; nothing changes on the server and no request id is sent.
		/// </summary>
		public void RemoveClientRow(Guid primaryColumnValue) {
			ScriptManager.AddScript("{0}.onRemoveResponse({1}, {2});", ClientID,
				Json.Serialize(primaryColumnValue, new GuidJsonConverter()),
				Json.Serialize(null));
		}

		/// <summary>
		/// Удаляет запись.
		/// </summary>
		/// <param name="primaryColumnValue">Первичный ключ удаляемой записи.</param>
		public void Remove(Guid primaryColumnValue) {
			// Wraps Remove(DataSourceRequest) for a bare key; any exception, including the
			// empty-key check, sends onRemoveException and raises RemoveError, and is rethrown
			// unless handled.
			var request = new DataSourceRequest { PrimaryColumnValue = primaryColumnValue };
			DataSourceEventArgs e;
			try {
				Remove(request);
			} catch (Exception ex) {
				e = new DataSourceEventArgs {
					Request = request,
					Exception = ex
				};
				ScriptManager.AddScript("{0}.onRemoveException({1});", ClientID, Json.Serialize(request.Id));
				OnRemoveError(e);
				if (!e.IsHandled) {
					throw;
				}
			}
		}

		/// <summary>
		/// Перемещает указанную строку в коллекции строк в клиентском коде.
		/// </summary>
		/// <param name="primaryColumnValue">Перключ перемещаемой строки.</param>
		/// <param name="targetRowPrimaryColumnValue">Первичный ключ строки, с которой выполняется ассоциация.</param>
		/// <param name="movePosition">Перключ строки, относительно которой осуществляется перемещение, в значение
		/// перечисления <see cref="ItemMovePosition"/>.</param>
		/// <remarks><paramref name="targetRowPrimaryColumnValue"/> должен быть записан с помощью компонента
		/// <see cref="ClientConfigWriter"/>.</remarks>
		public void Move(object primaryColumnValue, object targetRowPrimaryColumnValue,
			ItemMovePosition movePosition = ItemMovePosition.Below) {
			// Client-only move; both keys are serialized with JsonConvert as given, and the
			// position is sent as its enum name.
			ScriptManager.AddScript("{0}.move({1}, {2}, {3});", ClientID,
				JsonConvert.SerializeObject(primaryColumnValue),
				JsonConvert.SerializeObject(targetRowPrimaryColumnValue), Json.Serialize(movePosition.ToString()));
		}

		/// <summary>
		/// Загружает строку из источника данных.
		/// </summary>
		/// <param name="primaryColumnValue">Первичный ключ добавленной записи.</param>
		/// <param name="request">Объект запроса. Если будет передан объект с заполненным свойством <see cref="DataSourceRequest.PrimaryColumnValue"/>,
		/// <paramref name="primaryColumnValue"/> не будет применен.</param>
		public void LoadRow(Guid primaryColumnValue, DataSourceRequest request = null) {
			// A non-empty key already in the request wins over the argument.
			// Schema.HierarchyColumn stays null for the whole inner LoadRow call and is restored
			// afterwards, even on error.
			DataSourceRequest actualRequest = request ?? new DataSourceRequest();
			if (GuidUtilities.IsEmpty(actualRequest.PrimaryColumnValue)) {
				actualRequest.PrimaryColumnValue = primaryColumnValue;
			}
			EntitySchemaColumn hierarchyColumn = Schema.HierarchyColumn;
			try {
				Schema.HierarchyColumn = null;
				LoadRow(actualRequest);
			} finally {
				Schema.HierarchyColumn = hierarchyColumn;
			}
		}

		/// <summary>
		/// Создает новую группу фильтров и помещает ее в конец корневой группы (логические И применяются ко всем
		/// элементам).
		/// </summary>
		/// <param name="groupName">Имя группы.</param>
		/// <returns>Созданный экземпляр класса <see cref="DataSourceFilterCollection" />.</returns>
		public DataSourceFilterCollection CreateFiltersGroup(string groupName = null) {
			// The new group joins its items with And.
			return CurrentStructure.CreateFiltersGroup(groupName, LogicalOperationStrict.And);
		}

		/// <summary>
		/// Ищет критерий фильтрации по указанному имени.
		/// </summary>
		/// <param name="name">Имя критерия.</param>
		/// <returns>Если критерий найден, то ссылка на экземпляр класса <see cref="DataSourceFilter" />, иначе null.</returns>
		public DataSourceFilter FindFilterByName(string name) {
			// Searches the whole filter tree of the current structure; a match that is a group
			// rather than a filter gives null.
			return CurrentStructure.Filters.FindByName(name) as DataSourceFilter;
		}

		/// <summary>
		/// Ищет группу критериев фильтрации по указанному имени.
		/// </summary>
		/// <param name="name">Имя группы.</param>
		/// <returns>Если группа найдена, то ссылка на экземпляр класса <see cref="DataSourceFilterCollection" />, иначе null.</returns>
		public DataSourceFilterCollection FindFiltersGroupByName(string name) {
			// A match that is a single filter rather than a group gives null.
			return CurrentStructure.Filters.FindByName(name) as DataSourceFilterCollection;
		}

		/// <summary>
		/// Ищет критерий фильтрации по указанному идентификатору.
		/// </summary>
		/// <param name="uId">Идентификатор критерия.</param>
		/// <returns>Если критерий найден, то ссылка на экземпляр класса <see cref="DataSourceFilter" />, иначе null.</returns>
		public DataSourceFilter FindFilterByUId(Guid uId) {
			// Lookup by UId across the current structure's filter tree;
			// InternalUpdateFilterHandler relies on it.
			return CurrentStructure.Filters.FindByUId(uId) as DataSourceFilter;
		}

		/// <summary>
		/// Ищет группу критериев фильтрации по указанному идентификатору.
		/// </summary>
		/// <param name="uId">Идентификатор группы.</param>
		/// <returns>Если группа найдена, то ссылка на экземпляр класса <see cref="DataSourceFilterCollection" />,
		/// иначе null.</returns>
		public DataSourceFilterCollection FindFiltersGroupByUId(Guid uId) {
			// Group lookup by UId, used by InternalUpdateFiltersGroupHandler.
			return CurrentStructure.Filters.FindByUId(uId) as DataSourceFilterCollection;
		}

		/// <summary>
		/// Создает выражение фильтра со слолбцом <paramref name="leftExpressionColumnPath"/> на основе схемы
		/// <see cref="Schema"/> и типом сравнения <paramref name="comparisonType"/>.
		/// </summary>
		/// <param name="comparisonType">Тип сравнения.</param>
		/// <param name="leftExpressionColumnPath">Левое выражение фильтра.</param>
		/// <param name="rightExpressionParameterValues">Значения параметров правого выражения фильтра в
		/// порядке добавления.</param>
		/// <returns>Созданный экземпляр фильтра.</returns>
		public DataSourceFilter CreateFilterWithParameters(FilterComparisonType comparisonType,
			string leftExpressionColumnPath, params object[] rightExpressionParameterValues) {
			// Builds the filter against Schema, e.g. LoadRow uses it for an Equal filter on the
			// primary column with the requested key.
			return CurrentStructure.CreateFilterWithParameters(Schema, comparisonType, leftExpressionColumnPath,
				rightExpressionParameterValues);
		}

		/// <summary>
		/// Создает выражение фильтра со слолбцом <paramref name="leftExpressionColumnMetaPath"/> на основе схемы
		/// <see cref="Schema"/> и типом сравнения <paramref name="comparisonType"/>.
		/// </summary>
		/// <param name="comparisonType">Тип сравнения.</param>
		/// <param name="leftExpressionColumnMetaPath">Метапуть до колонки выражения фильтра по иерархии.</param>
		/// <param name="rightExpressionParameterValues">Значения параметров правого выражения фильтра в порядке добавления.</param>
		/// <returns>Созданный экземпляр фильтра.</returns>
		public DataSourceFilter CreateFilterWithParametersByMetaPath(FilterComparisonType comparisonType,
			string leftExpressionColumnMetaPath, params object[] rightExpressionParameterValues) {
			// Same as above, but the left column is given by meta path.
			return CurrentStructure.CreateFilterWithParametersByMetaPath(Schema, comparisonType,
				leftExpressionColumnMetaPath, rightExpressionParameterValues);
		}

		/// <summary>
		/// Создает выражение фильтра со слолбцом <paramref name="leftExpressionColumnMetaPath"/> на основе схемы
		/// <see cref="Schema"/> и типом сравнения <paramref name="comparisonType"/>.
		/// </summary>
		/// <param name="comparisonType">Тип сравнения.</param>
		/// <param name="leftExpressionColumnMetaPath">Метапуть до колонки выражения фильтра по иерархии.</param>
		/// <param name="useDisplayValue">Флаг поиска по значениям колонки-отображения.</param>
		/// <param name="rightExpressionParameterValues">Значения параметров правого выражения фильтра в порядке
		/// добавления.</param>
		/// <returns>Созданный экземпляр фильтра.</returns>
		public DataSourceFilter CreateFilterWithParametersByMetaPath(
			FilterComparisonType comparisonType, string leftExpressionColumnMetaPath,
			bool useDisplayValue, params object[] rightExpressionParameterValues) {
			// As above, with useDisplayValue choosing whether the filter compares against the
			// lookup's display value.
			return CurrentStructure.CreateFilterWithParametersByMetaPath(Schema, comparisonType,
				leftExpressionColumnMetaPath, useDisplayValue, rightExpressionParameterValues);
		}

		#endregion

		#region Methods: Private, IPostBackHandler

		/// <summary>
		/// The framework calls this explicit implementation on postback; it forwards to the
		/// protected LoadPostData.
		/// </summary>
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return LoadPostData(postDataKey, postCollection);
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent() {
		}

		#endregion
	}
}

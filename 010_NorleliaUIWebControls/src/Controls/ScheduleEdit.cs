/*
 * Server-side wrapper for a Silverlight schedule editor that shows tasks from an EntityDataSource
 * found by its id, using configured start-date, due-date and task-text column names. The settings
 * live in ViewState. They are saved to metadata under short keys by WriteMetaData and read back by
 * ApplyMetaDataValue, and are sent to the client by WriteInitialConfig. On postback the period the
 * client has focused is read from two hidden fields. The CreateTask Ajax event inserts and saves a
 * new row. The public methods drive the client by queueing script calls through ScriptManager,
 * including row configs built per row by the GetRowConfigHandler delegate.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.Entities;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Controls
{
	#region	Class: ScheduleEdit

	/// <summary>
	/// Элемент управления, предоставляющий встроенный редактор расписания.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ScheduleEdit")]
	[DesignModeProperty(Name = "DataSourceId", UsageType = DesignModeUsageType.Data, DefValue = "", Group = "Data", Position = 1, MetaPropertyName = DataSourceIdPropertyName,
		ValuesProvider = "PageSchemaControlProvider")]

	[DesignModeProperty(Name = "StartDateColumnName", UsageType = DesignModeUsageType.Data, DefValue = "", Group = "Data", Position = 3, MetaPropertyName = StartDateColumnNamePropertyName, IsRequired = true)]

	[DesignModeProperty(Name = "DueDateColumnName", UsageType = DesignModeUsageType.Data, DefValue = "", Group = "Data", Position = 4, MetaPropertyName = DueDateColumnNamePropertyName, IsRequired = true)]

	[DesignModeProperty(Name = "TaskTextColumnName", UsageType = DesignModeUsageType.Data, DefValue = "", Group = "Data", Position = 2, MetaPropertyName = TaskTextColumnNamePropertyName, IsRequired = true)]

	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Code, ForeignPackageEditMode = ForeignPackageEditMode.Add)]
	[DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.Code)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Code, MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "Source", UsageType = DesignModeUsageType.Code)]

	public class ScheduleEdit : SilverlightContainerBase, IPostBackDataHandler
	{
		/// <summary>
		/// These metadata keys must match the MetaPropertyName values in the class attributes.
		/// WriteMetaData and ApplyMetaDataValue must also use the same key for each setting.
		/// </summary>
		private const string DataSourceIdPropertyName = "FG1";
		private const string StartDateColumnNamePropertyName = "FG2";
		private const string DueDateColumnNamePropertyName = "FG3";
		private const string TaskTextColumnNamePropertyName = "FG4";
		private const string AjaxEventsPropertyName = "FG5";

		#region Fields: Private

		/// <summary>
		/// Keeps the base LoadPostData result, which is returned when the focused dates are not
		/// both posted.
		/// </summary>
		private bool _baseLoadPostData;
		private ScheduleEditAjaxEvents _ajaxEvents;
		/// <summary>
		/// Cache flag for the DataSource lookup. The DataSourceId setter clears it so the next
		/// access searches again.
		/// </summary>
		private bool _isDataSourceInitialized;
		private EntityDataSource _dataSource;
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultDataSourceId = string.Empty;

		private string _jsonFocusedStartDate = string.Empty;
		private string _jsonFocusedEndDate = string.Empty;
		/// <summary>
		/// These are construction-time values that stay until LoadPostData receives both posted
		/// dates.
		/// </summary>
		private DateTime _focusedStartDate = DateTime.Now;
		private DateTime _focusedEndDate = DateTime.Now;
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ScheduleEdit"/>.
		/// </summary>
		public ScheduleEdit() {
			// Both constructors register the same scriptable events, so a clone raises the same
			// Silverlight events as its source.
			StringLists.Add("Norlelia.UI.WebControls.DateTime");
			RegisterSilverlightScriptableEvents();
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ScheduleEdit"/>.
		/// </summary>
		/// <param name="source">Экземпляр класса <see cref="ScheduleEdit"/>, содержащий исходные параметры для копирования.</param>
		public ScheduleEdit(ScheduleEdit source) : base(source) {
			// Ajax events are deep-copied only if the source has already created them, so an
			// untouched source does not force creation here.
			if (source._ajaxEvents != null) {
				AjaxEvents = new ScheduleEditAjaxEvents(source._ajaxEvents);
			}
			// Copying only a non-default id leaves ViewState empty otherwise, so the copy falls
			// back to its own default.
			if (source.DataSourceId != _defaultDataSourceId) {
				DataSourceId = source.DataSourceId;
			}
			StartDateColumnName = source.StartDateColumnName;
			DueDateColumnName = source.DueDateColumnName;
			TaskTextColumnName = source.TaskTextColumnName;
			RegisterSilverlightScriptableEvents();
		}
		#endregion

		#region Properties: ConfigOptions

		/// <summary>
		/// Получает уникальное имя, необходимое для идентификации экземпляра компонента на клиенте.
		/// </summary>
		private string UniqueName {
			get { return ClientID; }
		}

		private string JsonFocusedStartDate {
			get { return _jsonFocusedStartDate; }
		}

		private string JsonFocusedEndDate {
			get { return _jsonFocusedEndDate; }
		}

		/// <summary>
		/// Получает имя типа элемента управления на клиенте. Только для чтения.
		/// </summary>
		/// <value>Имя типа элемента управления на клиенте.</value>
		public override string XTypeName
		{
			get
			{
				return "scheduleedit";
			}
		}

		/// <summary>
		/// Получает или задает имя источника данных, в котором находятся отображаемые данные.
		/// </summary>
		[IDReferenceProperty(typeof(EntityDataSource))]
		[DefaultValue("")]
		[Category("Config Options")]
		virtual public string DataSourceId
		{
			get
			{
				object dataSourceIdViewStateObject = ViewState["DataSourceId"];
				if (dataSourceIdViewStateObject != null)
				{
					// A value set explicitly in ViewState wins, even an empty string.
					return (string)dataSourceIdViewStateObject;
				}
				return _defaultDataSourceId;
			}
			set
			{
				ViewState["DataSourceId"] = value;
				_isDataSourceInitialized = false;
			}
		}

		/// <summary>
		/// Получает или задает имя колонки с датой начала задачи.
		/// </summary>
		[DefaultValue("")]
		[Category("Config Options")]
		virtual public string StartDateColumnName
		{
			// A missing ViewState entry reads as an empty string, never null, so later name
			// comparisons and the defaults in config writing are safe against null.
			get => (string)ViewState["StartDateColumnName"] ?? string.Empty;
			set {
				ViewState["StartDateColumnName"] = value;
			}
		}

		/// <summary>
		/// Получает или задает имя колонки с датой завершения задачи.
		/// </summary>
		[DefaultValue("")]
		[Category("Config Options")]
		virtual public string DueDateColumnName
		{
			get => (string)ViewState["DueDateColumnName"] ?? string.Empty;
			set {
				ViewState["DueDateColumnName"] = value;
			}
		}

		/// <summary>
		/// Получает или задает имя колонки с текстом задачи.
		/// </summary>
		[DefaultValue("")]
		[Category("Config Options")]
		virtual public string TaskTextColumnName
		{
			get => (string)ViewState["TaskTextColumnName"] ?? string.Empty;
			set {
				ViewState["TaskTextColumnName"] = value;
			}
		}

		public DateTime FocusedStartDate
		{
			get { return _focusedStartDate; }
		}

		public DateTime FocusedEndDate
		{
			get { return _focusedEndDate; }
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Получает список ajax-событий элемента управления.
		/// </summary>
		[ViewStateMember]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ScheduleEditAjaxEvents AjaxEvents
		{
			get
			{
				// Created on first access. When the control already tracks view state, tracking
				// starts at once so that later changes to the events are saved.
				if (_ajaxEvents == null)
				{
					_ajaxEvents = new ScheduleEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState)
					{
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set
			{
				// Used by the copy constructor. It re-parents the copied events to this control
				// before they are initialized.
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState)
				{
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		/// <summary>
		/// Получает источник данных, в котором находятся данные, присвоенные элементу управления <see cref="ScheduleEdit"/>.
		/// </summary>
		public EntityDataSource DataSource
		{
			get
			{
				if (_isDataSourceInitialized)
				{
					return _dataSource;
				}
				// The result is cached even when no control is found, so a null stays until
				// DataSourceId is set again.
				_dataSource = ControlUtilities.FindControl<EntityDataSource>(this,	DataSourceId, true);
				_isDataSourceInitialized = true;
				return _dataSource;
			}
		}

		/// <summary>
		/// Must be assigned before GetRowsConfig, DataLoaded or RowUpdated run. They invoke it
		/// directly for every row.
		/// </summary>
		public virtual OnGetRowConfig GetRowConfigHandler {
			get; set;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Регестрирует подписки на серверные события компонента <see cref="SilverlightContainerBase"/>.
		/// </summary>
		private void RegisterSilverlightScriptableEvents() {
			ScriptableEvents.Add(new SilverlightScriptableEvent {Name = "TaskPropertiesChanged"});
			ScriptableEvents.Add(new SilverlightScriptableEvent {Name = "FocusedTaskChanged"});
			ScriptableEvents.Add(new SilverlightScriptableEvent {Name = "TaskDblClick"});
			ScriptableEvents.Add(new SilverlightScriptableEvent {Name = "FocusedPeriodChanged"});
			ScriptableEvents.Add(new SilverlightScriptableEvent {Name = "DirectlyCreateTask"});
			ScriptableEvents.Add(new SilverlightScriptableEvent {Name = "TimeStepChanged"});
		}

		#endregion

		#region Methods: EventHandlers

		private void OnCreateTask(object sender, AjaxEventArgs e) {
			// The client sends column values as a JSON object keyed by column name. Only the
			// primary column and the three configured columns are copied, and all other keys are
			// ignored.
			var anyObject = Json.Deserialize(e.ExtraParameters["columnValues"]);
			var rowValues = anyObject as JObject;
			var row = DataSource.CreateRow(true);
			// Every task created here is marked to appear in the scheduler, whatever the client
			// sent.
			row.SetColumnValue("ShowInScheduler", true);
			var childs = rowValues.Children();
			foreach (JProperty child in childs) {
				if (child.Name == DataSource.CurrentStructure.PrimaryColumnName) {
					// The primary value is taken from the client, so the row keeps the id the
					// client already uses. A value that is not a Guid makes the Guid constructor
					// throw.
					row.PrimaryColumnValue = new Guid((string) child.Value);
					continue;
				}
				if (child.Name == TaskTextColumnName) {
					row.SetColumnValue(child.Name, (string) child.Value);
					continue;
				}
				if (child.Name == DueDateColumnName) {
					// Date strings go through DateTime.Parse with the server's current culture. An
					// unparsable value throws and the row is not saved.
					row.SetColumnValue(child.Name, DateTime.Parse((string) child.Value));
					continue;
				}
				if (child.Name == StartDateColumnName) {
					row.SetColumnValue(child.Name, DateTime.Parse((string) child.Value));
				}
			}
			// The row is reloaded into the data source only after a successful save, so a failed
			// save leaves the data source unchanged.
			if (row.Save(true, true)) {
				DataSource.LoadRow(row.PrimaryColumnValue);
			}
		}

		#endregion

		#region Methods: Protected

		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// The base handler always runs first, so its own post data is processed even when the
			// dates are present.
			_baseLoadPostData = base.LoadPostData(postDataKey, postCollection);

			string jsonStartDate = ControlUtilities.HtmlDecode(postCollection[ClientID + "_SE_StartDate"]);
			string jsonEndDate = ControlUtilities.HtmlDecode(postCollection[ClientID + "_SE_EndDate"]);

			// The focused period changes only when both hidden fields are non-empty. Returning
			// true then reports the post data as changed.
			if (!String.IsNullOrEmpty(jsonStartDate) && !String.IsNullOrEmpty(jsonEndDate)) {
				_focusedStartDate = (DateTime)DataTypeUtilities.ValueAsType(Json.Deserialize(jsonStartDate), typeof(DateTime));
				_focusedEndDate = (DateTime)DataTypeUtilities.ValueAsType(Json.Deserialize(jsonEndDate), typeof(DateTime));
				return true;
			} else {
				return _baseLoadPostData;
			}
		}

		/// <summary>
		/// Вызывается при загрузке элемента управления.
		/// </summary>
		/// <param name="e">Объект <see cref="EventArgs"/>, содержащий данные события.</param>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// This runs on every load, so the client hook, the columnValues parameter and the
			// server handler for CreateTask are in place before Ajax events are raised.
			AjaxEvents.CustomEvent.OnClientEvent = string.Format("{0}.onScheduleEditCustomEvent(sender,args)", ClientID);
			AjaxEvents.CreateTask.ExtraParameters.Add(new Parameter("columnValues", "columnValues", ParameterMode.Raw));
			AjaxEvents.CreateTask.Event += OnCreateTask;
		}

		/// <summary>
		/// Применяет настройки, описанные в метаданных.
		/// </summary>
		/// <param name="reader">Объект, инкапсулирующий метаданные.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DataSourceIdPropertyName:
					DataSourceId = reader.GetStringValue();
					break;
				case StartDateColumnNamePropertyName:
					StartDateColumnName = reader.GetStringValue();
					break;
				case DueDateColumnNamePropertyName:
					DueDateColumnName = reader.GetStringValue();
					break;
				case TaskTextColumnNamePropertyName:
					TaskTextColumnName = reader.GetStringValue();
					break;
				case AjaxEventsPropertyName:
					// The Ajax events are a nested object. ReadInto and ReadOut bracket it, so the
					// reader comes back to this level for the next key.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Выполняет заключительную настройку объекта: второй этап десериализации.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		#endregion

		#region Methods: Public

		#region Method: WriteInitialConfig

		/// <summary>
		/// Записывает начальные настройки компонента в объект, занимающийся сериализацией.
		/// Сериализация осуществляется в JSON-конфигурацию.
		/// </summary>
		/// <param name="writer">Объект, в который производится настройка.</param>
		/// <param name="owner">Объект, который настраивается во время выполнения.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// The id is converted to the client id of the data source control, and it is omitted
			// when it equals the default.
			writer.WriteValue("dataSource", new ToClientIdJsonConverter(), DataSourceId, _defaultDataSourceId, ConfigOwner);
			writer.WriteValue("startDateColumnName", StartDateColumnName, string.Empty);
			writer.WriteValue("dueDateColumnName", DueDateColumnName, string.Empty);
			writer.WriteValue("taskTextColumnName", TaskTextColumnName, string.Empty);
		}
		#endregion

		/// <summary>
		/// Создает дубликат текущего экземпляра класса <see cref="ScheduleEdit"/>.
		/// </summary>
		/// <returns>Экземпляр класса <see cref="ScheduleEdit"/>.</returns>
		public override object Clone() {
			return new ScheduleEdit(this);
		}

		/// <summary>
		/// Производит сериализацию компонента, описанного в схеме.
		/// Десериализация осуществляется функцией <see cref="ScheduleEdit.ApplyMetaDataValue"/>.
		/// </summary>
		/// <param name="writer">Объект, управляющий сериализацией.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(DataSourceIdPropertyName, DataSourceId, _defaultDataSourceId);
			writer.WriteValue(StartDateColumnNamePropertyName, StartDateColumnName, string.Empty);
			writer.WriteValue(DueDateColumnNamePropertyName, DueDateColumnName, string.Empty);
			writer.WriteValue(TaskTextColumnNamePropertyName, TaskTextColumnName, string.Empty);

			// The field is checked instead of the property, so serializing does not create an
			// empty events object.
			if (_ajaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				_ajaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// The TimeStep comes from the page profile data on a full request, or from the JObject in
		/// page.CustomData["tempData"] keyed by ClientID on an Ajax request. A saved TimeStep
		/// switches to the three-argument client call. For example, a stored 30 produces
		/// "id.setDisplayPeriod(start, end, 30);".
		/// </summary>
		public void SetDisplayPeriod(DateTime startDate, DateTime endDate) {
			var jsonStartDate = Json.Serialize(startDate, new CtorDateTimeJsonConverter());
			var jsonEndDate = Json.Serialize(endDate, new CtorDateTimeJsonConverter());
			object timeStep = null;
			var page = (Page)Page;
			var pattern = "{0}.setDisplayPeriod({1}, {2});";
			if (!Ext.IsAjaxRequest) {
				var profileData = page.ProfileData[ClientID];
				if (profileData != null) {
					timeStep = profileData.Values["TimeStep"];
				}
			} else {
				var tempData = "tempData";
				if (page.CustomData.ContainsKey(tempData)) {
					var responseCustomData = page.CustomData[tempData] as JObject;
					if (responseCustomData[ClientID] != null) {
						var scheduleProfileData = responseCustomData[ClientID] as JObject;
						if (scheduleProfileData["TimeStep"] != null) {
							// On the Ajax path the stored value is turned into a string before it
							// is inserted unquoted into the script.
							timeStep = ((JValue)scheduleProfileData["TimeStep"]).Value.ToString();
						}
					}
				}
			}
			if (timeStep != null) {
				pattern = "{0}.setDisplayPeriod({1}, {2}, {3});";
			}
			ScriptManager.AddScript(pattern, ClientID, jsonStartDate, jsonEndDate, timeStep);
		}

		public void RefreshData() {
			ScriptManager.AddScript("{0}.onScheduleEditLoadData();", ClientID);
		}

		public DataSourceRowConfigCollection GetRowsConfig(DataSource dataSource) {
			DataSourceRowConfigCollection configs = new DataSourceRowConfigCollection();
			DataSourceRowConfig curRowConfig;
			// Builds one config per row, in the order of the rows.
			foreach (var row in dataSource.Rows) {
				curRowConfig = GetRowConfigHandler(row);
				configs.Add(curRowConfig);
			}
			return configs;
		}

		#endregion

		#region Delegate Definitions

		public delegate DataSourceRowConfig OnGetRowConfig(Entity row);

		#endregion

		public void DataLoaded(object sender, DataSourceEventArgs e) {
			DataSource dataSource = (DataSource)sender;
			var configs = GetRowsConfig(dataSource);
			// An empty data source sends no addConfigs script.
			if (configs.Count > 0) {
				AddConfigs(configs);
			}
		}

		public void RowUpdated(object sender, DataSourceEventArgs e) {
			// A single updated row is always sent, as a one-item collection.
			var rowConfig = GetRowConfigHandler(e.Row);
			var configs = new DataSourceRowConfigCollection();
			configs.Add(rowConfig);
			AddConfigs(configs);
		}

		public void AddConfigs(DataSourceRowConfigCollection configs) {
			// The collection goes to the client as a raw JSON argument.
			ScriptManager.AddScript("{0}.addConfigs({1});",	ClientID, configs.ToJson());
		}

		public void ExportToFile() {
			ScriptManager.AddScript("{0}.exportToFile();", ClientID);
		}
	}

	#endregion
	/// <summary>
	/// Constant names for the config properties and column that the schedule row configs use.
	/// </summary>
	public class ScheduleEditKeyWords : DataSourceRowConfigKeyWords
	{
		#region Constant

		/// <summary>
		/// Ключевое слово, имя свойства конфигурации.
		/// </summary>
		public const string ConfigPropertyName = "config";

		/// <summary>
		/// Ключевое слово, начало имени свойства конфигурации, 
		/// хранящего имя колонки, соответствующей колонке с цветом заливки.
		/// </summary>
		public const string ColorPropertyName = "color";

		/// <summary>
		/// Ключевое слово, начало имени свойства конфигурации, хранящего имя колонки, соответствующей
		/// колонке с иконкой, показывающей важность записи.
		/// </summary>
		public const string ImportantIconPropertyName = "importantIcon";

		public const string TaskTypeIconPropertyName = "taskTypeIcon";

	    /// <summary>
	    /// Same column name that OnCreateTask sets to true on each new task.
	    /// </summary>
	    public const string SchowInScheduler = "ShowInScheduler";
		#endregion
	}
}

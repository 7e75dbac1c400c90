namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ScheduleEditAjaxEvents

	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// Представляет вспомогательный класс, предоставляющий управляемые по схеме AJAX-обработчики событий компонента
	/// <see cref="ScheduleEdit"/> пользовательского интерфейса.
	/// </summary>
	[DesignModeEvent(Name = "TaskDblClick", 
		Group = "Action", 
		MetaPropertyName = TaskDblClickPropertyName, 
		UsageType = DesignModeUsageType.Code, 
		Position = 1)]
	public class ScheduleEditAjaxEvents : SilverlightContainerAjaxEvents
	{
		/// <summary>
		/// Short metadata key under which TaskDblClick is stored; changing it breaks reading
		/// previously saved metadata.
		/// </summary>
		private const string TaskDblClickPropertyName = "FH1";
		
		#region Fields
		private PageComponentAjaxEvent _taskDblClick;
		private PageComponentAjaxEvent _createTask;
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ScheduleEditAjaxEvents"/>.
		/// </summary>
		/// <param name="parentControl">Родительский элемент управления.</param>
		public ScheduleEditAjaxEvents(WebControl parentControl) : base(parentControl)
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ScheduleEditAjaxEvents"/>.
		/// </summary>
		/// <param name="source">Экземпляр класса <see cref="ScheduleEditAjaxEvents"/>,
		/// содержащий исходные параметры для копирования.</param>
		public ScheduleEditAjaxEvents(ScheduleEditAjaxEvents source) : base(source)
		{
			if (source._taskDblClick != null) {
				_taskDblClick = new PageComponentAjaxEvent(source.TaskDblClick);
				_taskDblClick.ParentAjaxEvents = this;
			}
			if (source._createTask != null) {
				_createTask = new PageComponentAjaxEvent(source.CreateTask);
				_createTask.ParentAjaxEvents = this;
			}
		}
		#endregion

		#region Properties: Public

		#region AjaxEvent: TaskDblClick

		/// <summary>
		/// Получает событие <c>TaskDblClick</c>,
		/// вызываемое при двойном щелчке по задаче в пользовательском интерфейсе.
		/// </summary>
		/// <value>Объект, инкапсулирующий параметры события пользовательского интерфейса.
		/// <see cref="PageComponentAjaxEvent"/>.</value>
		[ListenerArgument(0, "taskId", typeof(string))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		virtual public PageComponentAjaxEvent TaskDblClick
		{
			get
			{
				// Created lazily, so reading this property always yields an event object and never
				// null.
				if (_taskDblClick == null) {
					_taskDblClick = new PageComponentAjaxEvent(this);
				}
				return _taskDblClick;
			}
		}
		
		#region AjaxEvent: CreateTask

		/// <summary>
		/// Получает событие <c>CreateTask</c>,
		/// вызываемое при создании задачи.
		/// </summary>
		/// <value>Объект, инкапсулирующий параметры события пользовательского интерфейса.
		/// <see cref="PageComponentAjaxEvent"/>.</value>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ListenerArgument(0, "columnValues", typeof(string))]
		virtual public PageComponentAjaxEvent CreateTask
		{
			get
			{
				if (_createTask == null) {
					_createTask = new PageComponentAjaxEvent(this);
				}
				return _createTask;
			}
		}

		#endregion

		#endregion

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Применяет настройки, описанные в метаданных.
		/// </summary>
		/// <param name="reader">Объект, инкапсулирующий метаданные.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case TaskDblClickPropertyName:
					reader.ReadInto();
					TaskDblClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Выполняет заключительную настройку объекта: второй этап десериализации.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Re-parenting after deserialization keeps TaskDblClick bound to this collection.
			TaskDblClick.ParentAjaxEvents = this;
		}

		#endregion

		#region Methods: Public

		#region Method: WriteInitialConfig

		/// <summary>
		/// Записывает начальные настройки элемента управления в объект, который занимается сериализацией.
		/// Сериализация осуществляется в JSON-конфигурацию.
		/// </summary>
		/// <param name="writer">Объект, в который производится настройка.</param>
		/// <param name="owner">Объект, который настраивается во время выполнения.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!TaskDblClick.IsDefault) {
				TaskDblClick.ArgumentList.Add("taskId");
				var converter = new AjaxEventJsonConverter {EventName = "TaskDblClick"};
				writer.WriteValue("taskdblclick", converter, TaskDblClick, null, ConfigOwner);
			}
			if (!CreateTask.IsDefault) {
				CreateTask.ArgumentList.Add("columnValues");
				var converter = new AjaxEventJsonConverter {EventName = "CreateTask"};
				writer.WriteValue("createTask", converter, CreateTask, null, ConfigOwner);
			}
		}
		#endregion

		public override object Clone() {
			return new ScheduleEditAjaxEvents(this);
		}

		/// <summary>
		/// Производит сериализацию событий, описанных в схеме.
		/// Десериализация осуществляется функцией <see cref="ScheduleEditAjaxEvents.ApplyMetaDataValue"/>.
		/// </summary>
		/// <param name="writer">Объект, управляющий сериализацией.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			if (_taskDblClick != null) {
				writer.WriteStartObject(TaskDblClickPropertyName);
				_taskDblClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

	#endregion
}

/*
 * Serves the server side of a web form field that edits the value of a process schema parameter,
 * with a companion Ajax event set that adds a "show mapping window" event. The control keeps its
 * value, data value type id and Required flag in ViewState. It writes them to the client config
 * together with a generated editor literal, the available value sources, the invalid sources and a
 * data provider. It reads posted data back through that provider. Both classes save and load
 * metadata under short property keys, and the control subscribes OnShowEditWindow to the mapping
 * event in OnInit; that handler places the serialized current value in session data under a
 * client-supplied key and queues the client's callback script.
 */
namespace Norlelia.UI.WebControls.Controls
{

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using Norlelia.Common;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Core.Store;
	using Norlelia.UI.WebControls.Utilities.Json;
	using DataValueType = Norlelia.Core.DataValueType;
	using Newtonsoft.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	/// <summary>
	/// События поля типа "Обработка: Значение параметра процесса".
	/// </summary>
	[DesignModeEvent(Name = "ShowMappingWindow", Group = "Action", Position = 4, UsageType = DesignModeUsageType.Designer, MetaPropertyName = "GZ1")]
	[DesignModeEvent(Name = "Focus", UsageType = DesignModeUsageType.Designer)]
	[DesignModeEvent(Name = "Blur", UsageType = DesignModeUsageType.Designer)]
	[DesignModeEvent(Name = "Change", UsageType = DesignModeUsageType.Both)]
	[DesignModeClass(DefEvent = "Change")]
	public class ProcessSchemaParameterValueEditAjaxEvents : FieldAjaxEvents
	{

		#region Constructors: Public

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ProcessSchemaParameterValueEditAjaxEvents(WebControl parentControl)
			: base(parentControl)
		{
		}

		/// <summary>
		/// Конструктор создания дубликата объекта.
		/// </summary>
		/// <param name="source">Исходный объект.</param>
		public ProcessSchemaParameterValueEditAjaxEvents(ProcessSchemaParameterValueEditAjaxEvents source)
			: base(source)
		{
			// When the source never created its mapping event, copying stops here, and the clone
			// later gets the lazily created default with the "key" and "callBackFunctionText"
			// parameters.
			if (source._showMappingWindow == null) {
				return;
			}
			// The copied event is re-pointed to this clone through ParentAjaxEvents, so it belongs
			// to the new collection rather than the source one.
			_showMappingWindow = new ComponentAjaxEvent(source.ShowMappingWindow) {
				ParentAjaxEvents = this
			};
			// The source field is known to be non-null here, so the property returns the existing
			// event and does not create a new one.
			ParameterCollection sourceParameters = source.ShowMappingWindow.ExtraParameters;
			if (sourceParameters.Count == 0) {
				return;
			}
			ParameterCollection resultParameters = _showMappingWindow.ExtraParameters;
			// Each source parameter that the copy's collection does not already contain is added
			// as a new Parameter built from its name, value and mode.
			foreach (Parameter parameter in sourceParameters) {
				if (resultParameters.Contains(parameter)) {
					continue;
				}
				resultParameters.Add(new Parameter(parameter.Name, parameter.Value, parameter.Mode));
			}
		}

		#endregion

		#region Constants: Private

		/// <summary>
		/// Metadata key for the mapping event; the DesignModeEvent attribute on this class uses the
		/// same key, so the two must stay in step.
		/// </summary>
		private const string ShowMappingWindowPropertyName = "GZ1";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Stays null until ShowMappingWindow is first read; WriteMetaData and
		/// CompleteApplyingMetaDataValues test the field so that they do not create the event just
		/// to process it.
		/// </summary>
		private ComponentAjaxEvent _showMappingWindow;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Событие браузера "Показать окно редактирования значения".
		/// </summary>
		/// <value>Ajax-событие.</value>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[ListenerArgument(0, "key", typeof(string))]
		[ListenerArgument(1, "callBackFunctionText", typeof(string))]
		public virtual ComponentAjaxEvent ShowMappingWindow
		{
			get
			{
				// On first access the event gets two Raw parameters, "key" and
				// "callBackFunctionText", matching the two ListenerArgument names;
				// OnShowEditWindow reads these same names from its event arguments.
				if (_showMappingWindow == null) {
					_showMappingWindow = new ComponentAjaxEvent(this);
					_showMappingWindow.ExtraParameters.Add(new Parameter("key", "key", ParameterMode.Raw));
					_showMappingWindow.ExtraParameters.Add(new Parameter("callBackFunctionText", "callBackFunctionText", ParameterMode.Raw));
				}
				return _showMappingWindow;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Применяет метаданные.
		/// </summary>
		/// <param name="reader"> Читатель метаданных. </param>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			// The base class handles its own keys first; this switch reacts only to the mapping
			// event key and ignores every other name.
			switch (reader.CurrentName) {
				case ShowMappingWindowPropertyName:
					// ReadInto and ReadOut enclose the nested event object, so the reader
					// continues at the parent level after the event's metadata.
					reader.ReadInto();
					ShowMappingWindow.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Выполняет завершение применения мета данных.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues()
		{
			// After all metadata values are applied, the event is linked back to this collection;
			// it may have been created while reading, through the ShowMappingWindow property.
			if (_showMappingWindow != null) {
				_showMappingWindow.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Записывает в конфигурацию начальные значения свойств.
		/// </summary>
		/// <param name="writer">Объект-сборщик.</param>
		/// <param name="owner">Владелец конфигурации.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// The event reaches the client config only when it differs from its default; its
			// argument list then gets the two names the client handler receives.
			if (!ShowMappingWindow.IsDefault) {
				ShowMappingWindow.ArgumentList.AddRange(new[] { "key", "callBackFunctionText" });
				var converter = new AjaxEventJsonConverter {
					EventName = "ShowMappingWindow"
				};
				// The event is written under the lowercase config key "showmappingwindow", using a
				// converter whose EventName is "ShowMappingWindow".
				writer.WriteValue("showmappingwindow", converter, ShowMappingWindow, null, ConfigOwner);
			}
		}

		/// <summary>
		/// См. <see cref="M:System.ICloneable.Clone"/>
		/// </summary>
		public override object Clone()
		{
			return new ProcessSchemaParameterValueEditAjaxEvents(this);
		}

		/// <summary>
		/// Записывает метаданные.
		/// </summary>
		/// <param name="writer"> Писатель метаданных. </param>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// The field is read instead of the property so that writing metadata never creates an
			// event that was never set up.
			if (_showMappingWindow != null) {
				writer.WriteStartObject(ShowMappingWindowPropertyName);
				_showMappingWindow.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

	/// <summary>
	/// Поле типа "Обработка: Значение параметра процесса".
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ProcessSchemaParameterValueEdit")]
	[DesignModeClass(UsageType = DesignModeUsageType.Designer)]
	[DesignModeGroup(Name = "Behaviour", Position = 5)]
	[DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.Both)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.Both)]
	[DesignModeProperty(Name = "Required", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "DataValueTypeUId", UsageType = DesignModeUsageType.Both, Group = "Data", ValuesProvider = "DataValueTypeProvider", IsRequired = true, Position = 3, MetaPropertyName = DataValueTypeUIdPropertyName)]
	[DesignModeGroup(Name = "Documentation", Position = 6)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Both, ForeignPackageEditMode = ForeignPackageEditMode.MetaDataEdit)]
	[DesignModeProperty(Name = "Width", Position = 8, UsageType = DesignModeUsageType.Both)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "EmptyText", Position = 5, UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "CaptionPosition", UsageType = DesignModeUsageType.Both)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Designer, Position = 6)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "AlignedByCaption", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "Margins", Position = 12, UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "Enabled", Position = 16, UsageType = DesignModeUsageType.Both)]
	[DesignModeProperty(Name = "Hidden", Position = 17, UsageType = DesignModeUsageType.Both)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Server, MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Designer)]
	public class ProcessSchemaParameterValueEdit: BaseEdit
	{

		#region Constructors: Public

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ProcessSchemaParameterValueEdit()
			: base()
		{
			// Default for DataValueTypeUId; the getter falls back to it, and WriteInitialConfig
			// and WriteMetaData pass it as the default value when they write the id.
			_defaultDataValueTypeUId = new Guid("{84ED6865-9692-4c98-AAED-4D15B96A95C2}");
		}

		/// <summary>
		/// Конструктор создания дубликата объекта.
		/// </summary>
		/// <param name="source">Исходный объект.</param>
		public ProcessSchemaParameterValueEdit(ProcessSchemaParameterValueEdit source)
			: base(source)
		{
			// The copy sets the same default and then copies the id through the property, which
			// also clears the cached DataValueType; Ajax events are copied only if the source had
			// created them.
			_defaultDataValueTypeUId = new Guid("{84ED6865-9692-4c98-AAED-4D15B96A95C2}");
			DataValueTypeUId = source.DataValueTypeUId;
			if (source._ajaxEvents != null) {
				AjaxEvents = new ProcessSchemaParameterValueEditAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Constants: Private

		// Metadata keys used both by the attributes above and by ApplyMetaDataValue and
		// WriteMetaData; metadata already stored under these keys is read back only while they
		// stay unchanged.
		private const string AjaxEventsPropertyName = "GY1";
		private const string DataValueTypeUIdPropertyName = "GY2";

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Значение по умолчанию для свойства <see cref="DataValueTypeUId"/>
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultDataValueTypeUId;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultReferenceSchemaUId = Guid.Empty;

		#endregion

		#region Fields: Private

		private ProcessSchemaParameterValueEditAjaxEvents _ajaxEvents;
		// Cache for the DataValueType property; the DataValueTypeUId setter clears it so the next
		// read looks the type up again.
		private DataValueType _dataValueType;
		// Cache for ConstValueEditor; once built, the same text, even an empty one, is returned
		// for the life of this instance.
		private string _constValueEditor;
		private ConfigValueCollection _configs;
		private List<ProcessSchemaParameterValueSource> _invalidSources;
		private ProcessSchemaParameterValueProvider _dataProvider;
		private Collection<Dictionary<string, object>> _lookupFilters;

		#endregion

		#region Вычисляемые свойства

		/// <summary>
		/// Обязательно для заполнения.
		/// </summary>
		/// <value>Истина, если поле обязательно для заполнения.</value>	
		public override bool Required
		{
			get {
				// A value stored in ViewState takes priority; otherwise the base default
				// _defaultRequired is returned.
				object result = ViewState["Required"];
				if (result != null) {
					return (bool)result;
				}
				return _defaultRequired;
			}
			set {
				ViewState["Required"] = value;
				// The setter keeps InvalidSources in step, so Const is listed exactly when
				// Required was last set to true; the Contains check prevents duplicates, e.g.
				// setting true twice still leaves one entry.
				bool requiredValueContains = InvalidSources.Contains(ProcessSchemaParameterValueSource.Const);
				if (value && !requiredValueContains) {
					InvalidSources.Add(ProcessSchemaParameterValueSource.Const);
				} else if (!value && requiredValueContains) {
					InvalidSources.Remove(ProcessSchemaParameterValueSource.Const);
				}
			}
		}

		/// <summary>
		/// Возвращает имя XType.
		/// </summary>
		/// <value>Имя XType.</value>
		public override string XTypeName
		{
			get {
				return "processschemaparametervalueedit";
			}
		}

		/// <summary>
		/// См. <see cref="T:Norlelia.UI.WebControls.Controls.IValueEdit"/>.
		/// </summary>
		[AjaxEventUpdate(MethodName = "SetValue")]
		public override object Value
		{
			get {
				// Never returns null: when ViewState has no value, each read builds a new empty
				// ProcessSchemaParameterValue without storing it, so ParameterValue returns a
				// different object each time until Value is assigned.
				object result = ViewState["Value"] ?? new ProcessSchemaParameterValue();
				return result;
			}
			set {
				ViewState["Value"] = value;
			}
		}

		#endregion

		#region Свойства: Public

		/// <summary>
		/// Возвращает или задает настройки Ajax-событий.
		/// </summary>
		/// <value>Настройки Ajax-событий.</value>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ViewStateMember]
		public virtual ProcessSchemaParameterValueEditAjaxEvents AjaxEvents
		{
			get {
				// Lazily created, given this control as owner, and set to track view state if
				// tracking has already started, so that later changes to the events are kept in
				// view state.
				if (_ajaxEvents == null) {
					_ajaxEvents = new ProcessSchemaParameterValueEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor; ParentControl is set explicitly so that a copied event
			// set belongs to this control instead of the source control.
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
		/// Получает и устанавливает идентификатор типа данных константного значения.
		/// </summary>
		/// <value>
		/// Идентификатор типа данных константного значения.
		/// </value>
		[AjaxEventUpdate(MethodName = "SetDataValueTypeUId")]
		public Guid DataValueTypeUId
		{
			get {
				var result = ViewState["DataValueTypeUId"];
				if (result == null) {
					return _defaultDataValueTypeUId;
				}
				return (Guid)result;
			}
			set {
				// Clearing the cached type first makes the next DataValueType read look up the new
				// id.
				_dataValueType = null;
				ViewState["DataValueTypeUId"] = value;
			}
		}

		/// <summary>
		/// Получает тип данных константного значения.
		/// </summary>
		/// <value>
		/// Тип данных константного значения.
		/// </value>
		public DataValueType DataValueType
		{
			get {
				if (_dataValueType != null) {
					return _dataValueType;
				}
				// An empty id gives null without a lookup; any other id is resolved once through
				// UserConnection.DataValueTypeManager and then cached.
				if (DataValueTypeUId.Equals(Guid.Empty)) {
					return null;
				}
				_dataValueType = UserConnection.DataValueTypeManager.GetInstanceByUId(DataValueTypeUId);
				return _dataValueType;
			}
		}

		/// <summary>
		/// Параметры редактора константного значения.
		/// </summary>
		/// <value>
		/// Параметры редактора константного значения.
		/// </value>
		[DefaultValue("")]
		public string ConstValueEditor
		{
			get {
				if (_constValueEditor != null) {
					return _constValueEditor;
				}
				// Builds JavaScript object literal text: with editor xtype X, one default setting
				// k whose value is 5, and a reference schema id R, the result is {xtype: 'X',k:
				// 5,referenceSchemaUId: 'R'}; setting names are written unquoted and values are
				// JSON-serialized.
				var result = new StringBuilder();
				// With no data value type, or with an empty editor, the result stays an empty
				// string, which WriteInitialConfig treats as the default.
				if (DataValueType != null && !DataValueType.Editor.IsEmpty) {
					result.Append("{");
					result.AppendFormat("xtype: '{0}'", DataValueType.Editor.ControlXType);
					if (DataValueType.Editor.DefConfiguration != null) {
						foreach (string key in DataValueType.Editor.DefConfiguration.Keys) {
							result.AppendFormat(",{0}: {1}", key, Json.Serialize(DataValueType.Editor.DefConfiguration[key]));
						}
					}
					if (!ParameterValue.ReferenceSchemaUId.Equals(Guid.Empty))
					{
						result.AppendFormat(",referenceSchemaUId: '{0}'", ParameterValue.ReferenceSchemaUId.ToString());
					}
					result.Append("}");
				}
				_constValueEditor = result.ToString();
				return _constValueEditor;
			}
		}

		/// <summary>
		/// Значение параметра процесса.
		/// </summary>
		/// <value>
		/// Значение параметра процесса.
		/// </value>
		public ProcessSchemaParameterValue ParameterValue
		{
			get {
				// A cast over Value, so Value must hold a ProcessSchemaParameterValue or this
				// throws an InvalidCastException.
				return (ProcessSchemaParameterValue)Value;
			}
			set {
				Value = value;
			}
		}

		/// <summary>
		/// Доступные настройки <see cref="ProcessSchemaParameterValueSource"/>.
		/// </summary>
		/// <value>
		/// Доступные настройки <see cref="ProcessSchemaParameterValueSource"/>.
		/// </value>
		public ConfigValueCollection Configs
		{
			get {
				// Configs, InvalidSources, DataProvider and LookupFilters are each created on
				// first read and then reused by that instance.
				return _configs ?? (_configs = new ConfigValueCollection());
			}
		}

		/// <summary>
		/// Список невалидных источников <see cref="ProcessSchemaParameterValueSource"/>.
		/// </summary>
		/// <value>
		/// Список невалидных источников <see cref="ProcessSchemaParameterValueSource"/>.
		/// </value>
		public List<ProcessSchemaParameterValueSource> InvalidSources
		{
			get {
				return _invalidSources ?? (_invalidSources = new List<ProcessSchemaParameterValueSource>());
			}
		}

		/// <summary>
		/// Провайдер данных для источников <see cref="ProcessSchemaParameterValueSource"/>.
		/// </summary>
		/// <value>
		/// Провайдер данных для источников <see cref="ProcessSchemaParameterValueSource"/>.
		/// </value>
		public ProcessSchemaParameterValueProvider DataProvider
		{
			get {
				return _dataProvider ?? (_dataProvider = new ProcessSchemaParameterValueProvider());
			}
		}

		/// <summary>
		/// Фильтры для колонок-справочников ("Lookup").
		/// </summary>
		public Collection<Dictionary<string, object>> LookupFilters
		{
			get {
				return _lookupFilters ?? (_lookupFilters = new Collection<Dictionary<string, object>>());
			}
		}

		#endregion

		#region Methods: Private

		// Handles the mapping event: it serializes the current value with a new provider into a
		// value and a display text, stores both in session data under the key sent by the client,
		// and then queues the callback text sent by the client as a script.
		private void OnShowEditWindow(object sender, AjaxEventArgs e)
		{
			var key = e.ExtraParameters["key"];
			var function = e.ExtraParameters["callBackFunctionText"];
			var dataProvider = new ProcessSchemaParameterValueProvider();
			object serializedValue;
			string serializedDisplayValue;
			dataProvider.SerializeValue(UserConnection, ParameterValue, typeof(ProcessSchemaParameterValue), ParameterValue, out serializedValue, out serializedDisplayValue);
			var @params = new Dictionary<string, string> {
				{"value", serializedValue.ToString()},
				{"displayValue", serializedDisplayValue}
			};
			// Session data is keyed by the client-supplied key, so a repeated key replaces the
			// earlier entry.
			UserConnection.SessionData[key] = @params;
			ScriptManager.AddScript(function);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// При переопределении в производном классе, считывает отправленные на сервер данные формы.
		/// </summary>
		/// <param name="postDataKey">Ключ данных формы.</param>
		/// <param name="postCollection">Содержимое HTTP-запроса.</param>
		/// <returns>Истина, если необходимо вызвать метод <see cref="P:Norlelia.UI.WebControls.WebControl.OnChanged"/> для возникновения события <see cref="E:System.Web.UI.WebControls.TextBox.TextChanged"/>.</returns>
		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			bool result = false;
			// Two posted fields are read: ClientID plus "_Value" holds the serialized value, and
			// ClientID alone holds the display text.
			string serializedValue = postCollection[ClientID + "_Value"];
			string serializedDisplayValue = postCollection[ClientID];
			try {
				// Suspend and Resume enclose the assignments below; the finally block runs Resume
				// even if decoding or deserialization throws.
				ViewState.Suspend();
				// A missing or empty value leaves Value unchanged; otherwise it is HTML-decoded
				// and deserialized into the runtime type of the current ParameterValue, and any
				// posted value counts as a change.
				if (!string.IsNullOrEmpty(serializedValue)) {
					serializedValue = HttpUtility.HtmlDecode(serializedValue);
					Value = DataProvider.DeserializeValue(UserConnection, this, ParameterValue.GetType(), serializedValue);
					result = true;
				}
				// Text is replaced, and a change reported, only when the display field was posted
				// and differs from the current Text.
				if (serializedDisplayValue != null && !string.Equals(Text, serializedDisplayValue)) {
					Text = serializedDisplayValue;
					result = true;
				}
			} finally {
				ViewState.Resume();
			}
			return result;
		}

		/// <summary>
		/// Применяет метаданные.
		/// </summary>
		/// <param name="reader"> Читатель метаданных. </param>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DataValueTypeUIdPropertyName:
					// Assigning through the property also clears the cached DataValueType.
					DataValueTypeUId = reader.GetGuidValue();
					break;
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Вызывает событие <see cref="Control.Init"/>.
		/// </summary>
		/// <param name="e">Аргументы события <see cref="Control.Init"/>.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Links the mapping event to OnShowEditWindow; each control instance subscribes during
			// its own Init.
			AjaxEvents.ShowMappingWindow.Event += OnShowEditWindow;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Записывает в конфигурацию начальные значения свойств.
		/// </summary>
		/// <param name="writer">Объект-сборщик.</param>
		/// <param name="owner">Владелец конфигурации.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// Value, data value type id, editor literal, sources and provider go into the client
			// config under these keys; the id and the editor text are passed with their defaults,
			// the default GUID and an empty string.
			writer.WriteValue("value", new ProcessSchemaParameterValueJsonConverter(), Value);
			writer.WriteValue("dataValueTypeUId", DataValueTypeUId, _defaultDataValueTypeUId);
			writer.WriteValue("constValueEditor", new RawStringJsonConverter(), ConstValueEditor, string.Empty);
			writer.WriteValue("availableValueSources", new ConfigValueCollectionJsonConverter(), Configs);
			writer.WriteValue("invalidSources", new EnumerableListJsonConverter(), InvalidSources);
			writer.WriteValue("dataProvider", new ProcessSchemaParameterValueProviderJsonConverter(), DataProvider);
			// Lookup filters are not written to the client config; they are stored in session data
			// under ClientID plus "_LookupFilters", and only when at least one filter exists.
			if (LookupFilters.Count > 0) {
				string itemKey = ClientID + "_LookupFilters";
				var @params = new Dictionary<string, object>()
				{
					{"LookupFilters", LookupFilters}
				};
				UserConnection.SessionData[itemKey] = @params;
			}
		}

		/// <summary>
		/// Метод возвращает копию объекта.
		/// </summary>
		/// <returns>Копию объекта.</returns>
		public override object Clone()
		{
			return new ProcessSchemaParameterValueEdit(this);
		}

		/// <summary>
		/// Записывает метаданные.
		/// </summary>
		/// <param name="writer">Писатель метаданных.</param>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// The id is written with its default for comparison; AjaxEvents is read through the
			// property, which creates the event set if it does not exist yet.
			writer.WriteValue(DataValueTypeUIdPropertyName, DataValueTypeUId, _defaultDataValueTypeUId);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Устанавливает значение
		/// </summary>
		/// <param name="value"> Значение в сложном формате. </param>
		public override void SetValue(object value)
		{
			// Does not change the server-side Value; it only queues a client call to setValue with
			// the JSON form of the given value.
			ScriptManager.AddScript(string.Format("{0}.setValue({1})", ClientID,
					Json.Serialize(value, new ProcessSchemaParameterValueJsonConverter())));
		}

		/// <summary>
		/// Очищает значение.
		/// </summary>
		public override void Clear()
		{
			// Clears the client field by sending a new, empty ProcessSchemaParameterValue through
			// the same setValue call.
			ScriptManager.AddScript(string.Format("{0}.setValue({1})", ClientID,
					Json.Serialize(new ProcessSchemaParameterValue(), new ProcessSchemaParameterValueJsonConverter())));
		}

		/// <summary>
		/// Устанавливает свойство DataValueTypeUId
		/// </summary>
		/// <param name="dataValueType">Идентификатор новго типа данных.</param>
		public void SetDataValueTypeUId(Guid dataValueType)
		{
			// Inserts the ConstValueEditor text as the raw argument of setConstValueEditor, so the
			// client receives it as an object literal, or nothing when the text is empty.
			ScriptManager.AddScript(string.Format("{0}.setConstValueEditor({1})", ClientID, ConstValueEditor));
		}

		#endregion

	}
}

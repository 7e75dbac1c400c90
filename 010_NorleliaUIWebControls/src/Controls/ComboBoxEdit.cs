/*
 * Defines a server-side combo box control and the helper types its ajax events and listeners use.
 * ComboBoxEdit keeps most settings in ViewState and saves and loads its own metadata under short
 * keys. It reads the posted value, text and index in LoadPostData, raises ItemSelected or
 * ValueChanged from the postback argument, and drives the client widget by queuing script calls
 * through ScriptManager. PrepareLookupFilter runs through an internal ajax event whose result goes
 * back to the client as a script call. AjaxEventArgs reads and writes ScriptManager's shared ajax
 * response state. BaseListener stores listener options in ViewState, writes them to client config
 * and metadata, and orders handler arguments by attribute index.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Reflection;
	using System.Collections.Generic;

	using Norlelia.Common; using Norlelia.Core;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Newtonsoft.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: ComboBoxEdit

	// Design-mode property declarations; AjaxEvents and AllowEmpty are tied to the private short
	// names DM1 and DM2, which ApplyMetaDataValue and WriteMetaData use as keys.
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Server,
		ForeignPackageEditMode = ForeignPackageEditMode.Enabled)]
	[DesignModeProperty(Name = "Width", Position = 8, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Client)]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[SupportsEventValidation]
	[ValidationProperty("SelectedItem")]
	[InstanceOf(ClassName = "Norlelia.ComboBox")]
	[Norlelia.Core.DesignModeClass(UsageType = DesignModeUsageType.Server)]
	[DesignModeGroup(Name = "Behaviour", Position = 5)]
	[DesignModeGroup(Name = "Documentation", Position = 6)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "AjaxEvents", MetaPropertyName = AjaxEventsPropertyName, UsageType = DesignModeUsageType.Design)]
	[DesignModeProperty(Name = "Required", Position = 18, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Client, Position = 7)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 5, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "EmptyText", Position = 6, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "CaptionPosition", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AlignedByCaption", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Margins", Position = 12, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "StrictedToItemsList", Position = 20, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Enabled", Position = 16, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", Position = 17, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Sorted", Position = 21, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "AllowEmpty", Position = 19, DefValue = true, Group = "Behaviour",
		UsageType = DesignModeUsageType.Design, MetaPropertyName = AllowEmptyPropertyName)]
	public class ComboBoxEdit : ComboBoxEditBase, IPostBackEventHandler
	{

		#region Constructors: Public

		public ComboBoxEdit()
		{
		}

		// Copy constructor behind Clone; the base copies its own state and this one copies only
		// what ComboBoxEdit adds.
		public ComboBoxEdit(ComboBoxEdit source)
			: base(source)
		{
			// A default value is not copied, so the clone's ViewState gets no AllowEmpty entry and
			// its getter falls back to the default.
			if (source.AllowEmpty != _defaultAllowEmpty)
			{
				AllowEmpty = source.AllowEmpty;
			}
			// Checks the backing field rather than the property, because reading AjaxEvents would
			// create an empty collection on the source just to copy it.
			if (source._ajaxEvents != null)
			{
				AjaxEvents = new ComboBoxEditAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion
		#region Fields: Private

		// Keys for the inherited Events handler list; they are matched by reference, so each must
		// be a distinct object shared by all instances.
		private static readonly object _eventValueChanged = new object();
		private static readonly object _eventItemSelected = new object();
		private static readonly object _eventPrepareLookupFilter = new object();

		// Metadata keys read in ApplyMetaDataValue and written in WriteMetaData; both sides must
		// use the same constant.
		private const string AjaxEventsPropertyName = "DM1";
		private const string AllowEmptyPropertyName = "DM2";

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultListPrepared;
		// Used as the getter fallback when ViewState has no entry and as the default argument when
		// writing config and metadata.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultAllowEmpty = true;
		// Despite its name, the UserContextUId getter overwrites this field on every read with the
		// current ViewState value or a new Guid.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultUserContextUId = Guid.Empty;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultCheckColumnAccess = true;

		// These fields are used to raise ajax events
		private ComboBoxEditAjaxEvents _ajaxEvents;

		// Held in a field rather than ViewState, unlike AllowEmpty and ListPrepared.
		private string _sortFunction = string.Empty;

		private bool _checkColumnAccess = true;


		#endregion

		#region Properties: Public

		[DefaultValue(true)]
		public virtual bool AllowEmpty
		{
			get
			{
				// A stored entry must be a bool, because the cast below unboxes it directly.
				var result = ViewState["AllowEmpty"];
				return result != null ? (bool)result : _defaultAllowEmpty;
			}
			set
			{
				ViewState["AllowEmpty"] = value;
			}
		}

		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		[DefaultValue(false)]
		public virtual bool ListPrepared
		{
			get
			{
				var result = ViewState["ListPrepared"];
				// A missing entry returns _defaultListPrepared, which is false unless a derived
				// class sets it.
				return (result != null) ? (bool)ViewState["ListPrepared"] : _defaultListPrepared;
			}
			set
			{
				ViewState["ListPrepared"] = value;
			}
		}

		public virtual Guid UserContextUId
		{
			get
			{
				// Lazily creates the id. On the first read ViewState has no entry, so a new Guid
				// is made and stored, and later reads return that same stored Guid.
				var result = ViewState["UserContextUId"];
				_defaultUserContextUId = result != null ? (Guid)result : Guid.Empty;
				if (GuidUtilities.IsEmpty(_defaultUserContextUId)) {
					_defaultUserContextUId = Guid.NewGuid();
					ViewState["UserContextUId"] = _defaultUserContextUId;
				}
				return _defaultUserContextUId;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description("Server-side Ajax EventHandlers")]
		[ViewStateMember]
		public virtual ComboBoxEditAjaxEvents AjaxEvents
		{
			get
			{
				// Created on first access, so callers never see null, and the events are wired to
				// this control through InitOwners.
				if (_ajaxEvents == null)
				{
					_ajaxEvents = new ComboBoxEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					// If this control is already tracking ViewState, the new collection must track
					// too, or changes made to it after this point would not be recorded.
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return (_ajaxEvents);
			}
			// Only the copy constructor assigns this; it re-points the copied events at this
			// control rather than the source.
			private set
			{
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		public string SortFunction
		{
			get
			{
				return _sortFunction;
			}

			set
			{
				_sortFunction = value;
			}
		}

		public bool CheckColumnAccess
		{
			get
			{
				return _checkColumnAccess;
			}

			set
			{
				_checkColumnAccess = value;
			}
		}

		#endregion

		#region Events: Public
		[Description("Fires when the Item property has been changed")]
		public event EventHandler ValueChanged
		{
			add
			{
				Events.AddHandler(_eventValueChanged, value);
			}
			remove
			{
				Events.RemoveHandler(_eventValueChanged, value);
			}
		}

		// Looks the handler up by its key in Events; nothing is raised when no handler was added.
		protected virtual void OnValueChanged(EventArgs e)
		{
			var handler = (EventHandler)Events[_eventValueChanged];
			if (handler != null) {
				handler(this, e);
			}
		}

		[Description("Fires when the Item property has been selected")]
		public event EventHandler ItemSelected
		{
			add
			{
				Events.AddHandler(_eventItemSelected, value);
			}
			remove
			{
				Events.RemoveHandler(_eventItemSelected, value);
			}
		}

		protected virtual void OnItemSelected(EventArgs e)
		{
			var handler = (EventHandler)Events[_eventItemSelected];
			if (handler != null) {
				handler(this, e);
			}
		}

		public event ComboBoxEditEventHandler PrepareLookupFilter
		{
			add
			{
				Events.AddHandler(_eventPrepareLookupFilter, value);
				// Adding a handler also hooks the internal ajax handler, so the client request
				// reaches OnPrepareLookupFilter. Each add attaches it once more.
				AjaxEvents.InternalPrepareLookupFilter.Event += new AjaxEventHandler(InternalPrepareLookupFilterHandler);
			}
			remove
			{
				Events.RemoveHandler(_eventPrepareLookupFilter, value);
				// A new delegate built from the same instance method compares equal to the one
				// added earlier, so this removes one earlier subscription.
				AjaxEvents.InternalPrepareLookupFilter.Event -= new AjaxEventHandler(InternalPrepareLookupFilterHandler);
			}
		}

		protected virtual void OnPrepareLookupFilter(ComboBoxEditEventArgs e)
		{
			var handler = (ComboBoxEditEventHandler)Events[_eventPrepareLookupFilter];
			if (handler != null) {
				handler(this, e);
			}
		}

		private void InternalPrepareLookupFilterHandler(object sender, AjaxEventArgs e)
		{
			// Raises PrepareLookupFilter with fresh arguments so subscribers can fill Filters,
			// then serializes Filters with the filter converter.
			var eventArgs = new ComboBoxEditEventArgs();
			OnPrepareLookupFilter(eventArgs);
			var filters = Json.Serialize(eventArgs.Filters, new ComboBoxEditFilterJsonConverter());
			// Replies by queuing a client call with the serialized filters placed inside single
			// quotes in the script text.
			ScriptManager.AddScript(@"{0}.onInternalPrepareLookupFilterResponse('{1}');", ClientID, filters);
		}

		#endregion

		#region Methods: Private

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			// The base handles shared keys first; this switch then handles the two keys owned by
			// this class and ignores all others.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AllowEmptyPropertyName:
					AllowEmpty = reader.GetBoolValue();
					return;
				case AjaxEventsPropertyName:
					// The ajax events are a nested object, so the reader steps into it, lets the
					// collection read its own entries, then steps out to the control's level.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					return;
			}
		}

		protected override void CompleteApplyingMetaDataValues()
		{
			base.CompleteApplyingMetaDataValues();
		}

		protected override void OnBeforeClientInit(Observable sender)
		{
			// Runs only when no DataSource is set and a value was preselected on the server; the
			// value is then pushed to the client widget, firing select only if FireSelectOnLoad is
			// set.
			if (string.IsNullOrEmpty(DataSource) && !string.IsNullOrEmpty(SelectedItem.Value))
			{
				if (FireSelectOnLoad)
				{
					SetValueAndFireSelect(SelectedItem.Value);
				} else
				{
					SetValue(SelectedItem.Value);
				}
			}
		}

		#endregion

		#region Methods: Public

		#region Control Methods

		// Reads the value, text and index posted by the client widget and returns true only when
		// the server's SelectedItem was changed.
		protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
		{
			// The value and index come from hidden fields keyed by ClientID with a suffix, and the
			// visible text comes from the field named UniqueName.
			var selectedValue = postCollection[ClientID + "_Value"];
			var selectedText = postCollection[UniqueName];
			var selIndex = postCollection[ClientID + "_SelIndex"] ?? string.Empty;

			// If either the value or the text was not posted, nothing is changed.
			if (selectedValue == null || selectedText == null) {
				return false;
			}

			// Example: posted text "Alpha", value "1" and index "2" while SelectedItem holds empty
			// strings; text and value differ, so both are set, SelectedIndex becomes 2, and true
			// is returned.
			if (selectedText != null && ! selectedText.Equals((string)EmptyText)) {
				if (!SelectedItem.Value.Equals(selectedValue) || !SelectedItem.Text.Equals(selectedText)) {
					try
					{
						// Updates run between Suspend and Resume, and Resume sits in finally so it
						// runs even if a setter throws.
						ViewState.Suspend();
						SelectedItem.Text = selectedText;
						SelectedItem.Value = selectedValue;
						int state;
						// An index that does not parse, such as an empty string when none was
						// posted, leaves SelectedIndex unchanged.
						if (int.TryParse(selIndex, out state)) {
							SelectedIndex = state;
						}
					}
					finally
					{
						ViewState.Resume();
					}
					return true;
				}
			}

			// The empty-text placeholder means no selection, so the item is cleared and the index
			// set to -1. If it was already empty, false is returned.
			if (selectedText.Equals((string)EmptyText)) {
				if (!string.IsNullOrEmpty(SelectedItem.Value) || !string.IsNullOrEmpty(SelectedItem.Text)) {
					try
					{
						ViewState.Suspend();
						SelectedItem.Text = string.Empty;
						SelectedItem.Value = string.Empty;
						SelectedIndex = -1;
					}
					finally
					{
						ViewState.Resume();
					}
					return true;
				}
			}

			// Also reached when a non-placeholder text and value match the current item exactly.
			return false;
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// Each value is written with its default as the last argument.
			writer.WriteValue("allowEmpty", AllowEmpty, _defaultAllowEmpty);
			writer.WriteValue("listPrepared", ListPrepared, _defaultListPrepared);
			// The comparison is against Guid.Empty, while the getter swaps an empty id for a new
			// Guid before returning.
			writer.WriteValue("userContextUId", UserContextUId, Guid.Empty);
			// Written through RawStringJsonConverter and with no default argument, unlike the
			// other settings.
			writer.WriteValue("sortFunction", new RawStringJsonConverter(), SortFunction);
			writer.WriteValue("checkColumnAccess", CheckColumnAccess, _defaultCheckColumnAccess);
		}

		#endregion

		#region ICloneable members

		// Returns a new control built by the copy constructor, not the same instance.
		public override object Clone()
		{
			return new ComboBoxEdit(this);
		}

		#endregion

		#region Meta data methods

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// Mirrors ApplyMetaDataValue, using the same DM2 key and the nested DM1 object.
			writer.WriteValue(AllowEmptyPropertyName, AllowEmpty, _defaultAllowEmpty);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

		#region IPostBackEventHandler Members

		// Maps the postback argument to a server event: "select" raises ItemSelected and "change"
		// raises ValueChanged. Any other argument is ignored.
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			switch (eventArgument) {
				case "select":
					OnItemSelected(EventArgs.Empty);
					break;
				case "change":
					OnValueChanged(EventArgs.Empty);
					break;
			}
		}

		#endregion

		// Only queues a client call setting value and text to empty strings and does not call the
		// base Clear; ClearItems is the one that clears server-side items too.
		public override void Clear() {
			ScriptManager.AddScript("{0}.setValueAndText('','')", ClientID);
		}

		[Description("Sets a data value into the field and validates it. To set the value directly without validation see setRawValue.")]
		public virtual void SetValueAndFireSelect(object value)
		{
			// Two client calls are queued as one script: set the value with select firing, then
			// clear any invalid mark.
			const string script = "{0}.setValueAndFireSelect({1});" +
				"{0}.clearInvalid();";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(value));
		}

		public virtual void SelectItem(object key)
		{
			const string script = "{0}.setValue({1});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key));
		}

		public virtual void SetValueAndText(object value, string text)
		{
			const string script = "{0}.setValueAndText({1}, {2});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(value), Json.Serialize(text));
		}

		public virtual void ClearValue()
		{
			const string script = "{0}.clearValue();";
			ScriptManager.AddScript(script, ClientID);
		}

		// Clears items on the server through the base and on the client through a queued script,
		// so both sides stay in step.
		public virtual void ClearItems()
		{
			base.Clear();
			const string script = "{0}.clear();";
			ScriptManager.AddScript(script, ClientID);
		}

		public virtual void AddItem(object key, string text)
		{
			const string script = "{0}.addItem({1},{2});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key), Json.Serialize(text));
		}

		// The Guid key is serialized with GuidJsonConverter, while the object overload uses
		// Json.Serialize's default handling.
		public virtual void AddItem(Guid key, string text)
		{
			const string script = "{0}.addItem({1},{2});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key, new GuidJsonConverter()),
				Json.Serialize(text));
		}

		public virtual void UpdateItem(object key, string text)
		{
			const string script = "{0}.updateItemById({1},{2});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key), Json.Serialize(text));
		}

		public virtual void UpdateItem(Guid key, string text)
		{
			const string script = "{0}.updateItemById({1},{2});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key), Json.Serialize(text));
		}

		// Index overloads put the int straight into the script without JSON serialization and call
		// the ByIndex client methods instead of ById.
		public virtual void UpdateItem(int index, string text)
		{
			const string script = "{0}.updateItemByIndex({1},{2});";
			ScriptManager.AddScript(script, ClientID, index, Json.Serialize(text));
		}

		public virtual void RemoveItem(object key)
		{
			const string script = "{0}.removeItemById({1});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key));
		}

		public virtual void RemoveItem(Guid key)
		{
			const string script = "{0}.removeItemById({1});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(key));
		}

		public virtual void RemoveItem(int index)
		{
			const string script = "{0}.removeItemByIndex({1});";
			ScriptManager.AddScript(script, ClientID, index);
		}

		public virtual void Expand()
		{
			const string script = "{0}.expand();";
			ScriptManager.AddScript(script, ClientID);
		}

		#endregion
	}
	#endregion

	#region Class: AjaxEventArgs

	/// <summary>
	/// Класс аргументов асинхронного обработчика событий.
	/// </summary>
	public class AjaxEventArgs : EventArgs
	{
		#region Fields: Private

		/// <summary>
		/// Дополнительные параметры асинхронного вызова.
		/// </summary>
		private readonly ParameterCollection _extraParameters;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализация объекта <see cref="AjaxEventArgs"/>
		/// </summary>
		/// <param name="extraParameters">Дополнительные параметры асинхронного вызова.</param>
		public AjaxEventArgs(ParameterCollection extraParameters)
		{
			// The collection is stored as given and never copied.
			_extraParameters = extraParameters;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает дополнительные параметры асинхронного вызова.
		/// </summary>
		public ParameterCollection ExtraParameters
		{
			get
			{
				return _extraParameters;
			}
		}

		/// <summary>
		/// Возвращает коллекцию параметров в которые можно записать результат асинхронного вызова с клиента на сервер.
		/// </summary>
		public ParameterCollection ExtraParametersResponse
		{
			get
			{
				// This and the properties below read or write ScriptManager's static state, not
				// fields of this object, so a value set through one instance is seen through every
				// other.
				return ScriptManager.ExtraParametersResponse;
			}
		}

		/// <summary>
		/// Свойство определяющее результат, выполнения асинхронного запроса.
		/// </summary>
		public bool Success
		{
			get
			{
				return ScriptManager.AjaxSuccess;
			}

			set
			{
				ScriptManager.AjaxSuccess = value;
			}
		}

		/// <summary>
		/// Свойство хранящее сообщение об ошибке.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return ScriptManager.AjaxErrorMessage;
			}

			set
			{
				ScriptManager.AjaxErrorMessage = value;
			}
		}

		#endregion
	}
	#endregion

	#region Class: AjaxEventTriplet

	/// <summary>
	/// Тройка, состоящая из имени события, настроек события и PropertyInfo делегата, связанного с событием.
	/// <remarks>
	/// <para>Класс является вспомогательным для класса BaseAjaxEventHandler и не предназначен для использования в коде.</para>
	/// </remarks>
	/// </summary>
	public class AjaxEventTriplet
	{
		#region Constructors: Public

		/// <summary>
		/// Инициализирует экземпляр класса AjaxEventTriplet.
		/// </summary>
		/// <param name="name">Имя события.</param>
		/// <param name="ajaxEvent">Настройки события, связанного с делегатом.</param>
		/// <param name="propertyInfo">PropertyInfo делегата, связанного с событием.</param>
		public AjaxEventTriplet(string name, ComponentAjaxEvent ajaxEvent, PropertyInfo propertyInfo)
		{
			// Immutable after construction; each value is exposed only through a read-only
			// property.
			_name = name;
			_ajaxEvent = ajaxEvent;
			_propertyInfo = propertyInfo;
		}

		#endregion

		#region Properties: Public

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public ComponentAjaxEvent AjaxEvent
		{
			get
			{
				return _ajaxEvent;
			}
		}

		public PropertyInfo PropertyInfo
		{
			get
			{
				return _propertyInfo;
			}
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Имя события.
		/// </summary>
		private readonly string _name;

		/// <summary>
		/// Настройки события, связанного с делегатом.
		/// </summary>
		private readonly ComponentAjaxEvent _ajaxEvent;

		/// <summary>
		/// PropertyInfo делегата, связанного с событием.
		/// </summary>
		private readonly PropertyInfo _propertyInfo;

		#endregion
	}

	#endregion

	#region Class: ListenerPropertyInfo

	/// <summary>
	/// Вспомогательный класс, хранящий информацию об описании слушателя.
	/// </summary>
	public class ListenerPropertyInfo
	{
		#region Constructors: Public

		/// <summary>
		/// Holds only the PropertyInfo and exposes it read-only.
		/// </summary>
		public ListenerPropertyInfo(PropertyInfo propertyInfo)
		{
			_propertyInfo = propertyInfo;
		}
		#endregion

		#region Properties: Public

		public PropertyInfo PropertyInfo
		{
			get
			{
				return _propertyInfo;
			}
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// PropertyInfo делегата, связанного с описанием слушателя.
		/// </summary>
		private readonly PropertyInfo _propertyInfo;

		#endregion
	}
	#endregion

	#region Class:  BaseListener
	[DesignModeEventArgument(Name = "Scope", DefValue = "this", MetaPropertyName = ScopePropertyName)]
	public class BaseListener : StateManagedItem, ICloneable, IManualConfigSerialization
	{
		/// <summary>
		/// Класс компаратора для списка аргументов слушателей.
		/// </summary>
		#region Class: ListenerArgumentAttributeComparer
		public class ListenerArgumentAttributeComparer : IComparer<ListenerArgumentAttribute>
		{
			#region Members: Public

			/// <summary>
			/// См. ancestor.
			/// </summary>
			public int Compare(ListenerArgumentAttribute x, ListenerArgumentAttribute y)
			{
				// Orders arguments by ascending Index; SetArgumentList sorts with this to get the
				// order in which arguments are passed.
				return x.Index.CompareTo(y.Index);
			}

			#endregion

		}
		#endregion

		#region Constructors: Public

		public BaseListener()
		{
		}

		/// <summary>
		/// Copies only a non-default Scope, so a default scope leaves the clone's ViewState empty.
		/// The other listener options are not copied.
		/// </summary>
		public BaseListener(BaseListener source)
		{
			if (source.Scope != _defaultScope) {
				Scope = source.Scope;
			}
		}

		#endregion

		#region Fields: Private

		private const string ScopePropertyName = "DD1";
		private const string HasPageScopePropertyName = "DD2";

		private IManualConfigSerialization _configOwner;
		private List<String> _argumentList;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultScope = "this";
		#endregion

		#region Properties: Protected

		protected IManualConfigSerialization ConfigOwner
		{
			get
			{
				// Falls back to the Owner cast to IManualConfigSerialization; the explicit cast
				// throws if Owner does not implement it.
				return _configOwner ?? (IManualConfigSerialization)Owner;
			}
			private set
			{
				// A null value stores the cast Owner instead, so a later read returns that Owner.
				_configOwner = value ?? (IManualConfigSerialization)Owner;
			}
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Список аргументов, передаваемых обработчику (в порядке передачи).
		/// </summary>
		[Description("List of Arguments passed to event handler.")]
		internal List<String> ArgumentList
		{
			get
			{
				// Created on first read so callers can add to it without a null check.
				if (_argumentList == null) {
					_argumentList = new List<string>();
				}
				return _argumentList;
			}
		}
		#endregion

		#region Property: Public
		[DefaultValue("this")]
		[Description("The scope in which to execute the handler function. The handler function's 'this' context.")]
		[NotifyParentProperty(true)]
		public virtual string Scope
		{
			get
			{
				var result = (string)ViewState["Scope"];
				return result ?? _defaultScope;
			}
			set
			{
				ViewState["Scope"] = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue("")]
		[Description("A simple selector to filter the target or look for a descendant of the target")]
		public virtual string Delegate
		{
			get
			{
				var scope = ViewState["Delegate"];
				return scope!= null ? (string)scope : "";
			}
			set
			{
				ViewState["Delegate"] = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Description("True to stop the event. That is stop propagation, and prevent the default action.")]
		public virtual bool StopEvent
		{
			get
			{
				var result = ViewState["StopEvent"];
				return (result != null) ? (bool)result : false;
			}
			set
			{
				ViewState["StopEvent"] = value;
			}
		}

		[DefaultValue(false)]
		[Description("True to prevent the default action.")]
		[NotifyParentProperty(true)]
		public virtual bool PreventDefault
		{
			get
			{
				var result = ViewState["PreventDefault"];
				return (result !=null) ? (bool)result : false;
			}
			set
			{
				ViewState["PreventDefault"] = value;
			}
		}

		[DefaultValue(false)]
		[Description("True to prevent event propagation.")]
		[NotifyParentProperty(true)]
		public virtual bool StopPropagation
		{
			get
			{
				var result = ViewState["StopPropagation"];
				return (result != null) ? (bool)result : false;
			}
			set
			{
				ViewState["StopPropagation"] = value;
			}
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("False to pass a browser event to the handler function instead of an Ext.EventObject.")]
		public virtual bool Normalized
		{
			get
			{
				var result = ViewState["Normalized"];
				return (result != null) ? (bool)result : false;
			}
			set
			{
				ViewState["Normalized"] = value;
			}
		}


		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		[Description("The number of milliseconds to delay the invocation of the handler after the event fires.")]
		public virtual int Delay
		{
			get
			{
				var result = ViewState["Delay"];
				return (result != null) ? (int)result : 0;
			}
			set
			{
				ViewState["Delay"] = value;
			}
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("True to add a handler to handle just the next firing of the event, and then remove itself.")]
		public virtual bool Single
		{
			get
			{
				var result = ViewState["Single"];
				return (result != null) ? (bool)result : false;
			}
			set
			{
				ViewState["Single"] = value;
			}
		}

		[DefaultValue(0)]
		[Description("Causes the handler to be scheduled to run in an Ext.util.DelayedTask delayed by the specified number of milliseconds. If the event fires again within that time, the original handler is not invoked, but the new handler is scheduled in its place.")]
		[NotifyParentProperty(true)]
		public virtual int Buffer
		{
			get
			{
				var result = ViewState["Buffer"];
				return (result != null) ? (int)result : 0;
			}
			set
			{
				ViewState["Buffer"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ScopePropertyName:
					Scope = reader.GetStringValue();
					break;
				case HasPageScopePropertyName:
					// The value is read but not kept.
					reader.GetBoolValue();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues()
		{
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Replaces a null owner argument with this item's Owner and leaves a non-null one as
		/// passed.
		/// </summary>
		protected void EnsureOwner(ref IManualConfigSerialization owner)
		{
			if (owner == null) {
				owner = (IManualConfigSerialization)Owner;
			}
		}

		#endregion

		#region Methods: Internal

		internal void SetArgumentList(PropertyInfo property)
		{
			// Collects the property's own ListenerArgumentAttribute entries, not inherited ones,
			// then orders them by Index.
			var attributeList = new List<ListenerArgumentAttribute>();
			foreach (ListenerArgumentAttribute attribute in property.GetCustomAttributes(typeof(ListenerArgumentAttribute),
				false)) {
				attributeList.Add(attribute);
			}
			attributeList.Sort(new ListenerArgumentAttributeComparer());
			// Replaces any earlier list, so repeated calls do not append duplicates. Example:
			// attributes with Index 2 "e", 0 "el" and 1 "t" give ["el", "t", "e"].
			_argumentList = new List<string>();
			foreach (ListenerArgumentAttribute attribute in attributeList) {
				ArgumentList.Add(attribute.Name);
			}
		}

		#endregion

		#region ICloneable members

		public virtual object Clone()
		{
			return new BaseListener(this);
		}

		#endregion

		#region Meta data methods

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(ScopePropertyName, Scope, _defaultScope);
		}

		#endregion

		#region ClientConfig methods

		public virtual void WriteInitialConfig(ClientConfigWriter writer,
			IManualConfigSerialization owner = null)
		{
			// ConfigOwner is set first so the owner passed in, or Owner when null, is stored
			// before any value is written.
			ConfigOwner = owner;
			// Scope is the only value written through RawStringJsonConverter; each value is passed
			// with its default as the last argument.
			writer.WriteValue("scope", new RawStringJsonConverter(), Scope, _defaultScope);
			writer.WriteValue("delegate", Delegate, String.Empty);
			writer.WriteValue("stopEvent", StopEvent, false);
			writer.WriteValue("preventDefault", PreventDefault, false);
			writer.WriteValue("stopPropagation", StopPropagation, false);
			writer.WriteValue("normalized", Normalized, false);
			writer.WriteValue("delay", Delay, 0);
			writer.WriteValue("single", Single, false);
			writer.WriteValue("buffer", Buffer, 0);
		}
		#endregion

		/// <summary>
		/// Returns the same option values that WriteInitialConfig writes, as a HandlerConfig
		/// object.
		/// </summary>
		public HandlerConfig GetListenerConfig() {
			return new HandlerConfig{
				Scope = Scope,
				Buffer = Buffer,
				Delay = Delay,
				Delegate = Delegate,
				Normalized = Normalized,
				PreventDefault = PreventDefault,
				Single = Single,
				StopEvent = StopEvent,
				StopPropagation = StopPropagation
			};
		}

	}
	#endregion
}

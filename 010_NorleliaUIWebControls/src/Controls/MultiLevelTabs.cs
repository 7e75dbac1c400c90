/*
 * Defines a tab control that keeps its tab headers and its tool controls in two collections, and
 * saves both to schema metadata and to a client configuration. Adding, inserting or removing an
 * item through either collection fires handlers that copy the change into Controls and LazyItems.
 * When metadata is read, the tab and tool UIds are only collected; CompleteApplyingMetaDataValues
 * turns them into page controls after all values have been read. On postback, LoadPostData takes
 * the active tab id from a posted form field. TabChanged fires at most once per instance, through
 * either the post-data path or the post-back-event path.
 */
namespace Norlelia.UI.WebControls.Controls {
	#region Class: MultiLevelTabs

	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.Design;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Unit = System.Web.UI.WebControls.Unit;

	/// <summary>
	/// Control tabs allow you to switch between different data representations and their respective application interfaces without the need to reload the Web page. 
	/// Included in the delivery, control component provides an option that allows to run the step-by-step navigation.  
	/// </summary>
	/// <example>
	/// <para>Code example: Please refer to the <see href="Advanced/Control%20Tabs#Using design mode.2FControl_builder">sample</see>.</para>
	/// </example>
	[DesignModeProperty(Name="TabHeaders", InnerProperty=true, MetaPropertyName="DY1", UsageType=DesignModeUsageType.Client)]
	[DesignModeProperty(Name="Tools", InnerProperty=true, MetaPropertyName="DY9", UsageType=DesignModeUsageType.Client)]
	[DesignModeProperty(Name="Width", UsageType=DesignModeUsageType.Server, DefValue="300")]	
		
	[InstanceOf(ClassName="Norlelia.MultiLevelTabs")]
		
	[PageDesigner(typeof(MultiLevelTabsPageDesigner))]
	[DefaultEvent("TabChanged")]
	[DesignModeProperty(Name="MultiLevelMode", Position=2, UsageType=DesignModeUsageType.Client, MetaPropertyName="DY8", FormatType=DesignModePropertyScriptFormatType.Function)]
	[DesignModeProperty(Name="ActiveTabId", Group="Appearance", Position=5, MetaPropertyName="DY3", UsageType=DesignModeUsageType.Server, FormatType=DesignModePropertyScriptFormatType.Function)]
	[DesignModeProperty(Name="AjaxEvents", UsageType=DesignModeUsageType.Client, MetaPropertyName="DY4")]	
	[DesignModeProperty(Name="Caption", Position=1, UsageType=DesignModeUsageType.Client, ForeignPackageEditMode=ForeignPackageEditMode.LocalizableResourceString)] 	
	[DefaultProperty("TabHeaders")]
	[DesignModeClass(DefProperty="Name", UsageType=DesignModeUsageType.SchemaCatalog)]
	[DesignModeProperty(Name="HelpContextId", UsageType=DesignModeUsageType.SchemaCatalog)]
	public class MultiLevelTabs : LayoutControl, IAutoPostBack, IPostBackEventHandler, IPostBackDataHandler, IContainerControl {

		#region Constants: Private

		/// <summary>
		/// Keys that WriteMetaData writes and ApplyMetaDataValue matches; the switch there needs
		/// them to be distinct constants.
		/// </summary>
		private const string TabHeaderUIdsPropertyName = "DY1";
		/// <summary>
		/// Used only as a prefix: WriteMetaData appends a 1-based index, so the first two tabs get
		/// the keys DY21 and DY22.
		/// </summary>
		private const string TabHeaderUIdPropertyName = "DY2";
		private const string ActiveTabIdPropertyName = "DY3";		
		private const string AjaxEventsPropertyName = "DY4";
		private const string MultiLevelModePropertyName = "DY8";
		private const string ToolUIdsPropertyName = "DY9";
		/// <summary>
		/// Also a prefix, indexed the same way for tools, so the first tool's key is DY101.
		/// </summary>
		private const string ToolUIdPropertyName = "DY10";
		private const string TabHeadersUIdPropertyName = "DY11";
		private const string ToolsUIdPropertyName = "DY12";

		
		#endregion

		#region Fields: Private

		/// <summary>
		/// Key for TabChanged in the inherited Events handler list; it is static, so all instances
		/// share one key.
		/// </summary>
		private static readonly object _eventTabChanged = new object();
		/// <summary>
		/// Set once TabChanged has fired, so the post-data path and the post-back-event path
		/// together raise it no more than once for this instance.
		/// </summary>
		private bool _eventWasRaised = false;
		/// <summary>
		/// Set by LoadPostData when a new active tab id was posted; RaisePostDataChangedEvent fires
		/// TabChanged only when this is true.
		/// </summary>
		private bool _thisLoadPostData = false;
		/// <summary>
		/// Tab UIds read from metadata, kept until CompleteApplyingMetaDataValues resolves them to
		/// controls; null when the metadata had no tab list.
		/// </summary>
		private Collection<Guid> _itemsUIds;
		/// <summary>
		/// Tool UIds read from metadata, handled like the tab UIds.
		/// </summary>
		private Collection<Guid> _toolsUIds;
		private MultiLevelTabsToolsCollection _tools;
		/// <summary>
		/// Cached result of the ActiveTab lookup; the getter looks it up again whenever its ID no
		/// longer equals ActiveTabId.
		/// </summary>
		private TabHeader _activeTab;
		private TabHeaderCollection _tabHeaders;
		private MultiLevelTabsAjaxEvents _ajaxEvents;

		#endregion

		#region Fields: Protected
		
		/// <summary>
		/// Used for ActiveTabId when view state holds no value, and passed as the default when
		/// ActiveTabId is written to metadata and client config.
		/// </summary>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", 
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultActiveTabId = string.Empty;
		
		/// <summary>
		/// Used for MultiLevelMode when view state holds no value, and passed as the default to the
		/// metadata and client-config writers.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", 
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultMultiLevelMode = true;
		
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Sets the inherited default size fields to a width of 300 and an empty height.
		/// </summary>
		public MultiLevelTabs() {
			_defaultWidth = new Unit(300);
			_defaultHeight = Unit.Empty;
		}

		/// <summary>
		/// Copy constructor used by Clone. After the base copy, only a non-default ActiveTabId and
		/// an existing AjaxEvents object are taken from the source.
		/// </summary>
		public MultiLevelTabs(MultiLevelTabs source)
			: base(source) {
			_defaultWidth = new Unit(300);
			_defaultHeight = Unit.Empty;
			// Comparing with the default keeps an unset value out of this instance's view state.
			if (source.ActiveTabId != _defaultActiveTabId) {
				ActiveTabId = source.ActiveTabId;
			}
			if (source._ajaxEvents != null) {
				// Goes through the private setter, which ties the copy to this control and starts
				// view-state tracking if tracking is already on.
				AjaxEvents = new MultiLevelTabsAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion
		
		#region Properties: Public
		
		public override string XTypeName {
			get {
				return "multileveltabs";
			}
		}

		/// <summary>
		/// Gets the control tools.
		/// </summary>
		/// <example>
		/// <para>Code example: Please refer to the <see href="Advanced/Control%20Tabs#Using design mode.2FControl_builder">sample</see>.</para>
		/// </example>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]				
		public virtual MultiLevelTabsToolsCollection Tools {
			// Created on first access with a new UId and an ID made of "c" plus the UId as 32 hex
			// digits without hyphens ("N" format). The item handlers are attached here, so each
			// change made through this collection reaches Controls and LazyItems.
			get {
				if (_tools == null) {
					_tools = new MultiLevelTabsToolsCollection {
						UId = Guid.NewGuid()
					};
					_tools.ID = "c" + _tools.UId.ToString("N");
					_tools.AfterItemAdd += AfterToolItemAdd;
					_tools.AfterItemInsert += AfterToolItemInsert;
					_tools.AfterItemRemove += AfterToolItemRemove;
				}
				return _tools;
			}
		}
		
		/// <summary>
		/// Gets or sets the active tab.
		/// </summary>
		[Browsable(false)]
		public virtual TabHeader ActiveTab {
			get {
				// Looks the tab up only when nothing is cached or the cached tab's ID differs from
				// ActiveTabId. An id that contains the naming container's ClientID is searched as
				// a client id; any other id is searched as a server ID.
				if (_activeTab == null || _activeTab.ID != ActiveTabId) {
					_activeTab = (TabHeader)FindPageControl(ActiveTabId, false);
					if (NamingContainer != null && ActiveTabId.Contains(NamingContainer.ClientID)) {
						_activeTab = (TabHeader)FindPageControlByClientId(ActiveTabId);
					} else {
						_activeTab = (TabHeader)FindPageControl(ActiveTabId, false);
					}
					return _activeTab;
				}
				return _activeTab;
			}
			set {
				// Stores the ClientID when there is a naming container and the ID otherwise; the
				// getter checks for the container's ClientID to choose the matching lookup.
				if (NamingContainer != null) {
					ActiveTabId = value.ClientID;
				} else {
					ActiveTabId = value.ID;
				}
			}
		}

		/// <summary>
		/// Gets or sets the active tab id.
		/// </summary>
		/// <example>
		/// <para>Code example: Please refer to the <see href="Advanced/Control%20Tabs#Using_design_mode.2FControl_builder">sample</see>.</para>
		/// </example>
		[DefaultValue("")]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual string ActiveTabId {
			get {
				// The ?? falls back to _defaultActiveTabId when view state has no value.
				return ((string)ViewState["ActiveTabId"]) ?? _defaultActiveTabId;
			}
			set {
				ViewState["ActiveTabId"] = value;
			}
		}
		
		[DefaultValue(true)]
		public virtual bool MultiLevelMode {
			get {
				// View state holds a boxed bool; null means unset, so the protected default
				// applies.
				object multiLevelMode = ViewState["MultiLevelMode"];
				if (multiLevelMode != null) {
					return (bool)multiLevelMode;
				}
				return _defaultMultiLevelMode;
			}
			set {
				ViewState["MultiLevelMode"] = value;
			}
		}

		/// <summary>
		/// Gets the control tabs headers.
		/// </summary>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public virtual TabHeaderCollection TabHeaders {
			// Created lazily the same way as Tools, with its own UId and the derived ID, and wired
			// to the tab-header handlers.
			get {
				if (_tabHeaders == null) {
					_tabHeaders = new TabHeaderCollection();
					_tabHeaders.UId = Guid.NewGuid();
					_tabHeaders.ID = "c" + _tabHeaders.UId.ToString("N");
					_tabHeaders.AfterItemAdd += AfterItemAdd;
					_tabHeaders.AfterItemInsert += AfterItemInsert;
					_tabHeaders.AfterItemRemove += AfterItemRemove;
				}
				return _tabHeaders;
			}
		}

		/// <summary>
		/// Gets the server Ajax event handlers.
		/// </summary>
		[ViewStateMember]
		[Description("Server-side Ajax EventHandlers")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public MultiLevelTabsAjaxEvents AjaxEvents {
			// Created on first access with this control as parent and owner. If view-state
			// tracking has already started, tracking is started on the new object too, so later
			// changes to it are saved.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new MultiLevelTabsAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				// Used by the copy constructor to install a copied instance; ParentControl is set
				// here because the copy was built from another control's events.
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}
		
		
		/// <summary>
		/// Gets or sets a value indicating whether the control state automatically posts back to the server when tab changed.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("Gets or sets a value indicating whether the control state automatically posts back to the server when tab changed.")]
		public virtual bool AutoPostBack {
			get {
				// An unset value reads as false.
				object autopostback = ViewState["AutoPostBack"];
				return (autopostback != null) ? (bool)autopostback : false;
			}
			set {
				ViewState["AutoPostBack"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether validation is performed when the control is set to validate when a postback occurs.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("Gets or sets a value indicating whether validation is performed when the control is set to validate when a postback occurs.")]
		public virtual bool CausesValidation {
			get {
				object causesvalidation = ViewState["CausesValidation"];
				return (causesvalidation != null) ? (bool)causesvalidation : false;
			}
			set {
				ViewState["CausesValidation"] = value;
			}
		}

		/// <summary>
		/// Gets or Sets the Controls ValidationGroup
		/// </summary>
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		[Description("Gets or Sets the Controls ValidationGroup")]
		public virtual string ValidationGroup {
			get {
				return ((string)ViewState["ValidationGroup"]) ?? string.Empty;
			}
			set {
				ViewState["ValidationGroup"] = value;
			}
		}

		#endregion Properties

		#region Events

		/// <summary>
		/// Occurs when the active tab has been changed.
		/// </summary>
		[Description("Fires when the SelectedDate property has been changed")]
		public event EventHandler TabChanged {
			// Handlers are stored in the inherited Events list under the shared static key.
			add { Events.AddHandler(_eventTabChanged, value); }
			remove { Events.RemoveHandler(_eventTabChanged, value); }
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Raises the OnTabChanged event.
		/// </summary>
		/// <param name="e">The EventArgs which contains the event data.</param>
		protected virtual void OnTabChanged(EventArgs e) {
			// Null when no handler is attached, and then nothing is invoked.
			var eventHandler = (EventHandler)Events[_eventTabChanged];
			if (eventHandler != null) {
				eventHandler(this, e);
			}
		}

		/// <summary>
		/// Called once per metadata value, with reader.CurrentName holding its key. The base
		/// handles inherited keys first, and keys that match no case here are ignored.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string uidVal = string.Empty;
			switch (reader.CurrentName) {
				case TabHeaderUIdsPropertyName:
					_itemsUIds = new Collection<Guid>();
					// The UId list is a nested object. The loop reads values until the reader
					// returns null or an empty string, storing each element's Guid, and ReadOut
					// follows. Resolving the UIds waits for CompleteApplyingMetaDataValues.
					uidVal = reader.ReadInto();
					while (!string.IsNullOrEmpty(uidVal)) {
						var uId = reader.GetGuidValue();
						_itemsUIds.Add(uId);
						uidVal = reader.Read();
					}
					reader.ReadOut();
					break;
				case ToolUIdsPropertyName:
					_toolsUIds = new Collection<Guid>();
					// Same loop as for tabs, filling the tool UId list.
					uidVal = reader.ReadInto();
					while (!string.IsNullOrEmpty(uidVal)) {
						var uId = reader.GetGuidValue();
						_toolsUIds.Add(uId);
						uidVal = reader.Read();
					}
					reader.ReadOut();
					break;
				case ActiveTabIdPropertyName:
					ActiveTabId = reader.GetStringValue();
					break;
				case MultiLevelModePropertyName:
					MultiLevelMode = reader.GetBoolValue();
					break;
				case AjaxEventsPropertyName:
					// The nested AjaxEvents object is passed to AjaxEvents, which is created if it
					// does not exist yet.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case TabHeadersUIdPropertyName:
					// Restores the collection UIds saved by WriteMetaData in place of the new ones
					// made on first access.
					TabHeaders.UId = reader.GetGuidValue();
					break;
				case ToolsUIdPropertyName:
					Tools.UId = reader.GetGuidValue();
					break;
			}
		}

		/// <summary>
		/// Runs after all metadata values are read. A non-empty UId list replaces the collection's
		/// contents with the controls those UIds resolve to, in the stored order, and each gets
		/// this control's ParentSchema. A missing or empty list leaves the collection as it is.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			if (_itemsUIds != null && _itemsUIds.Count > 0) {
				// Add fires AfterItemAdd, so each re-added item is also placed in Controls and
				// LazyItems if it is not there already.
				TabHeaders.Clear();
				foreach (var uId in _itemsUIds) {
					// The `as` cast yields null when the UId resolves to no control, or to one of
					// another type; such a UId is skipped.
					var item = FindPageControlByUId(uId) as TabHeader;
					if (item == null) {
						continue;
					}
					item.ParentSchema = ParentSchema;
					TabHeaders.Add(item);
				}
			}
			if (_toolsUIds != null && _toolsUIds.Count > 0) {
				Tools.Clear();
				foreach (var uId in _toolsUIds) {
					// Tools take any LayoutControl; a UId that resolves to anything else is
					// skipped.
					var item = FindPageControlByUId(uId) as LayoutControl;
					if (item == null) {
						continue;
					}
					item.ParentSchema = ParentSchema;
					Tools.Add(item);
				}
			}
		}

		protected override void CloneChildControls(PageControl source) {
			// Tabs are copied with the TabHeader copy constructor and tools with Clone. Both go
			// through Add, so the copies are also added to Controls and LazyItems.
			foreach (TabHeader item in ((MultiLevelTabs)source).TabHeaders) {
				TabHeaders.Add(new TabHeader(item));
			}
			foreach (LayoutControl item in ((MultiLevelTabs)source).Tools) {
				Tools.Add((LayoutControl)item.Clone());
			}
		}
		
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// The extra AJAX parameters are added after base initialization.
			InitializeAjaxEvents();
		}
				
		protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			// The form field name is ClientID plus "_ActiveTab", e.g. "tabs1_ActiveTab" for
			// ClientID "tabs1". Only a non-empty value that differs from the current ActiveTabId
			// is taken; it is assigned between ViewState.Suspend and Resume. Returning true makes
			// ASP.NET call RaisePostDataChangedEvent later.
			string activeTabId = postCollection[ClientID + "_ActiveTab"];
			if (!string.IsNullOrEmpty(activeTabId) &&
				activeTabId != string.Empty &&
				activeTabId != ActiveTabId) {
				ViewState.Suspend();
				ActiveTabId = activeTabId;
				ViewState.Resume();
				_thisLoadPostData = true;
				return true;
			}
			return false;
		}
		
		protected virtual void RaisePostDataChangedEvent() {
			// Fires only if LoadPostData took a new id and TabChanged has not already fired for
			// this instance.
			if (_thisLoadPostData && !_eventWasRaised) {
				OnTabChanged(EventArgs.Empty);
				_eventWasRaised = true;
			}
		}
		
		/// <summary>
		/// Выполняет инициализацию событий.
		/// </summary>
		protected virtual void InitializeAjaxEvents() {
			// Adds a raw "tag" parameter to TabChange and MenuItemClick and a raw "linkId"
			// parameter to LinkClick; reading AjaxEvents creates it first if it does not exist.
			AjaxEvents.TabChange.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
			AjaxEvents.MenuItemClick.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
			AjaxEvents.LinkClick.ExtraParameters.Add(new Parameter("linkId", "linkId", ParameterMode.Raw));
		}

		protected virtual void AfterItemAdd(TabHeader item) {
			// The Contains checks keep an item that is already present from being added to
			// Controls or LazyItems a second time.
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		protected virtual void AfterItemInsert(int position, TabHeader item) {
			if (!Controls.Contains(item)) {
				// Uses the collection position for both Controls and LazyItems, again skipping any
				// list that already holds the item.
				Controls.AddAt(position, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(position, item);
			}			
		}

		protected virtual void AfterItemRemove(TabHeader item) {
			// Only LazyItems is updated on removal; Controls keeps the item.
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}
		
		/// <summary>
		/// The tool handlers repeat the tab-header logic for the Tools collection.
		/// </summary>
		protected virtual void AfterToolItemAdd(LayoutControl item) {
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		protected virtual void AfterToolItemInsert(int position, LayoutControl item) {
			if (!Controls.Contains(item)) {
				Controls.AddAt(position, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(position, item);
			}
		}

		protected virtual void AfterToolItemRemove(LayoutControl item) {
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		#endregion 

		#region Methods: Public

		/// <summary>
		/// Сериализация конфигурационных свойств объекта.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Tools and tabs are written through ItemCollectionJsonConverter; ActiveTabId and
			// MultiLevelMode are written together with their defaults.
			writer.WriteValue("toolsConfig", new ItemCollectionJsonConverter(), Tools);
			writer.WriteValue("activeTabId", ActiveTabId, _defaultActiveTabId);
			writer.WriteValue("multiLevelMode", MultiLevelMode, _defaultMultiLevelMode);
			writer.WriteValue("tabsConfig", new ItemCollectionJsonConverter(), TabHeaders);
		}
 
		public override void AddItem(PageControl pageControl) {
			// Chooses the collection by type: TabHeader goes to TabHeaders, and any other control
			// is cast to LayoutControl for Tools, so a control that is neither makes the cast
			// throw.
			if (pageControl is TabHeader) {
				TabHeaders.Add((TabHeader)pageControl);
			} else {
				Tools.Add((LayoutControl)pageControl);
			}
		}		
	
		public override void InsertItem (int index, PageControl pageControl) {
			// Chooses the collection by type, as AddItem does; index is a position inside the
			// chosen collection.
			if (pageControl is TabHeader) {
				TabHeaders.Insert(index, (TabHeader)pageControl);
			} else {
				Tools.Insert(index, (LayoutControl)pageControl);
			}
		}

		public override void RemoveItem(PageControl pageControl) {
			// Chooses the collection by type, as AddItem does.
			if (pageControl is TabHeader) {
				TabHeaders.Remove((TabHeader)pageControl);
			} else {
				Tools.Remove((LayoutControl)pageControl);
			}
		}

		public override object Clone() {
			return new MultiLevelTabs(this);
		}
		
		public override void WriteMetaData(DataWriter writer) {
			// After the scalar values, the collection UIds and AjaxEvents, the tab and tool UIds
			// are written as nested objects with 1-based keys in collection order, which
			// ApplyMetaDataValue reads back in the same order.
			base.WriteMetaData(writer);
			writer.WriteValue(ActiveTabIdPropertyName, ActiveTabId, _defaultActiveTabId);
			writer.WriteValue(MultiLevelModePropertyName, MultiLevelMode, _defaultMultiLevelMode);
			writer.WriteValue(TabHeadersUIdPropertyName, TabHeaders.UId, Guid.Empty);
			writer.WriteValue(ToolsUIdPropertyName, Tools.UId, Guid.Empty);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			writer.WriteStartObject(TabHeaderUIdsPropertyName);
			int index = 1;
			foreach (var item in TabHeaders) {
				writer.WriteValue(TabHeaderUIdPropertyName + index.ToString(), item.UId.ToString(), string.Empty);
				index++;
			}
			writer.WriteFinishObject();
			writer.WriteStartObject(ToolUIdsPropertyName);
			index = 1;
			foreach (var item in Tools) {
				writer.WriteValue(ToolUIdPropertyName + index.ToString(), item.UId.ToString(), string.Empty);
				index++;
			}
			writer.WriteFinishObject();
		}
		
		//
		// Interface: IPostBackEventHandler
		//
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) {
			// Fires TabChanged unless it has already fired for this instance; eventArgument is not
			// used.
			if (!_eventWasRaised) {
				OnTabChanged(EventArgs.Empty);
				_eventWasRaised = true;
			}
		}

		//
		// Interface: IPostBackDataHandler
		//
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return LoadPostData(postDataKey, postCollection);
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent() {
			RaisePostDataChangedEvent();
		}
		
		#endregion Methods

		
	}
	#endregion
}

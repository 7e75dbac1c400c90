/*
 * Builds a server-side modal picker for browsing an entity schema's structure. It shows a tree of
 * lookup links, and optionally opposite references, that can be followed from a root schema, and a
 * grid of the columns of whichever schema is selected in that tree. In multi-select mode it adds a
 * third grid of chosen columns. The constructor attaches the explorer to its parent, creates the
 * virtual data sources and the edit window, and wires three Ajax events that call back into the
 * same fill routines. ShowEditWindow clears everything, rebuilds the tree along a dot-separated
 * meta path, fills the item grids and queues client scripts; Register must also run so the client
 * constructors are emitted. The show-system flags live in session data, while
 * IncludedDataValueTypes is an include filter that opposite-reference loads extend only for the
 * duration of one call.
 */
#define CODE_ANALYSIS

namespace Norlelia.UI.WebControls.Controls {
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Store;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using LocalizableString=Norlelia.Common.LocalizableString;

	[InstanceOf(ClassName = "Norlelia.StructureExplorer")]
	public class StructureExplorer : Component {

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="StructureExplorer" /> class.
		/// </summary>
		public StructureExplorer(WebControl parentControl, string key, bool isMultiSelect, bool isRootMode,
			string helpContextId, bool isShowStructureItemsProperties = true, bool isSerializedFromMetaData = false) {
			AllowCallbackScriptMonitoring = false;
			ID = parentControl.ID + "_" + key + "_Editor";
			CreatedByAjax = true;
			IsShowStructureItemsProperties = isShowStructureItemsProperties;
			IsSerializedFromMetaData = isSerializedFromMetaData;
			IsRootMode = isRootMode;
			IsMultiSelect = isMultiSelect;
			HelpContextId = helpContextId;
			parentControl.Controls.Add(this);
			StructureTreeDataSource = InitializeStructureTreeDataSource();
			Controls.Add(StructureTreeDataSource);
			StructureItemsDataSource = InitializeStructureItemsDataSource();
			Controls.Add(StructureItemsDataSource);
			if (IsMultiSelect) {
				SelectedItemsDataSource = InitializeSelectedItemsDataSource();
				Controls.Add(SelectedItemsDataSource);
			}
			InitializeEditWindow();
			Controls.Add(_editWindow);
			DisableCallbackScriptMonitoring(_editWindow);
			ComponentAjaxEvent updateStructureTreeEvent = AjaxEvents.UpdateStructureTree;
			updateStructureTreeEvent.Event += HandleUpdateStructureTree;
			// Each Parameter is read back on the server under its first argument.
			// HandleUpdateStructureTree reads checked, rootschemauid, rootschemakind and
			// selecteditem from this list.
			updateStructureTreeEvent.ExtraParameters.Add(new Parameter("checked", "checked", ParameterMode.Raw));
			updateStructureTreeEvent.ExtraParameters.Add(new Parameter("rootschemauid", "rootschemauid",
				ParameterMode.Raw));
			updateStructureTreeEvent.ExtraParameters.Add(new Parameter("rootschemakind", "rootschemakind",
				ParameterMode.Raw));
			updateStructureTreeEvent.ExtraParameters.Add(new Parameter("selecteditem", "selecteditem", ParameterMode.Raw));
			updateStructureTreeEvent.ExtraParameters.Add(new Parameter("needreload", "needreload", ParameterMode.Raw));
			ComponentAjaxEvent updateStructureItemsEvent = AjaxEvents.UpdateStructureItems;
			updateStructureItemsEvent.Event += HandleUpdateStructureItems;
			updateStructureItemsEvent.ExtraParameters.Add(new Parameter("isShowSystemColumns", "isShowSystemColumns",
				ParameterMode.Raw));
			// The client value nodeAttributes arrives under the key "row", which is the name
			// UpdateStructureItemsGrid deserializes.
			updateStructureItemsEvent.ExtraParameters.Add(new Parameter("row", "nodeAttributes", ParameterMode.Raw));
			ComponentAjaxEvent editColumnButtonClick = AjaxEvents.EditColumnButtonClick;
			editColumnButtonClick.Event += HandleEditColumnButtonClick;
			// HandleEditColumnButtonClick uses itemStoreKey as the session store key and
			// serializedItem as the value stored under it.
			editColumnButtonClick.ExtraParameters.Add(new Parameter("itemStoreKey", "itemStoreKey", ParameterMode.Raw));
			editColumnButtonClick.ExtraParameters.Add(new Parameter("serializedItem", "serializedItem", ParameterMode.Raw));
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Created only when IsMultiSelect is true and null otherwise, so every use is guarded by
		/// that flag, as in ClearSelectedItemsData and Register.
		/// </summary>
		private VirtualDataSource SelectedItemsDataSource {
			get;
			set;
		}

		protected VirtualDataSource StructureTreeDataSource {
			get;
			set;
		}

		/// <summary>
		/// Built by AddStructureLayout only outside root mode, so it stays null when IsRootMode is
		/// true; StructureTreeId and ClearData check that flag.
		/// </summary>
		protected TreeGrid StructureTree {
			get;
			set;
		}

		protected VirtualDataSource StructureItemsDataSource {
			get;
			set;
		}

		protected TreeGrid StructureItemsGrid {
			get;
			set;
		}

		/// <summary>
		/// Assigned only by AddSelectedItemsLayout, which runs in multi-select mode, so
		/// SelectedItemsGridId returns string.Empty otherwise.
		/// </summary>
		protected TreeGrid SelectedItemsGrid {
			get;
			set;
		}

		protected TextEdit SearchField {
			get;
			set;
		}

		protected virtual string SearchFieldEmptyText {
			get {
				return new LocalizableString(
					"Norlelia.UI.WebControls.StructureExplorer", "SearchField.SearchEmptyText.Caption");
			}
		}

		protected ToolButton ClearSearchButton {
			get;
			set;
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "structureexplorer";
			}
		}

		public string EditWindow {
			get {
				return _editWindow.ID;
			}
		}

		/// <summary>
		/// Returns an empty string in root mode because no tree grid exists then.
		/// WriteInitialConfig passes string.Empty as this value's default.
		/// </summary>
		public string StructureTreeId {
			get {
				return IsRootMode ? string.Empty : StructureTree.ID;
			}
		}

		public string ItemsGridId {
			get {
				return StructureItemsGrid.ID;
			}
		}

		public string SelectedItemsGridId {
			get {
				return IsMultiSelect ? SelectedItemsGrid.ID : string.Empty;
			}
		}

		public string SearchFieldId {
			get {
				return SearchField.ID;
			}
		}

		/// <summary>
		/// Keys are data value type UIds that columns must have whenever the dictionary is
		/// non-empty. A value is a reference schema UId that a lookup column must point to, and
		/// Guid.Empty accepts any reference. An empty dictionary turns the include filter off in
		/// IsValidStructureColumn.
		/// </summary>
		public Dictionary<Guid, Guid> IncludedDataValueTypes {
			get {
				return _includedDataValueTypes;
			}
		}

		/// <summary>
		/// Resolved lazily from the parent control on first read. Setting a new name drops the
		/// cached SchemaManager, so the next access resolves a manager for the new name.
		/// </summary>
		public string ManagerName {
			get {
				return _managerName ?? (_managerName = GetSchemaManagerNameByParent());
			}
			set {
				_managerName = value;
				_schemaManager = null;
			}
		}

		/// <summary>
		/// Cached after the first call; it is reset only through the ManagerName setter.
		/// </summary>
		public ISchemaManager SchemaManager {
			get {
				return _schemaManager ?? (_schemaManager = UserConnection.GetSchemaManager(ManagerName));
			}
		}

		public bool IsRootMode {
			get;
			set;
		}

		public bool IsMultiSelect {
			get;
			set;
		}

		public DataSourceStructureColumnCollection Columns {
			get;
			set;
		}

		/// <summary>
		/// Compared with DataValueType.Name by exact, case-sensitive string equality in
		/// IsExcludedDataValueType.
		/// </summary>
		public string[] ExcludeDataValueTypes {
			get;
			set;
		}

		/// <summary>
		/// Kept in session data rather than on the control, so the value survives between Ajax
		/// requests and is shared by every explorer in the session. It defaults to false;
		/// UpdateStructureItemsGrid writes it from the client checkbox.
		/// </summary>
		public bool IsShowSystemColumns {
			get {
				return UserConnection.SessionData.GetValue("IsShowSystemColumns", false);
			}
			set {
				UserConnection.SessionData["IsShowSystemColumns"] = value;
			}
		}

		/// <summary>
		/// Session-backed like IsShowSystemColumns. HandleUpdateStructureTree writes it, and it
		/// decides whether Advanced lookup and opposite-reference links appear in the tree.
		/// </summary>
		public bool IsShowSystemReference {
			get {
				return UserConnection.SessionData.GetValue("IsShowSystemReference", false);
			}
			set {
				UserConnection.SessionData["IsShowSystemReference"] = value;
			}
		}

		public bool IsShowStructureItemsProperties {
			get;
			set;
		}

		/// <summary>
		/// Session-backed with a default of true, unlike the other two session flags, which default
		/// to false.
		/// </summary>
		public bool IsShowSystemReferenceOption {
			get {
				return UserConnection.SessionData.GetValue("IsShowSystemReferenceOption", true);
			}
			set {
				UserConnection.SessionData["IsShowSystemReferenceOption"] = value;
			}
		}

		public bool IsShowOppositeReference {
			get;
			set;
		}

		public bool IsColumnDuplicationAllowed {
			get;
			set;
		}

		/// <summary>
		/// Created on first read, and the constructor reads it to wire the events. When view state
		/// is already being tracked at creation, tracking is started on the new collection too, so
		/// later changes to it are recorded.
		/// </summary>
		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Category("Events")]
		[NotifyParentProperty(true)]
		[Themeable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public StructureExplorerAjaxEvents AjaxEvents {
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new StructureExplorerAjaxEvents(this);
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
		/// Read from the EnableContextHelp system setting on every access. AddButtons shows the
		/// help button only when this is true and HelpContextId is set.
		/// </summary>
		public bool IsContextHelpEnabled {
			get {
				return (bool)SysSettings.GetValue(UserConnection, "EnableContextHelp");
			}
		}
		#endregion

		#region Events: Public

		public delegate void StructureExplorerAjaxEventHandler(StructureExplorerEventArgs e);

		/// <summary>
		/// The static object is the key for the handler list in Events, so all instances share one
		/// key while each keeps its own handlers.
		/// </summary>
		private static readonly object _eventBeforeStructureItemsLoad = new object();

		public event StructureExplorerAjaxEventHandler BeforeStructureItemsLoad {
			add {
				Events.AddHandler(_eventBeforeStructureItemsLoad, value);
			}
			remove {
				Events.RemoveHandler(_eventBeforeStructureItemsLoad, value);
			}
		}

		/// <summary>
		/// Handlers receive the args before structure items are added and may set Cancel. Callers
		/// then skip AddStructureItems, but they still load the data source, so the items grid ends
		/// up empty rather than stale.
		/// </summary>
		internal virtual void OnBeforeStructureItemsLoad(StructureExplorerEventArgs e) {
			StructureExplorerAjaxEventHandler handler = ((StructureExplorerAjaxEventHandler)Events[_eventBeforeStructureItemsLoad]);
			if (handler != null) {
				handler(e);
			}
		}
		#endregion

		#region Methods: Private

		/// <summary>
		/// The IsSerializedFromMetaData flag chooses between building the schema from metadata and
		/// taking the manager's instance. The result is then swapped for the derived schema that
		/// matches the kind.
		/// </summary>
		private EntitySchema GetSchemaBySchemaKind(Guid schemaUId, EntitySchemaKind schemaKind) {
			EntitySchema schema = IsSerializedFromMetaData
				? SchemaManager.GetItemFromMetaData(schemaUId, UserConnection).Instance as EntitySchema
				: SchemaManager.GetInstanceByUId(schemaUId) as EntitySchema;
			schema = GetSchemaBySchemaKind(schema, schemaKind);
			return schema;
		}

		/// <summary>
		/// Always adds exactly one root row. Outside root mode it also adds the root's lookup
		/// children and expands the branches named by metaPath. In root mode no children are added
		/// here, and ShowEditWindow sends the single row to the client instead.
		/// </summary>
		private void BuildStructureTree(Schema schema, string metaPath, EntitySchemaKind schemaKind) {
			Entity structureTreeRow = GetSchemaInfo(schema, schemaKind);
			StructureTreeDataSource.Add(structureTreeRow);
			if (!IsRootMode) {
				Guid structureTreeRowId = (Guid)structureTreeRow.GetColumnValue("Id");
				AddStructureTreeItems(schema, StructureTreeDataSource, structureTreeRowId, metaPath, IsOppositeColumn(metaPath));
			}
		}

		/// <summary>
		/// Id is a fresh Guid on every call, so tree rows are identified by Id rather than by
		/// schema. ReferenceSchemaUId equals the schema's own UId, so expanding the root lists that
		/// schema's columns. ParentId is left unset, which GetStructureTreeConfig reads as the root
		/// and gives the schema icon.
		/// </summary>
		private Entity GetSchemaInfo(Schema schema, EntitySchemaKind schemaKind) {
			Entity row = StructureTreeDataSource.CreateRow();
			row.SetColumnValue("Id", Guid.NewGuid());
			row.SetColumnValue("UId", schema.UId);
			row.SetColumnValue("Caption", schema.Caption.Value);
			row.SetColumnValue("ReferenceSchemaUId", schema.UId);
			row.SetColumnValue("ReferenceSchemaKind", schemaKind);
			return row;
		}

		/// <summary>
		/// A TreeGrid or FilterEdit parent supplies its EntityDataSource manager name; any other
		/// parent falls back to "EntitySchemaManager".
		/// </summary>
		private string GetSchemaManagerNameByParent() {
			var parentGrid = Parent as TreeGrid;
			if (parentGrid != null) {
				return ((EntityDataSource)parentGrid.DataSource).ManagerName;
			}
			var parentFilterEdit = Parent as FilterEdit;
			return parentFilterEdit == null ? "EntitySchemaManager" : ((EntityDataSource)parentFilterEdit.DataSource).ManagerName;
		}


		/// <summary>
		/// A missing or unparsable "checked" value becomes false, and an unparsable kind keeps the
		/// enum default. The system-reference flag is stored in session before the early return, so
		/// it takes effect even when no root schema UId is sent. The whole window is then rebuilt
		/// for the root schema with the selected item's metaPath.
		/// </summary>
		private void HandleUpdateStructureTree(object sender, AjaxEventArgs e) {
			string checkedString = e.ExtraParameters["checked"];
			bool isChecked;
			isChecked = !Boolean.TryParse(checkedString, out isChecked) ? false : isChecked;
			IsShowSystemReference = isChecked;
			string rootSchemaUIdString = e.ExtraParameters["rootschemauid"];
			string rootSchemaKindString = e.ExtraParameters["rootschemakind"];
			var rootSchemaKind = default(EntitySchemaKind);
			if (!StringUtilities.IsNullOrEmpty(rootSchemaKindString)) {
				Enum.TryParse(rootSchemaKindString, out rootSchemaKind);
			}
			var parameterObject = (JObject)Json.Deserialize(e.ExtraParameters["selecteditem"]);
			string metaPath = parameterObject.Value<string>("metaPath");
			if (string.IsNullOrEmpty(rootSchemaUIdString)) {
				return;
			}
			var rootSchemaUId = new Guid(rootSchemaUIdString);
			ShowEditWindow(rootSchemaUId, metaPath, rootSchemaKind);
		}

		private void HandleUpdateStructureItems(object sender, AjaxEventArgs e) {
			UpdateStructureItemsGrid(e);
		}

		/// <summary>
		/// The serialized column goes into the session-level store under the client-chosen key. The
		/// script passes that key as a JSON string, so the column edit page can read the same entry
		/// back.
		/// </summary>
		private void HandleEditColumnButtonClick(object sender, AjaxEventArgs e) {
			string itemStoreKey = e.ExtraParameters["itemStoreKey"];
			string itemColumnSerialisedData = e.ExtraParameters["serializedItem"];
			Store.Data[DataLevel.Session][itemStoreKey] = itemColumnSerialisedData;
			ScriptManager.AddScript("Norlelia.ColumnEditPage.show({0});", Json.Serialize(itemStoreKey));
		}

		/// <summary>
		/// CloseAction.Hide keeps the window alive between ShowEditWindow calls. The 500 by 340
		/// size is replaced with 550 by 400 by AddContent in multi-select mode.
		/// </summary>
		private void InitializeEditWindow() {
			_editWindow = new Window() {
				ID = ID + "_EditWindow",
				Width = 500,
				Height = 340,
				Modal = true,
				FrameStyle = "padding: 0;",
				Resizable = true,
				CloseAction = CloseAction.Hide,
				Caption = GetEditWindowCaption(),
			};
			var layout = new ControlLayout() {
				Direction = Direction.Vertical,
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				HelpContextId = HelpContextId
			};
			_editWindow.Add(layout);
			AddContent(layout);
			AddButtons(layout);
		}

		/// <summary>
		/// Width split: root mode gives 50% and 50%. Otherwise the tree and item area takes 65% and
		/// the selected-items area takes 35%. Outside root mode the tree sits left of the items
		/// inside the same horizontal layout.
		/// </summary>
		private void AddContent(ControlLayout parentLayout) {
			var contentLayout = new ControlLayout() {
				Direction = Direction.Horizontal,
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				DefaultMargins = "0 0 1 0",
				Padding = "1 5 5 5",
			};
			var structureItemsLayout = new ControlLayout() {
				Direction = Direction.Horizontal,
				Width = new Unit(IsRootMode ? 50 : 65, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				Padding = "5 0 0 0",
			};
			if (IsMultiSelect) {
				structureItemsLayout.Caption = new LocalizableString("Norlelia.UI.WebControls",
					GetType().Name + ".StructureItemsGridTab.Caption");
			}
			if (!IsRootMode) {
				AddStructureLayout(structureItemsLayout);
			}
			// AddStructureItemsLayout also calls AddSearchLayout, so SearchField exists after this
			// line in every mode.
			AddStructureItemsLayout(structureItemsLayout);
			contentLayout.Add(structureItemsLayout);
			if (IsMultiSelect) {
				AddDragButtons(contentLayout);
				var selectedItemsLayout = new ControlLayout() {
					Direction = Direction.Horizontal,
					Width = new Unit(IsRootMode ? 50 : 35, UnitType.Percentage),
					Height = new Unit(100, UnitType.Percentage),
					DefaultMargins = "5 0 0 0",
					Caption = new LocalizableString("Norlelia.UI.WebControls",
						GetType().Name + ".SelectedItemsGridTab.Caption")
				};
				contentLayout.Add(selectedItemsLayout);
				_editWindow.Height = 400;
				_editWindow.Width = 550;
				AddSelectedItemsLayout(selectedItemsLayout);
			}
			parentLayout.Add(contentLayout);
		}

		/// <summary>
		/// The clear button is inserted at index 0 inside the text field and starts hidden;
		/// ShowEditWindow queues a script that hides it again on every open. The properties button
		/// is added only when IsShowStructureItemsProperties is set, and no handler is attached to
		/// it here.
		/// </summary>
		private void AddSearchLayout(ControlLayout parentLayout) {
			var searchLayout = new ControlLayout() {
				Direction = Direction.Horizontal,
				Width = new Unit(100, UnitType.Percentage),
				FitHeightByContent = true,
				Margins = "0 0 5 0",
			};
			SearchField = new TextEdit() {
				ID = ClientID + "_SearchField",
				Width = new Unit(100, UnitType.Percentage),
				EmptyText = SearchFieldEmptyText,
				Margins = "2 0 0 0",
			};
			ClearSearchButton = new ToolButton() {
				ID = ClientID + "_ClearSearchToolButton",
				Image = new ControlImage() {
					Source = ControlImageSource.ResourceManager,
					ResourceManagerName = "Norlelia.UI.WebControls",
					ResourceItemName = "toolbutton-close.gif",
				},
				Hidden = true,
			};
			SearchField.InsertItem(0, ClearSearchButton);
			searchLayout.Add(SearchField);
			if (IsShowStructureItemsProperties) {
				var columnSettings = new Button() {
					ID = ClientID + "_StructureItemsProperies",
					Image = new ControlImage() {
						Source = ControlImageSource.ResourceManager,
						ResourceManagerName = "Norlelia.UI.WebControls",
						ResourceItemName = "config.png",
					},
					ImageAsSprite = false,
					Margins = "0 0 0 5",
				};
				searchLayout.Add(columnSettings);
			}
			parentLayout.Add(searchLayout);
		}

		/// <summary>
		/// The tree allows one selected row and subscribes to its data source's Loaded event so it
		/// redraws after each load. GetStructureTreeConfig supplies the icon and expandability for
		/// each row.
		/// </summary>
		private void AddStructureLayout(ControlLayout parentLayout) {
			var structureTreeLayout = new ControlLayout() {
				Direction = Direction.Vertical,
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				HasSplitter = true
			};
			StructureTree = new TreeGrid() {
				ID = ClientID + "_TreeGrid",
				DataSourceId = StructureTreeDataSource.ID,
				FooterVisible = false,
				StripeRows = false,
				HideRowBorders = true,
				SelectionMode = TreeGridSelectionMode.SingleRow,
				HideHeaders = true,
				Edges = "1 1 1 1",
				IsMultilineMode = true,
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				ImageList = "Norlelia.WebApp",
				GetRowConfigHandler = GetStructureTreeConfig
			};
			StructureTreeDataSource.Loaded += StructureTree.DataLoaded;
			structureTreeLayout.Add(StructureTree);
			parentLayout.Add(structureTreeLayout);
		}

		/// <summary>
		/// The search layout is added before the grid so it sits above it. Multi-row selection and
		/// drag-drop let columns be dragged toward the selected-items grid, with tags set by
		/// GetStructureItemsConfig.
		/// </summary>
		private void AddStructureItemsLayout(ControlLayout parentLayout) {
			var structureItemsLayout = new ControlLayout {
				Direction = Direction.Vertical,
				Height = new Unit(100, UnitType.Percentage),
				Width = new Unit(100, UnitType.Percentage)
			};
			StructureItemsGrid = new TreeGrid() {
				ID = ClientID + "_StructureItemsGrid",
				DataSourceId = StructureItemsDataSource.ID,
				FooterVisible = false,
				StripeRows = false,
				HideRowBorders = true,
				SelectionMode = TreeGridSelectionMode.MultiRows,
				HideHeaders = true,
				IsMultilineMode = true,
				Edges = "1 1 1 1",
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				EnableDragDrop = true,
				ImageList = "Norlelia.WebApp",
				GetRowConfigHandler = GetStructureItemsConfig
			};
			StructureItemsDataSource.Loaded += StructureItemsGrid.DataLoaded;
			AddSearchLayout(structureItemsLayout);
			structureItemsLayout.Add(StructureItemsGrid);
			parentLayout.Add(structureItemsLayout);
		}

		/// <summary>
		/// The 31-pixel column holds the right-arrow button above the left-arrow button, placed
		/// between two full-size spacers.
		/// </summary>
		private void AddDragButtons(ControlLayout parentLayout) {
			var dragLayout = new ControlLayout {
				Edges = "0 0 0 0",
				DefaultMargins = "1 3 1 3",
				Direction = Direction.Vertical,
				Width = new Unit(31, UnitType.Pixel),
				Height = new Unit(100, UnitType.Percentage)
			};
			var dragLeftColumnButton = new Button() {
				ID = ClientID + "_DragUpColumnButton",
				Image = new ControlImage() {
					Source = ControlImageSource.ResourceManager,
					ResourceManagerName = "Norlelia.WebApp",
					ResourceItemName = "left_arrow_btn.png",
				},
				ImageAsSprite = false,
			};
			var dragRightColumnButton = new Button() {
				ID = ClientID + "_DragDownColumnButton",
				Image = new ControlImage() {
					Source = ControlImageSource.ResourceManager,
					ResourceManagerName = "Norlelia.WebApp",
					ResourceItemName = "right_arrow_btn.png",
				},
				ImageAsSprite = false,
			};
			var dragSpacerTop = new Spacer {
				Size = new Unit(100, UnitType.Percentage),
			};
			var dragSpacerBottom = new Spacer {
				Size = new Unit(100, UnitType.Percentage),
			};
			dragLayout.Add(dragSpacerTop);
			dragLayout.Add(dragRightColumnButton);
			dragLayout.Add(dragLeftColumnButton);
			dragLayout.Add(dragSpacerBottom);
			parentLayout.Add(dragLayout);
		}

		/// <summary>
		/// The toolbar holds up, down and edit buttons in that order. EnableInnerDragDrop
		/// additionally lets rows be reordered inside the grid. Row icons and drag tags come from
		/// GetSelectedItemsConfig.
		/// </summary>
		private void AddSelectedItemsLayout(ControlLayout parentLayout) {
			var selectedLayout = new ControlLayout {
				Edges = "0 0 0 0",
				Direction = Direction.Vertical,
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage)
			};
			var settingLayout = new ControlLayout() {
				Direction = Direction.Horizontal,
				AutoHeight = true,
				Width = new Unit(100, UnitType.Percentage),
			};
			var editColumnButton = new Button() {
				ID = ClientID + "_EditColumnButton",
				Image = new ControlImage() {
					Source = ControlImageSource.ResourceManager,
					ResourceManagerName = "Norlelia.UI.WebControls",
					ResourceItemName = "structureexplorer-icon-edit-button.png",
				},
				ImageAsSprite = true,
			};
			var moveUpColumnButton = new Button() {
				ID = ClientID + "_MoveUpColumnButton",
				Margins = "0 3 0 0",
				Image = new ControlImage() {
					Source = ControlImageSource.ResourceManager,
					ResourceManagerName = "Norlelia.WebApp",
					ResourceItemName = "up_arrow_btn.png",
				},
				ImageAsSprite = false,
			};
			var moveDownColumnButton = new Button() {
				ID = ClientID + "_MoveDownColumnButton",
				Margins = "0 3 0 0",
				Image = new ControlImage() {
					Source = ControlImageSource.ResourceManager,
					ResourceManagerName = "Norlelia.WebApp",
					ResourceItemName = "down_arrow_btn.png",
				},
				ImageAsSprite = false,
			};
			settingLayout.Add(moveUpColumnButton);
			settingLayout.Add(moveDownColumnButton);
			settingLayout.Add(editColumnButton);
			SelectedItemsGrid = new TreeGrid() {
				ID = ClientID + "_SelectedItemsGrid",
				DataSourceId = SelectedItemsDataSource.ID,
				FooterVisible = false,
				StripeRows = false,
				HideRowBorders = true,
				IsMultilineMode = true,
				SelectionMode = TreeGridSelectionMode.MultiRows,
				HideHeaders = true,
				Edges = "1 1 1 1",
				Width = new Unit(100, UnitType.Percentage),
				Height = new Unit(100, UnitType.Percentage),
				EnableDragDrop = true,
				EnableInnerDragDrop = true,
				ImageList = "Norlelia.WebApp",
				Margins = "5 0 4 0"
			};
			selectedLayout.Add(settingLayout);
			selectedLayout.Add(SelectedItemsGrid);
			SelectedItemsGrid.GetRowConfigHandler = GetSelectedItemsConfig;
			SelectedItemsDataSource.Loaded += SelectedItemsGrid.DataLoaded;
			parentLayout.Add(selectedLayout);
		}

		/// <summary>
		/// The help button is added only with a non-empty HelpContextId and context help enabled.
		/// The full-width spacer then pushes Ok and Cancel to the right end of the footer.
		/// </summary>
		private void AddButtons(ControlLayout parentLayout) {
			var buttonsLayout = new ControlLayout() {
				Align = "middle",
				Direction = Direction.Horizontal,
				DisplayStyle = ControlLayoutDisplayStyle.Footer,
				Edges = "1 0 0 0",
				Width = new Unit(100, UnitType.Percentage)
			};
			if (!string.IsNullOrEmpty(HelpContextId) && IsContextHelpEnabled) {
				var helpButton = new Button {
					ID = ClientID + "_ContextHelpButton",
					Image = {
						Source = ControlImageSource.ResourceManager,
						ResourceManagerName = "Norlelia.WebApp",
						ResourceItemName = "help.png",
					}
				};
				helpButton.AjaxEvents.Click.OnClientEvent = "Norlelia.HelpContext.showHelp(null, '" + helpButton.ClientID + "')";
				buttonsLayout.Add(helpButton);
			}
			var spacer = new Spacer() {
				Size = new Unit(100, UnitType.Percentage)
			};
			buttonsLayout.Add(spacer);
			var buttonOk = new Button() {
				ID = ClientID + "_ButtonOk",
				Caption = new LocalizableString("Norlelia.UI.WebControls.Common", "Button.Ok"),
				CloseResult = CloseResult.Ok,
				DefaultButton = true
			};
			buttonsLayout.Add(buttonOk);
			var buttonCancel = new Button() {
				ID = ClientID + "_ButtonCancel",
				Caption = new LocalizableString("Norlelia.UI.WebControls.Common", "Button.Cancel"),
				CloseResult = CloseResult.Cancel,
				CancelButton = true,
				AllowCallbackScriptMonitoring = false
			};
			buttonsLayout.Add(buttonCancel);
			parentLayout.Add(buttonsLayout);
		}

		/// <summary>
		/// The loop re-reads Controls.Count after each step, so children added while the walk runs
		/// are still visited. A child that is not a WebControl is skipped along with its whole
		/// subtree.
		/// </summary>
		private void DisableCallbackScriptMonitoring(WebControl control) {
			control.AllowCallbackScriptMonitoring = false;
			int countControls = control.Controls.Count;
			if (countControls > 0) {
				for (int i = 0; i < countControls; i++, countControls = control.Controls.Count) {
					var childControl = control.Controls[i] as WebControl;
					if (childControl != null) {
						DisableCallbackScriptMonitoring(childControl);
					}
				}
			}
		}

		/// <summary>
		/// Only the tree source handles DataRequest, which is how tree nodes expanded on the client
		/// get their children lazily from OnStructureTreeDataSourceLoad.
		/// </summary>
		private VirtualDataSource InitializeStructureTreeDataSource() {
			var result = new VirtualDataSource() {
				CreatedByAjax = true,
				ID = ClientID + "_StructureTreeDataSource"
			};
			InitializeStructureTreeDataSourceDefStructure(result.DefStructure);
			result.DataRequest += OnStructureTreeDataSourceLoad;
			return result;
		}

		private VirtualDataSource InitializeStructureItemsDataSource() {
			var result = new VirtualDataSource() {
				CreatedByAjax = true,
				ID = ClientID + "_StructureItemsDataSource"
			};
			InitializeStructureItemsDataSourceDefStructure(result.DefStructure);
			return result;
		}

		private VirtualDataSource InitializeSelectedItemsDataSource() {
			var result = new VirtualDataSource {
				CreatedByAjax = true,
				ID = ClientID + "_SelectedItemsDataSource"
			};
			InitializeSelectedItemsDataSourceDefStructure(result.DefStructure);
			return result;
		}

		/// <summary>
		/// Each row mirrors one DataSourceStructureColumn through GetDataSourceColumnInfo. Only
		/// Caption is visible; the other fields ride along for the client.
		/// </summary>
		private void InitializeSelectedItemsDataSourceDefStructure(DataSourceStructure structure) {
			structure.PrimaryColumnName = "Id";
			structure.PrimaryDisplayColumnName = "Caption";
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var idColumn = new DataSourceStructureColumn() {
				Name = "Id",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Идентификатор записи",
				IsVisible = false,
			};
			structure.AddColumn(idColumn);
			var columnUIdColumn = new DataSourceStructureColumn() {
				Name = "ColumnUId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Идентификатор колонки",
				IsVisible = false,
			};
			structure.AddColumn(columnUIdColumn);
			var metaPathColumn = new DataSourceStructureColumn() {
				Name = "MetaPath",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Метапуть",
				IsVisible = false,
			};
			structure.AddColumn(metaPathColumn);
			var metaPathCaptionColumn = new DataSourceStructureColumn() {
				Name = "MetaPathCaption",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Метапуть",
				IsVisible = false,
			};
			structure.AddColumn(metaPathCaptionColumn);
			var captionColumn = new DataSourceStructureColumn() {
				Name = "Caption",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Поле",
				IsVisible = true,
			};
			structure.AddColumn(captionColumn);
			var dataValueTypeColumn = new DataSourceStructureColumn() {
				Name = "DataValueType",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Тип данных",
				IsVisible = false,
			};
			structure.AddColumn(dataValueTypeColumn);
			var aggregationTypeColumn = new DataSourceStructureColumn() {
				Name = "AggregationType",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Тип агрегации",
				IsVisible = false,
			};
			structure.AddColumn(aggregationTypeColumn);
			var subfiltersColumn = new DataSourceStructureColumn() {
				Name = "SubFilters",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Подфильтры",
				IsVisible = false,
			};
			structure.AddColumn(subfiltersColumn);
		}

		/// <summary>
		/// The script is the control's client constructor followed by a lazy-init call on the same
		/// client object.
		/// </summary>
		private string GetInitialScript(WebControl control) {
			return control.GetClientConstructor() + string.Format("Norlelia.controlLazyInit(this.{0});", control.ClientID);
		}

		/// <summary>
		/// Returns true when the column caption needs its schema caption appended. Example: column
		/// "Owner" with schema "Contact" contain neither one the other, so the tree shows "Owner
		/// [Contact]". "Account" with "Account" gives false. An empty schema caption gives false,
		/// and an empty column caption gives true.
		/// </summary>
		private bool CaptionRequireNotes(string columnCaption, string schemaCaption) {
			if (string.IsNullOrEmpty(schemaCaption)) {
				return false;
			}
			if (string.IsNullOrEmpty(columnCaption)) {
				return true;
			}
			return schemaCaption.IndexOf(columnCaption, StringComparison.OrdinalIgnoreCase) == -1 &&
				columnCaption.IndexOf(schemaCaption, StringComparison.OrdinalIgnoreCase) == -1;
		}

		private bool IsExcludedDataValueType(DataValueType dataType) {
			return ExcludeDataValueTypes != null && ExcludeDataValueTypes.Any(type => type == dataType.Name);
		}

		/// <summary>
		/// A virtual Boolean row at Position 2 that carries the primary column's UId. Position is
		/// the first sort key and descends, so this row sorts ahead of the count row.
		/// </summary>
		private Entity CreateExistsVirtualRow(EntitySchema schema, VirtualDataSource dataSource) {
			Entity result = dataSource.CreateRow();
			result.SetColumnValue("Id", Guid.NewGuid());
			result.SetColumnValue("Caption", new LocalizableString("Norlelia.UI.WebControls.StructureExplorer", "OppositeReferenceExists"));
			result.SetColumnValue("DataValueType", "Boolean");
			result.SetColumnValue("UId", schema.PrimaryColumn.UId);
			result.SetColumnValue("Position", 2);
			result.SetColumnValue("IsVirtual", true);
			return result;
		}

		/// <summary>
		/// A virtual Integer row at Position 1, placed after the exists row by the descending
		/// Position sort.
		/// </summary>
		private Entity CreateCountVirtualRow(EntitySchema schema, VirtualDataSource dataSource) {
			Entity result = dataSource.CreateRow();
			result.SetColumnValue("Id", Guid.NewGuid());
			result.SetColumnValue("Caption", new LocalizableString("Norlelia.UI.WebControls.StructureExplorer", "OppositeReferenceCount"));
			result.SetColumnValue("DataValueType", "Integer");
			result.SetColumnValue("UId", schema.PrimaryColumn.UId);
			result.SetColumnValue("Position", 1);
			result.SetColumnValue("IsVirtual", true);
			return result;
		}

		/// <summary>
		/// Built anew on each call from the manager. AddStructureItems adds these UIds to
		/// IncludedDataValueTypes with Guid.Empty as the reference. If the dictionary was empty
		/// before, this switches include filtering on, so only these types pass for that load.
		/// </summary>
		private Collection<Guid> GetOppositeNotSuportedTypes() {
			var types = new Collection<Guid>();
			DataValueTypeManager manager = UserConnection.DataValueTypeManager;
			types.Add(manager.GetItemByName("Integer").UId);
			types.Add(manager.GetItemByName("Money").UId);
			types.Add(manager.GetItemByName("Float1").UId);
			types.Add(manager.GetItemByName("Float2").UId);
			types.Add(manager.GetItemByName("Float3").UId);
			types.Add(manager.GetItemByName("Float4").UId);
			types.Add(manager.GetItemByName("DateTime").UId);
			types.Add(manager.GetItemByName("Date").UId);
			types.Add(manager.GetItemByName("Time").UId);
			return types;
		}

		/// <summary>
		/// Builds an opposite-reference tree row whose caption follows "{schema} ({by-column text}
		/// {column})". DataValueType is set only when the data source defines that column. Both
		/// back-relation flags are set, so child loads under this row treat the schema as opposite.
		/// </summary>
		private Entity GetItemInfo(EntitySchemaOppositeReferenceInfo info, VirtualDataSource dataSource) {
			Entity result = dataSource.CreateRow();
			result.SetColumnValue("Id", Guid.NewGuid());
			result.SetColumnValue("ReferenceSchemaUId", info.SchemaUId);
			result.SetColumnValue("UId", info.ColumnUId);
			string byColumnCaption = new LocalizableString("Norlelia.UI.WebControls.StructureExplorer", "ByColumnCaption");
			string caption = string.Format("{0} ({1} {2})", info.SchemaCaption, byColumnCaption, info.ColumnCaption);
			result.SetColumnValue("Caption", caption);
			if (result.Schema.Columns.FindByName("DataValueType") != null) {
				result.SetColumnValue("DataValueType", "OppositeReference");
			}
			result.SetColumnValue("IsBackRelation", true);
			result.SetColumnValue("IsPartOfBackRelation", true);
			return result;
		}

		/// <summary>
		/// MetaPathCaption falls back to the caption when empty. Non-empty SubFilters are wrapped
		/// in single quotes before being stored.
		/// </summary>
		private Entity GetDataSourceColumnInfo(DataSourceStructureColumn column, VirtualDataSource dataSource) {
			Entity row = dataSource.CreateRow();
			row.SetColumnValue("Id", Guid.NewGuid());
			row.SetColumnValue("ColumnUId", column.UId);
			row.SetColumnValue("MetaPath", column.MetaPath);
			row.SetColumnValue("MetaPathCaption", string.IsNullOrEmpty(column.MetaPathCaption)
				? column.Caption.ToString() : column.MetaPathCaption);
			row.SetColumnValue("Caption", column.Caption.Value);
			row.SetColumnValue("DataValueType", column.DataValueType.Name);
			row.SetColumnValue("AggregationType", column.AggregationType.ToString());
			if (!string.IsNullOrEmpty(column.SubFilters)) {
				row.SetColumnValue("SubFilters", "'" + column.SubFilters + "'");	
			}
			return row;
		}

		/// <summary>
		/// Hidden columns are skipped, so only visible Columns entries appear in the selected grid.
		/// </summary>
		private void AddSelectedStructureItems(VirtualDataSource dataSource, DataSourceStructureColumnCollection columns) {
			foreach (DataSourceStructureColumn column in columns) {
				if (!column.IsVisible) {
					continue;
				}
				Entity row = GetDataSourceColumnInfo(column, dataSource);
				dataSource.Add(row);
			}
		}

		/// <summary>
		/// A row with subfilters gets "filteredit.png"; otherwise the icon is the lower-cased type
		/// name plus "column.png", so "Text" gives "textcolumn.png". The drag and drop tags mirror
		/// those in GetStructureItemsConfig, pairing the two grids.
		/// </summary>
		private DataSourceRowConfig GetSelectedItemsConfig(Entity row) {
			string primaryColumnName = row.Schema.PrimaryColumn.Name;
			string recordId = row.GetColumnValue(primaryColumnName).ToString();
			var config = new DataSourceRowConfig(recordId);
			var iconsConfig = new Dictionary<string, ImageConfigValue>();
			var dataValueType = (string)row.GetColumnValue("DataValueType");
			var subFilters = row.GetColumnValue("SubFilters") == null
				? string.Empty
				: row.GetTypedColumnValue<string>("SubFilters");
			string icon = !string.IsNullOrEmpty(subFilters) ? "filteredit" + ".png" : dataValueType.ToLower() + "column" + ".png";
			iconsConfig.Add("Caption", new ImageConfigValue(icon));
			config.AddConfig(new DataSourceRowColumnIconsConfigValue(iconsConfig));
			string[] tags = new[] { "Root", "SelectedItem" };
			config.AddConfig(new DataSourceRowDragTagsConfigValue(tags));
			string[] dropTags = new[] { "StructureItem" };
			config.AddConfig(new DataSourceRowDropTagsConfigValue(dropTags));
			return config;
		}

		/// <summary>
		/// Any kind other than the three listed returns the schema unchanged.
		/// </summary>
		private EntitySchema GetSchemaBySchemaKind(EntitySchema schema, EntitySchemaKind schemaKind) {
			switch (schemaKind) {
				case EntitySchemaKind.RecordRights:
					return UserConnection.DBSecurityEngine.GetRecordRightsSchema(schema);
				// EntitySchemaKind has no Audit: its change-tracking kind is TrackChangesInDB.
				case EntitySchemaKind.TrackChangesInDB:
					return schema.GetTrackChangesInDBSchema();
				case EntitySchemaKind.Localization:
					return schema.GetLocalizationSchema();
				default:
					return schema;
			}
		}

		/// <summary>
		/// Expects a "record" parameter holding JSON whose "value" is the node Id to select in the
		/// items grid.
		/// </summary>
		private void OnSearchFieldItemSelect(object sender, AjaxEventArgs e) {
			var obj = (JObject)Json.Deserialize(e.ExtraParameters["record"]);
			string value = (string)obj["value"];
			StructureItemsGrid.SelectNode(value);
		}

		/// <summary>
		/// Splits metaPath at its last dot. For "A.B.C", GetNodeIdByMetaPath finds the tree node
		/// for "A.B", that node's ReferenceSchemaUId replaces the schema whose columns are listed,
		/// and the item with UId "C" is selected. With no dot, or an unknown parent, the root node
		/// is selected instead.
		/// </summary>
		private void LoadDataByMetaPath(Schema schema, string metaPath) {
			StructureTreeDataSource.LoadRows();
			bool isBackRelation = false;
			bool isPartOfBackRelation = false;
			Entity structureRow = null;
			int index = metaPath.LastIndexOf(".", StringComparison.Ordinal);
			if (index != -1) {
				string parentMetaPath = metaPath.Substring(0, index);
				string id = GetNodeIdByMetaPath(parentMetaPath);
				if (id != null) {
					if (!IsRootMode) {
						StructureTree.SelectNode(id, true);
					}
					structureRow = StructureTreeDataSource.Rows.Find("Id", new Guid(id));
					if (structureRow != null) {
						var referenceSchemaUId = structureRow.GetTypedColumnValue<Guid>("ReferenceSchemaUId");
						schema =  (Schema) SchemaManager.GetInstanceByUId(referenceSchemaUId);
						isBackRelation = structureRow.GetTypedColumnValue<bool>("IsBackRelation");
						isPartOfBackRelation = structureRow.GetTypedColumnValue<bool>("IsPartOfBackRelation");
					}
				}
			}
			if (index == -1 || structureRow == null) {
				if (!IsRootMode) {
					var rootId = StructureTreeDataSource.Rows[0].GetColumnValue("Id").ToString();
					StructureTree.SelectNode(rootId, true);
				}
			}
			var args = new StructureExplorerEventArgs { StructureTreeSelectedItemMetaPath = metaPath };
			OnBeforeStructureItemsLoad(args);
			if (!args.Cancel) {
				AddStructureItems(schema, StructureItemsDataSource, (isBackRelation ||
					isPartOfBackRelation), false);
			}
			StructureItemsDataSource.LoadRows();
			// With index -1, Substring(0, Length) keeps the whole metaPath as the column UId. A
			// column that is not found falls back to the first item, and an empty list leaves
			// nothing selected.
			string columnUId = metaPath.Substring(index + 1, metaPath.Length - index - 1);
			Entity structureRowItem = FindRowByColumnUIdAndParentAndSchemaUId(StructureItemsDataSource.Rows, columnUId, null, null);
			if (structureRowItem == null) {
				if (StructureItemsDataSource.Rows.FirstOrDefault() == null) {
					return;
				}
				structureRowItem = StructureItemsDataSource.Rows.First();
			}
			string nodeId = structureRowItem.GetColumnValue("Id").ToString();
			StructureItemsGrid.SelectNode(nodeId);
		}

		/// <summary>
		/// Adds the row, then expands it only when the first metaPath segment names this same
		/// opposite reference. The segment is parsed from the bracket form into schema and column
		/// UIds. The children are added with isPartOfBackRelation set to true.
		/// </summary>
		private void AddOppositeStructureTreeItems(VirtualDataSource dataSource, Entity row, string metaPath, EntitySchemaOppositeReferenceInfo oppositeInfo) {
			dataSource.Add(row);
			if (!string.IsNullOrEmpty(metaPath)) {
				int index = metaPath.IndexOf('.');
				string oppositeColumnName = index > 0 ? metaPath.Substring(0, index) : metaPath;
				var oppositeRowSchemaUId = GetOppositeReferenceItemSchemaUId(oppositeColumnName);
				var oppositeRowColumnUId = GetOppositeReferenceItemColumnUId(oppositeColumnName);
				if (oppositeInfo.ColumnUId == oppositeRowColumnUId && oppositeInfo.SchemaUId == oppositeRowSchemaUId) {
					Schema schema = (Schema)SchemaManager.GetInstanceByUId(oppositeRowSchemaUId);
					string nextMetaPath = metaPath.Substring(index + 1);
					AddStructureTreeItems(schema, dataSource, row.GetTypedColumnValue<Guid>("Id"), nextMetaPath, true);
				}
			}
		}

		/// <summary>
		/// Reads the ColumnName group of the first dot-separated segment, so "[S:C].X" yields C as
		/// a Guid. Guid.Empty is returned when there is no match.
		/// </summary>
		private Guid GetOppositeReferenceItemColumnUId(string metaPath) {
			string[] metaPathItems = metaPath.Split('.');
			Match match = _regexColumnNameParser.Match(metaPathItems[0]);
			if (!match.Success) {
				return Guid.Empty;
			}
			return new Guid((match.Groups["ColumnName"].Value));
		}

		/// <summary>
		/// Same parsing as the column variant but returns the TableName group, so "[S:C].X" yields
		/// S as a Guid.
		/// </summary>
		private Guid GetOppositeReferenceItemSchemaUId(string metaPath) {
			string[] metaPathItems = metaPath.Split('.');
			Match match = _regexColumnNameParser.Match(metaPathItems[0]);
			if (!match.Success) {
				return Guid.Empty;
			}
			return new Guid(match.Groups["TableName"].Value);
		}

		/// <summary>
		/// The regex is anchored only at the end, so a whole path matches when its last segment is
		/// in bracket form. For example, "X.[S:C]" is treated as opposite.
		/// </summary>
		private bool IsOppositeColumn(string metaPath) {
			if (string.IsNullOrEmpty(metaPath)) {
				return false;
			}
			Match match = _regexColumnNameParser.Match(metaPath);
			return match.Success;
		}

		/// <summary>
		/// Falls back to the column's Name when its caption is empty.
		/// </summary>
		private string GetColumnCaption(EntitySchemaColumn entitySchemaColumn) {
			string columnCaption = entitySchemaColumn.Caption;
			return !string.IsNullOrEmpty(columnCaption) ? columnCaption : entitySchemaColumn.Name;
		}

		/// <summary>
		/// Falls back to the schema's Name when its caption is empty.
		/// </summary>
		private string GetSchemaCaption(Schema schema) {
			string schemaCaption = schema.Caption;
			return !string.IsNullOrEmpty(schemaCaption) ? schemaCaption : schema.Name;
		}

		/// <summary>
		/// Produces one script line. When the window is about to close, it clears the client search
		/// field and reapplies the local filter, so the next open starts unfiltered. Doubled braces
		/// become literal braces in string.Format.
		/// </summary>
		private string GenerateClearFilterScript() {
			return string.Join("\n", new[] {
				string.Format(" {0}.on(\"beforeclose\", function(){{ {1}.searchField.setValue(\"\"); {1}.updateStructureItemsGridLocalBySearchValue(); }}); ",
					_editWindow.ClientID, ClientID)}
			);
		}

		/// <summary>
		/// Each opposite reference becomes a child of parentId, and each one may expand further
		/// along metaPath.
		/// </summary>
		private void AddOppositeStructureTreeItems(EntitySchemaOppositeReferenceInfoCollection opposites,
			VirtualDataSource dataSource, Guid parentId, string metaPath) {
			foreach (EntitySchemaOppositeReferenceInfo info in opposites) {
				Entity row = GetItemInfo(info, dataSource);
				row.SetColumnValue("ParentId", parentId);
				AddOppositeStructureTreeItems(dataSource, row, metaPath, info);
			}
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// The "row" JSON must carry ReferenceSchemaUId as a Guid string and ReferenceSchemaKind as
		/// an integer. Missing back-relation or disableExistsColumn flags count as false. The grid
		/// is cleared before the event is raised. A cancelled event skips only the column fill; the
		/// search reset, the load and the selection of the first row still run.
		/// </summary>
		protected virtual void UpdateStructureItemsGrid(AjaxEventArgs e) {
			var checkedString = e.ExtraParameters["isShowSystemColumns"];
			bool isChecked;
			isChecked = !Boolean.TryParse(checkedString, out isChecked) ? false : isChecked;
			IsShowSystemColumns = isChecked;
			var parameterObject = (JObject)Json.Deserialize(e.ExtraParameters["row"]);
			bool isBackRelation = parameterObject["IsBackRelation"] != null && (bool)parameterObject["IsBackRelation"];
			bool isPartOfBackRelation = parameterObject["IsPartOfBackRelation"] != null && (bool)parameterObject["IsPartOfBackRelation"];
			ClearStructureItems();
			var args = new StructureExplorerEventArgs {
				IsPartOfBackRelation = isPartOfBackRelation
			};
			OnBeforeStructureItemsLoad(args);
			bool disableExistsColumn = parameterObject["disableExistsColumn"] != null
				&& (bool)parameterObject["disableExistsColumn"];
			if (!args.Cancel) {
				var schemaUId = new Guid((string)parameterObject["ReferenceSchemaUId"]);
				var schemaKind = (EntitySchemaKind)(int)parameterObject["ReferenceSchemaKind"];
				EntitySchema schema = GetSchemaBySchemaKind(schemaUId, schemaKind);
				AddStructureItems(schema, StructureItemsDataSource, (isBackRelation || isPartOfBackRelation), disableExistsColumn);
			}
			SearchField.Clear();
			InitializeSearchField(SearchField, StructureItemsDataSource);
			StructureItemsDataSource.LoadRows();
			if (StructureItemsDataSource.Rows.Count > 0) {
				Entity row = StructureItemsDataSource.Rows[0];
				string id = row.GetColumnValue("Id").ToString();
				StructureItemsGrid.SelectNode(id);
			}
		}

		/// <summary>
		/// Reloads the items for the newly selected tree node, then empties the search text and
		/// hides the clear button.
		/// </summary>
		protected virtual void OnStructureTreeSelectionChange(object sender, AjaxEventArgs e) {
			UpdateStructureItemsGrid(e);
			SearchField.SetValue(string.Empty);
			ClearSearchButton.Hide();
		}

		/// <summary>
		/// Every node is marked expandable, since children are fetched on demand. Back-relation
		/// rows get the opposite icon. Other rows with an empty parent value are the root and get
		/// the schema icon, and the rest get the lookup icon.
		/// </summary>
		protected virtual DataSourceRowConfig GetStructureTreeConfig(Entity row) {
			string primaryColumnName = row.Schema.PrimaryColumn.Name;
			string recordId = row.GetColumnValue(primaryColumnName).ToString();
			var hierarchyColumnValue = row.HierarchyColumnValue;
			var config = new DataSourceRowConfig(recordId);
			config.AddConfig(new DataSourceRowIsExpandableConfigValue(true));
			var isBackRelation = (bool)row.GetColumnValue("IsBackRelation");
			var iconsConfig = new Dictionary<string, ImageConfigValue>();
			string icon;
			if (!isBackRelation) {
				icon = "lookupcolumn.png";
				if (GuidUtilities.IsEmpty(hierarchyColumnValue)) {
					icon = "entityschema.png";
				}
			} else {
				icon = "oppositeEntity.png";
			}
			iconsConfig.Add("Caption", new ImageConfigValue(icon));
			config.AddConfig(new DataSourceRowColumnIconsConfigValue(iconsConfig));
			return config;
		}

		/// <summary>
		/// The icon comes from the lower-cased type name, so "Boolean" gives "booleancolumn.png".
		/// The drag tag StructureItem matches the drop tag set on selected-item rows.
		/// </summary>
		protected virtual DataSourceRowConfig GetStructureItemsConfig(Entity row) {
			string primaryColumnName = row.Schema.PrimaryColumn.Name;
			string recordId = row.GetColumnValue(primaryColumnName).ToString();
			var config = new DataSourceRowConfig(recordId);
			var iconsConfig = new Dictionary<string, ImageConfigValue>();
			var dataValueType = (string)row.GetColumnValue("DataValueType");
			string icon = dataValueType.ToLower() + "column" + ".png";
			iconsConfig.Add("Caption", new ImageConfigValue(icon));
			config.AddConfig(new DataSourceRowColumnIconsConfigValue(iconsConfig));
			string[] tags = new[] { "Root", "StructureItem" };
			config.AddConfig(new DataSourceRowDragTagsConfigValue(tags));
			string[] dropTags = new[] { "SelectedItem" };
			config.AddConfig(new DataSourceRowDropTagsConfigValue(dropTags));
			return config;
		}

		/// <summary>
		/// Reads the expanded node's ReferenceSchemaUId and IsPartOfBackRelation from the request.
		/// Its children are added under the request's hierarchical value, with a null metaPath so
		/// no deeper level is expanded. LoadRows then answers the request with those rows.
		/// </summary>
		protected virtual void OnStructureTreeDataSourceLoad(object sender, DataSourceEventArgs e) {
			object referenceSchemaUIdValue;
			e.Request.ExpandedRowValues.TryGetValue("ReferenceSchemaUId", out referenceSchemaUIdValue);
			object isPartOfBackRelationValue;
			e.Request.ExpandedRowValues.TryGetValue("IsPartOfBackRelation", out isPartOfBackRelationValue);
			Guid hierarchyColumnValue = e.Request.HierarchicalColumnValue;
			var referenceSchemaValueUId = new Guid(referenceSchemaUIdValue.ToString());
			// Looks the schema up by its UId because tree rows store the referenced schema
			// UId.
			var referenceSchema = (Schema)SchemaManager.GetInstanceByUId(referenceSchemaValueUId);
			AddStructureTreeItems(referenceSchema, StructureTreeDataSource, hierarchyColumnValue, null,
				(bool)isPartOfBackRelationValue);
			StructureTreeDataSource.LoadRows(e.Request);
		}

		/// <summary>
		/// ReferenceSchemaUId is declared as Text in this structure, which is why tree rows store
		/// it through ToString() and AddStructureTreeItem reads it back as a string. ParentId is
		/// the hierarchy column, and captions sort ascending.
		/// </summary>
		protected virtual void InitializeStructureTreeDataSourceDefStructure(DataSourceStructure structure) {
			structure.PrimaryColumnName = "Id";
			structure.PrimaryDisplayColumnName = "Caption";
			structure.HierarchicalColumnName = "ParentId";
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			DataValueType dataValueTypeGuid = dataValueTypeManager.GetInstanceByName("Guid");
			DataValueType dataValueTypeText = dataValueTypeManager.GetInstanceByName("Text");
			DataValueType dataValueTypeBoolean = dataValueTypeManager.GetInstanceByName("Boolean");
			DataValueType dataValueTypeInteger = dataValueTypeManager.GetInstanceByName("Integer");
			var idColumn = new DataSourceStructureColumn() {
				Name = "Id",
				DataValueType = dataValueTypeGuid,
				Caption = "Идентификатор записи",
				IsVisible = false,
			};
			structure.AddColumn(idColumn);
			var uIdColumn = new DataSourceStructureColumn() {
				Name = "UId",
				DataValueType = dataValueTypeGuid,
				Caption = "Идентификатор колонки",
				IsVisible = false,
			};
			structure.AddColumn(uIdColumn);
			var parentIdColumn = new DataSourceStructureColumn() {
				Name = "ParentId",
				DataValueType = dataValueTypeGuid,
				Caption = "Родитель",
				IsVisible = false,
			};
			structure.AddColumn(parentIdColumn);
			var captionColumn = new DataSourceStructureColumn() {
				Name = "Caption",
				DataValueType = dataValueTypeText,
				Caption = "Поле",
				IsVisible = true,
				OrderDirection = OrderDirection.Ascending,
				OrderPosition = 1,
			};
			structure.AddColumn(captionColumn);
			var referenceSchemaUIdColumn = new DataSourceStructureColumn() {
				Name = "ReferenceSchemaUId",
				DataValueType = dataValueTypeText,
				Caption = "Схема",
				IsVisible = false,
			};
			structure.AddColumn(referenceSchemaUIdColumn);
			var referenceSchemaKindColumn = new DataSourceStructureColumn() {
				Name = "ReferenceSchemaKind",
				DataValueType = dataValueTypeInteger,
				Caption = "Тип схемы",
				IsVisible = false,
			};
			structure.AddColumn(referenceSchemaKindColumn);
			var isBackRelationColumn = new DataSourceStructureColumn() {
				Name = "IsBackRelation",
				DataValueType = dataValueTypeBoolean,
				Caption = "Обратная связь",
				IsVisible = false,
			};
			structure.AddColumn(isBackRelationColumn);
			var isPartOfBackRelationColumn = new DataSourceStructureColumn() {
				Name = "IsPartOfBackRelation",
				DataValueType = dataValueTypeBoolean,
				Caption = "Входит в обратную связь",
				IsVisible = false,
			};
			structure.AddColumn(isPartOfBackRelationColumn);
		}

		/// <summary>
		/// Sorting is by Position descending first and then Caption ascending, which puts the
		/// virtual exists and count rows ahead of the real columns.
		/// </summary>
		protected virtual void InitializeStructureItemsDataSourceDefStructure(DataSourceStructure structure) {
			structure.PrimaryColumnName = "Id";
			structure.PrimaryDisplayColumnName = "Caption";
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			DataValueType dataValueTypeGuid = dataValueTypeManager.GetInstanceByName("Guid");
			DataValueType dataValueTypeText = dataValueTypeManager.GetInstanceByName("Text");
			var idColumn = new DataSourceStructureColumn() {
				Name = "Id",
				DataValueType = dataValueTypeGuid,
				Caption = "Идентификатор записи",
				IsVisible = false,
			};
			structure.AddColumn(idColumn);
			var uIdColumn = new DataSourceStructureColumn() {
				Name = "UId",
				DataValueType = dataValueTypeGuid,
				Caption = "Идентификатор колонки",
				IsVisible = false,
			};
			structure.AddColumn(uIdColumn);
			var captionColumn = new DataSourceStructureColumn() {
				Name = "Caption",
				DataValueType = dataValueTypeText,
				Caption = "Поле",
				IsVisible = true,
				OrderDirection = OrderDirection.Ascending,
				OrderPosition = 2,
			};
			structure.AddColumn(captionColumn);
			var dataValueTypeColumn = new DataSourceStructureColumn() {
				Name = "DataValueType",
				DataValueType = dataValueTypeText,
				Caption = "Тип данных",
				IsVisible = false
			};
			structure.AddColumn(dataValueTypeColumn);
			var positionColumn = new DataSourceStructureColumn() {
				Name = "Position",
				DataValueType = dataValueTypeManager.GetInstanceByName("Integer"),
				Caption = "Позиция",
				IsVisible = false,
				OrderDirection = OrderDirection.Descending,
				OrderPosition = 1,
			};
			structure.AddColumn(positionColumn);
			var isVirtualColumn = new DataSourceStructureColumn() {
				Name = "IsVirtual",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Виртуальная",
				IsVisible = false,
			};
			structure.AddColumn(isVirtualColumn);
			var referenceSchemaUIdColumn = new DataSourceStructureColumn() {
				Name = "ReferenceSchemaUId",
				DataValueType = dataValueTypeGuid,
				Caption = "Cхема справочника",
				IsVisible = false,
			};
			structure.AddColumn(referenceSchemaUIdColumn);
		}

		/// <summary>
		/// Only non-virtual lookup columns are kept. They also need a usage other than None, an
		/// Advanced usage only when IsShowSystemReference is set, and a reference schema with a
		/// primary display column. Captions are decorated through CaptionRequireNotes. Opposite
		/// references are appended when IsShowOppositeReference is set.
		/// </summary>
		protected virtual void AddStructureTreeItems(Schema schema, VirtualDataSource dataSource, Guid parentId,
			string metaPath, bool isPartOfBackRelation = false) {
			var recordSchema = (EntitySchema)schema;
			EntitySchemaColumnCollection entitySchemaColumns = recordSchema.Columns;
			foreach (var entitySchemaColumn in entitySchemaColumns) {
				if (!entitySchemaColumn.IsLookupType || entitySchemaColumn.IsVirtual ||
					entitySchemaColumn.UsageType == EntitySchemaColumnUsageType.None ||
					(entitySchemaColumn.UsageType == EntitySchemaColumnUsageType.Advanced && !IsShowSystemReference) ||
					entitySchemaColumn.ReferenceSchema.PrimaryDisplayColumn == null) {
					continue;
				}
				Entity structureRow = GetItemInfo(entitySchemaColumn, dataSource);
				if (isPartOfBackRelation) {
					structureRow.SetColumnValue("IsPartOfBackRelation", true);
				}
				string schemaCaption = GetSchemaCaption(entitySchemaColumn.ReferenceSchema);
				string columnCaption = GetColumnCaption(entitySchemaColumn);
				if (CaptionRequireNotes(columnCaption, schemaCaption)) {
					var newCaption = $"{columnCaption} [{schemaCaption}]";
					structureRow.SetColumnValue("Caption", newCaption);
				}
				structureRow.SetColumnValue("ParentId", parentId);
				AddStructureTreeItem(dataSource, structureRow, metaPath);
			}
			if (IsShowOppositeReference) {
				AddOppositeReferenceItems(schema, StructureTreeDataSource, parentId, metaPath);
			}
		}

		/// <summary>
		/// General opposite references are always added. Advanced ones are added only when
		/// IsShowSystemReference is set, under the same parent.
		/// </summary>
		protected virtual void AddOppositeReferenceItems(Schema schema, VirtualDataSource dataSource, Guid parentId, string metaPath) {
			var schemaManager = (EntitySchemaManager)schema.Manager;
			EntitySchemaOppositeReferenceInfoCollection opposites = schemaManager.GetSchemaOppositeReferences(schema.UId,
				EntitySchemaColumnUsageType.General, UserConnection);
			AddOppositeStructureTreeItems(opposites, dataSource, parentId, metaPath);
			if (IsShowSystemReference) {
				opposites = schemaManager.GetSchemaOppositeReferences(schema.UId,
					EntitySchemaColumnUsageType.Advanced, UserConnection);
				AddOppositeStructureTreeItems(opposites, dataSource, parentId, metaPath);
			}
		}

		/// <summary>
		/// Shared by the tree and item sources, whose structures differ. DataValueType and
		/// ReferenceSchemaUId are written only when the target structure defines them. The
		/// reference UId is stored as a string and skipped for columns that have no reference.
		/// </summary>
		protected Entity GetItemInfo(EntitySchemaColumn column, VirtualDataSource dataSource) {
			Entity result = dataSource.CreateRow();
			result.SetColumnValue("Id", Guid.NewGuid());
			result.SetColumnValue("UId", column.UId);
			result.SetColumnValue("Caption", GetColumnCaption(column));
			if (result.Schema.Columns.FindByName("DataValueType") != null) {
				result.SetColumnValue("DataValueType", column.DataValueType.Name);
			}
			if (result.Schema.Columns.FindByName("ReferenceSchemaUId") != null) {
				var referenceSchemaId = column.ReferenceSchemaUId;
				if (GuidUtilities.IsNotEmpty(referenceSchemaId)) {
					result.SetColumnValue("ReferenceSchemaUId", column.ReferenceSchemaUId.ToString());
				}
			}
			return result;
		}

		/// <summary>
		/// Expands a row only when its UId equals the first metaPath segment. For "C1.C2.C3", the
		/// row C1 gets its referenced schema's columns as children, and recursion goes on with
		/// "C2.C3". At a single segment there is no dot, so the final column itself is not
		/// expanded.
		/// </summary>
		protected virtual void AddStructureTreeItem(VirtualDataSource dataSource, Entity row, string metaPath) {
			dataSource.Add(row);
			if (metaPath == null) {
				return;
			}
			int index = metaPath.IndexOf('.');
			if (index <= -1) {
				return;
			}
			var rowId = new Guid(row.GetColumnValue("Id").ToString());
			string columnUId = metaPath.Substring(0, index);
			if (row.GetColumnValue("UId").ToString() != columnUId) {
				return;
			}
			var referenceSchemaUId = new Guid((string)row.GetColumnValue("ReferenceSchemaUId"));
			string nextMetaPath = metaPath.Substring(index + 1);
			var schema = (Schema)SchemaManager.GetInstanceByUId(referenceSchemaUId);
			AddStructureTreeItems(schema, dataSource, rowId, nextMetaPath, IsOppositeColumn(metaPath));
		}

		/// <summary>
		/// Example with the include filter {Lookup type → schema S}: a Lookup column pointing to
		/// schema T is rejected, while one pointing to S passes. Any column of another type is
		/// rejected. The exclusion list, virtual columns, None usage and Advanced usage without
		/// IsShowSystemColumns are checked after that.
		/// </summary>
		protected virtual bool IsValidStructureColumn(EntitySchemaColumn column) {
			if (IncludedDataValueTypes.Count > 0) {
				if (!IncludedDataValueTypes.ContainsKey(column.DataValueType.UId)) {
					return false;
				}
				Guid dataValueTypeGuid = IncludedDataValueTypes[column.DataValueType.UId];
				if (column.DataValueType.IsLookup && GuidUtilities.IsNotEmpty(column.ReferenceSchemaUId)
					&& GuidUtilities.IsNotEmpty(dataValueTypeGuid) && column.ReferenceSchemaUId != dataValueTypeGuid) {
					return false;
				}
			}
			if (IsExcludedDataValueType(column.DataValueType)) {
				return false;
			}
			if (column.IsVirtual) {
				return false;
			}
			if (column.UsageType == EntitySchemaColumnUsageType.None
				|| (column.UsageType == EntitySchemaColumnUsageType.Advanced && !IsShowSystemColumns)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The opposite path adds the virtual exists and count rows, skipping exists when
		/// disableExistsColumn is set. Each virtual row is added only if its localized caption
		/// resolved to a non-empty value. Regular columns are then filtered by
		/// IsValidStructureColumn.
		/// </summary>
		protected void AddStructureItems(Schema schema, VirtualDataSource dataSource,
			bool isOpposite = false, bool disableExistsColumn = false) {
			var entity = (EntitySchema)schema;
			EntitySchemaColumnCollection entitySchemaColumns = entity.Columns;
			var addedTypes = new List<Guid>();
			try {
				if (isOpposite) {
					foreach (Guid uid in GetOppositeNotSuportedTypes()) {
						// The opposite-reference numeric and date types are added to the include
						// filter only for this call and removed again below; a type already in
						// IncludedDataValueTypes before the call is left as it is.
						if (!IncludedDataValueTypes.ContainsKey(uid)) {
							IncludedDataValueTypes.Add(uid, Guid.Empty);
							addedTypes.Add(uid);
						}
					}
					if (!disableExistsColumn) {
						Entity existsRow = CreateExistsVirtualRow(entity, dataSource);
						if (!string.IsNullOrEmpty(existsRow.PrimaryDisplayColumnValue)) {
							dataSource.Add(existsRow);
						}
					}
					Entity countRow = CreateCountVirtualRow(entity, dataSource);
					if (!string.IsNullOrEmpty(countRow.PrimaryDisplayColumnValue)) {
						dataSource.Add(countRow);
					}
				}
				foreach (EntitySchemaColumn entitySchemaColumn in entitySchemaColumns) {
					if (!IsValidStructureColumn(entitySchemaColumn))
						continue;
					Entity structureRow = GetItemInfo(entitySchemaColumn,
						dataSource);
					dataSource.Add(structureRow);
				}
			} finally {
				// Undoes the temporary additions made above so the include filter is left as it
				// was before the call.
				foreach (Guid uid in addedTypes) {
					IncludedDataValueTypes.Remove(uid);
				}
			}
		}

		/// <summary>
		/// Only clears the field; the data source argument is not read.
		/// </summary>
		protected void InitializeSearchField(TextEdit searchField, VirtualDataSource dataSource) {
			searchField.Clear();
		}

		/// <summary>
		/// Clears the search, the tree (when it exists) and the structure items, but not the
		/// selected items. ShowEditWindow resets those separately when it has no metaPath.
		/// </summary>
		protected void ClearData() {
			SearchField.Clear();
			if (!IsRootMode) {
				StructureTree.Clear();
			}
			StructureTreeDataSource.Clear();
			ClearStructureItems();
		}

		/// <summary>
		/// Returns the first row in collection order that matches. A null parentId ignores
		/// ParentId, and a null or empty schemaUId ignores ReferenceSchemaUId. Values are compared
		/// as strings, so Guid arguments must be in Guid.ToString() form.
		/// </summary>
		protected Entity FindRowByColumnUIdAndParentAndSchemaUId(EntityCollection rows, string columnUId,
			string parentId, string schemaUId) {
			foreach (Entity entity in rows) {
				object columnUIdObject = entity.GetColumnValue("UId");
				string parentIdString = null;
				string schemaUIdString = null;
				if (null != parentId) {
					object parentIdObject = entity.GetColumnValue("ParentId");
					if (null != parentIdObject) {
						parentIdString = parentIdObject.ToString();
					}
				}
				if(!string.IsNullOrEmpty(schemaUId)) {
					object schemaUIdObject = entity.GetColumnValue("ReferenceSchemaUId");
					if(null != schemaUIdObject) {
						schemaUIdString = schemaUIdObject.ToString();
					}
				}
				string columnUIdString = null;
				if(null != columnUIdObject) {
					columnUIdString = columnUIdObject.ToString();
				}
				if (parentIdString == parentId && columnUIdString == columnUId) {
					if(string.IsNullOrEmpty(schemaUId) || 
						(!string.IsNullOrEmpty(schemaUId) && schemaUId == schemaUIdString)) {
							return entity;
						}
				}
			}
			return null;
		}

		/// <summary>
		/// Multi-select windows use the ColumnSettings caption key and single-select windows use
		/// the GetColumn key; both keys are prefixed with the runtime type name.
		/// </summary>
		protected virtual string GetEditWindowCaption() {
			var resourceKey = "GetColumn.Caption";
			if (IsMultiSelect) {
				resourceKey = "ColumnSettings.Caption";
			}
			return new LocalizableString("Norlelia.UI.WebControls", this.GetType().Name + "." + resourceKey);
		}

		/// <summary>
		/// Walks the tree one segment at a time. For "A.B.C", it finds row A under any parent, then
		/// B under A's Id, then C under B's Id, and returns C's Id. Bracket segments are turned
		/// into a column UId plus a schema UId that must match ReferenceSchemaUId. A missing
		/// segment returns null.
		/// </summary>
		protected string GetNodeIdByMetaPath(string metaPath) {
			string recordParentUId = null;
			string columnUId;
			string tempMetaPath = metaPath;
			string resultId = null;
			string schemaUId;
			while (tempMetaPath.IndexOf('.') > -1) {
				// Indexing into metaPath works because metaPath is reassigned together with
				// tempMetaPath at the end of each pass.
				int parentUIdIndex = metaPath.IndexOf('.');
				columnUId = tempMetaPath.Substring(0, parentUIdIndex);
				if (IsOppositeColumn(columnUId)) {
					var oppositeRowSchemaUId = GetOppositeReferenceItemSchemaUId(columnUId);
					schemaUId = oppositeRowSchemaUId.ToString();
					var oppositeRowColumnUId = GetOppositeReferenceItemColumnUId(columnUId);
					columnUId = oppositeRowColumnUId.ToString();
				}
				else {
					schemaUId = null;
				}
				Entity row = FindRowByColumnUIdAndParentAndSchemaUId(StructureTreeDataSource.Rows, columnUId, recordParentUId, schemaUId);
				if (row == null) {
					return null;
				}
				recordParentUId = row.GetColumnValue("Id").ToString();
				metaPath = tempMetaPath = tempMetaPath.Substring(parentUIdIndex + 1);
			}
			if (IsOppositeColumn(tempMetaPath)) {
				Guid oppositeRowSchemaUId = GetOppositeReferenceItemSchemaUId(tempMetaPath);
				schemaUId = oppositeRowSchemaUId.ToString();
				tempMetaPath = GetOppositeReferenceItemColumnUId(tempMetaPath).ToString();
			} else {
				schemaUId = null;
			}		
			Entity resultRow = FindRowByColumnUIdAndParentAndSchemaUId(StructureTreeDataSource.Rows, tempMetaPath, recordParentUId, schemaUId);
			if (resultRow != null) {
				resultId = resultRow.GetColumnValue("Id").ToString();
			
				}
			return resultId;
		}

		protected string GetEditWindowClientID() {
			return _editWindow.ClientID;
		}

		/// <summary>
		/// Does nothing outside multi-select mode, where neither the grid nor its source exists.
		/// </summary>
		protected void ClearSelectedItemsData() {
			if (IsMultiSelect) {
				SelectedItemsGrid.Clear();
				SelectedItemsDataSource.Clear();
			}
		}

		#endregion

		#region Methods: Public
		/// <summary>
		/// Control IDs go out through ToClientIdJsonConverter. Each flag is written with its
		/// matching _default field as the default value.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("editWindow", new ToClientIdJsonConverter(), EditWindow, string.Empty, ConfigOwner);
			writer.WriteValue("structureTree", new ToClientIdJsonConverter(), StructureTreeId, string.Empty, ConfigOwner);
			writer.WriteValue("structureItemsGrid", new ToClientIdJsonConverter(), ItemsGridId, string.Empty, ConfigOwner);
			writer.WriteValue("selectedItemsGrid", new ToClientIdJsonConverter(), SelectedItemsGridId, string.Empty, ConfigOwner);
			writer.WriteValue("searchField", new ToClientIdJsonConverter(), SearchFieldId, string.Empty, ConfigOwner);
			writer.WriteValue("isRootMode", IsRootMode, _defaultIsRootMode);
			writer.WriteValue("isMultiSelect", IsMultiSelect, _defaultIsMultiSelect);
			writer.WriteValue("isShowSystemColumns", IsShowSystemColumns, _defaultIsShowSystemColumns);
			writer.WriteValue("isShowSystemReference", IsShowSystemReference, _defaultIsShowSystemReference);
			writer.WriteValue("isShowStructureItemsProperties", IsShowStructureItemsProperties, _defaultIsShowStructureItemsProperties);
			writer.WriteValue("isShowSystemReferenceOption", IsShowSystemReferenceOption, _defaultIsShowSystemReferenceOption);
			writer.WriteValue("isColumnDuplicationAllowed", IsColumnDuplicationAllowed, _defaultIsColumnDuplicationAllowed);
		}

		/// <summary>
		/// Empties both the grid and its data source.
		/// </summary>
		public void ClearStructureItems() {
			StructureItemsGrid.Clear();
			StructureItemsDataSource.Clear();
		}


		/// <summary>
		/// The metadata path loads the schema through the system user connection and the given
		/// package UId; the overload below passes Guid.Empty for the package.
		/// </summary>
		public void ShowEditWindow(Guid schemaUId, Guid schemaPackageUId, string metaPath) {
			var schema = IsSerializedFromMetaData
				? (EntitySchema) SchemaManager.GetItemFromMetaData(schemaUId, schemaPackageUId,
					AppConnection.SystemUserConnection).Instance
				: (EntitySchema) SchemaManager.GetInstanceByUId(schemaUId);
			ShowEditWindow(schema, metaPath);
		}

		public void ShowEditWindow(Guid schemaUId, string metaPath) {
			ShowEditWindow(schemaUId, Guid.Empty, metaPath);
		}

		public void ShowEditWindow(Guid schemaUId, string metaPath, EntitySchemaKind schemaKind) {
			var schema = GetSchemaBySchemaKind(schemaUId, schemaKind);
			ShowEditWindow(schema, metaPath);
		}

		/// <summary>
		/// Uses the schema's own Kind, so the structure opens on the schema as given.
		/// </summary>
		public void ShowEditWindow(EntitySchema schema, string metaPath) {
			ShowEditWindow(schema, metaPath, schema.Kind);
		}

		/// <summary>
		/// Sequence: clear, build the tree, then either follow metaPath or list the root's columns.
		/// Only the empty-metaPath branch fills the selected-items grid and selects the root node
		/// and the first item here, because LoadDataByMetaPath makes its own selection. Client
		/// scripts then push the session flags and root schema, show the window and reset the
		/// search.
		/// </summary>
		public void ShowEditWindow(Schema schema, string metaPath, EntitySchemaKind schemaKind = default(EntitySchemaKind)) {
			ClearData();
			BuildStructureTree(schema, metaPath, schemaKind);
			if (!string.IsNullOrEmpty(metaPath)) {
				LoadDataByMetaPath(schema, metaPath);
			} else {
				StructureTreeDataSource.LoadRows();
				var args = new StructureExplorerEventArgs { StructureTreeSelectedItemMetaPath = metaPath };
				OnBeforeStructureItemsLoad(args);
				if (!args.Cancel) {
					AddStructureItems(schema, StructureItemsDataSource);
				}
				StructureItemsDataSource.LoadRows();
				ClearSelectedItemsData();
				if (IsMultiSelect && Columns != null) {
					AddSelectedStructureItems(SelectedItemsDataSource, Columns);
					SelectedItemsDataSource.LoadRows();
				}
			}
			InitializeSearchField(SearchField, StructureItemsDataSource);
			ScriptManager.AddScript(string.Format("{0}.isShowSystemColumns = {1}", ClientID, Json.Serialize(IsShowSystemColumns)));
			ScriptManager.AddScript(string.Format("{0}.isShowSystemReference = {1}", ClientID, Json.Serialize(IsShowSystemReference)));
			ScriptManager.AddScript("{0}.rootSchemaUId = {1}", ClientID, Json.Serialize(schema.UId.ToString()));
			ScriptManager.AddScript("{0}.rootSchemaKind = {1}", ClientID, Json.Serialize(schemaKind));
			if (IsRootMode) {
				string dataSource = Json.Serialize(StructureTreeDataSource.Rows, new EntityCollectionJsonConverter());
				// In root mode no tree grid exists, so the serialized root row goes to the client
				// explorer instead.
				ScriptManager.AddScript("{0}.loadRootStructureTreeRow({1});", ClientID, dataSource);
			}
			ScriptManager.AddScript("{0}.show();", _editWindow.ClientID);
			ScriptManager.AddScript("if ({0}) {0}.setValue('');", SearchField.ClientID);
			ScriptManager.AddScript("{0}.hide();", ClearSearchButton.ClientID);
			if (string.IsNullOrEmpty(metaPath)) {
				if (!IsRootMode) {
					var rootId = StructureTreeDataSource.Rows[0].GetColumnValue("Id").ToString();
					StructureTree.SelectNode(rootId, true);
				}
				Entity row = StructureItemsDataSource.Rows.Count > 0 ? StructureItemsDataSource.Rows[0] : null;
				if (row != null) {
					string id = row.GetColumnValue("Id").ToString();
					StructureItemsGrid.SelectNode(id, false);
				}
			}
			if (!IsRootMode) {
				StructureTree.UpdateScroll();
			}
			StructureItemsGrid.UpdateScroll();
			if (IsMultiSelect) {
				SelectedItemsGrid.UpdateScroll();
			}
		}

		/// <summary>
		/// The data sources are constructed on the client first, then the window with its
		/// before-close handler. The explorer comes last, after every control whose ID
		/// WriteInitialConfig writes.
		/// </summary>
		public void Register() {
			ScriptManager.AddScript(GetInitialScript(StructureTreeDataSource));
			ScriptManager.AddScript(GetInitialScript(StructureItemsDataSource));
			if (IsMultiSelect) {
				ScriptManager.AddScript(GetInitialScript(SelectedItemsDataSource));
			}
			ScriptManager.AddScript(_editWindow.GenerateScript(GenerateClearFilterScript()));
			ScriptManager.AddScript(GetInitialScript(this));
		}
		#endregion

		#region Fields

		/// <summary>
		/// These _default fields are the defaults WriteInitialConfig passes for each flag. Root
		/// mode, the properties button and the system-reference option default to true; the rest
		/// default to false.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsMultiSelect;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultIsShowSystemColumns;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsShowSystemReference;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultIsColumnDuplicationAllowed;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsRootMode = true;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultIsShowStructureItemsProperties = true;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsShowSystemReferenceOption = true;

		/// <summary>
		/// Read-only reference but mutable contents. AddStructureItems adds entries temporarily and
		/// removes only the ones it added.
		/// </summary>
		private readonly Dictionary<Guid, Guid> _includedDataValueTypes = new Dictionary<Guid, Guid>();
		/// <summary>
		/// Matches a trailing bracket segment such as "[S:C]" or "[S:C:P]". TableName holds the
		/// schema UId and ColumnName the column UId; the optional third group is not read in this
		/// class.
		/// </summary>
		private static readonly Regex _regexColumnNameParser = new Regex(@"\[(?<TableName>[\w\-]+):(?<ColumnName>[\w\-]+):?(?<PrimaryColumnName>[\w\-]*)\]$");
		/// <summary>
		/// Created by InitializeEditWindow during construction and reused for every ShowEditWindow
		/// call.
		/// </summary>
		private Window _editWindow;
		private string _managerName;
		private ISchemaManager _schemaManager;
		private StructureExplorerAjaxEvents _ajaxEvents;
		#endregion
	}
}

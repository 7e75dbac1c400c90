/*
 * Holds the Ajax event definitions of a tree grid control. Each event is created lazily on first
 * read of its property and is owned by this collection. ApplyMetaDataValue reads persisted events
 * by short metadata keys, CompleteApplyingMetaDataValues points the listed events back at this
 * collection, and WriteMetaData writes them under the same keys, so the key constants, the
 * class-level designer attributes and these three methods must stay in agreement.
 * WriteInitialConfig renders each event whose IsDefault is false into the client config, attaching
 * its listener argument names first. Clone and the copy constructor duplicate the persisted events
 * so that the copy owns its own instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Core;
using Norlelia.UI.WebControls.Controls;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Controls {
	/// <summary>
	/// Ajax events of the TreeGrid component.
	/// </summary>
	[DesignModeEvent(Name = "LookupValueClick", Group = "Action", MetaPropertyName = "DC13", Position = 9)]
	[DesignModeEvent(Name = "NotifyOut", UsageType = DesignModeUsageType.Server)]
	[DesignModeEvent(Name = "ContextMenu", Group = "Action", MetaPropertyName = "DC3", Position = 4)]
	[DesignModeEvent(Name = "KeyDown", Group = "Action", MetaPropertyName = "DC4", Position = 10)]
	[DesignModeEvent(Name = "PrepareLookupFilter", Group = "Action", MetaPropertyName = "DC16", Position = 5)]
	[DesignModeEvent(Name = "Expand", Position = 1)]
	[DesignModeEvent(Name = "Collapse", Position = 2)]
	[DesignModeEvent(Name = "Click", Group = "Action", MetaPropertyName = "DC1", Position = 11)]
	[DesignModeEvent(Name = "DblClick", Group = "Action", MetaPropertyName = "DC2", Position = 12)]
	[DesignModeClass(DefEvent = "Click")]
	[DesignModeEvent(Name = "KeyPress", Group = "Action", MetaPropertyName = "DC5", UsageType = DesignModeUsageType.Server)]
	[DesignModeEvent(Name = "SelectionChange", Group = "Action", MetaPropertyName = "DC6", Position = 3)]
	[DesignModeEvent(Name = "NodeCheck", Group = "Action", MetaPropertyName = "DC8", UsageType = DesignModeUsageType.Server)]
	[DesignModeEvent(Name = "NodesDrop", Group = "Action", MetaPropertyName = "DC10", Position = 6)]
	[DesignModeEvent(Name = "LinkClick", Group = "Action", MetaPropertyName = "DC12", Position = 8)]
	[DesignModeEvent(Name = "CellIconClick", Group = "Action", MetaPropertyName = "DC15", Position = 7)]
	public class TreeGridAjaxEvents : PanelAjaxEvents {
		/// <summary>Metadata name of the <see cref="Click"/> property.</summary>
		private const string ClickPropertyName = "DC1";

		/// <summary>Metadata name of the <see cref="DblClick"/> property.</summary>
		private const string DblClickPropertyName = "DC2";

		/// <summary>Metadata name of the <see cref="ContextMenu"/> property.</summary>
		private const string ContextMenuPropertyName = "DC3";

		/// <summary>Metadata name of the <see cref="KeyDown"/> property.</summary>
		private const string KeyDownPropertyName = "DC4";

		/// <summary>Metadata name of the <see cref="KeyPress"/> property.</summary>
		private const string KeyPressPropertyName = "DC5";

		/// <summary>Metadata name of the <see cref="SelectionChange"/> property.</summary>
		private const string SelectionChangePropertyName = "DC6";

		/// <summary>Metadata name of the <see cref="NodeCheck"/> property.</summary>
		private const string NodeCheckPropertyName = "DC8";

		/// <summary>Metadata name of the <see cref="BeforeNodesDrop"/> property.</summary>
		private const string BeforeNodesDropPropertyName = "DC9";

		/// <summary>Metadata name of the <see cref="NodesDrop"/> property.</summary>
		private const string NodesDropPropertyName = "DC10";

		/// <summary>Metadata name of the <see cref="NodeDragOver"/> property.</summary>
		private const string NodeDragOverPropertyName = "DC11";

		/// <summary>Metadata name of the <see cref="LinkClick"/> property.</summary>
		private const string LinkClickPropertyName = "DC12";

		/// <summary>Metadata name of the <see cref="LookupValueClick"/> property.</summary>
		private const string LookupValueClickPropertyName = "DC13";

		/// <summary>Metadata name of the <see cref="CellIconClick"/> property.</summary>
		private const string CellIconClickPropertyName = "DC15";

		/// <summary>Metadata name of the <see cref="PrepareLookupFilter"/> property.</summary>
		private const string PrepareLookupFilterPropertyName = "DC16";

		/// <summary>Backing field for the <see cref="MenuItemClick"/> property.</summary>
		private ComponentAjaxEvent _menuItemClick;

		/// <summary>
		/// Fires when a menu item is selected.
		/// </summary>
		[ListenerArgument(0, "menuItem", typeof (object))]
		[ListenerArgument(1, "e", typeof (Button), "Ext.EventObject")]
		[ListenerArgument(2, "itemId", typeof (string))]
		[ListenerArgument(3, "itemIndex", typeof (int))]
		[ListenerArgument(4, "tag", typeof (string))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent MenuItemClick {
			// The event is created on first read and then cached. The three extra parameters are
			// added only inside this creation branch, so reading the property again never appends
			// them a second time. Their names repeat listener arguments 2 to 4 declared above:
			// itemId, itemIndex and tag. The arguments menuItem and e get no extra parameter. Each
			// Parameter passes the same text as both of its string arguments and uses
			// ParameterMode.Raw.
			get {
				if (_menuItemClick == null) {
					_menuItemClick = new ComponentAjaxEvent(this);
					_menuItemClick.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("itemIndex", "itemIndex", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				// Returns the cached instance, so every caller that sets handlers or parameters
				// works on the one object held by this collection.
				return _menuItemClick;
			}
		}

		/// <summary>Backing field for the <see cref="BodyScroll"/> property.</summary>
		private ComponentAjaxEvent _bodyScroll;

		/// <summary>
		/// Fires when a treegrid has scrolled.
		/// </summary>
		[ListenerArgument(0, "scrollLeft")]
		[ListenerArgument(1, "scrollTop")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BodyScroll {
			// The event is created lazily with this collection as its owner. It has no metadata
			// key, so ApplyMetaDataValue never reads it and WriteMetaData never writes it. In this
			// class only WriteInitialConfig uses it, sending scrollLeft and scrollTop as its
			// arguments.
			get {
				if (_bodyScroll == null) {
					_bodyScroll = new ComponentAjaxEvent(this);
				}
				return _bodyScroll;
			}
		}

		/// <summary>Backing field for the <see cref="CellClick"/> property.</summary>
		private ComponentAjaxEvent _cellClick;

		/// <summary>
		/// Fires when a cell is clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "rowIndex")]
		[ListenerArgument(2, "columnIndex")]
		[ListenerArgument(3, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent CellClick {
			// The event follows the same lazy pattern. WriteInitialConfig tests IsDefault through
			// this getter, so a render creates the instance even when no handler was ever set on
			// it.
			get {
				if (_cellClick == null) {
					_cellClick = new ComponentAjaxEvent(this);
				}
				return _cellClick;
			}
		}

		/// <summary>Backing field for the <see cref="CellDblClick"/> property.</summary>
		private ComponentAjaxEvent _cellDblClick;

		/// <summary>
		/// Fires when when cell is double clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "rowIndex")]
		[ListenerArgument(2, "columnIndex")]
		[ListenerArgument(3, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent CellDblClick {
			// The event is created on demand. Its rendered arguments el, rowIndex, columnIndex and
			// e follow the ListenerArgument indices 0 to 3 declared above, in the same order.
			get {
				if (_cellDblClick == null) {
					_cellDblClick = new ComponentAjaxEvent(this);
				}
				return _cellDblClick;
			}
		}

		/// <summary>Backing field for the <see cref="CellMouseDown"/> property.</summary>
		private ComponentAjaxEvent _cellMouseDown;

		/// <summary>
		/// Fires when the mouse is down on a cell.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "rowIndex")]
		[ListenerArgument(2, "columnIndex")]
		[ListenerArgument(3, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent CellMouseDown {
			// The event is created on first read and is owned through the constructor argument. It
			// carries four listener arguments, which WriteInitialConfig adds in declared order
			// before writing it.
			get {
				if (_cellMouseDown == null) {
					_cellMouseDown = new ComponentAjaxEvent(this);
				}
				return _cellMouseDown;
			}
		}

		/// <summary>Backing field for the <see cref="Click"/> property.</summary>
		private ComponentAjaxEvent _click;

		/// <summary>
		/// Raw click event for TreeGrid.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Click {
			// The event is persisted under the key DC1. ApplyMetaDataValue fills it through this
			// getter. WriteMetaData writes it only when _click is non-null, and the copy
			// constructor duplicates it only in that same case.
			get {
				if (_click == null) {
					_click = new ComponentAjaxEvent(this);
				}
				return _click;
			}
		}

		/// <summary>Backing field for the <see cref="ColumnMove"/> property.</summary>
		private ComponentAjaxEvent _columnMove;

		/// <summary>
		/// Fires when a column has changed positions.
		/// </summary>
		[ListenerArgument(0, "oldIndex")]
		[ListenerArgument(1, "newIndex")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ColumnMove {
			// The event is created lazily. In WriteInitialConfig it receives oldIndex and newIndex
			// as argument names before it is written under columnmove.
			get {
				if (_columnMove == null) {
					_columnMove = new ComponentAjaxEvent(this);
				}
				return _columnMove;
			}
		}

		/// <summary>Backing field for the <see cref="ColumnResize"/> property.</summary>
		private ComponentAjaxEvent _columnResize;

		/// <summary>
		/// Fires when a column size has changed.
		/// </summary>
		[ListenerArgument(0, "columnIndex")]
		[ListenerArgument(1, "newSize")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ColumnResize {
			// The event is created on demand. It is rendered with columnIndex and newSize,
			// matching indices 0 and 1 of its listener arguments.
			get {
				if (_columnResize == null) {
					_columnResize = new ComponentAjaxEvent(this);
				}
				return _columnResize;
			}
		}

		/// <summary>Backing field for the <see cref="DblClick"/> property.</summary>
		private ComponentAjaxEvent _dblClick;

		/// <summary>
		/// Raw double click event for TreeGrid
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent DblClick {
			// The event is persisted under DC2. CompleteApplyingMetaDataValues reads this getter,
			// so once that method has run the event exists even if no DC2 entry was present, and
			// WriteMetaData will then write it.
			get {
				if (_dblClick == null) {
					_dblClick = new ComponentAjaxEvent(this);
				}
				return _dblClick;
			}
		}

		/// <summary>Backing field for the <see cref="HeaderClick"/> property.</summary>
		private ComponentAjaxEvent _headerClick;

		/// <summary>
		/// Fires when a header is clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "columnIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent HeaderClick {
			// The event is created lazily. The header events share the argument list el,
			// columnIndex and e; unlike the cell events, they carry no row index.
			get {
				if (_headerClick == null) {
					_headerClick = new ComponentAjaxEvent(this);
				}
				return _headerClick;
			}
		}

		/// <summary>Backing field for the <see cref="HeaderContextMenu"/> property.</summary>
		private ComponentAjaxEvent _headerContextMenu;

		/// <summary>
		/// Fires when a treegrid header is right clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "columnIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent HeaderContextMenu {
			// The event is created on first read. It is separate from the base ContextMenu event,
			// which this class persists under DC3 and always writes.
			get {
				if (_headerContextMenu == null) {
					_headerContextMenu = new ComponentAjaxEvent(this);
				}
				return _headerContextMenu;
			}
		}

		/// <summary>Backing field for the <see cref="HeaderDblClick"/> property.</summary>
		private ComponentAjaxEvent _headerDblClick;

		/// <summary>
		/// Fires when a header is double clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "columnIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent HeaderDblClick {
			// The event follows the same lazy pattern as HeaderClick. It is rendered under
			// headerdblclick with the three header arguments.
			get {
				if (_headerDblClick == null) {
					_headerDblClick = new ComponentAjaxEvent(this);
				}
				return _headerDblClick;
			}
		}

		/// <summary>Backing field for the <see cref="HeaderMouseDown"/> property.</summary>
		private ComponentAjaxEvent _headerMouseDown;

		/// <summary>
		/// Fires when the mouse is down on a header.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "columnIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent HeaderMouseDown {
			// The event is created on demand. Like the other header events it has no metadata key,
			// so this class renders it but never persists it.
			get {
				if (_headerMouseDown == null) {
					_headerMouseDown = new ComponentAjaxEvent(this);
				}
				return _headerMouseDown;
			}
		}

		/// <summary>Backing field for the <see cref="KeyDown"/> property.</summary>
		private ComponentAjaxEvent _keyDown;

		/// <summary>
		/// Raw keydown event for TreeGrid.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent KeyDown {
			// The event is persisted under DC4. Its single argument e is the only name added to
			// its ArgumentList during rendering.
			get {
				if (_keyDown == null) {
					_keyDown = new ComponentAjaxEvent(this);
				}
				return _keyDown;
			}
		}

		/// <summary>Backing field for the <see cref="KeyPress"/> property.</summary>
		private ComponentAjaxEvent _keyPress;

		/// <summary>
		/// Fires when a key is pressed while the TreeGrid body is in focus.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		public virtual ComponentAjaxEvent KeyPress {
			// The event is persisted under DC5. Like every lazy getter here, it creates the
			// instance before returning, so reading it never yields null.
			get {
				if (_keyPress == null) {
					_keyPress = new ComponentAjaxEvent(this);
				}
				return _keyPress;
			}
		}

		/// <summary>Backing field for the <see cref="MouseDown"/> property.</summary>
		private ComponentAjaxEvent _mouseDown;

		/// <summary>
		/// Raw mousedown event for treegrid.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent MouseDown {
			// This raw mouse event is created lazily and has the one argument e. It has no
			// metadata key, so its settings live only on this instance and reach the client when
			// IsDefault is false.
			get {
				if (_mouseDown == null) {
					_mouseDown = new ComponentAjaxEvent(this);
				}
				return _mouseDown;
			}
		}

		/// <summary>Backing field for the <see cref="MouseOut"/> property.</summary>
		private ComponentAjaxEvent _mouseOut;

		/// <summary>
		/// Raw mouseout event for TreeGrid.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("The raw mouseout event for the entire treegrid.")]
		public virtual ComponentAjaxEvent MouseOut {
			// The event is created on first read. Rendering adds the argument e and writes the
			// event under the key mouseout.
			get {
				if (_mouseOut == null) {
					_mouseOut = new ComponentAjaxEvent(this);
				}
				return _mouseOut;
			}
		}

		/// <summary>Backing field for the <see cref="MouseOver"/> property.</summary>
		private ComponentAjaxEvent _mouseOver;

		/// <summary>
		/// Raw mouseover event for TreeGrid.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("The raw mouseover event for the entire treegrid.")]
		public virtual ComponentAjaxEvent MouseOver {
			// The event is created lazily. It has the same single-argument shape as MouseOut and
			// MouseUp.
			get {
				if (_mouseOver == null) {
					_mouseOver = new ComponentAjaxEvent(this);
				}
				return _mouseOver;
			}
		}

		/// <summary>Backing field for the <see cref="MouseUp"/> property.</summary>
		private ComponentAjaxEvent _mouseUp;

		/// <summary>
		/// Raw mouseup event for treegrid.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("The raw mouseup event for the entire treegrid.")]
		public virtual ComponentAjaxEvent MouseUp {
			// The event is created on demand and owned by this collection. It is rendered under
			// mouseup when IsDefault is false.
			get {
				if (_mouseUp == null) {
					_mouseUp = new ComponentAjaxEvent(this);
				}
				return _mouseUp;
			}
		}

		/// <summary>Backing field for the <see cref="RowClick"/> property.</summary>
		private ComponentAjaxEvent _rowClick;

		/// <summary>
		/// Fires when a row is clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "rowIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent RowClick {
			// This row event is created lazily. Its rendered arguments el, rowIndex and e leave
			// out the column index that the cell events carry.
			get {
				if (_rowClick == null) {
					_rowClick = new ComponentAjaxEvent(this);
				}
				return _rowClick;
			}
		}

		/// <summary>Backing field for the <see cref="RowDblClick"/> property.</summary>
		private ComponentAjaxEvent _rowDblClick;

		/// <summary>
		/// Fires when a row is double clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "rowIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires when a row is double clicked.")]
		public virtual ComponentAjaxEvent RowDblClick {
			// The event is created on first read. It shares the three row arguments with RowClick
			// and RowMouseDown.
			get {
				if (_rowDblClick == null) {
					_rowDblClick = new ComponentAjaxEvent(this);
				}
				return _rowDblClick;
			}
		}

		/// <summary>Backing field for the <see cref="RowMouseDown"/> property.</summary>
		private ComponentAjaxEvent _rowMouseDown;

		/// <summary>
		/// Fires before a row is clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "rowIndex")]
		[ListenerArgument(2, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires before a row is clicked.")]
		public virtual ComponentAjaxEvent RowMouseDown {
			// The event is created lazily and rendered under rowmousedown with el, rowIndex and e.
			get {
				if (_rowMouseDown == null) {
					_rowMouseDown = new ComponentAjaxEvent(this);
				}
				return _rowMouseDown;
			}
		}

		/// <summary>Backing field for the <see cref="SortChange"/> property.</summary>
		private ComponentAjaxEvent _sortChange;

		/// <summary>
		/// Fires when the sort is changed.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "sortInfo")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent SortChange {
			// The event is created on demand. Its two rendered arguments are el and sortInfo, in
			// that order.
			get {
				if (_sortChange == null) {
					_sortChange = new ComponentAjaxEvent(this);
				}
				return _sortChange;
			}
		}

		/// <summary>Backing field for the <see cref="AfterEdit"/> property.</summary>
		private ComponentAjaxEvent _afterEdit;

		/// <summary>
		/// Fires when a cell is edited.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent AfterEdit {
			// This editing event is created lazily and has the single argument e. It has no
			// metadata key, so its state is only rendered, never persisted.
			get {
				if (_afterEdit == null) {
					_afterEdit = new ComponentAjaxEvent(this);
				}
				return _afterEdit;
			}
		}

		/// <summary>Backing field for the <see cref="BeforeEdit"/> property.</summary>
		private ComponentAjaxEvent _beforeEdit;

		/// <summary>
		/// Fires before a cell is edited.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeEdit {
			// The event is created on first read and has the single argument e. Like AfterEdit, it
			// is neither copied by the copy constructor nor written by WriteMetaData.
			get {
				if (_beforeEdit == null) {
					_beforeEdit = new ComponentAjaxEvent(this);
				}
				return _beforeEdit;
			}
		}

		/// <summary>Backing field for the <see cref="ValidateEdit"/> property.</summary>
		private ComponentAjaxEvent _validateEdit;

		/// <summary>
		/// Fires when editing is complete but before the value is applied.
		/// </summary>
		[ListenerArgument(0, "e")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ValidateEdit {
			// The event is created on demand and shares the single-argument e shape of the other
			// two editing events.
			get {
				if (_validateEdit == null) {
					_validateEdit = new ComponentAjaxEvent(this);
				}
				return _validateEdit;
			}
		}

		/// <summary>Backing field for the <see cref="NodeContextMenu"/> property.</summary>
		private ComponentAjaxEvent _nodeContextMenu;

		/// <summary>
		/// Fires when a node is right clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof (TreeGrid))]
		[ListenerArgument(1, "node")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires when a node is right clicked.")]
		public virtual ComponentAjaxEvent NodeContextMenu {
			// The event is created lazily and rendered with el and node, the two arguments
			// declared above.
			get {
				if (_nodeContextMenu == null) {
					_nodeContextMenu = new ComponentAjaxEvent(this);
				}
				return _nodeContextMenu;
			}
		}

		/// <summary>Backing field for the <see cref="SelectionChange"/> property.</summary>
		private ComponentAjaxEvent _selectionChange;

		/// <summary>
		/// Fires when a node is selected.
		/// </summary>
		[ListenerArgument(0, "nodeAttributes", typeof (string))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent SelectionChange {
			// The event is persisted under DC6. AbortPrevious is set to true only in this creation
			// branch. ApplyMetaDataValue reaches the event through this getter, so the flag is
			// already set before ReadMetaData runs. The copy constructor builds its instance from
			// the source with the ComponentAjaxEvent copy constructor and does not pass through
			// this branch.
			get {
				if (_selectionChange == null) {
					_selectionChange = new ComponentAjaxEvent(this);
					_selectionChange.AbortPrevious = true;
				}
				return _selectionChange;
			}
		}

		/// <summary>Backing field for the <see cref="NodeCheck"/> property.</summary>
		private ComponentAjaxEvent _nodeCheck;

		/// <summary>
		/// Fires when node checked
		/// </summary>
		[ListenerArgument(0, "nodeId", typeof (string))]
		[ListenerArgument(1, "isChecked", typeof (bool))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires when node checked")]
		public virtual ComponentAjaxEvent NodeCheck {
			// The event is persisted under DC8 and rendered with nodeId and isChecked as its
			// arguments.
			get {
				if (_nodeCheck == null) {
					_nodeCheck = new ComponentAjaxEvent(this);
				}
				return _nodeCheck;
			}
		}

		/// <summary>Backing field for the <see cref="BeforeNodesDrop"/> property.</summary>
		private ComponentAjaxEvent _beforeNodesDrop;

		/// <summary>
		/// Fires when dropping node.
		/// </summary>
		[ListenerArgument(0, "dropEvent")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeNodesDrop {
			// The event is persisted under DC9. The class-level designer attributes list no entry
			// for this key, so the key appears only in the metadata methods and the copy
			// constructor.
			get {
				if (_beforeNodesDrop == null) {
					_beforeNodesDrop = new ComponentAjaxEvent(this);
				}
				return _beforeNodesDrop;
			}
		}

		/// <summary>Backing field for the <see cref="NodesDrop"/> property.</summary>
		private ComponentAjaxEvent _nodesDrop;

		/// <summary>
		/// Fires when drop is complete.
		/// </summary>
		[ListenerArgument(0, "nodes", typeof (string))]
		[ListenerArgument(1, "targetNode", typeof (string))]
		[ListenerArgument(2, "parentNode", typeof (string))]
		[ListenerArgument(3, "movePosition", typeof (ItemMovePosition))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent NodesDrop {
			// The event is persisted under DC10. It is rendered with nodes, targetNode, parentNode
			// and movePosition, its four listener arguments in index order.
			get {
				if (_nodesDrop == null) {
					_nodesDrop = new ComponentAjaxEvent(this);
				}
				return _nodesDrop;
			}
		}

		/// <summary>Backing field for the <see cref="NodeDragOver"/> property.</summary>
		private ComponentAjaxEvent _nodeDragOver;

		/// <summary>
		/// Fires when node dragging over.
		/// </summary>
		[ListenerArgument(0, "overEvent")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent NodeDragOver {
			// The event is persisted under DC11. It is rendered with overEvent as its only
			// argument, the same name that NotifyOut uses.
			get {
				if (_nodeDragOver == null) {
					_nodeDragOver = new ComponentAjaxEvent(this);
				}
				return _nodeDragOver;
			}
		}

		/// <summary>Backing field for the <see cref="LinkClick"/> property.</summary>
		private ComponentAjaxEvent _linkClick;

		/// <summary>
		/// Fires when Node link is clicked.
		/// </summary>
		[ListenerArgument(0, "linkId", typeof (string))]
		[ListenerArgument(1, "nodeId", typeof (string))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent LinkClick {
			// The event is persisted under DC12 and rendered with linkId and nodeId.
			get {
				if (_linkClick == null) {
					_linkClick = new ComponentAjaxEvent(this);
				}
				return _linkClick;
			}
		}

		/// <summary>Backing field for the <see cref="LookupValueClick"/> property.</summary>
		private ComponentAjaxEvent _lookupValueClick;

		/// <summary>
		/// Fires when lookup value is clicked.
		/// </summary>
		[ListenerArgument(0, "primaryColumnValue", typeof (string))]
		[ListenerArgument(1, "columnName", typeof (string))]
		[ListenerArgument(2, "value", typeof (string))]
		[ListenerArgument(3, "ctrlKey", typeof (bool))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent LookupValueClick {
			// The event is persisted under DC13. It is rendered with primaryColumnValue,
			// columnName, value and ctrlKey, matching its listener indices 0 to 3.
			get {
				if (_lookupValueClick == null) {
					_lookupValueClick = new ComponentAjaxEvent(this);
				}
				return _lookupValueClick;
			}
		}

		/// <summary>Backing field for the <see cref="CellIconClick"/> property.</summary>
		private ComponentAjaxEvent _cellIconClick;

		/// <summary>
		/// Fires when an icon in a cell is clicked.
		/// </summary>
		[ListenerArgument(0, "iconId", typeof (string))]
		[ListenerArgument(1, "nodeId", typeof (string))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent CellIconClick {
			// The event is persisted under DC15. CompleteApplyingMetaDataValues does not read this
			// property, so loading metadata creates it only when a DC15 entry is present.
			get {
				if (_cellIconClick == null) {
					_cellIconClick = new ComponentAjaxEvent(this);
				}
				return _cellIconClick;
			}
		}

		/// <summary>Backing field for the <see cref="PrepareLookupFilter"/> property.</summary>
		private ComponentAjaxEvent _prepareLookupFilter;

		/// <summary>
		/// Before values were sent from the server for the lookup lists this event is fired
		/// </summary>
		[ListenerArgument(0, "row", typeof (string))]
		[ListenerArgument(1, "columnName", typeof (string))]
		[ListenerArgument(2, "userContextUId", typeof (string))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent PrepareLookupFilter {
			// The event is persisted under DC16. Like CellIconClick, it is not touched by
			// CompleteApplyingMetaDataValues, so it exists after loading only if its key was read.
			// It is rendered with row, columnName and userContextUId.
			get {
				if (_prepareLookupFilter == null) {
					_prepareLookupFilter = new ComponentAjaxEvent(this);
				}
				return _prepareLookupFilter;
			}
		}

		/// <summary>Backing field for the <see cref="ColumnHidden"/> property.</summary>
		private ComponentAjaxEvent _columnHidden;

		/// <summary>
		/// Fires when one column hidden
		/// </summary>
		[ListenerArgument(0, "columnName", typeof (string))]
		[ListenerArgument(1, "isVisible", typeof (bool))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ColumnHidden {
			// The event is created lazily. It is rendered with columnName and isVisible and is
			// never persisted by this class.
			get {
				if (_columnHidden == null) {
					_columnHidden = new ComponentAjaxEvent(this);
				}
				return _columnHidden;
			}
		}

		/// <summary>Backing field for the <see cref="SetColumns"/> property.</summary>
		private ComponentAjaxEvent _setColumns;

		/// <summary>
		/// Fires when save columns options
		/// </summary>
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent SetColumns {
			// The event is created on demand. It declares no listener arguments, and
			// WriteInitialConfig adds none before writing it.
			get {
				if (_setColumns == null) {
					_setColumns = new ComponentAjaxEvent(this);
				}
				return _setColumns;
			}
		}

		/// <summary>Backing field for the <see cref="SetQuickViewColumns"/> property.</summary>
		private ComponentAjaxEvent _setQuickViewColumns;

		/// <summary>
		/// Fires when save quick view columns options
		/// </summary>
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent SetQuickViewColumns {
			// The event is created lazily. Like SetColumns, it has no argument names and no
			// metadata key.
			get {
				if (_setQuickViewColumns == null) {
					_setQuickViewColumns = new ComponentAjaxEvent(this);
				}
				return _setQuickViewColumns;
			}
		}

		/// <summary>Backing field for the <see cref="ExportData"/> property.</summary>
		private ComponentAjaxEvent _exportData;

		/// <summary>
		/// Fires when export data
		/// </summary>
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ExportData {
			// The event is created on first read and rendered under exportdata without argument
			// names.
			get {
				if (_exportData == null) {
					_exportData = new ComponentAjaxEvent(this);
				}
				return _exportData;
			}
		}

		/// <summary>Backing field for the <see cref="NotifyOut"/> property.</summary>
		private ComponentAjaxEvent _notifyOut;

		/// <summary>
		/// Fires when Drag component on the server
		/// </summary>
		[ListenerArgument(0, "overEvent")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent NotifyOut {
			// The event is created lazily and rendered under notifyout with overEvent. The class
			// attribute gives NotifyOut a server usage type but no metadata key, and no constant
			// here names one.
			get {
				if (_notifyOut == null) {
					_notifyOut = new ComponentAjaxEvent(this);
				}
				return _notifyOut;
			}
		}

		/// <summary>
		/// Initializes a new instance of <see cref="TreeGridAjaxEvents"/>.
		/// </summary>
		/// <param name="parentControl">The control that is the event owner.</param>
		public TreeGridAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// Initializes a new instance of <see cref="TreeGridAjaxEvents"/> that is the deep copy of the specified instance.
		/// </summary>
		/// <param name="source">The object to copy.</param>
		public TreeGridAjaxEvents(TreeGridAjaxEvents source) : base(source) {
			// Each persisted event is copied only when the source had already created it, so unset
			// events stay null in the copy and WriteMetaData on the copy emits the same entries as
			// on the source. Inside the check, reading source.Click returns the existing instance
			// rather than creating one.
			if (source._click != null) {
				_click = new ComponentAjaxEvent(source.Click);
				// ParentAjaxEvents is set to this, so the copied event belongs to the new
				// collection.
				_click.ParentAjaxEvents = this;
			}

			if (source._dblClick != null) {
				_dblClick = new ComponentAjaxEvent(source.DblClick);
				_dblClick.ParentAjaxEvents = this;
			}

			// ContextMenu, declared in the base class, is copied without a null check. This
			// matches WriteMetaData, which always writes it.
			ContextMenu = new ComponentAjaxEvent(source.ContextMenu);
			ContextMenu.ParentAjaxEvents = this;

			if (source._keyDown != null) {
				_keyDown = new ComponentAjaxEvent(source.KeyDown);
				_keyDown.ParentAjaxEvents = this;
			}

			if (source._keyPress != null) {
				_keyPress = new ComponentAjaxEvent(source.KeyPress);
				_keyPress.ParentAjaxEvents = this;
			}

			// Here the instance comes from the ComponentAjaxEvent copy constructor, so the
			// getter's creation branch that sets AbortPrevious does not run for the copy.
			if (source._selectionChange != null) {
				_selectionChange = new ComponentAjaxEvent(source.SelectionChange);
				_selectionChange.ParentAjaxEvents = this;
			}

			if (source._nodeCheck != null) {
				_nodeCheck = new ComponentAjaxEvent(source.NodeCheck);
				_nodeCheck.ParentAjaxEvents = this;
			}

			if (source._beforeNodesDrop != null) {
				_beforeNodesDrop = new ComponentAjaxEvent(source.BeforeNodesDrop);
				_beforeNodesDrop.ParentAjaxEvents = this;
			}

			if (source._nodesDrop != null) {
				_nodesDrop = new ComponentAjaxEvent(source.NodesDrop);
				_nodesDrop.ParentAjaxEvents = this;
			}

			if (source._nodeDragOver != null) {
				_nodeDragOver = new ComponentAjaxEvent(source.NodeDragOver);
				_nodeDragOver.ParentAjaxEvents = this;
			}

			if (source._linkClick != null) {
				_linkClick = new ComponentAjaxEvent(source.LinkClick);
				_linkClick.ParentAjaxEvents = this;
			}

			if (source._lookupValueClick != null) {
				_lookupValueClick = new ComponentAjaxEvent(source.LookupValueClick);
				_lookupValueClick.ParentAjaxEvents = this;
			}

			if (source._cellIconClick != null) {
				_cellIconClick = new ComponentAjaxEvent(source.CellIconClick);
				_cellIconClick.ParentAjaxEvents = this;
			}

			// Only the events with metadata keys, plus ContextMenu, are copied in this
			// constructor. The others, such as BodyScroll, CellClick or MenuItemClick, start null
			// in the copy and are created fresh on first read.
			if (source._prepareLookupFilter != null) {
				_prepareLookupFilter = new ComponentAjaxEvent(source.PrepareLookupFilter);
				_prepareLookupFilter.ParentAjaxEvents = this;
			}
		}

		/// <inheritdoc />
		protected override void ApplyMetaDataValue(Common.DataReader reader) {
			// The base class handles its own keys first. The switch then handles only the keys
			// defined by this class's constants and does nothing for any other name.
			base.ApplyMetaDataValue(reader);
			// For example, an entry named DC10 selects the NodesDrop case. ReadInto steps into the
			// nested object that WriteMetaData opened with WriteStartObject,
			// NodesDrop.ReadMetaData consumes it, and ReadOut steps back out, mirroring
			// WriteFinishObject.
			switch (reader.CurrentName) {
				case ClickPropertyName:
					// Reading through the getter creates the event if it does not exist yet. So
					// each key found in the metadata yields a non-null field that WriteMetaData
					// will later write back.
					reader.ReadInto();
					Click.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case DblClickPropertyName:
					reader.ReadInto();
					DblClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// ContextMenu comes from the base class, but its DC3 key is handled here, matching
				// the unconditional write in WriteMetaData.
				case ContextMenuPropertyName:
					reader.ReadInto();
					ContextMenu.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case KeyDownPropertyName:
					reader.ReadInto();
					KeyDown.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case KeyPressPropertyName:
					reader.ReadInto();
					KeyPress.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case SelectionChangePropertyName:
					reader.ReadInto();
					SelectionChange.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case NodeCheckPropertyName:
					reader.ReadInto();
					NodeCheck.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// The DC9 key, like DC11 below, is read here although the class-level attributes
				// do not list it.
				case BeforeNodesDropPropertyName:
					reader.ReadInto();
					BeforeNodesDrop.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case NodesDropPropertyName:
					reader.ReadInto();
					NodesDrop.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case NodeDragOverPropertyName:
					reader.ReadInto();
					NodeDragOver.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case LinkClickPropertyName:
					reader.ReadInto();
					LinkClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case LookupValueClickPropertyName:
					reader.ReadInto();
					LookupValueClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case CellIconClickPropertyName:
					reader.ReadInto();
					CellIconClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case PrepareLookupFilterPropertyName:
					reader.ReadInto();
					PrepareLookupFilter.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <inheritdoc />
		protected override void CompleteApplyingMetaDataValues() {
			// Points each listed event at this collection. Reading each getter also creates any
			// event that had no metadata entry, so after this call all listed events exist and
			// WriteMetaData writes each of them. CellIconClick and PrepareLookupFilter are not in
			// this list.
			Click.ParentAjaxEvents = this;
			DblClick.ParentAjaxEvents = this;
			ContextMenu.ParentAjaxEvents = this;
			KeyDown.ParentAjaxEvents = this;
			KeyPress.ParentAjaxEvents = this;
			SelectionChange.ParentAjaxEvents = this;
			NodeCheck.ParentAjaxEvents = this;
			BeforeNodesDrop.ParentAjaxEvents = this;
			NodesDrop.ParentAjaxEvents = this;
			NodeDragOver.ParentAjaxEvents = this;
			LinkClick.ParentAjaxEvents = this;
			LookupValueClick.ParentAjaxEvents = this;
		}

		/// <inheritdoc />
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// The base class writes its part of the config first. Each block below follows one
			// pattern: test IsDefault, add the listener argument names in ListenerArgument index
			// order, then write the event under a config key through an AjaxEventJsonConverter
			// that carries the property name.
			base.WriteInitialConfig(writer, owner);
			// IsDefault is read through the lazy getter, so this check alone creates the event
			// instance. The event is written only when IsDefault is false.
			if (!BodyScroll.IsDefault) {
				BodyScroll.ArgumentList.AddRange(new[] { "scrollLeft", "scrollTop" });
				// EventName carries the property name, while the first argument of WriteValue is
				// the client-side key. The two differ in case; for example, BodyScroll is the
				// property name and bodyscroll is the key.
				var converter = new AjaxEventJsonConverter { EventName = "BodyScroll" };
				writer.WriteValue("bodyscroll", converter, BodyScroll, null, ConfigOwner);
			}
			if (!CellClick.IsDefault) {
				// The three cell events all get el, rowIndex, columnIndex and e, in that order.
				CellClick.ArgumentList.AddRange(new[] { "el", "rowIndex", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "CellClick" };
				writer.WriteValue("cellclick", converter, CellClick, null, ConfigOwner);
			}
			if (!CellDblClick.IsDefault) {
				CellDblClick.ArgumentList.AddRange(new[] { "el", "rowIndex", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "CellDblClick" };
				writer.WriteValue("celldblclick", converter, CellDblClick, null, ConfigOwner);
			}
			if (!CellMouseDown.IsDefault) {
				CellMouseDown.ArgumentList.AddRange(new[] { "el", "rowIndex", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "CellMouseDown" };
				writer.WriteValue("cellMouseDown", converter, CellMouseDown, null, ConfigOwner);
			}
			if (!Click.IsDefault) {
				// Click is persisted under DC1, but rendering adds only the single raw argument e.
				Click.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "Click" };
				writer.WriteValue("click", converter, Click, null, ConfigOwner);
			}
			if (!ColumnMove.IsDefault) {
				ColumnMove.ArgumentList.AddRange(new[] { "oldIndex", "newIndex" });
				var converter = new AjaxEventJsonConverter { EventName = "ColumnMove" };
				writer.WriteValue("columnmove", converter, ColumnMove, null, ConfigOwner);
			}
			if (!ColumnResize.IsDefault) {
				ColumnResize.ArgumentList.AddRange(new[] { "columnIndex", "newSize" });
				var converter = new AjaxEventJsonConverter { EventName = "ColumnResize" };
				writer.WriteValue("columnresize", converter, ColumnResize, null, ConfigOwner);
			}
			if (!DblClick.IsDefault) {
				DblClick.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "DblClick" };
				writer.WriteValue("dblclick", converter, DblClick, null, ConfigOwner);
			}
			if (!HeaderClick.IsDefault) {
				// The four header events below share el, columnIndex and e.
				HeaderClick.ArgumentList.AddRange(new[] { "el", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "HeaderClick" };
				writer.WriteValue("headerclick", converter, HeaderClick, null, ConfigOwner);
			}
			if (!HeaderContextMenu.IsDefault) {
				HeaderContextMenu.ArgumentList.AddRange(new[] { "el", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "HeaderContextMenu" };
				writer.WriteValue("headercontextmenu", converter, HeaderContextMenu, null, ConfigOwner);
			}
			if (!HeaderDblClick.IsDefault) {
				HeaderDblClick.ArgumentList.AddRange(new[] { "el", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "HeaderDblClick" };
				writer.WriteValue("headerdblclick", converter, HeaderDblClick, null, ConfigOwner);
			}
			if (!HeaderMouseDown.IsDefault) {
				HeaderMouseDown.ArgumentList.AddRange(new[] { "el", "columnIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "HeaderMouseDown" };
				writer.WriteValue("headermousedown", converter, HeaderMouseDown, null, ConfigOwner);
			}
			if (!KeyDown.IsDefault) {
				KeyDown.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "KeyDown" };
				writer.WriteValue("keydown", converter, KeyDown, null, ConfigOwner);
			}
			if (!KeyPress.IsDefault) {
				KeyPress.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "KeyPress" };
				writer.WriteValue("keypress", converter, KeyPress, null, ConfigOwner);
			}
			if (!MouseDown.IsDefault) {
				MouseDown.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "MouseDown" };
				writer.WriteValue("mousedown", converter, MouseDown, null, ConfigOwner);
			}
			if (!MouseOut.IsDefault) {
				MouseOut.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "MouseOut" };
				writer.WriteValue("mouseout", converter, MouseOut, null, ConfigOwner);
			}
			if (!MouseOver.IsDefault) {
				MouseOver.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "MouseOver" };
				writer.WriteValue("mouseover", converter, MouseOver, null, ConfigOwner);
			}
			if (!MouseUp.IsDefault) {
				MouseUp.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "MouseUp" };
				writer.WriteValue("mouseup", converter, MouseUp, null, ConfigOwner);
			}
			if (!RowClick.IsDefault) {
				// The three row events below share el, rowIndex and e.
				RowClick.ArgumentList.AddRange(new[] { "el", "rowIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "RowClick" };
				writer.WriteValue("rowclick", converter, RowClick, null, ConfigOwner);
			}
			if (!RowDblClick.IsDefault) {
				RowDblClick.ArgumentList.AddRange(new[] { "el", "rowIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "RowDblClick" };
				writer.WriteValue("rowdblclick", converter, RowDblClick, null, ConfigOwner);
			}
			if (!RowMouseDown.IsDefault) {
				RowMouseDown.ArgumentList.AddRange(new[] { "el", "rowIndex", "e" });
				var converter = new AjaxEventJsonConverter { EventName = "RowMouseDown" };
				writer.WriteValue("rowmousedown", converter, RowMouseDown, null, ConfigOwner);
			}
			if (!SortChange.IsDefault) {
				SortChange.ArgumentList.AddRange(new[] { "el", "sortInfo" });
				var converter = new AjaxEventJsonConverter { EventName = "SortChange" };
				writer.WriteValue("sortchange", converter, SortChange, null, ConfigOwner);
			}
			if (!AfterEdit.IsDefault) {
				AfterEdit.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "AfterEdit" };
				writer.WriteValue("afteredit", converter, AfterEdit, null, ConfigOwner);
			}
			if (!BeforeEdit.IsDefault) {
				BeforeEdit.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "BeforeEdit" };
				writer.WriteValue("beforeedit", converter, BeforeEdit, null, ConfigOwner);
			}
			if (!ValidateEdit.IsDefault) {
				ValidateEdit.ArgumentList.AddRange(new[] { "e" });
				var converter = new AjaxEventJsonConverter { EventName = "ValidateEdit" };
				writer.WriteValue("validateedit", converter, ValidateEdit, null, ConfigOwner);
			}
			if (!NodeContextMenu.IsDefault) {
				NodeContextMenu.ArgumentList.AddRange(new[] { "el", "node" });
				var converter = new AjaxEventJsonConverter { EventName = "NodeContextMenu" };
				writer.WriteValue("nodecontextmenu", converter, NodeContextMenu, null, ConfigOwner);
			}
			if (!SelectionChange.IsDefault) {
				// SelectionChange sends the single argument nodeAttributes. Its instance also
				// carries the AbortPrevious flag set when the getter created it.
				SelectionChange.ArgumentList.AddRange(new[] { "nodeAttributes" });
				var converter = new AjaxEventJsonConverter { EventName = "SelectionChange" };
				writer.WriteValue("selectionchange", converter, SelectionChange, null, ConfigOwner);
			}
			if (!NodeCheck.IsDefault) {
				NodeCheck.ArgumentList.AddRange(new[] { "nodeId", "isChecked" });
				var converter = new AjaxEventJsonConverter { EventName = "NodeCheck" };
				writer.WriteValue("nodecheck", converter, NodeCheck, null, ConfigOwner);
			}
			// Every persisted event read from this point on is created here if it did not already
			// exist. So after a render, WriteMetaData writes each persisted event, whether or not
			// it was ever configured.
			if (!BeforeNodesDrop.IsDefault) {
				BeforeNodesDrop.ArgumentList.AddRange(new[] { "dropEvent" });
				var converter = new AjaxEventJsonConverter { EventName = "BeforeNodesDrop" };
				writer.WriteValue("beforenodesdrop", converter, BeforeNodesDrop, null, ConfigOwner);
			}
			if (!NodesDrop.IsDefault) {
				// NodesDrop sends four names; the last is movePosition, which its listener
				// attribute types as ItemMovePosition.
				NodesDrop.ArgumentList.AddRange(new[] { "nodes", "targetNode", "parentNode", "movePosition" });
				var converter = new AjaxEventJsonConverter { EventName = "NodesDrop" };
				writer.WriteValue("nodesdrop", converter, NodesDrop, null, ConfigOwner);
			}
			if (!NodeDragOver.IsDefault) {
				NodeDragOver.ArgumentList.AddRange(new[] { "overEvent" });
				var converter = new AjaxEventJsonConverter { EventName = "NodeDragOver" };
				writer.WriteValue("nodedragover", converter, NodeDragOver, null, ConfigOwner);
			}
			if (!LinkClick.IsDefault) {
				LinkClick.ArgumentList.AddRange(new[] { "linkId", "nodeId" });
				var converter = new AjaxEventJsonConverter { EventName = "LinkClick" };
				writer.WriteValue("linkclick", converter, LinkClick, null, ConfigOwner);
			}
			if (!LookupValueClick.IsDefault) {
				// The four names follow the attribute order primaryColumnValue, columnName, value
				// and ctrlKey.
				LookupValueClick.ArgumentList.AddRange(new[] { "primaryColumnValue", "columnName", "value", "ctrlKey" });
				var converter = new AjaxEventJsonConverter { EventName = "LookupValueClick" };
				writer.WriteValue("lookupvalueclick", converter, LookupValueClick, null, ConfigOwner);
			}
			if (!CellIconClick.IsDefault) {
				CellIconClick.ArgumentList.AddRange(new[] { "iconId", "nodeId" });
				var converter = new AjaxEventJsonConverter { EventName = "CellIconClick" };
				writer.WriteValue("celliconclick", converter, CellIconClick, null, ConfigOwner);
			}
			if (!PrepareLookupFilter.IsDefault) {
				PrepareLookupFilter.ArgumentList.AddRange(new[] { "row", "columnName", "userContextUId" });
				var converter = new AjaxEventJsonConverter { EventName = "PrepareLookupFilter" };
				writer.WriteValue("preparelookupfilter", converter, PrepareLookupFilter, null, ConfigOwner);
			}
			if (!ColumnHidden.IsDefault) {
				ColumnHidden.ArgumentList.AddRange(new[] { "columnName", "isVisible" });
				var converter = new AjaxEventJsonConverter { EventName = "ColumnHidden" };
				writer.WriteValue("columnhidden", converter, ColumnHidden, null, ConfigOwner);
			}
			// SetColumns, SetQuickViewColumns and ExportData add no argument names before being
			// written.
			if (!SetColumns.IsDefault) {
				var converter = new AjaxEventJsonConverter { EventName = "SetColumns" };
				writer.WriteValue("setcolumns", converter, SetColumns, null, ConfigOwner);
			}
			if (!SetQuickViewColumns.IsDefault) {
				var converter = new AjaxEventJsonConverter { EventName = "SetQuickViewColumns" };
				writer.WriteValue("setquickviewcolumns", converter, SetQuickViewColumns, null, ConfigOwner);
			}
			if (!ExportData.IsDefault) {
				var converter = new AjaxEventJsonConverter { EventName = "ExportData" };
				writer.WriteValue("exportdata", converter, ExportData, null, ConfigOwner);
			}
			if (!NotifyOut.IsDefault) {
				// NotifyOut reuses the name overEvent, the same argument that NodeDragOver sends.
				NotifyOut.ArgumentList.AddRange(new[] { "overEvent" });
				var converter = new AjaxEventJsonConverter { EventName = "NotifyOut" };
				writer.WriteValue("notifyout", converter, NotifyOut, null, ConfigOwner);
			}
		}

		/// <inheritdoc />
		public override object Clone() {
			// Delegates to the copy constructor. The clone therefore holds its own instances of
			// ContextMenu and of the persisted events the source had created, each with its parent
			// set to the clone.
			return new TreeGridAjaxEvents(this);
		}

		/// <inheritdoc />
		public override void WriteMetaData(Common.DataWriter writer) {
			// Base metadata is written first. This class's events then follow as nested objects
			// keyed by their constants, and ApplyMetaDataValue reads the same keys back with
			// matching ReadInto and ReadOut pairs.
			base.WriteMetaData(writer);
			// ContextMenu is always written, through its property rather than a field, even when
			// it was never configured.
			writer.WriteStartObject(ContextMenuPropertyName);
			ContextMenu.WriteMetaData(writer);
			writer.WriteFinishObject();
			// The remaining events are written from their backing fields, so serializing never
			// creates an event; only those created earlier by a getter, a metadata read or the
			// copy constructor appear. For example, if only NodesDrop was ever read, this class
			// adds just the DC3 and DC10 entries.
			if (_click != null) {
				writer.WriteStartObject(ClickPropertyName);
				_click.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_dblClick != null) {
				writer.WriteStartObject(DblClickPropertyName);
				_dblClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_keyDown != null) {
				writer.WriteStartObject(KeyDownPropertyName);
				_keyDown.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_keyPress != null) {
				writer.WriteStartObject(KeyPressPropertyName);
				_keyPress.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_selectionChange != null) {
				writer.WriteStartObject(SelectionChangePropertyName);
				_selectionChange.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_nodeCheck != null) {
				writer.WriteStartObject(NodeCheckPropertyName);
				_nodeCheck.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_beforeNodesDrop != null) {
				writer.WriteStartObject(BeforeNodesDropPropertyName);
				_beforeNodesDrop.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_nodesDrop != null) {
				writer.WriteStartObject(NodesDropPropertyName);
				_nodesDrop.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_nodeDragOver != null) {
				writer.WriteStartObject(NodeDragOverPropertyName);
				_nodeDragOver.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_linkClick != null) {
				writer.WriteStartObject(LinkClickPropertyName);
				_linkClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_lookupValueClick != null) {
				writer.WriteStartObject(LookupValueClickPropertyName);
				_lookupValueClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_cellIconClick != null) {
				writer.WriteStartObject(CellIconClickPropertyName);
				_cellIconClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			// PrepareLookupFilter comes last. Its DC16 entry appears only if the field was created
			// by reading metadata, copying or the getter, for example during WriteInitialConfig.
			if (_prepareLookupFilter != null) {
				writer.WriteStartObject(PrepareLookupFilterPropertyName);
				_prepareLookupFilter.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
	}

}

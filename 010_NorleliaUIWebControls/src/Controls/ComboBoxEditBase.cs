/*
 * Abstract base for a combo-box edit control. It keeps nearly every setting in ViewState and emits
 * them as a client-side "combo" configuration. Each property getter falls back to a fixed constant
 * or a protected default field when ViewState holds nothing, and WriteInitialConfig passes that
 * same fallback as the third argument of each write. Value and Text are not stored in ViewState
 * themselves; they read and write a lazily created SelectedItem. Items is a lazily created
 * collection that is emitted as the client "store". Two behaviour flags, StrictedToItemsList and
 * Sorted, also round-trip through metadata under short keys: WriteMetaData emits them,
 * ApplyMetaDataValue reads them back, and the copy constructor carries them over.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespaces: System

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Newtonsoft.Json;

	#endregion

	#region Namespaces: Norlelia

	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Reports;
	using Norlelia.UI.WebControls.Controls;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	/// <summary>
	/// The MetaPropertyName values here must stay equal to the two private key constants below,
	/// because metadata reading and writing look the flags up by those constants.
	/// </summary>
	[DesignModeProperty(Name = "StrictedToItemsList", Group = "Behaviour", Position = 19, DefValue = true, MetaPropertyName = "BG1")]
	[DesignModeProperty(Name = "Sorted", Group = "Behaviour", Position = 20, DefValue = false, MetaPropertyName = "BG2")]
	public abstract class ComboBoxEditBase : BaseEdit
	{
		/// <summary>
		/// Metadata key for StrictedToItemsList, matched by name in ApplyMetaDataValue and written
		/// by WriteMetaData; renaming it alone breaks reading of previously written metadata.
		/// </summary>
		private const string StrictedToItemsListPropertyName = "BG1";
		/// <summary>
		/// Metadata key for Sorted, used the same way as the key above.
		/// </summary>
		private const string SortedPropertyName = "BG2";

		#region Field: _items

		/// <summary>
		/// Backing store for Items; created on first read of Items, so callers never see null.
		/// </summary>
		private ListItemCollection _items;
		#endregion

		#region Field: _selectedItem

		/// <summary>
		/// Backing store for SelectedItem; created on first read with this control passed to the
		/// ListItem constructor, and then kept, so Value and Text share one instance.
		/// </summary>
		private ListItem _selectedItem;
		#endregion

		#region Fields: _default

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultStrictedToItemsList = true;

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Unit _defaultHandleHeight = Unit.Pixel(8);

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Unit _defaultMaxListWidth = Unit.Empty;

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Unit _defaultMaxHeight = Unit.Pixel(300);

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		// ReSharper disable once MemberCanBePrivate.Global
		[CLSCompliant(false)]
		protected Unit _defaultMinHeight = Unit.Pixel(90);

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Unit _defaultMinListWidth = Unit.Pixel(70);

		// ReSharper disable once InconsistentNaming
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		// ReSharper disable once MemberCanBePrivate.Global
		[CLSCompliant(false)]
		protected bool _defaultSorted;
		#endregion

		#region .Ctor: Default

		/// <summary>
		/// Initializes a new instance of the <see cref="ComboBoxEditBase"/> class.
		/// </summary>
		protected ComboBoxEditBase() { }
		#endregion

		#region .Ctor: Copy

		/// <summary>
		/// Initializes a new instance of the <see cref="ComboBoxEditBase"/> class with copy property
		/// values from the specified to new instance.
		/// </summary>
		/// <param name="source">The <see cref="ComboBoxEditBase"/>, according to that new instance is created.</param>
		protected ComboBoxEditBase(ComboBoxEditBase source)
			: base(source)
		{
			// Runs after the base copy, and only assigns when the source differs from the default
			// field. Matching values are left unset in ViewState, and the getter still returns the
			// default. Field initializers run before any derived constructor body, so at this
			// point the comparison is against true for StrictedToItemsList and false for Sorted.
			if (source.StrictedToItemsList != _defaultStrictedToItemsList) {
				StrictedToItemsList = source.StrictedToItemsList;
			}
			// Same rule for Sorted: a source with Sorted false leaves the new instance's ViewState
			// without a "Sorted" entry.
			if (source.Sorted != _defaultSorted) {
				Sorted = source.Sorted;
			}
		}
		#endregion

		#region Property: SelectOnFocusProxy

		[DefaultValue(false)]
		internal bool SelectOnFocusProxy
		{
			// Select-on-focus reaches the client only when the field is editable. For example,
			// Editable false with SelectOnFocus true yields false, and that is what
			// WriteInitialConfig sends.
			get { return Editable && SelectOnFocus;} 
		}
		#endregion

		#region Property: XTypeName

		public override string XTypeName
		{
			// Client type name reported to the base class for this control.
			get { return "combo"; }
		}
		#endregion

		#region Property: SelectOnFocus

		[DefaultValue(false)]
		public override bool SelectOnFocus
		{
			get
			{
				object value = ViewState["SelectOnFocus"];
				// A missing ViewState entry means false; only a stored true turns the option on.
				return (value != null) && (bool)value;
			}
			set { ViewState["SelectOnFocus"] = value; }
		}
	#endregion

		#region Property: Value

		public override object Value
		{
			get
			{
				// new Guid() is Guid.Empty, the result whenever the selected item carries no
				// value.
				Guid defaultValue = new Guid();
				// Reading Value creates SelectedItem if needed, so the getter never meets a null
				// item.
				string selectedItemValue = SelectedItem.Value;
				// A null or empty stored string gives Guid.Empty. Any other string is converted by
				// DataTypeUtilities.ValueAsType<Guid>, so a non-Guid text depends on that helper's
				// handling.
				return string.IsNullOrEmpty(selectedItemValue)
					? defaultValue
					: DataTypeUtilities.ValueAsType<Guid>(selectedItemValue);
			}
			// The value is stored as its string form on SelectedItem; the value must be non-null,
			// since ToString is called on it directly.
			set { SelectedItem.Value = value.ToString(); }
		}
		#endregion

		#region Property: Text

		public override string Text
		{
			// A null item text is reported as an empty string, so callers never receive null.
			get { return SelectedItem.Text ?? string.Empty; }
			set { SelectedItem.Text = value; }
		}
		#endregion

		#region Property: AllQuery

		[DefaultValue("")]
		public virtual string AllQuery
		{
			// Unset means empty string; the cast requires that anything stored under this key is a
			// string.
			get { return (string)ViewState["AllQuery"] ?? string.Empty; }
			set { ViewState["AllQuery"] = value; }
		}
		#endregion

		#region Property: DisplayField

		[DefaultValue("text")]
		public virtual string DisplayField
		{
			// Falls back to "text", the same default passed when this is written to the client
			// config.
			get { return (string) ViewState["DisplayField"] ?? "text"; }
			set { ViewState["DisplayField"] = value;	}
		}
		#endregion

		#region Property: Editable

		[DefaultValue(true)]
		public virtual bool Editable
		{
			get
			{
				object value = ViewState["Editable"];
				// A missing entry counts as true, so the field is editable unless explicitly
				// turned off.
				return (value == null) || (bool)value;
			}
			set { ViewState["Editable"] = value; }
		}
		#endregion

		#region Property: StrictedToItemsList

		[DefaultValue(true)]
		public virtual bool StrictedToItemsList
		{
			get
			{
				// The stored value wins whenever present, including a stored value equal to the
				// default.
				object value = ViewState["StrictedToItemsList"];
				if (value != null) {
					return (bool)value;
				}
				// The fallback is a protected field, so a derived class can change the default.
				// The same field is used for comparison in the copy constructor,
				// WriteInitialConfig and WriteMetaData.
				return _defaultStrictedToItemsList;
			}
			set { ViewState["StrictedToItemsList"] = value; }
		}
		#endregion

		#region Property: ForceSelection

		[DefaultValue(false)]
		public virtual bool ForceSelection
		{
			get
			{
				object value = ViewState["ForceSelection"];
				return (value != null) && (bool)value;
			}
			set { ViewState["ForceSelection"] = value; }
		}
		#endregion

		#region Property: HandleHeight

		/// <summary>
		/// The height in pixels of the dropdown list resize handle if resizable = true (defaults to 8).
		/// </summary>
		[Description("The height in pixels of the dropdown list resize handle if resizable = true (defaults to 8).")]
		[DefaultValue(typeof(Unit), "8")]
		public virtual Unit HandleHeight
		{
			// The stored object and the default field (8 pixels unless a derived class reassigns
			// it) are both handed to UnitCheck, which produces the effective height.
			get { return UnitCheck(ViewState["HandleHeight"], _defaultHandleHeight); }
			set { ViewState["HandleHeight"] = value; }
		}
		#endregion

		#region Property: ItemSelector

		/// <summary>
		///This setting is required if a custom XTemplate has been specified in tpl which assigns a class other than
		///'x-combo-list-item' to dropdown list items. A simple CSS selector that will be used to determine what nodes
		///the DataView which handles the dropdown display will be working with.
		/// </summary>
		[Description("This setting is required if a custom XTemplate has been specified in tpl which assigns a class other "
			+ "than 'x-combo-list-item' to dropdown list items. A simple CSS selector that will be used to determine what nodes "
			+ "the DataView which handles the dropdown display will be working with.")]
		[DefaultValue("")]
		public virtual string ItemSelector
		{
			// Empty string when unset; requires any stored value to be a string.
			get { return (string) ViewState["ItemSelector"] ?? string.Empty; }
			set { ViewState["ItemSelector"] = value; }
		}
		#endregion

		#region Property: LazyInit

		/// <summary>
		/// True to not initialize the list for this combo until the field is focused. (defaults to true).
		/// </summary>
		[Description("True to not initialize the list for this combo until the field is focused. (defaults to true).")]
		[DefaultValue(true)]
		public virtual bool LazyInit
		{
			get
			{
				object value = ViewState["LazyInit"];
				// A missing entry counts as true, so lazy initialization is on by default.
				return (value == null) || (bool)value;
			}
			set { ViewState["LazyInit"] = value; }
		}
		#endregion

		#region Property: LazyRender

		/// <summary>
		/// True to prevent the ComboBox from rendering until
		/// requested (should always be used when rendering into
		/// an Ext.Editor, defaults to false).
		/// </summary>
		[DefaultValue(false)]
		[Description("True to prevent the ComboBox from rendering until "
			+ "requested (should always be used when rendering into "
			+ "an Ext.Editor, defaults to false).")]
		public virtual bool LazyRender
		{
			get
			{
				object value = ViewState["LazyRender"];
				// Off unless a true value was stored.
				return (value != null) && (bool)value;
			}
			set { ViewState["LazyRender"] = value; }
		}
		#endregion

		#region Property: FireSelectOnLoad

		[Description("True to fire select event after setValue on page load")]
		[DefaultValue(false)]
		public virtual bool FireSelectOnLoad
		{
			get
			{
				object value = ViewState["FireSelectOnLoad"];
				// Off unless a true value was stored.
				return (value != null) && (bool)value;
			}
			set { ViewState["FireSelectOnLoad"] = value; }
		}
		#endregion

		#region Property: ListAlign

		[DefaultValue("")]
		[Description("A valid anchor position value. See Ext.Element.alignTo for details on supported "
			+ "anchor positions (defaults to 'tl-bl').")]
		public virtual string ListAlign
		{
			// Empty when unset; the same empty string is the default passed to the config writer.
			get { return (string)ViewState["ListAlign"] ?? string.Empty; }
			set { ViewState["ListAlign"] = value; }
		}
		#endregion

		#region Property: ListClass

		/// <summary>
		/// CSS class to apply to the dropdown list element (defaults to '').
		/// </summary>
		[Description("CSS class to apply to the dropdown list element (defaults to '').")]
		[DefaultValue("")]
		public virtual string ListClass
		{
			// Empty when unset.
			get { return (string) ViewState["ListClass"] ?? string.Empty; }
			set { ViewState["ListClass"] = value; }
		}
		#endregion

		#region Property: MaxListWidth

		[DefaultValue(typeof(Unit), "")]
		public virtual Unit MaxListWidth
		{
			// Default field starts as Unit.Empty and is handed with the stored value to UnitCheck.
			get { return UnitCheck(ViewState["MaxListWidth"], _defaultMaxListWidth); }
			set { ViewState["MaxListWidth"] = value; }
		}
		#endregion

		#region Property: MaxHeight

		/// <summary>
		/// The maximum height in pixels of the dropdown list before scrollbars are shown (defaults to 300).
		/// </summary>
		[Description("The maximum height in pixels of the dropdown list before scrollbars are shown (defaults to 300).")]
		[DefaultValue(typeof(Unit), "300")]
		public virtual Unit MaxHeight
		{
			// Default field is 300 pixels unless a derived class reassigns it.
			get { return UnitCheck(ViewState["MaxHeight"], _defaultMaxHeight); }
			set { ViewState["MaxHeight"] = value; }
		}
		#endregion

		#region Property: MinHeight

		/// <summary>
		/// The minimum height in pixels of the dropdown list when
		/// the list is constrained by its distance to the viewport
		/// edges (defaults to 90).
		/// </summary>
		[DefaultValue(typeof(Unit), "90")]
		[Description("The minimum height in pixels of the dropdown list when "
			+ "the list is constrained by its distance to the viewport "
			+ "edges (defaults to 90).")]
		public virtual Unit MinHeight
		{
			// Default field is 90 pixels unless a derived class reassigns it.
			get { return UnitCheck(ViewState["MinHeight"], _defaultMinHeight); }
			set { ViewState["MinHeight"] = value; }
		}
		#endregion

		#region Property: MinChars

		/// <summary>
		/// The minimum number of characters the user must type before autocomplete and typeahead activate
		/// (defaults to 4 if remote or 0 if local, does not apply if editable = false).
		/// </summary>
		[DefaultValue(4)]
		[Description("The minimum number of characters the user must type before autocomplete and "
			+ "typeahead activate (defaults to 4 if remote or 0 if local, does not apply if "
			+ "editable = false).")]
		public virtual int MinChars
		{
			get
			{
				object value = ViewState["MinChars"];
				if (value != null) {
					return (int)value;
				}
				// Returns 4 whenever nothing is stored, regardless of Mode.
				return 4;
			}
			set { ViewState["MinChars"] = value; }
		}
		#endregion

		#region Property: MinListWidth

		/// <summary>
		/// The minimum width of the dropdown list in pixels
		/// (defaults to 70, will be ignored if listWidth has a higher value).
		/// </summary>
		[Description("The minimum width of the dropdown list in pixels "
			+ "(defaults to 70, will be ignored if listWidth has a higher value).")]
		[DefaultValue(typeof(Unit), "70")]
		public virtual Unit MinListWidth
		{
			// Default field is 70 pixels unless a derived class reassigns it.
			get { return UnitCheck(ViewState["MinListWidth"], _defaultMinListWidth); }
			set { ViewState["MinListWidth"] = value; }
		}
		#endregion

		#region Property: Mode

		[DefaultValue(DataLoadMode.Local)]
		[Description("Set to 'local' if the ComboBox loads local data (defaults to 'remote' which loads from the server).")]
		public virtual DataLoadMode Mode
		{
			get
			{
				object value = ViewState["Mode"];
				if (value != null) {
					return (DataLoadMode)value;
				}
				// Unset means local loading; this also drives the QueryDelay fallback.
				return DataLoadMode.Local;
			}
			set { ViewState["Mode"] = value; }
		}
		#endregion

		#region Property: PageSize

		[DefaultValue(0)]
		[Description("If greater than 0, a paging toolbar is displayed in the footer of the dropdown list and the "
			+ "filter queries will execute with page addToStart and limit parameters. Only applies when mode = 'remote' (defaults to 0).")]
		public virtual int PageSize
		{
			get
			{
				object value = ViewState["PageSize"];
				if (value != null) {
					return (int)value;
				}
				// Zero when unset; any stored int is returned as is, including negatives.
				return 0;
			}
			set { ViewState["PageSize"] = value; }
		}
		#endregion

		#region Property: QueryDelay

		/// <summary>
		/// The length of time in milliseconds to delay between the addToStart of typing and sending
		/// the query to filter the dropdown list (defaults to 10 if mode = 'local' or 500 if mode = 'remote')
		/// </summary>
		[DefaultValue(10)]
		[Description("The length of time in milliseconds to delay between the addToStart of typing and sending "
			+ "the query to filter the dropdown list (defaults to 10 if mode = 'local' or 500 if mode = 'remote').")]
		public virtual int QueryDelay
		{
			get
			{
				object value = ViewState["QueryDelay"];
				if (value != null) {
					return (int)value;
				}
				// The fallback is recomputed on each read from the current Mode. For example, with
				// nothing stored, Mode Local gives 10 and any other mode gives 500. Changing Mode
				// later therefore changes an unset delay.
				return Mode == DataLoadMode.Local ? 10 : 500;
			}
			set { ViewState["QueryDelay"] = value; }
		}
		#endregion

		#region Property: Resizable

		/// <summary>
		/// True to add a resize handle to the bottom of the dropdown list (defaults to false)
		/// </summary>
		[DefaultValue(false)]
		[Description("True to add a resize handle to the bottom of the dropdown list (defaults to false)")]
		public virtual bool Resizable
		{
			get
			{
				object value = ViewState["Resizable"];
				// Off unless a true value was stored.
				return (value != null) && (bool)value;
			}
			set { ViewState["Resizable"] = value; }
		}
		#endregion

		#region Property: SelectedClass

		/// <summary>
		/// CSS class to apply to the selected items in the dropdown list (defaults to 'x-combo-selected').
		/// </summary>
		[DefaultValue("")]
		[Description("CSS class to apply to the selected items in the dropdown list (defaults to 'x-combo-selected').")]
		public virtual string SelectedClass
		{
			// Empty when unset.
			get { return (string)ViewState["SelectedClass"] ?? string.Empty; }
			set { ViewState["SelectedClass"] = value; }
		}
		#endregion

		#region Property: Shadow
		/// <summary>
		/// 'Sides' for the default effect, 'Frame' for 4-way shadow, and 'Drop' for bottom-right.
		/// </summary>
		[Description("'Sides' for the default effect, 'Frame' for 4-way shadow, and 'Drop' for bottom-right.")]
		[DefaultValue(ShadowMode.Sides)]
		public virtual ShadowMode Shadow
		{
			get
			{
				object value = ViewState["Shadow"];
				if (value != null) {
					return (ShadowMode)value;
				}
				// Sides when unset; a stored value must be a ShadowMode, or the cast throws.
				return ShadowMode.Sides;
			}
			set { ViewState["Shadow"] = value; }
		}
		#endregion

		#region Property: EnableShadow
		[DefaultValue(true)]
		public virtual bool EnableShadow
		{
			get
			{
				object value = ViewState["EnableShadow"];
				// A missing entry counts as true.
				return (value == null) || (bool)value;
			}
			set { ViewState["EnableShadow"] = value; }
		}
		#endregion

		#region Property: ToolButtonAction

		[DefaultValue(ToolButtonAction.All)]
		[Description("The action to execute when the toolbutton field is activated. Use 'All' "
			+ "to run the query specified by the allQuery config option (defaults to 'Query').")]
		public virtual ToolButtonAction ToolButtonAction
		{
			get
			{
				object value = ViewState["ToolButtonAction"];
				if (value != null) {
					return (ToolButtonAction)value;
				}
				// All when unset.
				return ToolButtonAction.All;
			}
			set { ViewState["ToolButtonAction"] = value; }
		}
		#endregion

		#region Property: TypeAhead

		[DefaultValue(false)]
		[Description("True to populate and autoselect the remainder of the text being typed after a "
			+ "configurable delay (typeAheadDelay) if it matches a known value (defaults to false).")]
		public virtual bool TypeAhead
		{
			get
			{
				object value = ViewState["TypeAhead"];
				// Off unless a true value was stored.
				return (value != null) && (bool)value;
			}
			set { ViewState["TypeAhead"] = value; }
		}
		#endregion

		#region Property: Sorted

		[DefaultValue(false)]
		public virtual bool Sorted
		{
			get
			{
				// A stored value overrides the protected default field; otherwise _defaultSorted
				// is returned (false unless a derived class changes it).
				object value = ViewState["Sorted"];
				if (value != null) {
					return (bool)value;
				}
				return _defaultSorted;
			}
			set { ViewState["Sorted"] = value; }
		}
		#endregion

		#region Property: TypeAheadDelay

		[DefaultValue(250)]
		[Description("The length of time in milliseconds to wait until the typeahead text is displayed "
			+ "if TypeAhead = true (defaults to 250).")]
		public virtual int TypeAheadDelay
		{
			get
			{
				object value = ViewState["TypeAheadDelay"];
				if (value != null) {
					return (int)value;
				}
				// 250 milliseconds when unset.
				return 250;
			}
			set { ViewState["TypeAheadDelay"] = value; }
		}
		#endregion

		#region Property: ValueField

		[DefaultValue("value")]
		[Description("The underlying data value name to bind to this ComboBox (defaults to undefined "
			+ "if mode = 'remote' or 'value' if transforming a select) Note: use of a "
			+ "valueField requires the user to make a selection in order for a value "
			+ "to be mapped.")]
		public virtual string ValueField
		{
			// Falls back to "value", mirrored as the default in WriteInitialConfig.
			get { return (string)ViewState["ValueField"] ?? "value"; }
			set { ViewState["ValueField"] = value; }
		}
		#endregion

		#region Property: ValueNotFoundText

		[DefaultValue("")]
		[Localizable(true)]
		[Description("When using a name/value combo, if the value passed to setValue is not found in the store, "
			+ "valueNotFoundText will be displayed as the field text if defined (defaults to undefined).")]
		public virtual string ValueNotFoundText
		{
			// Empty when unset.
			get { return (string)ViewState["ValueNotFoundText"] ?? string.Empty; }
			set { ViewState["ValueNotFoundText"] = value; }
		}
		#endregion

		#region Property: SelectedItem

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[ViewStateMember]
		public virtual ListItem SelectedItem
		{
			get
			{
				// Lazily created and kept for the control's lifetime; there is no setter, so
				// callers change the selection by editing this item's Value and Text.
				if (_selectedItem==null)
				{
					_selectedItem = new ListItem(this);
				}
				return _selectedItem;
			}
		}
		#endregion

		#region Property: SelectedIndex

		public virtual int SelectedIndex
		{
			get
			{
				object value = ViewState["SelectedIndex"];
				if (value != null) {
					return (int)value;
				}
				// -1 when nothing is stored; only internal code can set it.
				return -1;
			}
			internal set { ViewState["SelectedIndex"] = value; }
		}
		#endregion

		#region Property: Items

		/// <summary>
		/// Gets a list of items in the ComboBox.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public ListItemCollection Items
		{
			get
			{
				// Created on first access, so rendering and serialization always get a collection,
				// possibly empty.
				if (_items == null) {
					_items = new ListItemCollection();
				}
				return _items;
			}
		}
		#endregion

		#region Property: AdditionalColumns

		[Description("Additional query columns.")]
		[TypeConverter(typeof(System.Web.UI.WebControls.StringArrayConverter))]
		[DefaultValue(null)]
		public virtual string[] AdditionalColumns
		{
			get
			{
				// Null rather than an empty array when unset, and that null is what the client
				// config writer receives.
				object value = ViewState["AdditionalColumns"];
				if (value != null) {
					return (string[])value;
				}
				return null;
			}
			set { ViewState["AdditionalColumns"] = value;	}
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// Lets the base class handle its own keys first, then checks the reader's current name
		/// against the two local keys. Any other name is left to the base, and a matching key's
		/// value is read as a boolean.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case StrictedToItemsListPropertyName:
					StrictedToItemsList = reader.GetBoolValue();
					break;
				case SortedPropertyName:
					Sorted = reader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// Adds no steps of its own beyond the base completion.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes the base configuration first, then each combo option. Each call passes the value
		/// alongside the same default its getter falls back to, so getter defaults and these
		/// arguments must be changed together.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Uses the proxy, so a non-editable combo always sends false here.
			writer.WriteValue("selectOnFocus", SelectOnFocusProxy, false);
			writer.WriteValue("allQuery", AllQuery, string.Empty);
			writer.WriteValue("displayField", DisplayField, "text");
			writer.WriteValue("editable", Editable, true);
			// The default argument is the protected field, so a derived class that changes the
			// field also changes what counts as default here.
			writer.WriteValue("strictedToItemsList", StrictedToItemsList, _defaultStrictedToItemsList);
			writer.WriteValue("forceSelection", ForceSelection, false);
			writer.WriteValue("handleHeight", HandleHeight, _defaultHandleHeight);
			writer.WriteValue("itemSelector", ItemSelector, string.Empty);
			writer.WriteValue("lazyInit", LazyInit, true);
			writer.WriteValue("lazyRender", LazyRender, false);
			writer.WriteValue("fireSelectOnLoad", FireSelectOnLoad, false);
			writer.WriteValue("listAlign", ListAlign, string.Empty);
			writer.WriteValue("listClass", ListClass, string.Empty);
			writer.WriteValue("maxListWidth", MaxListWidth, _defaultMaxListWidth);
			writer.WriteValue("maxHeight", MaxHeight, _defaultMaxHeight);
			writer.WriteValue("minHeight", MinHeight, _defaultMinHeight);
			writer.WriteValue("minChars", MinChars, 4);
			writer.WriteValue("minListWidth", MinListWidth, _defaultMinListWidth);
			writer.WriteValueToLower("mode", Mode, DataLoadMode.Local);
			writer.WriteValue("pageSize", PageSize, 0);
			writer.WriteValue("queryDelay", QueryDelay, 10);
			writer.WriteValue("resizable", Resizable, false);
			writer.WriteValue("selectedClass", SelectedClass, string.Empty);
			writer.WriteValueToLower("shadow", Shadow, ShadowMode.Sides);
			writer.WriteValue("shadow", EnableShadow, true);
			writer.WriteValueToLower("toolButtonAction", ToolButtonAction, ToolButtonAction.All);
			writer.WriteValue("typeAhead", TypeAhead, false);
			writer.WriteValue("sorted", Sorted, _defaultSorted);
			writer.WriteValue("typeAheadDelay", TypeAheadDelay, 250);
			writer.WriteValue("valueField", ValueField, "value");
			writer.WriteValue("valueNotFoundText", ValueNotFoundText, string.Empty);
			// Items is serialized through ListItemCollectionJsonConverter, and always passed, even
			// when empty.
			writer.WriteValue("store", new ListItemCollectionJsonConverter(), Items);
			// AdditionalColumns may be null here when never set.
			writer.WriteValue("additionalColumns", new StringArrayJsonConverter(), AdditionalColumns);
		}

		/// <summary>
		/// Writes base metadata, then the two flags under the keys that ApplyMetaDataValue matches,
		/// so a write followed by a read restores both flags.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(StrictedToItemsListPropertyName, StrictedToItemsList, _defaultStrictedToItemsList);
			writer.WriteValue(SortedPropertyName, Sorted, _defaultSorted);
		}
		#endregion
	}
}

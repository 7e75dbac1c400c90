/*
 * Holds the client Ajax event definitions of a data source control, one ComponentAjaxEvent per
 * event, each created on the first read of its property and then kept in a private field.
 * WriteInitialConfig sends the browser every event that is no longer IsDefault, under a lowercase
 * key and together with the names of its listener arguments. Twenty-two of the events also have a
 * short metadata key: WriteMetaData writes those that exist, ApplyMetaDataValue reads them back by
 * key, and CompleteApplyingMetaDataValues then sets each one's ParentAjaxEvents to this container.
 * The copy constructor used by Clone duplicates the same twenty-two events, while the internal
 * events and the two row-move events appear only in the client config.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	using System.ComponentModel;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#region Class: DataSourceAjaxEvents

	/// <summary>
	/// Source control json events object.
	/// </summary>
	[DesignModeClass(DefEvent = "Loaded")]

	[DesignModeGroup(Name = "Record", Position = 3)]
	[DesignModeGroup(Name = "DataStructure", Position = 4)]
	[DesignModeGroup(Name = "Summary", Position = 5)]

	[DesignModeEvent(Name = "Loaded", Position = 4, MetaPropertyName = LoadedPropertyName, Group = "General")]
	[DesignModeEvent(Name = "ActiveRowChanged", Position = 2, MetaPropertyName = ActiveRowChangedPropertyName, Group = "General")]
	[DesignModeEvent(Name = "DataChanged", Position = 1, MetaPropertyName = DataChangedPropertyName, Group = "General")]
	[DesignModeEvent(Name = "BeforeLoad", Position = 3, MetaPropertyName = BeforeLoadPropertyName, Group = "General")]

	[DesignModeEvent(Name = "BeforeInsert", Position = 1, MetaPropertyName = BeforeInsertPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "Inserted", Position = 2, MetaPropertyName = InsertedPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "BeforeSave", Position = 3, MetaPropertyName = BeforeSavePropertyName, Group = "Record")]
	[DesignModeEvent(Name = "Saved", Position = 4, MetaPropertyName = SavedPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "BeforeRemove", Position = 9, MetaPropertyName = BeforeRemovePropertyName, Group = "Record")]
	[DesignModeEvent(Name = "Removed", Position = 10, MetaPropertyName = RemovedPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "BeforeCancel", Position = 7, MetaPropertyName = "DR12", Group = "Record")]
	[DesignModeEvent(Name = "Canceled", Position = 8, MetaPropertyName = CanceledPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "BeforeLoadRow", Position = 5, MetaPropertyName = BeforeLoadRowPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "RowLoaded", Position = 6, MetaPropertyName = RowLoadedPropertyName, Group = "Record")]
	[DesignModeEvent(Name = "BeforeLoadQuickView", Position = 11, MetaPropertyName = "DR22", Group = "Record")]
	[DesignModeEvent(Name = "QuickViewLoaded", Position = 12, MetaPropertyName = "DR21", Group = "Record")]

	[DesignModeEvent(Name = "BeforeLoadStructure", Position = 1, MetaPropertyName = "DR13", Group = "DataStructure")]
	[DesignModeEvent(Name = "StructureLoaded", Position = 2, MetaPropertyName = "DR14", Group = "DataStructure")]
	[DesignModeEvent(Name = "BeforeUpdateStructure", Position = 3, MetaPropertyName = "DR15", Group = "DataStructure")]
	[DesignModeEvent(Name = "StructureUpdated", Position = 4, MetaPropertyName = "DR16", Group = "DataStructure")]

	[DesignModeEvent(Name = "BeforeLoadSummary", Position = 1, MetaPropertyName = BeforeLoadSummaryPropertyName, Group = "Summary")]
	[DesignModeEvent(Name = "SummaryLoaded", Position = 2, MetaPropertyName = SummaryLoadedPropertyName, Group = "Summary")]

	public class DataSourceAjaxEvents : ComponentAjaxEvents
	{
		#region Constant: PropertyNames

		// Metadata keys of the events that persist. Each constant names one event's nested object
		// in WriteMetaData and selects that event's case in ApplyMetaDataValue, so changing a
		// value means metadata written under the old key is no longer matched. The design-mode
		// attributes on the class refer to BeforeCancel, the four structure events and the two
		// quick-view events by literal strings (DR12 to DR16, DR21, DR22) rather than by these
		// constants, so those literals have to keep equal to the values here.
		private const string LoadedPropertyName = "DR1";
		private const string ActiveRowChangedPropertyName = "DR2";
		private const string DataChangedPropertyName = "DR3";
		private const string BeforeLoadPropertyName = "DR4";

		// The save pair comes next in numbering, not the insert pair; the numbers only have to be
		// distinct, because the reader compares each key as a whole string.
		private const string BeforeSavePropertyName = "DR5";
		private const string SavedPropertyName = "DR6";

		private const string BeforeInsertPropertyName = "DR7";
		private const string InsertedPropertyName = "DR8";

		private const string BeforeRemovePropertyName = "DR9";
		private const string RemovedPropertyName = "DR10";

		// Numbering does not follow the before/after order of a pair: Canceled is DR11 and
		// BeforeCancel DR12. Nothing depends on that order, since both ApplyMetaDataValue and
		// WriteMetaData go through the named constants.
		private const string CanceledPropertyName = "DR11";
		private const string BeforeCancelPropertyName = "DR12";

		private const string BeforeLoadStructurePropertyName = "DR13";
		private const string StructureLoadedPropertyName = "DR14";

		private const string BeforeUpdateStructurePropertyName = "DR15";
		private const string StructureUpdatedPropertyName = "DR16";

		private const string BeforeLoadRowPropertyName = "DR17";
		private const string RowLoadedPropertyName = "DR18";

		private const string BeforeLoadSummaryPropertyName = "DR19";
		private const string SummaryLoadedPropertyName = "DR20";

		// As with the cancel pair, the event named after loading (QuickViewLoaded, DR21) has the
		// lower number here.
		private const string QuickViewLoadedPropertyName = "DR21";
		private const string BeforeLoadQuickViewPropertyName = "DR22";

		#endregion

		#region Fields: Private : Internal Events

		// Internal events have no metadata key. WriteMetaData never writes them,
		// ApplyMetaDataValue never reads them, and the copy constructor never duplicates them.
		// Each one reaches the client only through WriteInitialConfig, and only once it is no
		// longer IsDefault.
		private ComponentAjaxEvent _internalLoadStructure;
		private ComponentAjaxEvent _internalUpdateStructure;
		private ComponentAjaxEvent _internalMoveStructureColumn;
		private ComponentAjaxEvent _internalRemoveStructureColumns;

		// Row, summary and quick-view loading each have an internal event plus an external
		// before/after pair further down. Only the external pair is kept in metadata.
		private ComponentAjaxEvent _internalLoadRow;
		private ComponentAjaxEvent _internalLoadSummary;
		private ComponentAjaxEvent _internalLoadQuickView;

		// The record operations save, remove and insert pass dataSource and request to their
		// listeners, as WriteInitialConfig registers them.
		private ComponentAjaxEvent _internalSave;
		private ComponentAjaxEvent _internalRemove;
		private ComponentAjaxEvent _internalInsert;

		// Filter-editing internal events. Apart from InternalInsertFilterItem, which uses
		// dataSource and request, their listeners receive filter identifiers, filter objects and a
		// refreshData flag. The last three of these set AbortPrevious when their getters create
		// them.
		private ComponentAjaxEvent _internalInsertFilterItem;
		private ComponentAjaxEvent _internalAddFilterItem;
		private ComponentAjaxEvent _internalUpdateFilter;
		private ComponentAjaxEvent _internalUpdateFiltersGroup;
		private ComponentAjaxEvent _internalGroupFilterItems;
		private ComponentAjaxEvent _internalUngroup;

		#endregion

		#region Fields: Private : External Events

		// External events start null and are filled by their getters, by the copy constructor or
		// by metadata reading. A null field means the event was never touched, and each null check
		// in the copy constructor, CompleteApplyingMetaDataValues and WriteMetaData then skips it.
		private ComponentAjaxEvent _activerowchanged;

		private ComponentAjaxEvent _dataChanged;

		private ComponentAjaxEvent _beforeLoadStructure;
		private ComponentAjaxEvent _structureLoaded;

		private ComponentAjaxEvent _beforeUpdateStructure;
		private ComponentAjaxEvent _structureUpdated;

		// BeforeLoad and Loaded use keys DR4 and DR1. Loaded is also the default event named in
		// the class's design-mode attribute.
		private ComponentAjaxEvent _beforeLoad;
		private ComponentAjaxEvent _loaded;

		private ComponentAjaxEvent _beforeLoadRow;
		private ComponentAjaxEvent _rowLoaded;

		// Unlike the fields around it, the row-move pair has no metadata key, so within this class
		// only WriteInitialConfig handles it.
		private ComponentAjaxEvent _beforeRowMove;
		private ComponentAjaxEvent _rowMoved;

		private ComponentAjaxEvent _beforeLoadSummary;
		private ComponentAjaxEvent _summaryLoaded;

		// The quick-view pair persists under DR22 for BeforeLoadQuickView and DR21 for
		// QuickViewLoaded.
		private ComponentAjaxEvent _beforeLoadQuickView;
		private ComponentAjaxEvent _quickViewLoaded;

		private ComponentAjaxEvent _beforeSave;
		private ComponentAjaxEvent _saved;

		private ComponentAjaxEvent _beforeInsert;
		private ComponentAjaxEvent _inserted;

		private ComponentAjaxEvent _beforeRemove;
		private ComponentAjaxEvent _removed;

		// These three filter events are declared among the external fields but behave like the
		// internal ones: they have no metadata key and appear only in the client config.
		private ComponentAjaxEvent _internalRemoveFilterItem;
		private ComponentAjaxEvent _internalClearFilterGroup;
		private ComponentAjaxEvent _internalMoveFilterItem;

		// The cancel pair is the last group of keyed events. It persists under DR12 and DR11.
		private ComponentAjaxEvent _beforeCancel;
		private ComponentAjaxEvent _canceled;

		#endregion

		#region Constructors: Public

		// Every event field starts null. Events appear as their properties are first read or as
		// metadata entries are applied.
		public DataSourceAjaxEvents(WebControl parentControl)
			: base(parentControl) {}

		// Copy constructor behind Clone. It duplicates only the twenty-two keyed events, and only
		// those the source has already created. An event the source never touched stays null in
		// the copy and is built fresh by its getter on first read there.
		public DataSourceAjaxEvents(DataSourceAjaxEvents source)
			: base(source) {
			if (source._loaded != null) {
				// Each copy is built from the source's event through its property. Because the
				// field was just checked for non-null, the getter returns that field and creates
				// nothing new on the source. ParentAjaxEvents on the new event is set to this
				// copy.
				_loaded = new ComponentAjaxEvent(source.Loaded) {	
					ParentAjaxEvents = this
				};
			}

			if (source._activerowchanged != null) {
				_activerowchanged = new ComponentAjaxEvent(source.ActiveRowChanged) {	
					ParentAjaxEvents = this
				};
			}

			if (source._dataChanged != null) {
				_dataChanged = new ComponentAjaxEvent(source.DataChanged) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeLoad != null) {
				_beforeLoad = new ComponentAjaxEvent(source.BeforeLoad) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeSave != null) {
				_beforeSave = new ComponentAjaxEvent(source.BeforeSave) {	
					ParentAjaxEvents = this
				};
			}

			if (source._saved != null) {
				_saved = new ComponentAjaxEvent(source.Saved) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeInsert != null) {
				_beforeInsert = new ComponentAjaxEvent(source.BeforeInsert) {	
					ParentAjaxEvents = this
				};
			}

			if (source._inserted != null) {
				_inserted = new ComponentAjaxEvent(source.Inserted) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeRemove != null) {
				_beforeRemove = new ComponentAjaxEvent(source.BeforeRemove) {	
					ParentAjaxEvents = this
				};
			}

			if (source._removed != null) {
				_removed = new ComponentAjaxEvent(source.Removed) {	
					ParentAjaxEvents = this
				};
			}

			// The cancel events are copied in the same way even though their keys are numbered in
			// reverse order.
			if (source._beforeCancel != null) {
				_beforeCancel = new ComponentAjaxEvent(source.BeforeCancel) {	
					ParentAjaxEvents = this
				};
			}

			if (source._canceled != null) {
				_canceled = new ComponentAjaxEvent(source.Canceled) {	
					ParentAjaxEvents = this
				};
			}

			// Structure events follow the same rule: copied only if the source already holds them.
			if (source._beforeLoadStructure != null) {
				_beforeLoadStructure = new ComponentAjaxEvent(source.BeforeLoadStructure) {	
					ParentAjaxEvents = this
				};
			}

			if (source._structureLoaded != null) {
				_structureLoaded = new ComponentAjaxEvent(source.StructureLoaded) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeUpdateStructure != null) {
				_beforeUpdateStructure = new ComponentAjaxEvent(source.BeforeUpdateStructure) {	
					ParentAjaxEvents = this
				};
			}

			if (source._structureUpdated != null) {
				_structureUpdated = new ComponentAjaxEvent(source.StructureUpdated) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeLoadRow != null) {
				_beforeLoadRow = new ComponentAjaxEvent(source.BeforeLoadRow) {	
					ParentAjaxEvents = this
				};
			}

			if (source._rowLoaded != null) {
				_rowLoaded = new ComponentAjaxEvent(source.RowLoaded) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeLoadSummary != null) {
				_beforeLoadSummary = new ComponentAjaxEvent(source.BeforeLoadSummary) {	
					ParentAjaxEvents = this
				};
			}

			if (source._summaryLoaded != null) {
				_summaryLoaded = new ComponentAjaxEvent(source.SummaryLoaded) {	
					ParentAjaxEvents = this
				};
			}

			if (source._beforeLoadQuickView != null) {
				_beforeLoadQuickView = new ComponentAjaxEvent(source.BeforeLoadQuickView) {	
					ParentAjaxEvents = this
				};
			}

			if (source._quickViewLoaded != null) {
				// Last of the keyed events. The internal events and BeforeRowMove/RowMoved are not
				// copied here, so the copy recreates them on first read with their getters'
				// default settings.
				_quickViewLoaded = new ComponentAjaxEvent(source.QuickViewLoaded) {		
					ParentAjaxEvents = this
				};
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Internal event, that loads data source structure.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalLoadStructure {
			// Created on first read with this container passed to the constructor, then reused on
			// every later read. WriteInitialConfig sends it under key internalloadstructure with
			// the arguments dataSource and request.
			get {
				return (_internalLoadStructure ?? (_internalLoadStructure = new ComponentAjaxEvent(this)));
			}
		}

		/// <summary>
		/// Internal event, that updates data source structure.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "refreshData", typeof(bool))]
		[ListenerArgument(2, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalUpdateStructure {
			// Unlike most getters here, this one sets AbortPrevious when it creates the event. The
			// other getters leave AbortPrevious at whatever ComponentAjaxEvent gives by default.
			// Client key internalupdatestructure; arguments dataSource, refreshData, request.
			get {
				return _internalUpdateStructure ?? (_internalUpdateStructure = new ComponentAjaxEvent(this) {
					AbortPrevious = true
				});
			}
		}

		/// <summary>
		/// Internal event, that moves data source structure column.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "columnUId", typeof(string))]
		[ListenerArgument(2, "position", typeof(string))]
		[ListenerArgument(3, "refreshData", typeof(bool))]
		[ListenerArgument(4, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalMoveStructureColumn {
			// Five listener arguments, registered in WriteInitialConfig in the same order as the
			// attribute indexes 0 to 4: dataSource, columnUId, position, refreshData, request. The
			// getter sets no options.
			get {
				return _internalMoveStructureColumn ?? (_internalMoveStructureColumn = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that removes data source structure columns.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "columnUId", typeof(List<string>))]
		[ListenerArgument(2, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalRemoveStructureColumns {
			// Here the columnUId argument is declared as a List<string>, while
			// InternalMoveStructureColumn declares an argument of the same name as a single
			// string.
			get {
				return _internalRemoveStructureColumns ?? (_internalRemoveStructureColumns = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that loads data source row.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalLoadRow {
			// Created with default settings. It is sent as internalloadrow with dataSource and
			// request, and unlike BeforeLoadRow and RowLoaded it is never kept in metadata.
			get {
				return _internalLoadRow ?? (_internalLoadRow = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that loads data source summary.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalLoadSummary {
			// Sent as internalloadsummary with dataSource and request. The BeforeLoadSummary
			// event, by contrast, registers only dataSource.
			get {
				return _internalLoadSummary ?? (_internalLoadSummary = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that loads data source quickView.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalLoadQuickView {
			// Sent as internalloadquickview. It has no metadata key, unlike the two quick-view
			// events below.
			get {
				return _internalLoadQuickView ?? (_internalLoadQuickView = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that saves data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalSave {
			// Sent as internalsave with dataSource and request. The getter creates it once and the
			// field keeps it for the life of this container.
			get {
				return _internalSave ?? (_internalSave = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that removes selected row in data soruce.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalRemove {
			get {
				// Sent as internalremove. Its listener arguments match those of BeforeRemove and
				// Removed.
				return _internalRemove ?? (_internalRemove = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that inserts new row in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalInsert {
			get {
				// Sent as internalinsert with dataSource and request. Inserted, in contrast,
				// passes five arguments.
				return _internalInsert ?? (_internalInsert = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that inserts new filter in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalInsertFilterItem {
			get {
				// The only filter event whose listener gets dataSource and request instead of
				// filter identifiers.
				return _internalInsertFilterItem ?? (_internalInsertFilterItem = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that adds new filter in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "parentUId", typeof(Guid))]
		[ListenerArgument(1, "serializedItem", typeof(IDataSourceFilterItem))]
		[ListenerArgument(2, "refreshData", typeof(bool))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalAddFilterItem {
			get {
				// The listener takes a parentUId Guid, the serialized filter item and refreshData,
				// with no dataSource argument.
				return _internalAddFilterItem ?? (_internalAddFilterItem = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal event, that updates filter in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "filter", typeof(DataSourceFilter))]
		[ListenerArgument(1, "refreshData", typeof(bool))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalUpdateFilter {
			get {
				// Sets AbortPrevious at creation, like the other filter-update and grouping
				// events, InternalUpdateStructure and ActiveRowChanged.
				return _internalUpdateFilter ?? (_internalUpdateFilter = new ComponentAjaxEvent(this) {
					AbortPrevious = true
				});
			}
		}

		/// <summary>
		/// Internal event, that updates filter group in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "filtersGroup", typeof(DataSourceFilterCollection))]
		[ListenerArgument(1, "refreshData", typeof(bool))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalUpdateFiltersGroup {
			get {
				// Also created with AbortPrevious set. Its first argument is a whole
				// DataSourceFilterCollection rather than a single DataSourceFilter.
				return _internalUpdateFiltersGroup ?? (_internalUpdateFiltersGroup = new ComponentAjaxEvent(this) {
					AbortPrevious = true
				});
			}
		}

		/// <summary>
		/// Internal event, that groups filters together in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "parentUId", typeof(Guid))]
		[ListenerArgument(1, "filterUIds", typeof(List<string>))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalGroupFilterItems {
			get {
				// Created with AbortPrevious set. Its listener gets the parent group's Guid and
				// the filter identifiers as a list of strings.
				return _internalGroupFilterItems ?? (_internalGroupFilterItems = new ComponentAjaxEvent(this) {
					AbortPrevious = true
				});
			}
		}

		/// <summary>
		/// Internal event, that ungroups filters together in data source.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "uId", typeof(Guid))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalUngroup {
			get {
				// Created with AbortPrevious set. It has a single uId argument.
				return _internalUngroup ?? (_internalUngroup = new ComponentAjaxEvent(this) {
					AbortPrevious = true
				});
			}
		}

		/// <summary>
		/// Active row change event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "primaryColumnValue", typeof(string))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ActiveRowChanged {
			get {
				// The only keyed event whose getter sets AbortPrevious. Its listener gets
				// dataSource and primaryColumnValue, and it persists under DR2.
				return _activerowchanged ?? (_activerowchanged = new ComponentAjaxEvent(this) {
					AbortPrevious = true
				});
			}
		}

		/// <summary>
		/// Data changed event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "row", typeof(string))]
		[ListenerArgument(1, "columnName", typeof(string))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent DataChanged {
			get {
				// DataChanged passes row and columnName but no dataSource, unlike the other keyed
				// events. It persists under DR3.
				return _dataChanged ?? (_dataChanged = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Structure loading event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeLoadStructure {
			get {
				// Persists under DR13. In the design-mode attribute this event is listed by the
				// literal DR13, not by its constant.
				return _beforeLoadStructure ?? (_beforeLoadStructure = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Structure loaded event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent StructureLoaded {
			get {
				// Persists under DR14. The listener arguments are dataSource and request, the same
				// as its before-event.
				return _structureLoaded ?? (_structureLoaded = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Structure updating event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeUpdateStructure {
			get {
				// Persists under DR15. Unlike InternalUpdateStructure, it is created without
				// AbortPrevious.
				return _beforeUpdateStructure ?? (_beforeUpdateStructure = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Structure updated event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent StructureUpdated {
			get {
				// Persists under DR16. Sent to the client as structureupdated.
				return _structureUpdated ?? (_structureUpdated = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Data loading event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeLoad {
			get {
				// Persists under DR4. It is sent as beforeload with dataSource and request.
				return _beforeLoad ?? (_beforeLoad = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Data loaded event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "dataArray", typeof(Array))]
		[ListenerArgument(2, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Loaded {
			get {
				// Persists under DR1. Its listener also receives dataArray between dataSource and
				// request, so the argument indexes here are 0, 1 and 2.
				return _loaded ?? (_loaded = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row loading event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeLoadRow {
			get {
				// Persists under DR17. Its arguments match BeforeLoad's.
				return _beforeLoadRow ?? (_beforeLoadRow = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row loaded event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "row", typeof(Array))]
		[ListenerArgument(2, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent RowLoaded {
			get {
				// Persists under DR18. Its row argument is declared as an Array, while Saved
				// declares row as a string.
				return _rowLoaded ?? (_rowLoaded = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row moving event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "primaryColumnValue", typeof(Guid))]
		[ListenerArgument(1, "targetRowPrimaryColumnValue", typeof(Guid))]
		[ListenerArgument(2, "movePosition", typeof(ItemMovePosition))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeRowMove {
			get {
				// Created on read like the others, but with no metadata key. Only
				// WriteInitialConfig sends it, under beforerowmove, with primaryColumnValue,
				// targetRowPrimaryColumnValue and movePosition.
				return _beforeRowMove ?? (_beforeRowMove = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row moved event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "primaryColumnValue", typeof(Guid))]
		[ListenerArgument(1, "targetRowPrimaryColumnValue", typeof(Guid))]
		[ListenerArgument(2, "movePosition", typeof(ItemMovePosition))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent RowMoved {
			get {
				// Same three arguments as BeforeRowMove. It is sent as rowmoved and is never kept
				// in metadata or copied.
				return _rowMoved ?? (_rowMoved = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Summary loading event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeLoadSummary {
			get {
				// The listener takes only dataSource, and WriteInitialConfig registers just that
				// one name. Persists under DR19.
				return _beforeLoadSummary ?? (_beforeLoadSummary = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Summary loaded event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "data", typeof(Object))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent SummaryLoaded {
			get {
				// The data argument is declared as Object here, not Array as in QuickViewLoaded.
				// Persists under DR20.
				return _summaryLoaded ?? (_summaryLoaded = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// QuickView loading event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeLoadQuickView {
			get {
				// Persists under DR22. It is sent as beforeloadquickview with dataSource and
				// request.
				return _beforeLoadQuickView ?? (_beforeLoadQuickView = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// QuickView loaded event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "data", typeof(Array))]
		[ListenerArgument(2, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent QuickViewLoaded {
			get {
				// Persists under DR21. The listener gets dataSource, data as an Array, and
				// request.
				return _quickViewLoaded ?? (_quickViewLoaded = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Data saving event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeSave {
			get {
				// Persists under DR5. It is sent as beforesave.
				return _beforeSave ?? (_beforeSave = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Data saved event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "row", typeof(string))]
		[ListenerArgument(2, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Saved {
			get {
				// Persists under DR6. Its row argument is declared as a string between dataSource
				// and request.
				return _saved ?? (_saved = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row inserting event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeInsert {
			get {
				// Persists under DR7. It is sent as beforeinsert.
				return _beforeInsert ?? (_beforeInsert = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row inserted event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "row", typeof(Array))]
		[ListenerArgument(2, "targetRowPrimaryColumnValue", typeof(string))]
		[ListenerArgument(3, "position", typeof(string))]
		[ListenerArgument(4, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Inserted {
			get {
				// Persists under DR8. WriteInitialConfig writes it under key insert, not inserted,
				// with five arguments: dataSource, row, targetRowPrimaryColumnValue, position and
				// request.
				return _inserted ?? (_inserted = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row removing event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeRemove {
			get {
				// Persists under DR9. It is sent as beforeremove.
				return _beforeRemove ?? (_beforeRemove = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row removed event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Removed {
			get {
				// Persists under DR10. It is sent as removed with dataSource and request.
				return _removed ?? (_removed = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal remove filter item event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "itemUId", typeof(Guid))]
		[ListenerArgument(1, "refreshData", typeof(bool))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalRemoveFilterItem {
			get {
				// No metadata key. The listener gets the item's Guid and refreshData.
				return _internalRemoveFilterItem ?? (_internalRemoveFilterItem = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal clear filter group item event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "groupUId", typeof(Guid))]
		[ListenerArgument(1, "refreshData", typeof(bool))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalClearFilterGroup {
			get {
				// No metadata key. The listener gets the group's Guid and refreshData.
				return _internalClearFilterGroup ?? (_internalClearFilterGroup = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Internal move filter item event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "itemUId", typeof(Guid))]
		[ListenerArgument(1, "targetUId", typeof(Guid))]
		[ListenerArgument(2, "position")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent InternalMoveFilterItem {
			get {
				// The position argument is declared without a type, unlike every other
				// ListenerArgument in this class. WriteInitialConfig still registers it third.
				return _internalMoveFilterItem ?? (_internalMoveFilterItem = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row canceling event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent BeforeCancel {
			get {
				// Persists under DR12. The design-mode attribute for it uses that literal.
				return _beforeCancel ?? (_beforeCancel = new ComponentAjaxEvent(this));
			}
		}

		/// <summary>
		/// Row canceled event.
		/// </summary>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "dataSource", typeof(DataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Canceled {
			get {
				// Persists under DR11. It is sent as canceled.
				return _canceled ?? (_canceled = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Protected

		// Called for each named entry while metadata is read. The base implementation runs first
		// for every entry, then the switch handles this class's event keys. A name that matches no
		// case falls through with no action and no error, so this level ignores unknown keys.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			
			// Reading a property here creates the event if it is missing. After loading, every key
			// present in the metadata therefore has a non-null field, which
			// CompleteApplyingMetaDataValues and WriteMetaData then rely on.
			switch (reader.CurrentName) {
				case LoadedPropertyName:
					// ReadInto steps into the nested object that WriteMetaData wrote between
					// WriteStartObject and WriteFinishObject, and ReadOut steps back out. The two
					// calls have to stay paired in each case so the reader is positioned for the
					// next sibling key.
					reader.ReadInto();
					Loaded.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ActiveRowChangedPropertyName:
					reader.ReadInto();
					ActiveRowChanged.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case DataChangedPropertyName:
					reader.ReadInto();
					DataChanged.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeLoadPropertyName:
					reader.ReadInto();
					BeforeLoad.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// The save and insert cases follow the same three-step pattern. Only the constant
				// and the target property change from case to case.
				case BeforeSavePropertyName:
					reader.ReadInto();
					BeforeSave.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case SavedPropertyName:
					reader.ReadInto();
					Saved.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeInsertPropertyName:
					reader.ReadInto();
					BeforeInsert.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case InsertedPropertyName:
					reader.ReadInto();
					Inserted.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeRemovePropertyName:
					reader.ReadInto();
					BeforeRemove.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case RemovedPropertyName:
					reader.ReadInto();
					Removed.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// The cases match by key, so their order here need not follow WriteMetaData's
				// order or the key numbers; DR11 is handled just before DR12.
				case CanceledPropertyName:
					reader.ReadInto();
					Canceled.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeCancelPropertyName:
					reader.ReadInto();
					BeforeCancel.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeLoadStructurePropertyName:
					reader.ReadInto();
					BeforeLoadStructure.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case StructureLoadedPropertyName:
					reader.ReadInto();
					StructureLoaded.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeUpdateStructurePropertyName:
					reader.ReadInto();
					BeforeUpdateStructure.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case StructureUpdatedPropertyName:
					reader.ReadInto();
					StructureUpdated.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeLoadRowPropertyName:
					reader.ReadInto();
					BeforeLoadRow.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case RowLoadedPropertyName:
					reader.ReadInto();
					RowLoaded.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// For example, an entry named DR19 reaches this case, and the nested object is
				// read into BeforeLoadSummary, creating that event first if it was null.
				case BeforeLoadSummaryPropertyName:
					reader.ReadInto();
					BeforeLoadSummary.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case SummaryLoadedPropertyName:
					reader.ReadInto();
					SummaryLoaded.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case QuickViewLoadedPropertyName:
					reader.ReadInto();
					QuickViewLoaded.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeLoadQuickViewPropertyName:
					reader.ReadInto();
					BeforeLoadQuickView.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		// Runs after the metadata values have been applied. It sets ParentAjaxEvents to this on
		// each keyed event that now exists, the same step the copy constructor performs, so events
		// read from metadata point at this container. Fields that are still null are left alone.
		protected override void CompleteApplyingMetaDataValues() {
			if (_loaded != null) {
				_loaded.ParentAjaxEvents = this;
			}

			if (_activerowchanged != null) {
				_activerowchanged.ParentAjaxEvents = this;
			}

			if (_dataChanged != null) {
				_dataChanged.ParentAjaxEvents = this;
			}

			if (_beforeLoad != null) {
				_beforeLoad.ParentAjaxEvents = this;
			}

			if (_beforeSave != null) {
				_beforeSave.ParentAjaxEvents = this;
			}

			if (_saved != null) {
				_saved.ParentAjaxEvents = this;
			}

			if (_beforeInsert != null) {
				_beforeInsert.ParentAjaxEvents = this;
			}

			if (_inserted != null) {
				_inserted.ParentAjaxEvents = this;
			}

			if (_beforeRemove != null) {
				_beforeRemove.ParentAjaxEvents = this;
			}

			if (_removed != null) {
				_removed.ParentAjaxEvents = this;
			}

			if (_beforeCancel != null) {
				_beforeCancel.ParentAjaxEvents = this;
			}

			if (_canceled != null) {
				_canceled.ParentAjaxEvents = this;
			}

			if (_beforeLoadStructure != null) {
				_beforeLoadStructure.ParentAjaxEvents = this;
			}

			if (_structureLoaded != null) {
				_structureLoaded.ParentAjaxEvents = this;
			}

			if (_beforeUpdateStructure != null) {
				_beforeUpdateStructure.ParentAjaxEvents = this;
			}

			if (_structureUpdated != null) {
				_structureUpdated.ParentAjaxEvents = this;
			}

			if (_beforeLoadRow != null) {
				_beforeLoadRow.ParentAjaxEvents = this;
			}

			if (_rowLoaded != null) {
				_rowLoaded.ParentAjaxEvents = this;
			}

			if (_beforeLoadSummary != null) {
				_beforeLoadSummary.ParentAjaxEvents = this;
			}

			if (_summaryLoaded != null) {
				_summaryLoaded.ParentAjaxEvents = this;
			}

			if (_beforeLoadQuickView != null) {
				_beforeLoadQuickView.ParentAjaxEvents = this;
			}

			// Ends with the quick-view events. As in the copy constructor, the internal and
			// row-move events are not touched.
			if (_quickViewLoaded != null) {
				_quickViewLoaded.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes component configuration for initialization.
		/// </summary>
		/// <param name="writer">Writes json data to specified <see cref="ClientConfigWriter"/>.</param>
		/// <param name="owner">Component owner.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// The base class writes its own part of the config first. Each block below follows one
			// pattern: skip the event while IsDefault, append its listener argument names, and
			// write it with an AjaxEventJsonConverter whose EventName is the property name.
			base.WriteInitialConfig(writer, owner);

			// Reading IsDefault goes through the getter, so this method creates every event field
			// it checks, including ones never configured. After it runs, the null checks in
			// WriteMetaData and the copy constructor find all twenty-two keyed events present.
			if (!InternalLoadStructure.IsDefault) {
				// AddRange appends to the event's existing ArgumentList rather than replacing it,
				// so each call of this method adds the names again. The names follow the
				// ListenerArgument indexes on the property: dataSource is 0, request is 1.
				InternalLoadStructure.ArgumentList.AddRange(new [] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalLoadStructure"
				};
				// The value is written with ConfigOwner. The owner parameter reaches only the base
				// call, and the third WriteValue argument is null in every block.
				writer.WriteValue("internalloadstructure", jsonConverter, InternalLoadStructure,
					null, ConfigOwner);
			}

			if (!InternalUpdateStructure.IsDefault) {
				// refreshData sits between dataSource and request, matching argument indexes 0 to
				// 2 on InternalUpdateStructure.
				InternalUpdateStructure.ArgumentList.AddRange(new[] { "dataSource", "refreshData", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalUpdateStructure"
				};
				writer.WriteValue("internalupdatestructure", jsonConverter, InternalUpdateStructure,
					null, ConfigOwner);
			}

			if (!InternalMoveStructureColumn.IsDefault) {
				// Five names, the longest list in this method together with Inserted's.
				InternalMoveStructureColumn.ArgumentList.AddRange(new[] { "dataSource", "columnUId", "position",
					"refreshData", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalMoveStructureColumn"
				};
				writer.WriteValue("internalmovestructurecolumn", jsonConverter, InternalMoveStructureColumn,
					null, ConfigOwner);
			}

			if (!InternalRemoveStructureColumns.IsDefault) {
				// Same name columnUId as in the move event, though the property declares it as a
				// list here.
				InternalRemoveStructureColumns.ArgumentList.AddRange(new[] { "dataSource", "columnUId", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalRemoveStructureColumns"
				};
				writer.WriteValue("internalremovestructurecolumns", jsonConverter, InternalRemoveStructureColumns,
					null, ConfigOwner);
			}

			if (!InternalLoadRow.IsDefault) {
				InternalLoadRow.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalLoadRow"
				};
				writer.WriteValue("internalloadrow", jsonConverter, InternalLoadRow,
					null, ConfigOwner);
			}

			if (!InternalLoadSummary.IsDefault) {
				InternalLoadSummary.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalLoadSummary"
				};
				writer.WriteValue("internalloadsummary", jsonConverter, InternalLoadSummary,
					null, ConfigOwner);
			}

			if (!InternalLoadQuickView.IsDefault) {
				InternalLoadQuickView.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalLoadQuickView"
				};
				writer.WriteValue("internalloadquickview", jsonConverter, InternalLoadQuickView,
					null, ConfigOwner);
			}

			if (!InternalSave.IsDefault) {
				InternalSave.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalSave"
				};
				writer.WriteValue("internalsave", jsonConverter, InternalSave,
					null, ConfigOwner);
			}

			if (!InternalRemove.IsDefault) {
				InternalRemove.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalRemove"
				};
				writer.WriteValue("internalremove", jsonConverter, InternalRemove,
					null, ConfigOwner);
			}

			if (!InternalInsert.IsDefault) {
				InternalInsert.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalInsert"
				};
				writer.WriteValue("internalinsert", jsonConverter, InternalInsert,
					null, ConfigOwner);
			}

			if (!InternalInsertFilterItem.IsDefault) {
				InternalInsertFilterItem.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalInsertFilterItem"
				};
				writer.WriteValue("internalinsertfilteritem", jsonConverter, InternalInsertFilterItem,
					null, ConfigOwner);
			}

			if (!InternalAddFilterItem.IsDefault) {
				// The filter item events register identifiers and flags instead of dataSource and
				// request. For this event the list is parentUId, serializedItem, refreshData.
				InternalAddFilterItem.ArgumentList.AddRange(new[] { "parentUId", "serializedItem", "refreshData" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalAddFilterItem"
				};
				writer.WriteValue("internaladdfilteritem", jsonConverter, InternalAddFilterItem,
					null, ConfigOwner);
			}

			if (!InternalUpdateFilter.IsDefault) {
				// The filter update registers only filter and refreshData.
				InternalUpdateFilter.ArgumentList.AddRange(new[] { "filter", "refreshData" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalUpdateFilter"
				};
				writer.WriteValue("internalupdatefilter", jsonConverter, InternalUpdateFilter,
					null, ConfigOwner);
			}

			if (!InternalUpdateFiltersGroup.IsDefault) {
				InternalUpdateFiltersGroup.ArgumentList.AddRange(new[] { "filtersGroup", "refreshData" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalUpdateFiltersGroup"
				};
				writer.WriteValue("internalupdatefiltersgroup", jsonConverter, InternalUpdateFiltersGroup,
					null, ConfigOwner);
			}

			if (!InternalGroupFilterItems.IsDefault) {
				// For example, a configured InternalGroupFilterItems ends with ArgumentList
				// parentUId, filterUIds, and is written under internalgroupfilteritems.
				InternalGroupFilterItems.ArgumentList.AddRange(new[] { "parentUId", "filterUIds" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalGroupFilterItems"
				};
				writer.WriteValue("internalgroupfilteritems", jsonConverter, InternalGroupFilterItems,
					null, ConfigOwner);
			}

			if (!InternalUngroup.IsDefault) {
				// A single uId argument.
				InternalUngroup.ArgumentList.AddRange(new[] { "uId" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalUngroup"
				};
				writer.WriteValue("internalungroup", jsonConverter, InternalUngroup, null,
					ConfigOwner);
			}

			if (!ActiveRowChanged.IsDefault) {
				// ActiveRowChanged registers dataSource and primaryColumnValue, under key
				// activerowchanged.
				ActiveRowChanged.ArgumentList.AddRange(new[] { "dataSource", "primaryColumnValue" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "ActiveRowChanged"
				};
				writer.WriteValue("activerowchanged", jsonConverter, ActiveRowChanged, null,
					ConfigOwner);
			}

			if (!DataChanged.IsDefault) {
				// DataChanged registers only row and columnName, with no dataSource.
				DataChanged.ArgumentList.AddRange(new[] { "row", "columnName" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "DataChanged"
				};
				writer.WriteValue("datachanged", jsonConverter, DataChanged, null, ConfigOwner);
			}

			if (!BeforeLoadStructure.IsDefault) {
				BeforeLoadStructure.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeLoadStructure"
				};
				writer.WriteValue("beforeloadstructure", jsonConverter, BeforeLoadStructure, null,
					ConfigOwner);
			}

			if (!StructureLoaded.IsDefault) {
				StructureLoaded.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "StructureLoaded"
				};
				writer.WriteValue("structureloaded", jsonConverter, StructureLoaded, null,
					ConfigOwner);
			}

			if (!BeforeUpdateStructure.IsDefault) {
				BeforeUpdateStructure.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeUpdateStructure"
				};
				writer.WriteValue("beforeupdatestructure", jsonConverter, BeforeUpdateStructure,
					null, ConfigOwner);
			}

			if (!StructureUpdated.IsDefault) {
				StructureUpdated.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "StructureUpdated"
				};
				writer.WriteValue("structureupdated", jsonConverter, StructureUpdated,
					null, ConfigOwner);
			}

			if (!BeforeLoad.IsDefault) {
				BeforeLoad.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeLoad"
				};
				writer.WriteValue("beforeload", jsonConverter, BeforeLoad, null, ConfigOwner);
			}

			if (!Loaded.IsDefault) {
				// For example, a non-default Loaded gets the ArgumentList dataSource, dataArray,
				// request, appended to whatever it already held, and is written under key loaded.
				Loaded.ArgumentList.AddRange(new[] { "dataSource", "dataArray", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "Loaded"
				};
				writer.WriteValue("loaded", jsonConverter, Loaded, null, ConfigOwner);
			}

			if (!BeforeLoadRow.IsDefault) {
				BeforeLoadRow.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeLoadRow"
				};
				writer.WriteValue("beforeloadrow", jsonConverter, BeforeLoadRow, null,
					ConfigOwner);
			}

			if (!RowLoaded.IsDefault) {
				RowLoaded.ArgumentList.AddRange(new[] { "dataSource", "row", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "RowLoaded"
				};
				writer.WriteValue("rowloaded", jsonConverter, RowLoaded, null, ConfigOwner);
			}

			if (!BeforeRowMove.IsDefault) {
				// The move events register Guid row identifiers and an ItemMovePosition, matching
				// their ListenerArgument attributes, rather than the data source.
				BeforeRowMove.ArgumentList.AddRange(new[] { "primaryColumnValue", "targetRowPrimaryColumnValue",
					"movePosition" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeRowMove"
				};
				writer.WriteValue("beforerowmove", jsonConverter, BeforeRowMove, null,
					ConfigOwner);
			}

			if (!RowMoved.IsDefault) {
				RowMoved.ArgumentList.AddRange(new[] { "primaryColumnValue", "targetRowPrimaryColumnValue",
					"movePosition" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "RowMoved"
				};
				writer.WriteValue("rowmoved", jsonConverter, RowMoved, null,
					ConfigOwner);
			}

			if (!BeforeLoadSummary.IsDefault) {
				// BeforeLoadSummary registers only dataSource, although the internal summary event
				// also passes request.
				BeforeLoadSummary.ArgumentList.AddRange(new[] { "dataSource" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeLoadSummary"
				};
				writer.WriteValue("beforeloadsummary", jsonConverter, BeforeLoadSummary, null,
					ConfigOwner);
			}

			if (!SummaryLoaded.IsDefault) {
				// SummaryLoaded registers dataSource and data, and no request.
				SummaryLoaded.ArgumentList.AddRange(new[] { "dataSource", "data" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "SummaryLoaded"
				};
				writer.WriteValue("summaryloaded", jsonConverter, SummaryLoaded, null,
					ConfigOwner);
			}

			if (!BeforeLoadQuickView.IsDefault) {
				BeforeLoadQuickView.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeLoadQuickView"
				};
				writer.WriteValue("beforeloadquickview", jsonConverter, BeforeLoadQuickView,
					null, ConfigOwner);
			}

			if (!QuickViewLoaded.IsDefault) {
				// QuickViewLoaded registers three names, the same as Loaded and RowLoaded except
				// for the middle one.
				QuickViewLoaded.ArgumentList.AddRange(new[] { "dataSource", "data", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "QuickViewLoaded"
				};
				writer.WriteValue("quickviewloaded", jsonConverter, QuickViewLoaded, null,
					ConfigOwner);
			}

			if (!BeforeSave.IsDefault) {
				BeforeSave.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeSave"
				};
				writer.WriteValue("beforesave", jsonConverter, BeforeSave, null, ConfigOwner);
			}

			if (!Saved.IsDefault) {
				Saved.ArgumentList.AddRange(new[] { "dataSource", "row", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "Saved"
				};
				writer.WriteValue("saved", jsonConverter, Saved, null, ConfigOwner);
			}

			if (!BeforeInsert.IsDefault) {
				BeforeInsert.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeInsert"
				};
				writer.WriteValue("beforeinsert", jsonConverter, BeforeInsert, null, ConfigOwner);
			}

			if (!Inserted.IsDefault) {
				// Five names, in the order of the attribute indexes on Inserted.
				Inserted.ArgumentList.AddRange(new[] { "dataSource", "row", "targetRowPrimaryColumnValue", "position",
					"request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "Inserted"
				};
				// The key is insert, not inserted, while the converter's EventName stays Inserted.
				writer.WriteValue("insert", jsonConverter, Inserted, null, ConfigOwner);
			}

			if (!BeforeRemove.IsDefault) {
				BeforeRemove.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeRemove"
				};
				writer.WriteValue("beforeremove", jsonConverter, BeforeRemove, null, ConfigOwner);
			}

			if (!Removed.IsDefault) {
				Removed.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "Removed"
				};
				writer.WriteValue("removed", jsonConverter, Removed, null, ConfigOwner);
			}

			if (!InternalRemoveFilterItem.IsDefault) {
				// The filter removal registers itemUId and refreshData. Like the other filter
				// events, it has no metadata key.
				InternalRemoveFilterItem.ArgumentList.AddRange(new[] { "itemUId", "refreshData" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalRemoveFilterItem"
				};
				writer.WriteValue("internalremovefilteritem", jsonConverter, InternalRemoveFilterItem,
					null, ConfigOwner);
			}

			if (!InternalClearFilterGroup.IsDefault) {
				InternalClearFilterGroup.ArgumentList.AddRange(new[] { "groupUId", "refreshData" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalClearFilterGroup"
				};
				writer.WriteValue("internalclearfiltergroup", jsonConverter, InternalClearFilterGroup,
					null, ConfigOwner);
			}

			if (!InternalMoveFilterItem.IsDefault) {
				// position is registered like the other names, although its ListenerArgument has
				// no type.
				InternalMoveFilterItem.ArgumentList.AddRange(new[] { "itemUId", "targetUId", "position" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "InternalMoveFilterItem"
				};
				writer.WriteValue("internalmovefilteritem", jsonConverter, InternalMoveFilterItem,
					null, ConfigOwner);
			}

			if (!BeforeCancel.IsDefault) {
				BeforeCancel.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "BeforeCancel"
				};
				writer.WriteValue("beforecancel", jsonConverter, BeforeCancel, null, ConfigOwner);
			}

			if (!Canceled.IsDefault) {
				Canceled.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var jsonConverter = new AjaxEventJsonConverter {
					EventName = "Canceled"
				};
				writer.WriteValue("canceled", jsonConverter, Canceled, null, ConfigOwner);
			}
		}

		// Relies on the copy constructor, so for this class's fields it carries over only the
		// keyed events the original has already created.
		public override object Clone() {
			return new DataSourceAjaxEvents(this);
		}

		// Writes each created keyed event as a named nested object after the base metadata. Events
		// that are still null are left out entirely rather than written empty, and
		// ApplyMetaDataValue reads the written objects back by key.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);

			// Each block writes the start of an object named by the event's key, lets the event
			// write its own content, and closes the object. ApplyMetaDataValue's ReadInto and
			// ReadOut expect exactly this nesting.
			if (_loaded != null) {
				writer.WriteStartObject(LoadedPropertyName);
				_loaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_activerowchanged != null) {
				writer.WriteStartObject(ActiveRowChangedPropertyName);
				_activerowchanged.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_dataChanged != null) {
				writer.WriteStartObject(DataChangedPropertyName);
				_dataChanged.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeLoad != null) {
				writer.WriteStartObject(BeforeLoadPropertyName);
				_beforeLoad.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeSave != null) {
				writer.WriteStartObject(BeforeSavePropertyName);
				_beforeSave.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_saved != null) {
				writer.WriteStartObject(SavedPropertyName);
				_saved.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeInsert != null) {
				writer.WriteStartObject(BeforeInsertPropertyName);
				_beforeInsert.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_inserted != null) {
				writer.WriteStartObject(InsertedPropertyName);
				_inserted.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeRemove != null) {
				writer.WriteStartObject(BeforeRemovePropertyName);
				_beforeRemove.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_removed != null) {
				writer.WriteStartObject(RemovedPropertyName);
				_removed.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			// The cancel events are written in the order BeforeCancel, then Canceled, regardless
			// of their key numbers.
			if (_beforeCancel != null) {
				writer.WriteStartObject(BeforeCancelPropertyName);
				_beforeCancel.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_canceled != null) {
				writer.WriteStartObject(CanceledPropertyName);
				_canceled.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeLoadStructure != null) {
				writer.WriteStartObject(BeforeLoadStructurePropertyName);
				_beforeLoadStructure.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_structureLoaded != null) {
				writer.WriteStartObject(StructureLoadedPropertyName);
				_structureLoaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeUpdateStructure != null) {
				writer.WriteStartObject(BeforeUpdateStructurePropertyName);
				_beforeUpdateStructure.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_structureUpdated != null) {
				writer.WriteStartObject(StructureUpdatedPropertyName);
				_structureUpdated.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeLoadRow != null) {
				writer.WriteStartObject(BeforeLoadRowPropertyName);
				_beforeLoadRow.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_rowLoaded != null) {
				writer.WriteStartObject(RowLoadedPropertyName);
				_rowLoaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			// SummaryLoaded is written before BeforeLoadSummary, the reverse of their key numbers.
			// The order does not matter to the reader, which dispatches on the key.
			if (_summaryLoaded != null) {
				writer.WriteStartObject(SummaryLoadedPropertyName);
				_summaryLoaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeLoadSummary != null) {
				writer.WriteStartObject(BeforeLoadSummaryPropertyName);
				_beforeLoadSummary.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_beforeLoadQuickView != null) {
				writer.WriteStartObject(BeforeLoadQuickViewPropertyName);
				_beforeLoadQuickView.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			// Last keyed event written. The internal events and BeforeRowMove/RowMoved never
			// appear in metadata, so after a read they come back through their getters with
			// default settings.
			if (_quickViewLoaded != null) {
				writer.WriteStartObject(QuickViewLoadedPropertyName);
				_quickViewLoaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion
}

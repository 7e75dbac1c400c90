/*
 * Holds the columns of a data source structure and keeps each column's owner, design mode and
 * parent schema in step as columns are inserted or removed. Columns can be looked up by name, UId,
 * meta path, value column name or display column name: Find methods return null on a miss, and Get
 * methods throw ItemNotFoundException. Metadata is read and written through DataReader and
 * DataWriter. View state is saved as a Pair of the column count and an array with one entry per
 * column. Inherited and override flags come from comparing CreatedInSchemaUId and
 * ModifiedInSchemaUId with the parent schema's UId.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespace: Global

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Web;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;

	#endregion

	#region Class: DataSourceStructureColumnCollection

	/// <exclude/>
	[DesignModeClass(UsageType = DesignModeUsageType.ItemInnerObject)]
	[PageDesigner(typeof(DataSourceStructureColumnCollectionPageDesigner))]
	public class DataSourceStructureColumnCollection: ObservableCollection<DataSourceStructureColumn>,
		IDesignItem, IStateManager, IPageSchemaControlInstance, IContainerControl {
		#region Constructors: Public

		public DataSourceStructureColumnCollection() {
		}

		/// <summary>
		/// InsertItem uses the owner to attach each new column to the structure's data source; with
		/// the parameterless constructor it stays null, and columns only receive ParentSchema.
		/// </summary>
		public DataSourceStructureColumnCollection(DataSourceStructure owner) {
			_owner = owner;
		}

		#endregion

		#region Fields: private

		/// <summary>
		/// Set only through the constructor.
		/// </summary>
		private readonly DataSourceStructure _owner;

		#endregion

		#region Fields: Private

		/// <summary>
		/// Default collection of column names, on which the title depends.
		/// </summary>
		private static readonly Collection<string> _captionDependences = new Collection<string>() {
			"Name",
		};

		private IMetaSchema _parentSchema;
		private bool _isDesignMode;
		private StateBag _viewstate;
		private bool _isTrackingViewState;

		#endregion

		#region Properties: Protected

		/// <exclude/>
		protected StateBag ViewState {
			get {
				// Creating the bag on first access also starts tracking for the collection and all
				// its current columns.
				if (_viewstate == null) {
					_viewstate = new StateBag();
					TrackViewState();
				}
				return _viewstate;
			}
			set {
				_viewstate = value;
			}
		}

		/// <exclude/>
		protected virtual bool CreateOnLoading {
			get {
				// True makes LoadViewState rebuild the collection from the saved state; a derived
				// class returning false makes it load state into the existing columns by position.
				return true;
			}
		}

		#endregion

		#region Properties: Public

		public virtual bool IsVisibleControl {
			get {
				return false;
			}
		}

		/// <summary>
		/// Returns one static instance shared by every collection, so any change to it affects all
		/// of them.
		/// </summary>
		public virtual Collection<string> CaptionDependences {
			get {
				return _captionDependences;
			}
		}

		private AppConnection _appConnection;

		/// <exclude/>
		public AppConnection AppConnection {
			get {
				// Resolved once and cached. Without a parent schema it comes from application
				// state under "AppConnection"; otherwise ParentSchema is cast to PageSchema, which
				// throws if the schema is of another type.
				if (_appConnection == null) {
					_appConnection = ParentSchema == null
						? HttpContext.Current.Application["AppConnection"] as AppConnection
						: ((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		/// <exclude/>
		public string ID {
			get;
			set;
		}

		/// <exclude/>
		public Guid UId {
			get;
			set;
		}

		/// <exclude/>
		public string Name {
			get;
			set;
		}

		private LocalizableString _caption;

		/// <exclude/>
		public LocalizableString Caption {
			get {
				// Created on first read, so the getter never returns null.
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		private bool _isIsInheritedInitialized;
		private bool _isInherited;

		/// <exclude/>
		public bool IsInherited {
			get {
				// A missing parent schema gives false without caching, so a schema assigned later
				// is still taken into account. Example: created in schema A with parent B gives
				// true.
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}
		
		private bool _isIsOverrideInitialized;
		private bool _isOverride;

		/// <exclude/>
		public bool IsOverride {
			get {
				// True only when the column collection was modified in the parent schema but
				// created in another. Example: created A, modified B, parent B gives true;
				// created, modified and parent all A gives false.
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		/// <exclude/>
		public Guid CreatedInSchemaUId {
			get;
			set;
		}

		/// <exclude/>
		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			set {
				_parentSchema = value;
				if (_parentSchema != null) {
					// The first assignment to a collection with an empty CreatedInSchemaUId stamps
					// both UIds with the schema's UId, so a new collection is neither inherited
					// nor overriding.
					if (GuidUtilities.IsEmpty(CreatedInSchemaUId)) {
						CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
					}
					if (IsDesignMode) {
						InitializeInnerPropertiesParentSchema ();
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether state tracking is enabled. This property is read-only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsTrackingViewState {
			get {
				return _isTrackingViewState;
			}
		}

		public DataSourceStructure Owner {
			get {
				return _owner;
			}
		}

		public bool IsDesignMode
		{
			get
			{
				DataSource dataSource;
				// The owner data source's design mode wins only when it is true; otherwise the
				// collection's own flag is used, so setting false has no effect while the data
				// source is in design mode.
				if (Owner != null && Owner.OwnerDataSource != null && ((dataSource = Owner.OwnerDataSource) != null) && dataSource.IsDesignMode) {
					return dataSource.IsDesignMode;
				}
				return _isDesignMode;
			}
			set
			{
				_isDesignMode = value;
			}
		}

		#endregion

		#region Methods: Private

		private void InitializeInnerPropertiesParentSchema()
		{
			// Clears the cached flags so that IsInherited and IsOverride are recomputed against
			// the new schema. It then pushes design mode and schema to every inner design-item
			// property found by the class resolver, and then to every column. It needs
			// AppConnection to resolve.
			_isIsInheritedInitialized = false;
			_isIsOverrideInitialized = false;
			DesignModeClassResolver classDescriptorResolver = AppConnection.DesignModeClassResolver;
			DesignModeClassDescriptor classDescriptor = classDescriptorResolver.ResolveClass(this.GetType(),
				DesignModeItemKind.Property, DesignModeUsageType.Normal | DesignModeUsageType.Advanced, null, null);
			foreach (DesignModePropertyDescriptor innerPropity in classDescriptor.InnerProperties) {
				var innerItem = innerPropity.PropertyInfo.GetValue(this, null) as IDesignItem;
				innerItem.IsDesignMode = IsDesignMode;
				innerItem.ParentSchema = _parentSchema;
			}
			foreach (IDesignItem designItem in this) {
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
		}

		#endregion

		#region Methods: Internal

		internal void InitializeLocalizableValues(Common.IResourceStorage storage, string resourceManagerName, string columnsGroupName, bool resetCachedValues) {
			foreach (DataSourceStructureColumn column in this) {
				// Each column's resource group is the group name plus the column name, e.g.
				// "Columns" and "Amount" give "Columns.Amount".
				column.InitializeLocalizableValues(storage, resourceManagerName, columnsGroupName + "." + column.Name, resetCachedValues);
			}
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			// Each column appends to the caller's collection; nothing is cleared first.
			foreach (DataSourceStructureColumn column in this) {
				column.GetLocalizableValues(values);
			}
		}

		/// <exclude/>
		internal void LoadLocalizableValues() {
			foreach (DataSourceStructureColumn column in this) {
				column.Caption.LoadCultureValues();
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, DataSourceStructureColumn item) {
			// Ties the column to the data source that owns the structure and copies its design
			// mode. Every insert, including Add, also hands over the collection's current
			// ParentSchema.
			if (_owner != null) {
				DataSource ownerDataSource = (DataSource) _owner.Owner;
				item.Owner = ownerDataSource;
				item.IsDesignMode = ownerDataSource.IsDesignMode;
			}
			item.ParentSchema = ParentSchema;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index) {
			DataSourceStructureColumn item = this[index];
			if (item != null) {
				// Clear goes through ClearItems rather than this method, so columns dropped by
				// Clear keep their ParentSchema.
				item.ParentSchema = null;
			}
			base.RemoveItem(index);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Factory used by ReadMetaData; a derived collection can override it to produce its own
		/// column type.
		/// </summary>
		public virtual DataSourceStructureColumn CreateColumn() {
			return new DataSourceStructureColumn();
		}

		/// <exclude/>
		public DataSourceStructureColumn FindByName(string name) {
			// Returns null for an empty name or no match; with duplicate names the first match
			// wins. The comparison is case-sensitive under the current culture.
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			foreach (DataSourceStructureColumn item in this) {
				if (string.Equals(item.Name, name, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			return null;
		}

		/// <exclude/>
		public DataSourceStructureColumn GetByName(string name) {
			// Throws the same exception for an empty name as for a miss, with the name as its
			// argument.
			if (string.IsNullOrEmpty(name)) {
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnNotFound"),
					new[] { name });
			}
			foreach (DataSourceStructureColumn item in this) {
				if (item.Name.Equals(name, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnNotFound"),
				new[] { name });
		}

		/// <exclude/>
		public DataSourceStructureColumn FindByUId(Guid uId) {
			// An empty Guid returns null at once, even if some column has an empty UId.
			if (GuidUtilities.IsEmpty(uId)) {
				return null;
			}
			foreach (DataSourceStructureColumn item in this) {
				if (uId.Equals(item.UId)) {
					return item;
				}
			}
			return null;
		}

		/// <exclude/>
		public DataSourceStructureColumn GetByUId(Guid uId) {
			if (GuidUtilities.IsEmpty(uId)) {
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnNotFound"),
					new[] { uId.ToString() });
			}
			foreach (DataSourceStructureColumn item in this) {
				if (uId.Equals(item.UId)) {
					return item;
				}
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnNotFound"),
				new[] { uId.ToString() });
		}

		/// <exclude/>
		public DataSourceStructureColumn FindByMetaPath(string metaPath) {
			if (string.IsNullOrEmpty(metaPath)) {
				return null;
			}
			foreach (DataSourceStructureColumn item in this) {
				// Unlike the other lookups, meta paths are compared ordinally and ignoring case.
				if (string.Equals(item.MetaPath, metaPath, StringComparison.OrdinalIgnoreCase)) {
					return item;
				}
			}
			return null;
		}

		/// <exclude/>
		public DataSourceStructureColumn FindByValueColumnName(string valueColumnName) {
			if (string.IsNullOrEmpty(valueColumnName)) {
				return null;
			}
			foreach (DataSourceStructureColumn item in this) {
				if (string.Equals(item.ValueColumnName, valueColumnName, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			return null;
		}

		/// <exclude/>
		public DataSourceStructureColumn GetByValueColumnName(string valueColumnName) {
			if (string.IsNullOrEmpty(valueColumnName)) {
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnByValueColumnNameNotFound"),
					new[] { valueColumnName });
			}
			foreach (DataSourceStructureColumn item in this) {
				if (string.Equals(item.ValueColumnName, valueColumnName, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnByValueColumnNameNotFound"),
				new[] { valueColumnName });
		}

		/// <exclude/>
		public DataSourceStructureColumn FindByDisplayColumnName(string displayColumnName) {
			if (string.IsNullOrEmpty(displayColumnName)) {
				return null;
			}
			foreach (DataSourceStructureColumn item in this) {
				if (string.Equals(item.DisplayColumnName, displayColumnName, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			return null;
		}

		/// <exclude/>
		public DataSourceStructureColumn GetByDisplayColumnName(string displayColumnName) {
			if (string.IsNullOrEmpty(displayColumnName)) {
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnByDisplayColumnNameNotFound"),
					new[] { displayColumnName });
			}
			foreach (DataSourceStructureColumn item in this) {
				if (string.Equals(item.DisplayColumnName, displayColumnName, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructureColumnCollection.Exception.ColumnByDisplayColumnNameNotFound"),
				new[] { displayColumnName });
		}

		/// <exclude/>
		public string GetUniqueName(string name) {
			string columnName = name;
			int counter = 0;
			// Appends a growing counter until no column has the name. Example: with "Name" and
			// "Name1" taken, "Name" gives "Name2". A free or empty name comes back unchanged.
			while (FindByName(columnName) != null) {
				counter++;
				columnName = name + counter;
			}
			return columnName;
		}

		/// <exclude/>
		public virtual void ReadMetaData(DataReader reader) {
			// Replaces the whole contents. Each item is read between ReadInto and ReadOut, and the
			// column is added only after it has read its data, so the owner and schema are
			// assigned afterwards.
			Clear();
			while (reader.ReadNextCollectionItem()) {
				DataSourceStructureColumn column = CreateColumn();
				reader.ReadInto();
				column.ReadMetaData(reader);
				Add(column);
				reader.ReadOut();
			}
		}

		/// <exclude/>
		public virtual void WriteMetaData(DataWriter writer) {
			// Each column is wrapped in its own object; no outer collection markers are written
			// here.
			foreach (DataSourceStructureColumn column in this) {
				writer.WriteStartObject();
				column.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <exclude/>
		public virtual void TrackViewState() {
			// Forwards to the columns present now; columns added later are not tracked by this
			// call.
			_isTrackingViewState = true;
			foreach (IStateManager item in this) {
				item.TrackViewState();
			}
		}

		/// <exclude/>
		public virtual void LoadViewState(object state) {
			// State that is not a Pair is ignored. Only Second, the per-column array, is read; the
			// count in First is not used.
			if (state != null) {
				var pair = state as Pair;
				if (pair != null) {
					var array = (object[]) pair.Second;
					if (!CreateOnLoading) {
						// Maps array entry i to column i, so the array must hold at least Count
						// entries.
						for(var i = 0; i < Count; i++) {
							this[i].LoadViewState(array[i]);
						}
						return;
					}
					Clear();
					foreach(object item in array) {
						// Each saved entry becomes a new column that starts tracking before it
						// loads its state. It is added through Add, so it gets the owner and
						// schema.
						var dataSourceColumn = new DataSourceStructureColumn();
						dataSourceColumn.TrackViewState();
						dataSourceColumn.LoadViewState(item);
						Add(dataSourceColumn);
					}
				}
			}
		}

		/// <exclude/>
		public virtual object SaveViewState() {
			// An empty collection saves null, which LoadViewState treats as nothing to load, so
			// existing columns are then kept.
			if (Count == 0) {
				return null;
			}
			var array = new object[Count];
			for(var i = 0; i < Count; i++) {
				DataSourceStructureColumn column = this[i];
				// Each column is marked dirty before it saves. Its state is stored at its own
				// index, which the positional load relies on.
				column.SetDirty();
				array[i] = column.SaveViewState();
			}
			return new Pair(Count, array);
		}

		#endregion

	}

	#endregion
}

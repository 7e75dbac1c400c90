namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: DataSourceFilterCollection

	/// <summary>
	/// A group of filters of a data source: filters and groups joined by one logical operation.
	/// The root group of a structure is its <see cref="DataSourceStructure.Filters"/>.
	/// </summary>
	public class DataSourceFilterCollection : StateManagedItem, IDataSourceFilterItem, IDesignItem,
		IEnumerable<IDataSourceFilterItem>
	{
		#region Fields: Private

		private readonly List<IDataSourceFilterItem> _items = new List<IDataSourceFilterItem>();
		private readonly List<IDataSourceFilterItem> _updatedItems = new List<IDataSourceFilterItem>();
		private LocalizableString _caption;
		private bool _isDesignMode;

		#endregion

		#region Constructors: Public

		public DataSourceFilterCollection() {
			UId = Guid.NewGuid();
			IsEnabled = true;
			LogicalOperation = LogicalOperationStrict.And;
		}

		/// <summary>
		/// Creates a group that holds the filters of the query.
		/// </summary>
		public DataSourceFilterCollection(IEnumerable<IDataSourceFilterItem> items) : this() {
			if (items != null) {
				foreach (IDataSourceFilterItem item in items) {
					Add(item);
				}
			}
		}

		/// <summary>
		/// Creates a deep copy of the group for the given owner.
		/// </summary>
		public DataSourceFilterCollection(DataSourceFilterCollection source, Control owner) {
			UId = source.UId;
			ID = source.ID;
			Name = source.Name;
			IsEnabled = source.IsEnabled;
			IsNot = source.IsNot;
			LogicalOperation = source.LogicalOperation;
			Owner = owner;
			foreach (IDataSourceFilterItem item in source._items) {
				var filter = item as DataSourceFilter;
				if (filter != null) {
					Add(new DataSourceFilter(filter));
				} else {
					Add(new DataSourceFilterCollection((DataSourceFilterCollection)item, owner));
				}
			}
		}

		#endregion

		#region Properties: Public

		public string ID { get; set; }

		public Guid UId { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Sets the name when the group is created by code.
		/// </summary>
		public string InternalName {
			get {
				return Name;
			}
			set {
				Name = value;
			}
		}

		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}

		public bool IsEnabled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the result of the group is negated.
		/// </summary>
		public bool IsNot { get; set; }

		public LogicalOperationStrict LogicalOperation { get; set; }

		/// <summary>
		/// Sets the logical operation when the group is created by code.
		/// </summary>
		public LogicalOperationStrict InternalLogicalOperation {
			get {
				return LogicalOperation;
			}
			set {
				LogicalOperation = value;
			}
		}

		public DataSourceFilterCollection ParentGroup { get; set; }

		/// <summary>
		/// Gets or sets the filter whose sub filters the group is; null for other groups.
		/// </summary>
		public DataSourceFilter ParentItem { get; set; }

		public int Count {
			get {
				return _items.Count;
			}
		}

		public IDataSourceFilterItem this[int index] {
			get {
				return _items[index];
			}
		}

		/// <summary>
		/// Gets the items changed since the client last received the filters.
		/// </summary>
		public IList<IDataSourceFilterItem> UpdatedFilterItems {
			get {
				return _updatedItems.AsReadOnly();
			}
		}

		public bool IsInherited {
			get {
				return false;
			}
		}

		public bool IsOverride {
			get {
				return false;
			}
		}

		public Guid CreatedInSchemaUId { get; set; }

		public Guid ModifiedInSchemaUId { get; set; }

		public IMetaSchema ParentSchema { get; set; }

		public bool IsDesignMode {
			get {
				var pageControl = Owner as PageControl;
				return pageControl == null ? _isDesignMode : pageControl.IsDesignMode;
			}
			set {
				_isDesignMode = value;
			}
		}

		#endregion

		#region Methods: Private

		private DataSourceFilterCollection GetRoot() {
			DataSourceFilterCollection root = this;
			while (root.ParentGroup != null) {
				root = root.ParentGroup;
			}
			return root;
		}

		private void Attach(IDataSourceFilterItem item) {
			item.ParentGroup = this;
			var stateManagedItem = item as StateManagedItem;
			if (stateManagedItem != null && Owner != null) {
				((IStateManagedItem)stateManagedItem).Owner = Owner;
			}
		}

		#endregion

		#region Methods: Public

		public void Add(IDataSourceFilterItem item) {
			Attach(item);
			_items.Add(item);
		}

		public void Insert(int index, IDataSourceFilterItem item) {
			Attach(item);
			_items.Insert(index, item);
		}

		public int IndexOf(IDataSourceFilterItem item) {
			return _items.IndexOf(item);
		}

		public bool Remove(IDataSourceFilterItem item) {
			bool removed = _items.Remove(item);
			if (removed) {
				item.ParentGroup = null;
			}
			return removed;
		}

		/// <summary>
		/// Removes the item with the identifier from the group or from any group inside it.
		/// </summary>
		/// <returns>True when an item was removed.</returns>
		public bool Remove(Guid uId) {
			IDataSourceFilterItem item = FindByUId(uId);
			if (item == null || item.ParentGroup == null) {
				return false;
			}
			return item.ParentGroup.Remove(item);
		}

		public void Clear() {
			foreach (IDataSourceFilterItem item in _items) {
				item.ParentGroup = null;
			}
			_items.Clear();
		}

		/// <summary>
		/// Finds the item with the identifier in the group or in any group inside it.
		/// </summary>
		public IDataSourceFilterItem FindByUId(Guid uId) {
			if (UId == uId) {
				return this;
			}
			foreach (IDataSourceFilterItem item in _items) {
				if (item.UId == uId) {
					return item;
				}
				var group = item as DataSourceFilterCollection;
				IDataSourceFilterItem found = group?.FindByUId(uId);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the item with the name in the group or in any group inside it.
		/// </summary>
		public IDataSourceFilterItem FindByName(string name) {
			foreach (IDataSourceFilterItem item in _items) {
				if (string.Equals(item.Name, name, StringComparison.Ordinal)) {
					return item;
				}
				var group = item as DataSourceFilterCollection;
				IDataSourceFilterItem found = group?.FindByName(name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Moves an item next to the target item (above or below it) or into the target group (append).
		/// </summary>
		/// <param name="itemUId">Identifier of the item to move.</param>
		/// <param name="targetUId">Identifier of the target item.</param>
		/// <param name="position">Position relative to the target.</param>
		public void Move(Guid itemUId, Guid targetUId, ItemMovePosition position) {
			IDataSourceFilterItem item = FindByUId(itemUId);
			IDataSourceFilterItem target = FindByUId(targetUId);
			if (item == null || target == null || item == target || item.ParentGroup == null) {
				throw new ItemNotFoundException(string.Format("Filter item {0} or {1}", itemUId, targetUId));
			}
			item.ParentGroup.Remove(item);
			if (position == ItemMovePosition.Append) {
				((DataSourceFilterCollection)target).Add(item);
				return;
			}
			DataSourceFilterCollection group = target.ParentGroup ?? this;
			int index = group.IndexOf(target);
			group.Insert(position == ItemMovePosition.Below ? index + 1 : index, item);
		}

		/// <summary>
		/// Records that the item changed, so that the client receives it again.
		/// </summary>
		public void AddFilterItemToUpdatedFilterItemList(IDataSourceFilterItem item) {
			DataSourceFilterCollection root = GetRoot();
			if (!root._updatedItems.Contains(item)) {
				root._updatedItems.Add(item);
			}
		}

		/// <summary>
		/// Adds the scripts that send the changed filter items to the client object of the data
		/// source and clears the list of changed items.
		/// </summary>
		public void RegisterClientFiltersUpdateScripts() {
			DataSourceFilterCollection root = GetRoot();
			var dataSource = root.Owner as DataSource;
			if (dataSource != null && dataSource.ScriptManager != null) {
				foreach (IDataSourceFilterItem item in root._updatedItems) {
					dataSource.ScriptManager.AddScript("{0}.onFilterItemUpdated({1});", dataSource.ClientID,
						Json.Serialize(item.UId.ToString()));
				}
			}
			root._updatedItems.Clear();
		}

		/// <summary>
		/// Converts the group into a filter group of the query.
		/// </summary>
		/// <param name="query">Query the filters are built for.</param>
		public EntitySchemaQueryFilterCollection ToEntitySchemaQueryFilterCollection(EntitySchemaQuery query) {
			var result = new EntitySchemaQueryFilterCollection(query, LogicalOperation) {
				IsNot = IsNot,
				IsEnabled = IsEnabled,
				Name = Name
			};
			foreach (IDataSourceFilterItem item in _items) {
				var filter = item as DataSourceFilter;
				if (filter != null) {
					result.Add(filter.ToEntitySchemaQueryFilter(query));
				} else {
					result.Add(((DataSourceFilterCollection)item).ToEntitySchemaQueryFilterCollection(query));
				}
			}
			return result;
		}

		public IEnumerator<IDataSourceFilterItem> GetEnumerator() {
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion
	}

	#endregion
}

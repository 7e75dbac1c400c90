namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#region Class: Manager<TItem, TInstance>

	/// <summary>
	/// Base of the managers that the <see cref="ManagerProvider"/> creates: holds the items and creates the
	/// object of an item when it is first asked for.
	/// </summary>
	/// <typeparam name="TItem">Type of the manager items.</typeparam>
	/// <typeparam name="TInstance">Type of the objects of the items.</typeparam>
	public abstract class Manager<TItem, TInstance> : IManager<TItem, TInstance>
		where TItem : class, IManagerItem<TInstance>
		where TInstance : class
	{
		#region Fields: Private

		private IManagerItemCollection<IManagerItem> _items;
		private readonly object _itemsLock = new object();

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Items of the manager, created by <see cref="CreateItemCollection"/> on first use.
		/// </summary>
		protected IManagerItemCollection<IManagerItem> Items {
			get {
				if (_items == null) {
					lock (_itemsLock) {
						if (_items == null) {
							_items = CreateItemCollection();
						}
					}
				}
				return _items;
			}
		}

		#endregion

		#region Properties: Public

		public string Name { get; set; }

		public ManagerProvider Provider { get; set; }

		public virtual int ItemCount {
			get {
				return Items.ItemCount;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the collection of the items.
		/// </summary>
		protected abstract IManagerItemCollection<IManagerItem> CreateItemCollection();

		/// <summary>
		/// Creates the object of the item.
		/// </summary>
		protected abstract TInstance InitializeInstance(TItem item);

		/// <summary>
		/// Creates the object of the item; returns null where the object cannot be created.
		/// </summary>
		protected abstract TInstance InitializeSafeInstance(TItem item);

		/// <summary>
		/// Returns the object of the item, creating it when the item has none yet.
		/// </summary>
		protected virtual TInstance GetItemInstance(TItem item) {
			if (item == null) {
				return null;
			}
			TInstance instance = item.Instance;
			return instance ?? InitializeInstance(item);
		}

		#endregion

		#region Methods: Public

		public virtual void Initialize(ManagerProvider provider, ManagerProviderConfigurationElement configuration) {
			Provider = provider;
			if (configuration != null) {
				Name = configuration.Name;
			}
		}

		/// <summary>
		/// Adds the item to the manager.
		/// </summary>
		/// <exception cref="ArgumentException">An item with the same UId is already added.</exception>
		public virtual void Add(TItem item) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			var collection = Items as ICollection<TItem>;
			if (collection == null) {
				throw new NotSupportedException(GetType().Name);
			}
			if (Items.FindByUId(item.UId) != null) {
				throw new ArgumentException(string.Format(new LocalizableString(
					"Norlelia.Core", "ManagerItemCollection.Exception.ObjectIsAlreadyAddedIntoManager"), item.UId));
			}
			var managerItem = item as ManagerItem<TInstance>;
			if (managerItem != null && managerItem.OwnerManager == null) {
				managerItem.OwnerManager = this;
			}
			collection.Add(item);
		}

		public virtual TItem FindItemByUId(Guid uid) {
			return (TItem)Items.FindByUId(uid);
		}

		public virtual TItem GetItemByUId(Guid uid) {
			return (TItem)Items.GetByUId(uid);
		}

		public virtual TItem FindItemByName(string name) {
			return (TItem)Items.FindByName(name);
		}

		public virtual TItem GetItemByName(string name) {
			return (TItem)Items.GetByName(name);
		}

		public virtual IManagerItem GetItemByRealUId(Guid itemUId) {
			IManagerItem item = Items.GetItems(managerItem => managerItem.RealUId == itemUId).FirstOrDefault();
			if (item == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"ManagerItemCollection.Exception.ItemNotFoundBy.RealUId"), itemUId.ToString());
			}
			return item;
		}

		public virtual TInstance FindInstanceByUId(Guid uid) {
			return GetItemInstance(FindItemByUId(uid));
		}

		public virtual TInstance GetInstanceByUId(Guid uid) {
			return GetItemInstance(GetItemByUId(uid));
		}

		public virtual TInstance FindInstanceByName(string name) {
			return GetItemInstance(FindItemByName(name));
		}

		public virtual TInstance GetInstanceByName(string name) {
			return GetItemInstance(GetItemByName(name));
		}

		public virtual IEnumerable<TItem> GetItems() {
			return Items.GetItems().Cast<TItem>();
		}

		public virtual IEnumerable<TItem> GetItems(Predicate<TItem> match) {
			return Items.GetItems(item => match((TItem)item)).Cast<TItem>();
		}

		public virtual void Clear() {
			lock (_itemsLock) {
				if (_items != null) {
					_items.Clear();
				}
			}
		}

		#endregion

		#region Methods: IManager

		IManagerItem IManager.FindItemByUId(Guid uid) {
			return FindItemByUId(uid);
		}

		IManagerItem IManager.GetItemByUId(Guid uid) {
			return GetItemByUId(uid);
		}

		IManagerItem IManager.FindItemByName(string name) {
			return FindItemByName(name);
		}

		IManagerItem IManager.GetItemByName(string name) {
			return GetItemByName(name);
		}

		object IManager.FindInstanceByUId(Guid uid) {
			return FindInstanceByUId(uid);
		}

		object IManager.GetInstanceByUId(Guid uid) {
			return GetInstanceByUId(uid);
		}

		object IManager.FindInstanceByName(string name) {
			return FindInstanceByName(name);
		}

		object IManager.GetInstanceByName(string name) {
			return GetInstanceByName(name);
		}

		IEnumerable<IManagerItem> IManager.GetItems() {
			return Items.GetItems();
		}

		IEnumerable<IManagerItem> IManager.GetItems(Predicate<IManagerItem> match) {
			return Items.GetItems(match);
		}

		#endregion
	}

	#endregion
}

namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Represents the item collection of the schema manager.
	/// </summary>
	/// <typeparam name="TSchemaManagerSchema">Schema object type.</typeparam>
	public class SchemaManagerItemCollection<TSchemaManagerSchema> :
			ManagerItemCollection<ISchemaManagerItem<TSchemaManagerSchema>>
			where TSchemaManagerSchema : Schema, ISchemaManagerSchema<TSchemaManagerSchema>, IManagerItemInstance,
				ICloneable {

		#region Constructors: Public

		/// <summary>
		/// Initailizes new instance of schema manager items.
		/// </summary>
		/// <param name="manager">Schema manager.</param>
		public SchemaManagerItemCollection(SchemaManager<TSchemaManagerSchema> manager) {
			_manager = manager;
		}

		#endregion

		#region Properties: Public

		private readonly SchemaManager<TSchemaManagerSchema> _manager;

		/// <summary>
		/// Schema manager.
		/// </summary>
		public SchemaManager<TSchemaManagerSchema> Manager {
			get {
				return _manager;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Occurs before adding the item into <see cref="SchemaManager{TSchemaManagerSchema}"/>.
		/// </summary>
		public event EventHandler<SchemaManagerItemBeforeAddEventArgs> ItemAdding;

		private bool _isInItemAdding;

		/// <summary>
		/// Sets if processing adding is in process.
		/// </summary>
		public bool IsInItemAdding {
			get {
				return _isInItemAdding;
			}
		}

		/// <summary>
		/// Processes <see cref="ItemAdding"/> event.
		/// </summary>
		/// <param name="e">Event's arguments.</param>
		protected virtual void OnItemAdding(SchemaManagerItemBeforeAddEventArgs e) {
			// The flag is a reentrancy guard: if a handler adds another item, the nested add
			// raises no ItemAdding, and it still goes into the collection. The flag is reset in
			// finally so a throwing handler does not silence the event for good.
			if (ItemAdding == null || IsInItemAdding) {
				return;
			}
			_isInItemAdding = true;
			try {
				ItemAdding(this, e);
			} finally {
				_isInItemAdding = false;
			}
		}

		/// <summary>
		/// Occurs after the item was added in <see cref="SchemaManager{TSchemaManagerSchema}"/>.
		/// </summary>
		public event EventHandler<SchemaManagerItemAfterAddEventArgs> ItemAdded;

		private bool _isInItemAdded;

		/// <summary>
		/// Sets if processing the item adding is in process.
		/// </summary>
		public bool IsInItemAdded {
			get {
				return _isInItemAdded;
			}
		}

		/// <summary>
		/// Processes event <see cref="ItemAdded"/>.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnItemAdded(SchemaManagerItemAfterAddEventArgs e) {
			// Same guard as for adding: an add made from inside an ItemAdded handler is inserted,
			// but no nested ItemAdded is raised for it.
			if (ItemAdded == null || IsInItemAdded) {
				return;
			}
			_isInItemAdded = true;
			try {
				ItemAdded(this, e);
			} finally {
				_isInItemAdded = false;
			}
		}

		/// <summary>
		/// Occurs before removing the item from <see cref="SchemaManager{TSchemaManagerSchema}"/>.
		/// </summary>
		public event EventHandler<SchemaManagerItemBeforeRemoveEventArgs> ItemRemoving;

		private bool _isInItemRemoving;

		/// <summary>
		/// Sets if processing removing is in process.
		/// </summary>
		public bool IsInItemRemoving {
			get {
				return _isInItemRemoving;
			}
		}

		/// <summary>
		/// Processes event <see cref="ItemRemoving"/>.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnItemRemoving(SchemaManagerItemBeforeRemoveEventArgs e) {
			// A remove made from inside an ItemRemoving handler is not announced, so no handler
			// can cancel it.
			if (ItemRemoving == null || IsInItemRemoving) {
				return;
			}
			_isInItemRemoving = true;
			try {
				ItemRemoving(this, e);
			} finally {
				_isInItemRemoving = false;
			}
		}

		/// <summary>
		/// Occurs after the item was removed from <see cref="SchemaManager{TSchemaManagerSchema}"/>.
		/// </summary>
		public event EventHandler<SchemaManagerItemAfterRemoveEventArgs> ItemRemoved;

		private bool _isInItemRemoved;

		/// <summary>
		/// Indicates if processing removing of the item already occurs.
		/// </summary>
		public bool IsInItemRemoved {
			get {
				return _isInItemRemoved;
			}
		}

		/// <summary>
		/// Processes event <see cref="ItemRemoved"/>.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnItemRemoved(SchemaManagerItemAfterRemoveEventArgs e) {
			// Nested removals made from inside an ItemRemoved handler happen without a second
			// ItemRemoved notification.
			if (ItemRemoved == null || IsInItemRemoved) {
				return;
			}
			_isInItemRemoved = true;
			try {
				ItemRemoved(this, e);
			} finally {
				_isInItemRemoved = false;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Inserts item into the collection.
		/// </summary>
		/// <param name="index">Collection index.</param>
		/// <param name="item">Schema manager item.</param>
		protected override void InsertItem(int index, ISchemaManagerItem<TSchemaManagerSchema> item) {
			// The before-event runs before anything is inserted, so a handler that sets IsCanceled
			// leaves the collection unchanged and ItemAdded is never raised.
			var addingEventArgs = new SchemaManagerItemBeforeAddEventArgs(item);
			OnItemAdding(addingEventArgs);
			if (addingEventArgs.IsCanceled) {
				return;
			}
			base.InsertItem(index, item);
			var addedEventArgs = new SchemaManagerItemAfterAddEventArgs(item);
			OnItemAdded(addedEventArgs);
		}

		/// <summary>
		/// Removes the item from the collection by index.
		/// </summary>
		/// <param name="index">Collection index.</param>
		protected override void RemoveItem(int index) {
			// The item is read before removal because after base.RemoveItem the index points at a
			// different entry or is out of range. An invalid index throws here, before any event
			// is raised.
			var item = this[index];
			var removingEventArgs = new SchemaManagerItemBeforeRemoveEventArgs(item);
			OnItemRemoving(removingEventArgs);
			// A canceled removal returns silently, so callers that remove by item cannot tell
			// whether it happened.
			if (removingEventArgs.IsCanceled) {
				return;
			}
			base.RemoveItem(index);
			var removedEventArgs = new SchemaManagerItemAfterRemoveEventArgs(item);
			OnItemRemoved(removedEventArgs);
		}

		#endregion

		#region Methods: Public

		#region ByUId

		/// <summary>
		/// Returns the schema manager item with the specified unique identifier and user identifier.
		/// If item is not found null is returned.
		/// </summary>
		/// <param name="uid">Unique identifier.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> FindByUId(Guid uid, Guid userId) {
			foreach (var item in this) {
				// Both the id and the user id must match, so the same UId stored for another user
				// is not found. The first match in collection order wins.
				if (item.UId.Equals(uid) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the schema manager item with the specified unique identifier and user identifier.
		/// If item is not found exception is thrown.
		/// </summary>
		/// <param name="uid">Unique identifier.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> GetByUId(Guid uid, Guid userId) {
			foreach (var item in this) {
				if (item.UId.Equals(uid) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			throw new ItemNotFoundException(string.Format(new LocalizableString("Norlelia.Core",
				"SchemaManagerItemCollection.Exception.ItemNotFoundBy.UId"), uid, userId));
		}

		/// <summary>
		/// Returns the schema manager item instance with the specified unique identifier and user identifier.
		/// If item is not found null is returned.
		/// </summary>
		/// <param name="uid">Unique identifier.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> FindInstanceByUId(Guid uid, Guid userId) {
			foreach (var item in this) {
				// Items without a loaded Instance are skipped, so this searches by the instance's
				// own UId and not by the item's UId.
				if (item.Instance != null && item.Instance.UId.Equals(uid) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the schema manager item instance with the specified unique identifier and user identifier.
		/// If item is not found exception is thrown.
		/// </summary>
		/// <param name="uid">Unique identifier.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> GetInstanceByUId(Guid uid, Guid userId) {
			foreach (var item in this) {
				if (item.Instance != null && item.Instance.UId.Equals(uid) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			throw new ItemNotFoundException(string.Format(new LocalizableString("Norlelia.Core",
				"SchemaManagerItemCollection.Exception.InstanceNotFoundBy.UId"), uid, userId));
		}

		#endregion

		#region ByName

		/// <summary>
		/// Returns the schema manager item with the specified name and user identifier.
		/// If item is not found null is returned.
		/// </summary>
		/// <param name="name">Item name.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> FindByName(string name, Guid userId) {
			// Unlike GetByName, there is no empty check here. A null name throws
			// NullReferenceException, and an empty name matches only an item whose name is empty.
			// The comparison is ordinal and case-sensitive.
			foreach (var item in this) {
				if (name.Equals(item.Name) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the schema manager item with the specified name and user identifier.
		/// If item is not found exception is thrown.
		/// </summary>
		/// <param name="name">Item name.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> GetByName(string name, Guid userId) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			foreach (var item in this) {
				if (name.Equals(item.Name) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			throw new ItemNotFoundException(string.Format(new LocalizableString("Norlelia.Core",
				"SchemaManagerItemCollection.Exception.ItemNotFoundBy.Name"), name, userId));
		}

		/// <summary>
		/// Returns the schema manager item instance with the specified name and user identifier.
		/// If item is not found null is returned.
		/// </summary>
		/// <param name="name">Item name.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> FindInstanceByName(string name, Guid userId) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			foreach (var item in this) {
				if (item.Instance != null && name.Equals(item.Instance.Name) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the schema manager item instance with the specified name and user identifier.
		/// If item is not found exception is thrown.
		/// </summary>
		/// <param name="name">Item name.</param>
		/// <param name="userId">User identifier.</param>
		/// <returns>Manager item.</returns>
		public ISchemaManagerItem<TSchemaManagerSchema> GetInstanceByName(string name, Guid userId) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			foreach (var item in this) {
				if (item.Instance != null && name.Equals(item.Instance.Name) && item.UserId.Equals(userId)) {
					return item;
				}
			}
			throw new ItemNotFoundException(string.Format(
				new LocalizableString("Norlelia.Core",
				"SchemaManagerItemCollection.Exception.InstanceNotFoundBy.Name"), name, userId));
		}

		#endregion

		#endregion
	}
}

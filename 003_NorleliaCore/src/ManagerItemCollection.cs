/*
 * Holds manager items in an ordered Collection and finds them by UId, RealUId or Name with linear
 * scans. Each scan returns the first match or null. The Get methods wrap the Find methods and turn
 * a miss into ItemNotFoundException. The Check methods turn a hit into ArgumentException, so a
 * caller can reject a duplicate before adding it. The Remove methods find an item first and then
 * remove it. The explicit IManagerItemCollection members forward to the typed public members and
 * return the same items typed as IManagerItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Norlelia.Common;

namespace Norlelia.Core
{
	#region Class ManagerItemCollection<TItem>
	public class ManagerItemCollection<TItem> : Collection<TItem>, IManagerItemCollection<IManagerItem>
		where TItem : class, IManagerItem
	{
		#region Properties: Public

		public int ItemCount {
			get {
				return Count;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Scans from index 0 up to the Count read on entry and returns the first non-null item
		/// whose RealUId equals the argument. Null entries are skipped. If TryGetItemByIndex
		/// reports failure at any index, the scan stops and returns null instead of going on.
		/// </summary>
		internal TItem FindByRealUId(Guid realUId) {
			int itemCount = Count;
			for (int index = 0; index < itemCount; index++) {
				TItem item;
				if (!CollectionUtilities.TryGetItemByIndex(this, index, out item)) {
					return default(TItem);
				}
				if ((item != null) && realUId == item.RealUId) {
					return item;
				}
			}
			return default(TItem);
		}

		/// <summary>
		/// Unlike FindByRealUId, this never returns null: a miss throws ItemNotFoundException
		/// carrying the RealUId as text.
		/// </summary>
		internal TItem GetByRealUId(Guid realUId) {
			TItem item = FindByRealUId(realUId);
			if (item != null) {
				return item;
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"ManagerItemCollection.Exception.ItemNotFoundBy.RealUId"), realUId.ToString());
		}

		/// <summary>
		/// Throws ArgumentException when an item with the same RealUId is already present, and
		/// returns normally otherwise. The item's RealUId is read directly, so item must not be
		/// null.
		/// </summary>
		internal virtual void CheckByRealUId(TItem item) {
			if (FindByRealUId(item.RealUId) != null) {
				throw new ArgumentException(string.Format(new LocalizableString(
					"Norlelia.Core", "ManagerItemCollection.Exception.ObjectIsAlreadyAddedIntoManager"),
					item.RealUId));
			}
		}

		#endregion

		#region Methods: IManagerItemCollection implementation

		/// <summary>
		/// Items are yielded lazily while the caller enumerates. Changing the collection during
		/// that enumeration makes the underlying Collection enumerator throw.
		/// </summary>
		IEnumerable<IManagerItem> IManagerItemCollection<IManagerItem>.GetItems() {
			foreach (TItem item in this) {
				yield return item;
			}
		}

		/// <summary>
		/// match is called once per item as enumeration reaches it, and only items it accepts are
		/// yielded.
		/// </summary>
		IEnumerable<IManagerItem> IManagerItemCollection<IManagerItem>.GetItems(Predicate<IManagerItem> match) {
			foreach (TItem item in this) {
				if (match(item)) {
					yield return item;
				}
			}
		}

		#endregion

		#region Methods: Public

		public IEnumerable<TItem> GetItems() {
			foreach (TItem item in this) {
				yield return item;
			}
		}

		public IEnumerable<TItem> GetItems(Predicate<TItem> match) {
			foreach (TItem item in this) {
				if (match(item)) {
					yield return item;
				}
			}
		}

		/// <summary>
		/// Same scan as FindByRealUId, but on UId: the first non-null match wins, and a failed
		/// TryGetItemByIndex ends the search with null. When several items share a UId, the later
		/// copies are reached only after the earlier ones are removed.
		/// </summary>
		public TItem FindByUId(Guid uid) {
			int itemCount = Count;
			for (int index = 0; index < itemCount; index++) {
				TItem item;
				if (!CollectionUtilities.TryGetItemByIndex(this, index, out item)) {
					return default(TItem);
				}
				if ((item != null) && uid == item.UId) {
					return item;
				}
			}
			return default(TItem);
		}

		#endregion

		#region Methods: IManagerItemCollection implementation

		IManagerItem IManagerItemCollection<IManagerItem>.FindByUId(Guid uid) {
			return FindByUId(uid);
		}

		#endregion

		#region Methods: Public

		public TItem GetByUId(Guid uid) {
			TItem item = FindByUId(uid);
			if (item != null) {
				return item;
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"ManagerItemCollection.Exception.ItemNotFoundBy.UId"), uid.ToString());
		}

		#endregion
		#region Methods: IManagerItemCollection implementation

		IManagerItem IManagerItemCollection<IManagerItem>.GetByUId(Guid uid) {
			return GetByUId(uid);
		}

		#endregion
		#region Methods: Public

		/// <summary>
		/// Rejects a null or empty name through ValidateUtilities before scanning. The match uses
		/// string ==, so it is ordinal and case-sensitive: "Abc" does not find "abc".
		/// </summary>
		public TItem FindByName(string name) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			int itemCount = Count;
			for (int index = 0; index < itemCount; index++) {
				TItem item;
				if (!CollectionUtilities.TryGetItemByIndex(this, index, out item)) {
					return default(TItem);
				}
				if ((item != null) && name == item.Name) {
					return item;
				}
			}
			return default(TItem);
		}

		#endregion

		#region Methods: IManagerItemCollection implementation

		IManagerItem IManagerItemCollection<IManagerItem>.FindByName(string name) {
			return FindByName(name);
		}

		#endregion

		#region Methods: Public

		public TItem GetByName(string name) {
			TItem item = FindByName(name);
			if (item != null) {
				return item;
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"ManagerItemCollection.Exception.ItemNotFoundBy.Name"), name);
		}

		#endregion
		#region Methods: IManagerItemCollection implementation

		IManagerItem IManagerItemCollection<IManagerItem>.GetByName(string name) {
			return GetByName(name);
		}

		#endregion
		#region Methods: Public

		/// <summary>
		/// Duplicate guard keyed on UId, the counterpart of CheckByRealUId. It is virtual, so
		/// subclasses can change the rule.
		/// </summary>
		public virtual void Check(TItem item) {
			if ((object)FindByUId(item.UId) != null) {
				throw new ArgumentException(string.Format(new LocalizableString(
					"Norlelia.Core", "ManagerItemCollection.Exception.ObjectIsAlreadyAddedIntoManager"),
					item.UId));
			}
		}

		/// <summary>
		/// Throws when no item has the UId; otherwise it repeats find-and-remove until none is
		/// left. Each round rescans from the start, so three items sharing a UId cost three
		/// removals and four scans.
		/// </summary>
		public void RemoveAllItemsByUId(Guid uid) {
			var obj = this.FindByUId(uid);
			if ((object)obj == null) {
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.Core", "ManagerItemCollection.Exception.ItemNotFoundBy.UId"),
					uid.ToString());
			}
			while ((object)obj != null) {
				this.Remove(obj);
				obj = this.FindByUId(uid);
			}
		}

		/// <summary>
		/// Removes only the first item with the UId; any further items with that UId stay in the
		/// collection.
		/// </summary>
		public void RemoveItemByUId(Guid uid) {
			var obj = this.FindByUId(uid);
			if ((object)obj != null) {
				this.Remove(obj);
				return;
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"ManagerItemCollection.Exception.ItemNotFoundBy.UId"), uid.ToString());
		}

		/// <summary>
		/// Same as RemoveItemByUId but matched by Name, so FindByName's rule against null or empty
		/// names applies here too.
		/// </summary>
		public void RemoveItemByName(string name) {
			var obj = this.FindByName(name);
			if ((object)obj != null) {
				this.Remove(obj);
				return;
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"ManagerItemCollection.Exception.ItemNotFoundBy.Name"), name);
		}

		#endregion
	}
	#endregion
}

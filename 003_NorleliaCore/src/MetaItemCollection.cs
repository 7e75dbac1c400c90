namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Globalization;
	using AssemblyDirectives;
	using Common;

	/// <summary>
	/// Represents a collection of meta items.
	/// </summary>
	/// <typeparam name="T">Specifies the meta item type.</typeparam>
	#if !NETSTANDARD2_0
	[DesignerTypeMapping("Norlelia.Core.Configuration.MetaItemCollectionManagedProperty,Norlelia.Web.Common, Version=1.0.0.0, Culture=neutral,PublicKeyToken=0966f42d4ede9c0e")]
	#endif
	[Primitive]
	[DesignMode(Browsable = false)]
	public class MetaItemCollection<T> : System.Collections.ObjectModel.Collection<T>
		where T : class, IMetaItem
	{

		#region Fields: Private

		/// <summary>
		/// Local items cache.
		/// </summary>
		private readonly ThreadSafeCache<Guid, T> _columnsCacheByUId = new ThreadSafeCache<Guid, T>(item => item.UId);

		#endregion

		#region Properties: Protected Internal

		private MetaSchema _parentMetaSchema;
		/// <summary>
		/// Parent schema.
		/// </summary>
		/// <value>The parent schema.</value>
		protected internal virtual MetaSchema ParentMetaSchema {
			get { return _parentMetaSchema; }
			set {
				_parentMetaSchema = value;
				foreach (T item in this) {
					item.ParentMetaSchema = value;
				}
			}
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override void InsertItem(int index, T item) {
			if (FindByUId(item.UId) != null) {
				throw new ItemAlreadyExistException(item.UId.ToString());
			}
			item.ParentMetaSchema = ParentMetaSchema;
			var schema = ParentMetaSchema as Schema;
			if (ParentMetaSchema != null) {
				if (GuidUtilities.IsEmpty(item.CreatedInSchemaUId)) {
					item.CreatedInSchemaUId = ParentMetaSchema.UId;
				}
				if (GuidUtilities.IsEmpty(item.ModifiedInSchemaUId)) {
					item.ModifiedInSchemaUId = ParentMetaSchema.UId;
				}
				if (string.IsNullOrEmpty(item.Name) && schema != null) {
					var designItem = item as IDesignItem;
					if(designItem != null && schema.ItemsSequentiallyNumbered) {
						SetUniqueNameAndCaptionForItem(designItem);
					} else {
						schema.SetUniqueNameAndCaptionForItem(item, this);
					}
				}
			}
			base.InsertItem(index, item);
			_columnsCacheByUId.Add(item.UId, item);
		}

		/// <inheritdoc />
		protected override void ClearItems() {
			foreach (T item in this) {
				item.ParentMetaSchema = null;
				item.CreatedInSchemaUId = Guid.Empty;
				item.ModifiedInSchemaUId = Guid.Empty;
			}
			base.ClearItems();
			_columnsCacheByUId.Clear();
		}

		/// <inheritdoc />
		protected override void RemoveItem(int index) {
			T item = base[index];
			item.ParentMetaSchema = null;
			item.CreatedInSchemaUId = Guid.Empty;
			item.ModifiedInSchemaUId = Guid.Empty;
			base.RemoveItem(index);
			_columnsCacheByUId.Remove(item.UId);
		}

		/// <inheritdoc />
		protected override void SetItem(int index, T item) {
			T oldItem = base[index];
			base.SetItem(index, item);
			item.ParentMetaSchema = ParentMetaSchema;
			if (ParentMetaSchema != null) {
				if (GuidUtilities.IsEmpty(item.CreatedInSchemaUId)) {
					item.CreatedInSchemaUId = ParentMetaSchema.UId;
				}
				if (GuidUtilities.IsEmpty(item.ModifiedInSchemaUId)) {
					item.ModifiedInSchemaUId = ParentMetaSchema.UId;
				}
			}
			if (this.All(x => x.UId != oldItem.UId)) {
				_columnsCacheByUId.Remove(oldItem.UId);
			}
			_columnsCacheByUId.Add(item.UId, item);
		}

		/// <summary>
		/// Set's a <paramref name="designItem"/> name with firstName+itemCount.
		/// </summary>
		/// <param name="designItem"><see cref="IDesignItem"/>.</param>
		protected virtual void SetUniqueNameAndCaptionForItem(IDesignItem designItem) {
			((Schema)ParentMetaSchema).SetUniqueNameAndCaptionForItem(designItem);
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Performs a search for a meta item by name.
		/// </summary>
		/// <param name="name">Value name.</param>
		internal virtual T FindByCaseInsensetiveName(string name) {
			foreach (T item in this) {
				if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)) {
					return item;
				}
			}
			return default(T);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Removes an item meta from the collection by the specified unique identifier.
		/// </summary>
		/// <param name="uid">The specified meta item unique identifier.</param>
		public void RemoveByUId(Guid uid) {
			Remove(GetByUId(uid));
		}

		/// <summary>
		/// Performs a search for a meta item by unique identifier.
		/// </summary>
		/// <param name="uid">The meta item unique identifier.</param>
		/// <returns>Returns a valid value if one has been found. Otherwise it returns <b>null</b>.</returns>
		public T FindByUId(Guid uid) {
			return _columnsCacheByUId.Find(uid);
		}

		/// <summary>
		/// Gets the item meta from the collection by the unique identifier.
		/// </summary>
		/// <param name="uid">The unique identifier of the meta item.</param>
		/// <returns>Returns a search result.</returns>
		/// <exception cref="Norlelia.Common.ItemNotFoundException">Thrown when the collection does not contain the required item
		/// with the required unique identifier.</exception>
		public T GetByUId(Guid uid) {
			T result = FindByUId(uid);
			if (result != null) {
				return result;
			}
			throw new ItemNotFoundException(
				(string)new LocalizableString("Norlelia.Core", "MetaItemCollection.Exception.ItemNotFoundBy.UId"),
				uid.ToString("B").ToUpper());
		}

		/// <summary>
		/// Performs a search for a meta item by name.
		/// </summary>
		/// <param name="name">The item name.</param>
		/// <returns>Returns a valid result if one is found. Otherwise it returns <b>null</b>.</returns>
		public virtual T FindByName(string name) {
			foreach (T item in this) {
				if (string.Equals(item.Name, name, StringComparison.Ordinal)) {
					return item;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Gets the item meta from the collection by the name specified.
		/// </summary>
		/// <param name="name">The name of the meta item.</param>
		/// <returns>Returns a search result.</returns>
		/// <exception cref="Norlelia.Common.ItemNotFoundException">Thrown when the collection does not contain the required item
		/// with the required name.</exception>
		public T GetByName(string name) {
			T result = FindByName(name);
			if (result != null) {
				return result;
			}
			throw new ItemNotFoundException(
				(string)new LocalizableString("Norlelia.Core", "MetaItemCollection.Exception.ItemNotFoundBy.Name"),
				name);
		}

		/// <summary>
		/// Performs a search for meta items by names.
		/// </summary>
		/// <param name="names">The item names.</param>
		/// <returns>The found items, <b>null</b> for each name that was not found.</returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="names"/> is <b>null</b>.</exception>
		public IEnumerable<T> FindByNames(IEnumerable<string> names) {
			if (names == null) {
				throw new ArgumentNullException("names");
			}
			foreach (string name in names) {
				yield return FindByName(name);
			}
		}

		/// <summary>
		/// Gets meta items from the collection by names.
		/// </summary>
		/// <param name="names">The item names.</param>
		/// <returns>The found items.</returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="names"/> is <b>null</b>.</exception>
		public IEnumerable<T> GetByNames(IEnumerable<string> names) {
			if (names == null) {
				throw new ArgumentNullException("names");
			}
			foreach (string name in names) {
				yield return GetByName(name);
			}
		}

		/// <summary>
		/// Generates a unique <see cref="MetaItem">meta item</see> name through a specified generator prefix and a ordinal index.
		/// </summary>
		/// <param name="prefix">The generator prefix.</param>
		/// <param name="index">Ordinal index.</param>
		/// <returns>The generated unique meta item name.</returns>
		public string GenerateItemUniqueName(string prefix, out int index){
			index = 0;
			string newItemName;
			do{
				index++;
				newItemName = prefix + index.ToString(CultureInfo.InvariantCulture);
			} while(FindByCaseInsensetiveName(newItemName) != null);
			return newItemName;
		}

		/// <summary>
		/// Generates a unique <see cref="MetaItem">meta item</see> name through a specified generator prefix.
		/// </summary>
		/// <param name="prefix">The generator prefix.</param>
		/// <returns>The generated unique meta item name.</returns>
		public string GenerateItemUniqueName(string prefix) {
			int index;
			return GenerateItemUniqueName(prefix, out index);
		}

		/// <summary>
		/// Generates a ordinal index for <see cref="MetaItem">meta item</see> name through a specified generator prefix.
		/// </summary>
		/// <param name="classDescriptor">Class descriptor.</param>
		/// <param name="prefix">Optional parameter to specify prefix, which will be added to <see cref="DesignModeClassDescriptor.DefNamePrefix"/>. </param>
		/// <returns>The generated unique meta item name ordinal index.</returns>
		public int GenerateItemUniqueNameIndex(DesignModeClassDescriptor classDescriptor, string prefix = null) {
			int index;
			var baseName = string.IsNullOrEmpty(classDescriptor.DefNamePrefix) ? classDescriptor.ClassType.Name :
				classDescriptor.DefNamePrefix;
			baseName = prefix + baseName;
			GenerateItemUniqueName(baseName, out index);
			return index;
		}

		/// <summary>
		/// Swaps positions of two items in the collection by their indexes.
		/// </summary>
		/// <param name="index1">The first items index.</param>
		/// <param name="index2">The second items index.</param>
		/// <returns>Returns a value indicating if it has actually swapped the items positions.</returns>
		public bool Exchange(int index1, int index2) {
			if (index1 == index2) { return false; }
			var temp = this[index1];
			this[index1] = this[index2];
			this[index2] = temp;
			return true;
		}

		/// <summary>
		/// Swaps positions of two items in the collection.
		/// </summary>
		/// <param name="metaItem1">The first item.</param>
		/// <param name="metaItem2">The second item.</param>
		/// <returns>Returns a value indicating if it has actually swapped the items positions.</returns>
		public bool Exchange(T metaItem1, T metaItem2) {
			int item1Index = IndexOf(metaItem1);
			int item2Index = IndexOf(metaItem2);
			return Exchange(item1Index, item2Index);
		}

		/// <summary>
		/// Checks if an item can be shifted to one position up through the index.
		/// </summary>
		/// <param name="index">The index of the item being checked.</param>
		/// <returns>Returns a value indicating if the item can be shifted one position up.</returns>
		public bool CanMoveUp(int index) {
			return index - 1 >= 0;
		}

		/// <summary>
		/// Checks if the item can be shifted to one position down through the index.
		/// </summary>
		/// <param name="index">The index of the item being checked.</param>
		/// <returns>Returns a value indicating if the item can be shifted one position down.</returns>
		public bool CanMoveDown(int index) {
			return index + 1 < Count;
		}
		/// <summary>
		/// Checks if the item can be shifted to one position up.
		/// </summary>
		/// <param name="metaItem">The item being checked.</param>
		/// <returns>Returns a value indicating if the item can be shifted one position up.</returns>
		public bool CanMoveUp(T metaItem) {
			return CanMoveUp(IndexOf(metaItem));
		}

		/// <summary>
		/// Checks if the item can be shifted to one position down.
		/// </summary>
		/// <param name="metaItem">The item being checked.</param>
		/// <returns>Returns a value indicating if the item can be shifted one position down.</returns>
		public bool CanMoveDown(T metaItem) {
			return CanMoveDown(IndexOf(metaItem));
		}

		/// <summary>
		/// Shifts the item one position up thought its index.
		/// </summary>
		/// <param name="index">The index of the item.</param>
		/// <returns>Returns a value indicating if the item was actually shifted one position up.</returns>
		public bool MoveUp(int index) {
			return CanMoveUp(index) && Exchange(index, index - 1);
		}

		/// <summary>
		/// Shifts the item one position down thought its index.
		/// </summary>
		/// <param name="index">The index of the item.</param>
		/// <returns>Returns a value indicating if the item was actually shifted one position down.</returns>
		public bool MoveDown(int index) {
			return CanMoveDown(index) && Exchange(index, index + 1);
		}

		/// <summary>
		/// Shifts the item one position up.
		/// </summary>
		/// <param name="metaItem">The shifted item.</param>
		/// <returns>Returns a value indicating if the item was actually shifted one position up.</returns>
		public bool MoveUp(T metaItem) {
			return MoveUp(IndexOf(metaItem));
		}


		/// <summary>
		/// Shifts the item one position down.
		/// </summary>
		/// <param name="metaItem">The shifted item.</param>
		/// <returns>Returns a value indicating if the item was actually shifted one position down.</returns>
		public bool MoveDown(T metaItem) {
			return MoveDown(IndexOf(metaItem));
		}

		/// <summary>
		/// Shifts the item below another item.
		/// </summary>
		/// <param name="metaItem">The shifted item.</param>
		/// <param name="belowMetaItem">The item below which the <paramref name="metaItem"/> is placed.</param>
		public void MoveBelow(T metaItem, T belowMetaItem) {
			int fromPosition = IndexOf(metaItem);
			int toPosition = IndexOf(belowMetaItem);
			int delta = fromPosition - toPosition;
			bool increment = false;
			if (delta > 0) {
				delta--;
				increment = true;
			} else {
				delta = -delta;
			}
			while (delta != 0) {
				if (increment) {
					MoveUp(fromPosition);
					fromPosition--;
				} else {
					MoveDown(fromPosition);
					fromPosition++;
				}
				delta--;
			}
		}

		/// <summary>
		/// Shifts the item above another item.
		/// </summary>
		/// <param name="metaItem">The shifted item.</param>
		/// <param name="aboveMetaItem">The item above which the <paramref name="metaItem"/> is placed.</param>
		public void MoveAbove(T metaItem, T aboveMetaItem) {
			int fromPosition = IndexOf(metaItem);
			int toPosition = IndexOf(aboveMetaItem);
			int delta = fromPosition - toPosition;
			bool increment = false;
			if (delta > 0) {
				increment = true;
			} else {
				delta = -delta - 1;
			}
			while (delta != 0) {
				if (increment) {
					MoveUp(fromPosition);
					fromPosition--;
				} else {
					MoveDown(fromPosition);
					fromPosition++;
				}
				delta--;
			}
		}

		#endregion

		#region Nested: SearchMethod

		/// <summary>
		/// Represents a meta item search delegate.
		/// </summary>
		/// <param name="value">Value of the element to be found.</param>
		public delegate T SearchMethod(string value);

		#endregion
	}
}

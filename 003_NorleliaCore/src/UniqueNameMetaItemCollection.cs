namespace Norlelia.Core
{
	using System.Linq;
	using Norlelia.Common;

	/// <summary>
	/// Auto-adding metaItem to find cache by unique name for <see cref="Norlelia.Core.MetaItem"/> heirs.
	/// </summary>
	public class UniqueNameMetaItemCollection<T> : FactoryMetaItemCollection<T> where T : MetaItem, new()
	{
		/// <summary>
		/// Lookups by name are served from this cache, so every change to the list must also update
		/// it.
		/// </summary>
		private readonly ThreadSafeCache<string, T> _columnsCacheByName = new ThreadSafeCache<string, T>(item => item.Name);

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			_columnsCacheByName.Add(item.Name, item);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			_columnsCacheByName.Clear();
		}

		protected override void RemoveItem(int index)
		{
			// The item is taken before removal because its name is needed to clear the cache entry
			// afterwards.
			T item = this[index];
			base.RemoveItem(index);
			_columnsCacheByName.Remove(item.Name);
		}

		protected override void SetItem(int index, T item)
		{
			// The old name is read before the slot is replaced, so the cache entry under the
			// previous name can be dropped unless another item still has that name.
			string oldItemName = this[index].Name;
			base.SetItem(index, item);
			if (this.All(x => x.Name != oldItemName)) {
				_columnsCacheByName.Remove(oldItemName);
			}
			_columnsCacheByName.Add(item.Name, item);
		}

		public override T FindByName(string name)
		{
			return _columnsCacheByName.Find(name);
		}
	}
}

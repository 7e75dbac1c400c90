namespace Norlelia.Core
{
	using System;
	using System.Collections.Concurrent;

	#region Class: ThreadSafeCache<TKey, TValue>

	/// <summary>
	/// Lookup cache that may be read and changed from several threads. An entry whose value no longer
	/// gives its key (for example, an item renamed after it was cached) is dropped when it is found.
	/// </summary>
	public class ThreadSafeCache<TKey, TValue> where TValue : class
	{
		#region Fields: Private

		private readonly ConcurrentDictionary<TKey, TValue> _items = new ConcurrentDictionary<TKey, TValue>();
		private readonly ConcurrentDictionary<TValue, bool> _itemsWithoutKey = new ConcurrentDictionary<TValue, bool>();
		private readonly Func<TValue, TKey> _keySelector;

		#endregion

		#region Constructors: Public

		/// <param name="keySelector">Returns the current key of a value.</param>
		public ThreadSafeCache(Func<TValue, TKey> keySelector) {
			_keySelector = keySelector;
		}

		#endregion

		#region Methods: Public

		public void Add(TKey key, TValue value) {
			// Items without a key yet (an empty identifier) are kept aside until they get their keys, so
			// several of them may stand in one collection.
			if (key == null || Equals(key, default(TKey))) {
				_itemsWithoutKey[value] = true;
				return;
			}
			_items[key] = value;
		}

		public void Remove(TKey key) {
			if (key == null) {
				return;
			}
			TValue value;
			_items.TryRemove(key, out value);
			foreach (TValue itemWithoutKey in _itemsWithoutKey.Keys) {
				if (Equals(_keySelector(itemWithoutKey), key)) {
					_itemsWithoutKey.TryRemove(itemWithoutKey, out bool _);
				}
			}
		}

		public void Clear() {
			_items.Clear();
			_itemsWithoutKey.Clear();
		}

		/// <summary>
		/// Returns the value cached under the key, or null.
		/// </summary>
		public TValue Find(TKey key) {
			TValue value;
			if (key == null || Equals(key, default(TKey))) {
				return null;
			}
			if (!_items.TryGetValue(key, out value)) {
				foreach (TValue itemWithoutKey in _itemsWithoutKey.Keys) {
					if (Equals(_keySelector(itemWithoutKey), key)) {
						_itemsWithoutKey.TryRemove(itemWithoutKey, out bool _);
						_items[key] = itemWithoutKey;
						return itemWithoutKey;
					}
				}
				return null;
			}
			if (Equals(_keySelector(value), key)) {
				return value;
			}
			_items.TryRemove(key, out value);
			return null;
		}

		#endregion
	}

	#endregion
}

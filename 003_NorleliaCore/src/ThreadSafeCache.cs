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
			// Items without a key yet (an empty identifier) are not cached, so several of them may
			// stand in one collection until they get their keys.
			if (key == null || Equals(key, default(TKey))) {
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
		}

		public void Clear() {
			_items.Clear();
		}

		/// <summary>
		/// Returns the value cached under the key, or null.
		/// </summary>
		public TValue Find(TKey key) {
			TValue value;
			if (key == null || Equals(key, default(TKey)) || !_items.TryGetValue(key, out value)) {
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

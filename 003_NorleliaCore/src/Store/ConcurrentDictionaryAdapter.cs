namespace Norlelia.Core.Store
{
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// The concurrent dictionary adapter.
	/// </summary>
	public class ConcurrentDictionaryAdapter : IDataStore, IBaseStore, ICacheStore
	{
		/// <summary>
		/// The store.
		/// </summary>
		private readonly ConcurrentDictionary<string, object> _store = new ConcurrentDictionary<string, object>();

		/// <summary>
		/// Gets the is local cache.
		/// </summary>
		public virtual bool IsLocalCache {
			// Being local tells WithLocalCaching and WithLocalCachingOnly to return this store
			// instead of wrapping it.
			get {
				return true;
			}
		}

		/// <summary>
		/// The this.
		/// </summary>
		/// <param name="key"> The key. </param>
		public object this[string key] {
			get {
				object result;
				// A missing key returns null, so a stored null and an absent key look the same to
				// callers.
				if (_store.TryGetValue(key, out result)) {
					return result;
				}
				return null;
			}

			set {
				_store[key] = value;
			}
		}

		/// <summary>
		/// Gets the keys.
		/// </summary>
		public IEnumerable<string> Keys {
			get {
				return _store.Keys;
			}
		}

		/// <summary>
		/// The get values.
		/// </summary>
		/// <param name="keys"> The keys. </param>
		/// <returns> The <see cref="IDictionary"/> . </returns>
		public IDictionary<string, object> GetValues(IEnumerable<string> keys) {
			// Every requested key is present in the result, with null for missing ones; duplicate
			// keys make ToDictionary throw.
			return keys.ToDictionary(key => key, key => this[key]);
		}

		/// <summary>
		/// The initialize.
		/// </summary>
		/// <param name="parameters"> The parameters. </param>
		public void Initialize(IDictionary<string, string> parameters) {
		}

		/// <summary>
		/// The remove.
		/// </summary>
		/// <param name="key"> The key. </param>
		public void Remove(string key) {
			object removedValue;
			// Removing a missing key is a no-op.
			_store.TryRemove(key, out removedValue);
		}
	}
}

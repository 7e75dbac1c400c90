/*
 * LocalCacheObject pairs a value with the UTC time it was captured. LocalCacheStorage stores such
 * objects in an ICacheStore under prefixed keys, so local entries sit beside other keys of the
 * same store.
 */
namespace Norlelia.Core.Store
{
	using System;

	internal class LocalCacheObject
	{

		public LocalCacheObject(object source) {
			Source = source;
			// The sync date defaults to creation time, and callers may overwrite it with a
			// timestamp from CacheStore.
			SyncDate = DateTime.UtcNow;
		}

		public DateTime SyncDate { get; set; }

		public object Source { get; private set; }
	}

	internal class LocalCacheStorage
	{
		public LocalCacheStorage(ICacheStore cache, string prefix) {
			if (cache == null) {
				throw new ArgumentNullException("cache");
			}
			// An empty prefix is accepted and leaves keys unchanged.
			if (prefix == null) {
				throw new ArgumentNullException("prefix");
			}
			_cache = cache;
			_prefix = prefix;
		}

		#region Indexers: Public

		public LocalCacheObject this[string key] {
			get {
				// The cast requires the stored value to be a LocalCacheObject or null. Any other
				// object under the prefixed key throws.
				return (LocalCacheObject)_cache[GetLocalItemName(key)];
			}
			set {
				_cache[GetLocalItemName(key)] = value;
			}
		}

		#endregion

		#region Fileds: Private

		private readonly ICacheStore _cache;
		private readonly string _prefix;

		#endregion

		#region Methods: Private

		private string GetLocalItemName(string key) {
			return _prefix + key;
		}

		#endregion

		public void Remove(string key) {
			_cache.Remove(GetLocalItemName(key));
		}

	}

}

/*
 * Cache store over System.Runtime.Caching.MemoryCache in which each write uses a sliding
 * expiration, so an entry stays while it is read within the window. Reads, batch reads and
 * removals pass keys straight to the cache, and the store reports itself as local.
 */
namespace Norlelia.Core.Store
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Caching;

	public class MemoryCacheStore : ICacheStore
	{
		private readonly MemoryCache _cache;
		private readonly TimeSpan _slidingExpiration;

		/// <summary>
		/// Uses the process-wide default cache with a 30-minute sliding window.
		/// </summary>
		public MemoryCacheStore() {
			_cache = MemoryCache.Default;
			_slidingExpiration = TimeSpan.FromMinutes(30);
		}

		public MemoryCacheStore(string name, TimeSpan slidingExpiration) {
			// A null or whitespace name falls back to the shared default cache. Any other name
			// creates a separate instance.
			_cache = string.IsNullOrWhiteSpace(name) ? MemoryCache.Default : new MemoryCache(name);
			_slidingExpiration = slidingExpiration;
		}

		public object this[string key] {
			get {
				return _cache.Get(key);
			}
			// Writing null throws, because MemoryCache.Set rejects null values.
			set {
				var policy = CreateCacheItemPolicy();
				_cache.Set(key, value, policy);
			}
		}

		public bool IsLocalCache {
			get {
				return true;
			}
		}

		private CacheItemPolicy CreateCacheItemPolicy() {
			return new CacheItemPolicy {
				SlidingExpiration = _slidingExpiration
			};
		}

#pragma warning disable 618
		public IDictionary<string, object> GetValues(IEnumerable<string> keys) {
			// MemoryCache.GetValues returns only the keys it finds, and AdjustRawGetValuesResult
			// reconciles that raw result with the requested keys.
			return keys.AdjustRawGetValuesResult(_cache.GetValues(keys));
		}
#pragma warning restore 618

		public void Remove(string key) {
			_cache.Remove(key);
		}

		[Obsolete("7.9.0 | Method is not in use and will be removed in upcoming builds")]
		public void Clear() {
			// Keys are copied into a list first, so removal does not change the cache while it is
			// being enumerated.
			var keys = _cache.Select(kvp => kvp.Key).ToList();
			foreach (var key in keys) {
				_cache.Remove(key);
			}
		}

		public void Initialize(IDictionary<string, string> parameters) { }

	}

}

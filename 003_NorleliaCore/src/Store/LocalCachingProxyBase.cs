/*
 * Holds values in a LocalCacheStorage and checks their freshness against timestamps kept in
 * CacheStore. GetExpirationState reads item and group timestamps in one batch. GetValue drops a
 * local value when any group reset time is newer than that value's sync date. CacheStore must be
 * assigned before reads.
 */
namespace Norlelia.Core.Store
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal abstract class LocalCachingProxyBase : ICacheStoreProxy
	{
		#region Constructors: Public

		protected LocalCachingProxyBase(LocalCacheStorage cache, params string[] groupNames) {
			if (cache == null) {
				throw new ArgumentNullException("cache");
			}
			LocalCache = cache;
			// Group names are converted once to their sync key names. An empty list means no group
			// can expire local entries.
			_syncGroupNames = groupNames.Select(CacheStoreUtilities.GetSyncGroupName).ToArray();
		}

		#endregion

		#region Classes: Protected

		/// <summary>
		/// Result of one timestamp lookup. It holds per-item sync times, which are
		/// DateTime.MinValue when CacheStore has none, and the latest group reset time, which stays
		/// MinValue when no group has one.
		/// </summary>
		protected class ExpirationState {
			public ExpirationState(int capacity) {
				MaxExpiredGroupTime = DateTime.MinValue;
				ItemsSyncTime = new Dictionary<string, DateTime>(capacity);
			}

			public DateTime MaxExpiredGroupTime { get; set; }
			public IDictionary<string, DateTime> ItemsSyncTime { get; private set; }
		}

		#endregion

		#region Fields

		private readonly string[] _syncGroupNames;

		#endregion

		#region Properties: Protected

		protected LocalCacheStorage LocalCache { get; private set; }

		#endregion

		#region Properties: Public

		public abstract object this[string key] { get; set; }

		public virtual bool IsLocalCache {
			get {
				return false;
			}
		}

		public ICacheStore CacheStore { get; set; }

		#endregion

		#region Methods: Protected

		protected string GetSyncItemName(string itemKey) {
			return "SyncItem:" + itemKey;
		}

		/// <summary>
		/// The state factory runs only when a local value exists, so a missing local entry costs no
		/// CacheStore call.
		/// </summary>
		protected object GetValue(string key, Func<ExpirationState> getExpirationStateFunc) {
			LocalCacheObject localItem = LocalCache[key];
			if (localItem == null) {
				// no data in local cache
				return null;
			}
			// A value synced at 10:00 is removed, and null returned, when a group was reset at
			// 10:05. An equal time keeps the value.
			if (getExpirationStateFunc().MaxExpiredGroupTime > localItem.SyncDate) {
				//at least one of groups was reset, so clear local cache
				Remove(key);
				return null;
			}
			return localItem.Source;
		}

		protected ExpirationState GetExpirationState(IEnumerable<string> itemNames) {
			string[] syncItemNames = itemNames.Select(GetSyncItemName).ToArray();
			// Item and group sync keys are fetched together in one batch call. The indexer lookups
			// below require the result to hold an entry for each requested key.
			IDictionary<string, object> expirationTimes = CacheStore.GetValues(syncItemNames.Concat(_syncGroupNames));
			var expiration = new ExpirationState(syncItemNames.Length);
			foreach (string itemName in itemNames) {
				object expiry = expirationTimes[GetSyncItemName(itemName)];
				// A stored timestamp must be a DateTime, or the unboxing cast throws.
				expiration.ItemsSyncTime.Add(itemName, (expiry != null ? (DateTime)expiry : DateTime.MinValue));
			}
			// Null entries are skipped, so groups that were never reset do not count.
			DateTime[] groupExpirations =
				_syncGroupNames
				.Select(syncGroupName => expirationTimes[syncGroupName])
				.Where(groupExpiration => groupExpiration != null)
				.Cast<DateTime>()
				.ToArray();
			if (groupExpirations.Length > 0) {
				expiration.MaxExpiredGroupTime = groupExpirations.Max();
			}
			return expiration;
		}

		#endregion

		public virtual IDictionary<string, object> GetValues(IEnumerable<string> keys) {
			ExpirationState expiration = null;
			// The expiration state is computed at most once, on the first key that has a local
			// value, and is shared by the remaining keys. Duplicate keys make ToDictionary throw.
			return keys.ToDictionary(
				key => key,
				key => GetValue(key, () => expiration ?? (expiration = GetExpirationState(new string[0])))
			);
		}

		public virtual void Initialize(IDictionary<string, string> parameters) { }

		#region Methods: Public

		/// <summary>
		/// Removes only the local copy and leaves CacheStore entries untouched.
		/// </summary>
		public virtual void Remove(string key) {
			LocalCache.Remove(key);
		}

		#endregion

	}

}

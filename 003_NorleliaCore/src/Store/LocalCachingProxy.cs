namespace Norlelia.Core.Store {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Keeps a local copy of each item and a sync time in CacheStore under "SyncItem:" + key. The
	/// local copy is reloaded when the shared time is newer.
	/// </summary>
	internal class LocalCachingProxy : LocalCachingProxyBase {
		#region Constructors: Public

		public LocalCachingProxy(LocalCacheStorage cache, params string[] groupNames)
			: base(cache, groupNames) {
		}

		#endregion

		#region Methods: Protected

		public override object this[string key] {
			get {
				ExpirationState state = GetExpirationState(new[] { key });
				DateTime syncTime = state.ItemsSyncTime[key];
				if (syncTime == DateTime.MinValue) {
					//no data in cachStore
					base.Remove(key);
					return null;
				}
				if (state.MaxExpiredGroupTime > syncTime) {
					//at least one of groups was reset, so clear local cache
					Remove(key);
					return null;
				}
				LocalCacheObject localItem = LocalCache[key];
				// A local copy synced at 12:00 with a shared sync time of 12:05 is reloaded and
				// stamped 12:05.
				if (localItem == null || (syncTime > localItem.SyncDate)) {
					//local data is outdated or absent, so renew cache form CacheStore
					localItem = new LocalCacheObject(CacheStore[key]) { SyncDate = syncTime };
					LocalCache[key] = localItem;
				}
				return localItem.Source;
			}
			set {
				var localItem = new LocalCacheObject(value);
				LocalCache[key] = localItem;
				string syncItemName = GetSyncItemName(key);
				//from set value (not from LocalCacheItem) to exclude bugs with reference type value in set method
				CacheStore[key] = localItem.Source;
				CacheStore[syncItemName] = localItem.SyncDate;
			}
		}

		#endregion

		#region Methods: Public

		public override void Remove(string key) {
			// Dropping the sync item makes other readers see MinValue and discard their own local
			// copies.
			base.Remove(key);
			CacheStore.Remove(GetSyncItemName(key));
			CacheStore.Remove(key);
		}

		#endregion
	}
}

/*
 * Values are written only to the local cache. Reads return them unless a group reset time in
 * CacheStore is later than the local copy's sync date.
 */
namespace Norlelia.Core.Store
{
	internal class LocalCachingOnlyProxy: LocalCachingProxyBase
	{
		#region Constructors: Public

		public LocalCachingOnlyProxy(LocalCacheStorage cache, params string[] groupNames): base(cache, groupNames) {}

		#endregion

		#region Methods: Protected

		public override object this[string key] {
			get {
				// No item names are passed, so only group reset times are fetched from CacheStore.
				return GetValue(key, () => GetExpirationState(new string[0]));
			}
			set {
				LocalCache[key] = new LocalCacheObject(value);
			}
		}

		#endregion
	}
}

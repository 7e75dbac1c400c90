/*
 * Base for cache wrappers that rewrite each key through TransformKey before passing reads, writes,
 * batch reads and removals to CacheStore, which must be set first. Locality is reported from the
 * wrapped store.
 */
namespace Norlelia.Core.Store
{
	using System.Collections.Generic;
	using System.Linq;

	public abstract class KeyTransformerProxy: ICacheStoreProxy
	{

		#region Methods: Protected

		protected abstract string TransformKey(string key);

		#endregion

		#region Properties: Public

		public virtual bool IsLocalCache {
			get {
				return CacheStore.IsLocalCache;
			}
		}

		#endregion

		#region Indexers: Public

		public object this[string key] {
			get {
				key = TransformKey(key);
				return CacheStore[key];
			}
			set {
				key = TransformKey(key);
				CacheStore[key] = value;
			}
		}

		public ICacheStore CacheStore { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Fetches all transformed keys in one call, then maps the results back to the caller's
		/// keys. With prefix "p:", key "a" is looked up as "p:a" and returned as "a". Duplicate
		/// input keys make Add throw, and the inner result must contain every transformed key.
		/// </summary>
		public IDictionary<string,object> GetValues(IEnumerable<string> keys) {
			IDictionary<string, object> dictionary = CacheStore.GetValues(keys.Select(TransformKey));
			var result = new Dictionary<string, object>(dictionary.Count);
			foreach (string key in keys) {
				result.Add(key, dictionary[TransformKey(key)]);
			}
			return result;
		}

		#endregion

		public void Remove(string key) {
			CacheStore.Remove(TransformKey(key));
		}

		public virtual void Initialize(IDictionary<string, string> parameters) { }
	}
}

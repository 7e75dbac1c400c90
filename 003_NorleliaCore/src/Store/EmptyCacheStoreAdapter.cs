/*
 * Cache store that keeps nothing: writes and removals are ignored, reads return null, and it
 * reports itself as not local.
 */
namespace Norlelia.Core.Store
{
	using System.Collections.Generic;

	public class EmptyCacheStoreAdapter : ICacheStore
	{

		public object this[string key] {
			get {
				return null;
			}
			set {
			}
		}

		public bool IsLocalCache {
			get {
				return false;
			}
		}

#pragma warning disable 618
		/// <summary>
		/// Passes the requested keys and a null raw result to AdjustRawGetValuesResult, since
		/// nothing is ever stored.
		/// </summary>
		public IDictionary<string, object> GetValues(IEnumerable<string> keys) {
			return keys.AdjustRawGetValuesResult(null);
		}
#pragma warning restore 618

		public void Remove(string key) { }

		public void Initialize(IDictionary<string, string> parameters) { }

	}
}

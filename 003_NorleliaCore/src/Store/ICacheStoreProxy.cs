/*
 * A cache store that also exposes a settable inner cache store.
 */
namespace Norlelia.Core.Store
{
	public interface ICacheStoreProxy : ICacheStore, IBaseStore
	{
		ICacheStore CacheStore { get; set; }
	}
}

/*
 * Binds the per-level provider to IDataStore items keyed by DataLevel values and adds no members
 * of its own.
 */
namespace Norlelia.Core.Store
{
	public class DataStoreProvider : BaseStoreProvider<IDataStore, DataLevel>
	{
	}
}

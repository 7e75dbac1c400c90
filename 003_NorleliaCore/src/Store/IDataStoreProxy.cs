namespace Norlelia.Core.Store
{
	/// <summary>
	/// Interface of the data storage proxy.
	/// </summary>
	public interface IDataStoreProxy : IDataStore, IBaseStore
	{
		/// <summary>
		/// The underlying storage.
		/// </summary>
		IDataStore DataStore {get; set; }

	}
}

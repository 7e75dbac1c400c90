namespace Norlelia.Core.Store
{
	/// <summary>
	/// Реализует хранилища данных
	/// </summary>
	public static class Store
	{

		/// <summary>
		/// Возвращает провайдер дефолтного хранилища данных
		/// </summary>
		public static DataStoreProvider Data { get { return _dataStore; } }

		/// <summary>
		/// Возвращает провайдер дефолтного кэш хранилища данных
		/// </summary>
		public static CacheStoreProvider Cache { get { return _cacheStore; } }

		#region Fileds: Private&Internal

		/// <summary>
		/// Created once per process. Both providers start with no stores, so each level must be
		/// assigned before its first read.
		/// </summary>
		private static readonly DataStoreProvider _dataStore = new DataStoreProvider();
		private static readonly CacheStoreProvider _cacheStore = new CacheStoreProvider();
		
		#endregion

	}

}

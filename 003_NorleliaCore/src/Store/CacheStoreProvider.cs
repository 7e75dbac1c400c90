namespace Norlelia.Core.Store
{
	using System;

	public class CacheStoreProvider: BaseStoreProvider<ICacheStore, CacheLevel>
	{
		/// <summary>
		/// Пустой кэш.
		/// </summary>
		private static readonly ICacheStore _emptyCacheStore = new EmptyCacheStoreAdapter();

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="CacheStoreProvider" />.
		/// </summary>
		public CacheStoreProvider() {
			// Every level starts with the shared empty store, so a lookup by any CacheLevel
			// returns a store even before one is configured.
			foreach (CacheLevel cache in Enum.GetValues(typeof(CacheLevel))) {
				this[cache] = _emptyCacheStore;
			}
		}

		/// <summary>
		/// Возвращает кэш-хранилище.
		/// </summary>
		public static ICacheStore Empty {
			get { return _emptyCacheStore; }
		}
	}
}

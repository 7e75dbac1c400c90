namespace Norlelia.Core.Store
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Principal;
	using System.Threading;

	public static class CacheStoreUtilities
	{
		#region Fields: Private

		/// <summary>
		/// Объект синхронизации при создании новой группы по установке времени синхронизации.
		/// </summary>
		private static readonly object _syncAddNewProxy = new object();

		/// <summary>
		/// Локальный кеш, с целью избегания множественного создания хранилищ для одинаковых объектов.
		/// </summary>
		private static readonly ICacheStore _localCache = new MemoryCacheStore(
			"LocalCacheProxy", GlobalAppSettings.MemoryCacheStoreSlidingExpiration);

		#endregion

		#region Methods: Private

		/// <summary>
		/// Получить идентификатор хранилища.
		/// </summary>
		/// <param name="cacheStore">Хранилище кеша.</param>
		/// <returns>Идентификатор.</returns>
		private static int GetCacheStoreIdentity(ICacheStore cacheStore) {
			// The identity is GetHashCode, so two distinct stores with equal hashes would share
			// proxies.
			return cacheStore.GetHashCode();
		}

		/// <summary>
		/// Получить идентификатор объекта по группе для локального кеша.
		/// </summary>
		/// <param name="source">Удаленное кеш-хранилище.</param>
		/// <param name="groupName">Наименование группы.</param>
		/// <param name="ignoreUserIdentity">True, если необходимо игнорировать идентификатор пользователя.</param>
		/// <returns>Идентификатор объекта.</returns>
		private static string BuildProxyIdentifier(ICacheStore source, string groupName, bool ignoreUserIdentity) {
			// The identifier combines the store hash, the group name and, unless ignored, the
			// user; for example "123-Grid-Forms/alice".
			string result = GetCacheStoreIdentity(source) + "-" + groupName;
			if (ignoreUserIdentity) {
				return result;
			}
			// The identity of the current thread's principal is used, so the same group yields
			// separate proxies for different users.
			IIdentity identity = Thread.CurrentPrincipal.Identity;
			return result + "-" + identity.AuthenticationType + "/" + identity.Name;
		}

		/// <summary>
		/// Получить хранилище-прокси для локального кеша.
		/// </summary>
		/// <param name="source">Кеш-хранилище.</param>
		/// <param name="groupName">Наименование группы при локализации хранилища.</param>
		/// <param name="createProxyMethod">Метод создания хранилища.</param>
		/// <param name="ignoreUserIdentity">True, если необходимо игнорировать идентификатор пользователя.</param>
		/// <returns>Хранилище.</returns>
		private static ICacheStoreProxy GetCacheProxy(this ICacheStore source, string groupName,
				Func<LocalCacheStorage, string, ICacheStoreProxy> createProxyMethod, bool ignoreUserIdentity) {
			string identifier = BuildProxyIdentifier(source, groupName, ignoreUserIdentity);
			// This lookup runs without the lock on the fast path; the check is repeated under the
			// lock so that only one proxy is created per identifier.
			object value = _localCache[identifier];
			if (value != null) {
				return (ICacheStoreProxy)value;
			}
			lock (_syncAddNewProxy) {
				var result = (ICacheStoreProxy)_localCache[identifier];
				if (result != null) {
					return result;
				}
				// The trailing colon keeps the prefix of one proxy's storage keys from also
				// matching another identifier that begins with it.
				string key = "LCStore:" + identifier + ":";
				result = createProxyMethod(new LocalCacheStorage(_localCache, key), groupName);
				// The root store is attached after construction, so GetRootStore can walk from the
				// proxy back to it.
				result.CacheStore = source;
				// Proxies live in a memory cache with sliding expiration, so an unused proxy may
				// be evicted and later rebuilt.
				_localCache[identifier] = result;
				return result;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Получить хеш группы.
		/// </summary>
		/// <param name="syncGroupName">Наименование группы.</param>
		/// <returns>Хеш группы.</returns>
		internal static string GetSyncGroupName(string syncGroupName) {
			return "SyncGroup:" + syncGroupName;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Возвращает хранилище для локального кеширования.
		/// </summary>
		/// <param name="source">Удаленное кеш-хранилище.</param>
		/// <param name="groupName">Наименование группы при локализации хранилища.</param>
		/// <returns>Хранилище для локального кеширования.</returns>
		public static ICacheStore WithLocalCaching(this ICacheStore source, string groupName) {
			// A store that is already local is returned unchanged rather than wrapped again.
			if (source.IsLocalCache) {
				return source;
			}
			return GetCacheProxy(source, groupName, (storage, name) => new LocalCachingProxy(storage, new[] { name }),
				false);
		}

		/// <summary>
		/// Возвращает хранилище для локального кеширования.
		/// </summary>
		/// <param name="source">Удаленное кеш-хранилище.</param>
		/// <returns>Хранилище для локального кеширования.</returns>
		public static ICacheStore WithLocalCaching(this ICacheStore source) {
			return WithLocalCaching(source, null);
		}

		/// <summary>
		/// Возвращает хранилище, работающее на принципах локального кеширования.
		/// </summary>
		/// <param name="source">Кеш-хранилище.</param>
		/// <param name="groupName">Наименование группы при локализации хранилища.</param>
		/// <param name="ignoreUserIdentity">True, если необходимо игнорировать идентификатор пользователя.</param>
		/// <returns>Локализованное в памяти хранилище.</returns>
		public static ICacheStore WithLocalCachingOnly(this ICacheStore source, string groupName, bool ignoreUserIdentity = false) {
			// Local-only caching requires a group name, unlike WithLocalCaching, which accepts
			// null.
			if (string.IsNullOrWhiteSpace(groupName)) {
				throw new ArgumentException("groupName");
			}
			if (source.IsLocalCache) {
				return source;
			}
			return GetCacheProxy(source, groupName, (storage, name) => new LocalCachingOnlyProxy(storage, new[] { name }),
				ignoreUserIdentity);
		}

		/// <summary>
		/// Устанавливает время синхронизации для группы.
		/// </summary>
		/// <param name="source">Кеш-хранилище.</param>
		/// <param name="groupName">Наименование группы.</param>
		public static void ExpireGroup(this ICacheStore source, string groupName) {
			// The stored value is the expiry moment, one millisecond after now, written under the
			// group's sync key.
			source[GetSyncGroupName(groupName)] = DateTime.UtcNow.AddMilliseconds(1.0);
		}

		/// <summary>
		/// Устанавливает или удаляет значение в хранилище.
		/// </summary>
		/// <param name="source">Кеш-хранилище.</param>
		/// <param name="key">Наименование параметра.</param>
		/// <param name="value">Значение. Если значение null, то параметр удаляется из хранилища.</param>
		public static void SetOrRemoveValue(this ICacheStore source, string key, object value) {
			if (value == null) {
				source.Remove(key);
			} else {
				source[key] = value;
			}
		}

		/// <summary>
		/// Возвращает значение из хранилища по ключу.
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого значения.</typeparam>
		/// <param name="source">Источник данных.</param>
		/// <param name="key">Ключ.</param>
		public static T GetValue<T>(this IBaseStore source, string key) where T : class {
			// A missing key yields null; a stored value of another type throws
			// InvalidCastException.
			return (T)source[key];
		}

		/// <summary>
		/// Возвращает значение по ключу или же defaultValue, если значение не обнаружено.
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого значения.</typeparam>
		/// <param name="source">Источник данных.</param>
		/// <param name="key">Ключ.</param>
		/// <param name="defaultValue">Значение по умолчанию.</param>
		/// <returns>Значение или значение defaultValue.</returns>
		public static T GetValue<T>(this IBaseStore source, string key, T defaultValue) {
			object result = source[key];
			// A stored value of a different type throws InvalidCastException instead of returning
			// the default.
			return result == null ? defaultValue : (T)result;
		}

		/// <summary>
		/// Возвращает и удаляет значение из хранилища.
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого значения.</typeparam>
		/// <param name="source">Источник данных.</param>
		/// <param name="key">Ключ.</param>
		/// <returns>Значение.</returns>
		public static T Pop<T>(this IDataStore source, string key) where T : class {
			object result = source[key];
			if (result == null) {
				return null;
			}
			// The read and the removal are separate calls, so two concurrent callers may both get
			// the same value.
			source.Remove(key);
			return (T)result;
		}

		public static IDictionary<string, object> GetValues(this ICacheStore source, params string[] keys) {
			// The cast selects the IEnumerable overload, so this call does not recurse into
			// itself.
			return source.GetValues((IEnumerable<string>)keys);
		}

		/// <summary>
		/// Получить корневое кеш-хранилище.
		/// </summary>
		/// <param name="source">Кеш-хранилище.</param>
		/// <returns>Корневое кеш-хранилище.</returns>
		public static ICacheStore GetRootStore(this ICacheStore source) {
			ICacheStore result = source;
			ICacheStoreProxy proxyResult;
			// The loop follows CacheStore links until it reaches a store that is not a proxy.
			while ((proxyResult = result as ICacheStoreProxy) != null) {
				result = proxyResult.CacheStore;
			}
			return result;
		}

		/// <summary>
		/// Получить корневое источник данных.
		/// </summary>
		/// <param name="source">Источник данных.</param>
		/// <returns>Корневой источник данных.</returns>
		public static IDataStore GetRootStore(this IDataStore source) {
			IDataStore result = source;
			IDataStoreProxy proxyResult;
			while ((proxyResult = result as IDataStoreProxy) != null) {
				result = proxyResult.DataStore;
			}
			return result;
		}

		/// <summary>
		/// Адаптирует значения для операции GetValues в случае, если запрашиваемых ключей больше, чем пришло
		/// значений в результате выполнения операции GetValues.
		/// </summary>
		/// <param name="keys">Запрашиваемые ключи.</param>
		/// <param name="rawGetValuesResult">Значения из кеш-хранилища.</param>
		/// <returns>Адаптированные значения.</returns>
		public static IDictionary<string, object> AdjustRawGetValuesResult(this IEnumerable<string> keys,
				IDictionary<string, object> rawGetValuesResult) {
			string[] keysArray = keys.ToArray();
			// A null result maps every requested key to null.
			if (rawGetValuesResult == null) {
				return keysArray.ToDictionary(key => key, key => (object)null);
			}
			// Equal counts are trusted as complete, so the keys themselves are not compared.
			if (rawGetValuesResult.Count == keysArray.Length) {
				return rawGetValuesResult;
			}
			// A read-only result is copied before the missing keys are added as null.
			IDictionary<string, object> result = rawGetValuesResult.IsReadOnly
				? new Dictionary<string, object>(rawGetValuesResult)
				: rawGetValuesResult;
			foreach (string key in keysArray) {
				if (!result.ContainsKey(key)) {
					result.Add(key, null);
				}
			}
			return result;
		}

		#endregion
	}
}

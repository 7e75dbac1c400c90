namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Store;

	/// <summary>
	/// Представляет класс постоянного хранилища, которое предоставляет доступ к данным,
	/// расположенным в таблице <see cref="SysPersistentStore"/> или хранилищу ключ-значение в
	/// памяти.
	/// </summary>
	/// <remarks>Класс служит для вынесения часто используемых функций.</remarks>
	public class PersistentStore : IBaseStore
	{

		#region Constants: Private

		/// <summary>
		/// Prefix of every cache key, so the keys read as PS:storage[:group][:key].
		/// </summary>
		private const string _redisStorageName  = "PS";

		#endregion

		#region Fields: Private

		private readonly PersistentStoreDBProvider _dataStoreProvider;

		private readonly string _pathPrefix;

		private readonly ICacheStore _cacheStore;		

		#endregion

		#region Constructors: Internal

		internal PersistentStore(ICacheStore cacheStore, PersistentStoreDBProvider persistentStoreDBProvider) {
			_dataStoreProvider = persistentStoreDBProvider;
			_cacheStore = cacheStore;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="PersistentStore"/> с заданным типом
		/// хранилища, подключением к базе данных и ключом кэша.
		/// </summary>
		/// <param name="storage">Тип хранилища. Должен быть наследником <see cref="SysPersistentStore"/>.</param>
		/// <param name="userConnection">Подключение к базе данных. <see cref="UserConnection"/>.</param>
		/// <param name="storageKey">
		/// Значение ключа, по которому запрашиваются данные будет являться префиксом в реальном
		/// ключе для хранилища.
		/// </param>
		/// <param name="cacheStore">Кэш-хранилище.</param>
		/// <exception cref="UnsupportedTypeException">
		/// Исключение срабатывает, если тип хранилища не является наследником <see cref="SysPersistentStore"/>.
		/// </exception>
		public PersistentStore(Type storage, UserConnection userConnection, string storageKey = null, ICacheStore cacheStore = null) {
			// Only SysPersistentStore types or their subclasses are accepted. The type name also
			// names the storage for the database provider.
			if (!typeof(SysPersistentStore).IsAssignableFrom(storage)) {
				throw new UnsupportedTypeException(storage);
			}
			// With no storageKey the type name is used. Example: storageKey "Settings" gives the
			// prefix "PS:Settings".
			_pathPrefix = _redisStorageName + ":" + ((storageKey.IsNullOrEmpty()) ? storage.Name : storageKey);
			_cacheStore = cacheStore ?? Store.Store.Cache[CacheLevel.Application];
			// When the application cache is only an empty adapter, a local in-memory store is used
			// instead, so values are still kept between calls.
			if(_cacheStore is EmptyCacheStoreAdapter) {
				_cacheStore = new MemoryCacheStore(GetType().Name, TimeSpan.Zero);
			}
			_dataStoreProvider = new PersistentStoreDBProvider(userConnection, storage.Name);
		}

		#endregion

		#region Properties: Public

		public ICacheStore CacheStore {
			get {
				return _cacheStore;
			}
		}
		
		public object this[string key] {
			get {
				return GetValue(key);
			}
			set {
				SetValue(key, value);
			}
		}

		public object this[string key, string groupKey]	{
			get {
				return GetValue(key, groupKey);
			}
			set {
				SetValue(key, value, groupKey);
			}
		}

		/// <summary>
		/// Guid group keys are upper-cased so that get, set and remove build the same path.
		/// </summary>
		public object this[string key, Guid groupKey] {
			get {
				return GetValue(key, FormatGuidKey(groupKey));
			}
			set {
				SetValue(key, value, FormatGuidKey(groupKey));
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Возвращает полный путь до ключа в соответствии с правилом формирования.
		/// </summary>
		/// <param name="groupKey">Ключ группы, по которому запрашиваются данные. </param>
		/// <param name="key">Ключ, по которому запрашиваются данные.</param>
		/// <exception cref="ArgumentNullException">
		/// Необходимо указать хотя бы один параметр из двух <paramref name="groupKey"/>
		/// и <paramref name="key"/>.
		/// </exception>
		private string GetKeyFullPath(string groupKey, string key) {
			// At least one of the two parts is required. Example: prefix "PS:Settings", group "G",
			// key "K" gives "PS:Settings:G:K"; with no group it gives "PS:Settings:K".
			if (groupKey.IsNullOrEmpty() && key.IsNullOrEmpty()) {
				throw new ArgumentNullException(new LocalizableString("Norlelia.Core",
					"PersistentStore.Exception.FunctionKeyGroupArgumentsAreUndefined"));
			}
			return _pathPrefix + (groupKey.IsNullOrEmpty() ? string.Empty : ":" + groupKey) +
				(key.IsNullOrEmpty() ? string.Empty : ":" + key);
		}

		/// <summary>
		/// Сохраняет и возвращает значения, закэшированные по конкретному ключу <paramref name="groupKey"/>
		/// или из базы данных.
		/// </summary>
		/// <param name="groupKey">Ключ группы, по которому запрашиваются данные.</param>
		/// <param name="key">Ключ, по которому запрашиваются данные.</param>
		/// <returns>Значения, закэшированные по конкретному ключу <paramref name="groupKey"/>
		/// или из базы данных.</returns>
		/// <exception cref="ArgumentNullException">
		/// Исключение срабатывает, если ключ группы <paramref name="groupKey"/> и 
		/// ключ <paramref name="key"/> не определены.
		/// </exception>
		private IDictionary<string, object> GetDataFromDB(string groupKey, string key) {
			if (groupKey.IsNullOrEmpty() && key.IsNullOrEmpty()) {
				throw new ArgumentNullException(new LocalizableString("Norlelia.Core",
					"PersistentStore.Exception.FunctionKeyGroupArgumentsAreUndefined"));
			}
			var result = new Dictionary<string, object>();
			// A whole group is loaded only when key is exactly null. An empty key with a group
			// falls through and loads nothing.
			if (!groupKey.IsNullOrEmpty() && key == null) {
				IDictionary<string, object> groupValues = _dataStoreProvider.GetGroup(groupKey);
				foreach (var item in groupValues) {
					// Nulls are cached as DBNull so that a stored null differs from a missing
					// cache entry (null), and the database is not read again for it.
					object cacheValue = item.Value ?? DBNull.Value;
					string path = GetKeyFullPath(groupKey, item.Key);
					result.Add(path, cacheValue);
					_cacheStore[path] = cacheValue;
				}
			} else if (!key.IsNullOrEmpty()) {
				object value = _dataStoreProvider.Get(key, groupKey);
				object cacheValue = value ?? DBNull.Value;
				string path = GetKeyFullPath(groupKey, key);
				result.Add(path, cacheValue);
				_cacheStore[path] = cacheValue;
			}
			return result;
		}

		private string FormatGuidKey(Guid key) {
			return key.ToString().ToUpper();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Инициализирует объект параметрами и ресурсами.
		/// </summary>
		/// <param name="parameters">Параметры.</param>
		public void Initialize(IDictionary<string, string> parameters) {
			// Заглушка.
		}

		/// <summary>
		/// Удаляет значения заданной группы и ее ключа.
		/// </summary>
		/// <param name="groupKey">Ключ группы сохраняемых данных.</param>
		public void RemoveGroup(string groupKey) {
			IDictionary<string, object> groupValues = _dataStoreProvider.GetGroup(groupKey);
			_dataStoreProvider.RemoveGroup(groupKey);
			// The group's own path and the entries cached under the group's individual keys are
			// removed from the cache.
			foreach (var item in groupValues) {
				_cacheStore.Remove(GetKeyFullPath(groupKey, item.Key));
			}
			_cacheStore.Remove(GetKeyFullPath(groupKey, null));
		}

		/// <summary>
		/// Удаляет данные в постоянном хранилище по заданному ключу. Отсутствие значения для
		/// заданного ключа не расценивается как исключение.
		/// </summary>
		/// <param name="key">Ключ для которого выполняется удаление данных.</param>
		public void Remove(string key) {
			Remove(key, null);
		}

		/// <summary>
		/// Удаляет данные в постоянном хранилище по заданному ключу в заданной группе.
		/// Отсутствие значения для заданного ключа не расценивается как исключение.
		/// </summary>
		/// <param name="key">Ключ для которого выполняется удаление данных.</param>
		/// <param name="groupKey">Ключ группы сохраняемых данных.</param>
		public void Remove(string key, string groupKey) {
			_dataStoreProvider.Remove(key, groupKey);
			_cacheStore.Remove(GetKeyFullPath(groupKey, key));
		}

		/// <summary>
		/// Удаляет данные в постоянном хранилище по заданному ключу в заданной группе.
		/// Отсутствие значения для заданного ключа не расценивается как исключение.
		/// </summary>
		/// <param name="key">Ключ для которого выполняется удаление данных.</param>
		/// <param name="groupKey">Ключ группы сохраняемых данных.</param>
		public void Remove(string key, Guid groupKey) {
			Remove(key, FormatGuidKey(groupKey));
		}
		
		/// <summary>
		/// Возвращает словарь по заданным ключам.
		/// </summary>
		/// <param name="keys">Ключи массива.</param>
		public IDictionary<string, object> GetValues(IEnumerable<string> keys) {
			// Each key is read on its own with no group. Duplicate keys make ToDictionary throw.
			return keys.ToDictionary(key => key, key => GetValue(key));
		}

		/// <summary>
		/// Возвращает объект хранилища <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения, возвращает значение по умолчанию.
		/// </summary>
		/// <param name="key">Ключ хранилища. </param>
		/// <param name="groupKey">Ключ группы.</param>
		public object GetValue(string key, string groupKey = null) {
			string fullKey = GetKeyFullPath(groupKey, key);
			// A cache miss goes to the database. The database read also fills the cache, including
			// with DBNull for absent values.
			object result = _cacheStore[fullKey];
			if (result == null && !GetDataFromDB(groupKey, key).TryGetValue(fullKey, out result)) {
				return null;
			}
			// The cached DBNull marker is turned back into null for callers.
			return result is DBNull ? null : result;
		}

		/// <summary>
		/// Возвращает объект хранилища <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения, возвращает значение по умолчанию <paramref name="defaultValue"/>.
		/// </summary>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="groupKey">Ключ группы.</param>
		/// <param name="defaultValue">Значение по умолчанию.</param>
		public object GetValue(string key, string groupKey, object defaultValue) {
			return GetValue(key, groupKey) ?? defaultValue;
		}

		/// <summary>
		/// Возвращает объект хранилища <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения, возвращает значение по умолчанию <paramref name="defaultValue"/>.
		/// </summary>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="groupKey">Ключ группы.</param>
		/// <param name="defaultValue">Значение по умолчанию.</param>
		public object GetValue(string key, Guid groupKey, object defaultValue) {
			return GetValue(key, FormatGuidKey(groupKey), defaultValue);
		}

		/// <summary>
		/// Возвращает значение хранилища заданного типа <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения по указанному ключу возвращается <code>null</code>.
		/// </summary>
		/// <typeparam name="T">Тип значения.</typeparam>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="groupKey">Ключ группы.</param>
		/// <returns>Значение тип <paramref name="T"/>.</returns>
		public T GetValue<T>(string key, string groupKey = null) {
			// For a value type T, a missing value (null) makes this cast throw. Use the overload
			// with defaultValue in that case.
			return (T)GetValue(key, groupKey);
		}

		/// <summary>
		/// Возвращает значение хранилища заданного типа <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения по указанному ключу возвращается <code>null</code>.
		/// </summary>
		/// <typeparam name="T">Тип значения.</typeparam>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="groupKey">Ключ группы.</param>
		/// <returns>Значение тип <paramref name="T"/>.</returns>
		public T GetValue<T>(string key, Guid groupKey) {
			return GetValue<T>(key, FormatGuidKey(groupKey));
		}

		/// <summary>
		/// Возвращает значение хранилища заданного типа <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения по указанному ключу возвращается значение по умолчанию
		/// <paramref name="defaultValue"/>.
		/// </summary>
		/// <typeparam name="T">Тип значения.</typeparam>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="groupKey">Ключ группы.</param>
		/// <param name="defaultValue">Значение по умолчанию.</param>
		/// <returns>Значение типа <paramref name="T"/>.</returns>
		public T GetValue<T>(string key, string groupKey, T defaultValue) {
			object value = GetValue(key, groupKey);
			if (value != null) {
				return (T)value;
			}
			return defaultValue;
		}


		/// <summary>
		/// Возвращает значение хранилища заданного типа <paramref name="key"/> и <paramref name="groupKey"/>.
		/// При отсутствии значения по указанному ключу возвращается значение по умолчанию
		/// <paramref name="defaultValue"/>.
		/// </summary>
		/// <typeparam name="T">Тип значения.</typeparam>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="groupKey">Ключ группы.</param>
		/// <param name="defaultValue">Значение по умолчанию.</param>
		public T GetValue<T>(string key, Guid groupKey, T defaultValue) {
			return GetValue<T>(key, FormatGuidKey(groupKey), defaultValue);
		}

		/// <summary>
		/// Устанавливает значение <paramref name="value"/> <paramref name="key"/> и <paramref name="groupKey"/> хранилища.
		/// </summary>
		/// <param name="key">Ключ хранилища.</param>
		/// <param name="value">Значение.</param>
		/// <param name="groupKey">Ключ группы.</param>
		public void SetValue(string key, object value, string groupKey = null) {
			// The database is written first. If that call throws, the cache is left unchanged.
			_dataStoreProvider.Add(key, value, groupKey);
			object cacheValue = value ?? DBNull.Value;
			_cacheStore[GetKeyFullPath(groupKey, key)] = cacheValue;
		}
		#endregion
	}
}

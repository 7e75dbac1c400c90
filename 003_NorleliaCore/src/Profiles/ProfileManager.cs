namespace Norlelia.Core.Profiles
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	/// <summary>
	/// Класс, отвечающий за сохранение настроек пользовательского интерфейса в базе данных на сервере.
	/// </summary>
	public class ProfileManager
	{

		#region Fields: Private

		/// <summary>
		/// Объект для синхронизации при записи профиля.
		/// </summary>
		private static readonly object _saveProfileSyncObject = new object();

		/// <summary>
		/// Флаг означающий необходимо создать шаблон запроса выборки нужных записей.
		/// </summary>
		private bool _isProfileDataSelectCreated;

		/// <summary>
		/// Механизм запросов к базе данных.
		/// </summary>
		private DBEngine _dbEngine;

		/// <summary>
		/// Параметр запроса выборки/апдейта/инсерта идентификатора записи.
		/// </summary>
		private QueryParameter _idParameter;

		/// <summary>
		/// Параметр запроса выборки текущей даты.
		/// </summary>
		private QueryParameter _currentDateTimeParameter;

		/// <summary>
		/// Параметр запроса выборки/апдейта/инсерта идентификатора контакта - клиента являющегося владельцем данного
		/// профиля.
		/// </summary>
		private QueryParameter _contactIdParameter;

		/// <summary>
		/// Параметр запроса выборки/апдейта/инсерта идентификатора модуля пользовательского интерфейса.
		/// </summary>
		private QueryParameter _objectUIdParameter;

		/// <summary>
		/// Параметр запроса выборки/апдейта/инсерта ключа настройки профиля (для прямых модулей равен пустой строке,
		/// для таблиц равет названию колонки).
		/// </summary>
		private QueryParameter _keyParameter;

		/// <summary>
		/// Параметр запроса выборки/апдейта/инсерта данных профиля.
		/// </summary>
		private QueryParameter _objectDataParameter;

		/// <summary>
		/// Шаблон запроса выборки записи используемой профилем, если объектом профиля является колонка.
		/// </summary>
		private Select _selectWithKeyIsEqualCondition;

		/// <summary>
		/// Шаблон запроса выборки записи используемой профилем, если объектом профиля является страница.
		/// </summary>
		private Select _selectWithKeyIsNullCondition;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Сериализатор.
		/// </summary>
		public JsonProfileSerializer ProfileSerializer { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Создает шаблон запроса выборки записи, если он еще не был создан.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		private void CreateProfileDataSelect(UserConnection userConnection) {
			// The engine is kept so that later Apply and Clear calls can check
			// IsEmptyStringEqualNull without the connection.
			_dbEngine = userConnection.DBEngine;
			_contactIdParameter = new QueryParameter("contactId", Guid.Empty);
			_objectUIdParameter = new QueryParameter("objectId", Guid.Empty);
			_keyParameter = new QueryParameter("key", string.Empty);

			// This template is used for column-level keys, and for empty keys when the database
			// keeps empty strings distinct from null.
			_selectWithKeyIsEqualCondition =
				new Select(userConnection)
					.Column("Id")
					.Column("ObjectData")
				.From("SysProfileData")
				.Where("ContactId")
					.IsEqual(_contactIdParameter)
				.And("ObjectId")
					.IsEqual(_objectUIdParameter)
				.And("Key")
					.IsEqual(_keyParameter) as Select;

			// This template is used on engines that store an empty string as null, where Key = ''
			// would never match the page-level row.
			_selectWithKeyIsNullCondition = 
				new Select(userConnection)
					.Column("Id")
					.Column("ObjectData")
				.From("SysProfileData")
				.Where("ContactId")
					.IsEqual(_contactIdParameter)
				.And("ObjectId")
					.IsEqual(_objectUIdParameter)
				.And("Key")
					.IsNull() as Select;

			// Both templates are built against the first connection passed in and reused while the
			// flag stays set; a save clears the flag so they are rebuilt.
			_isProfileDataSelectCreated = true;
		}

		/// <summary>
		/// Создает шаблон запроса обновления записи.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		/// <param name="isNullFilter">Фильтр записи содержавший параметр равный null.</param>
		private Update CreateProfileDataUpdate(UserConnection userConnection, bool isNullFilter) {
			// The update and insert builders replace the shared parameter fields, so the select
			// templates no longer point at the current parameter objects; that is why the save
			// path clears the creation flag.
			_currentDateTimeParameter = new QueryParameter("dateTime", userConnection.CurrentUser.GetCurrentDateTime(), "DateTime");
			_contactIdParameter = new QueryParameter("contactId", Guid.Empty);
			_objectUIdParameter = new QueryParameter("objectId", Guid.Empty);
			_keyParameter = new QueryParameter("key", string.Empty);
			// The empty stream is only a typed placeholder; the serialized profile is assigned to
			// Value before Execute.
			_objectDataParameter = new QueryParameter("objectData", new MemoryStream());

			Update update = 
				new Update(userConnection, "SysProfileData")
					.Set("ModifiedOn", _currentDateTimeParameter)
					.Set("ModifiedById", _contactIdParameter)
					.Set("ObjectData", _objectDataParameter)
				.Where("ContactId")
					.IsEqual(_contactIdParameter)
				.And("ObjectId")
					.IsEqual(_objectUIdParameter) as Update;
			// A null or empty key matches Key IS NULL only on engines that store empty strings as
			// null; elsewhere it compares with the key parameter.
			if (isNullFilter && userConnection.DBEngine.IsEmptyStringEqualNull) {
				return update.And("Key").IsNull() as Update;
			}
			return update.And("Key").IsEqual(_keyParameter) as Update;
		}

		/// <summary>
		/// Создает шаблон запроса вставки новой записи.
		/// </summary>
		/// <param name="userConnection">Пользовательское подключение к БД.</param>
		private Insert CreateProfileDataInsert(UserConnection userConnection) {
			_currentDateTimeParameter = new QueryParameter("dateTime", userConnection.CurrentUser.GetCurrentDateTime(), "DateTime");
			_idParameter = new QueryParameter("id", Guid.Empty);
			_contactIdParameter = new QueryParameter("contactId", Guid.Empty);
			_objectUIdParameter = new QueryParameter("objectId", Guid.Empty);
			_keyParameter = new QueryParameter("key", string.Empty);
			_objectDataParameter = new QueryParameter("objectData", new MemoryStream());

			Insert insert =
				new Insert(userConnection)
					.Into("SysProfileData")
					.Set("Id", _idParameter)
					.Set("CreatedOn", _currentDateTimeParameter)
					.Set("ModifiedOn", _currentDateTimeParameter)
					.Set("CreatedById", _contactIdParameter)
					.Set("ModifiedById", _contactIdParameter)
					.Set("ContactId", _contactIdParameter)
					.Set("ObjectId", _objectUIdParameter)
					.Set("Key", _keyParameter)
					.Set("ObjectData", _objectDataParameter);
			return insert;
		}

		/// <summary>
		/// Выполняет сохранение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Сохраняемы профиль.</param>
		/// <param name="sourceUId">Идентификатор объекта с которым ассоциирован профиль.</param>
		/// <param name="key">Ключ блока профиля.</param>
		/// <returns>Признак сохранения профиля.</returns>
		private bool SaveProfileInternal(UserConnection userConnection, IProfileSerializable source, Guid sourceUId, string key) {
			// The lock is static, so saves from every ProfileManager instance are serialized,
			// because they share the pattern of rebuilding and refilling parameter fields.
			lock (_saveProfileSyncObject) {
				// The builders below overwrite the parameter fields, so the next Apply or Clear
				// must rebuild its select templates and bind to fresh parameters.
				_isProfileDataSelectCreated = false;
				// This is an upsert: the update runs first, and an insert follows only when no row
				// was affected.
				Update update = CreateProfileDataUpdate(userConnection, string.IsNullOrEmpty(key));
				_contactIdParameter.Value = userConnection.CurrentUser.ContactId;
				_objectUIdParameter.Value = sourceUId;
				_keyParameter.Value = key;
				// The profile is serialized separately for update and insert, because the first
				// stream is disposed when its using block ends.
				using (Stream memoryStream = ProfileSerializer.Serialize(source)) {
					_objectDataParameter.Value = memoryStream;
					memoryStream.Flush();
					if (update.Execute() > 0) {
						return true;
					}
				}
				Insert insert = CreateProfileDataInsert(userConnection);
				_contactIdParameter.Value = userConnection.CurrentUser.ContactId;
				_objectUIdParameter.Value = sourceUId;
				_keyParameter.Value = key;
				using (Stream memoryStream = ProfileSerializer.Serialize(source)) {
					_objectDataParameter.Value = memoryStream;
					memoryStream.Flush();
					// Each inserted row gets a new random Id, so the row is identified only by
					// contact, object and key.
					_idParameter.Value = Guid.NewGuid();
					return insert.Execute() > 0;
				}
			}
		}

		/// <summary>
		/// Выполняет применение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Выбираемый профиль.</param>
		/// <param name="sourceUId">Идентификатор объекта с которым ассоциирован профиль.</param>
		/// <param name="key">Ключ блока профиля.</param>
		private void ApplyProfileInternal(UserConnection userConnection, IProfileSerializable source, Guid sourceUId, string key) {
			// The select templates and their parameters are built lazily, and again after any save
			// has reset the flag.
			if (!_isProfileDataSelectCreated) {
				CreateProfileDataSelect(userConnection);
			}
			_contactIdParameter.Value = userConnection.CurrentUser.ContactId;
			_objectUIdParameter.Value = sourceUId;
			_keyParameter.Value = key;
			Select select = _dbEngine.IsEmptyStringEqualNull && string.IsNullOrEmpty(key)
				? _selectWithKeyIsNullCondition
				: _selectWithKeyIsEqualCondition;
			SysProfileData sysProfileData = new SysProfileData(userConnection);
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					// If several rows match, each Load overwrites the previous one, so the last
					// row read wins.
					while (reader.Read()) {
						sysProfileData.Load(reader);
					}
				}
			}
			// When no row was found, or ObjectData is null, the source is left untouched.
			if (!sysProfileData.GetIsColumnValueLoaded("ObjectData") || sysProfileData.GetBytesValue("ObjectData") == null) {
				return;
			}
			using (Stream stream = sysProfileData.GetStreamValue("ObjectData")) {
				ProfileSerializer.Deserialize(source, stream);
				stream.Flush();
			}
		}

		/// <summary>
		/// Проверить наличие <see cref="ProfileManager.ProfileSerializer"/>. Если не установлен вызывает
		/// исключение <see cref="NullOrEmptyException"/>.
		/// </summary>
		private void CheckProfileSerializer() {
			// Every public Apply and Save path checks this, because serialization needs a
			// serializer; the Clear methods do not.
			if (ProfileSerializer == null) {
				throw new NullOrEmptyException(new LocalizableString(
					"Norlelia.Core", "ProfileManager.Exception.ProfileSerializerIsNull"));
			}
		}

		#endregion

		#region Methods: Public

		#region Methods: Apply

		/// <summary>
		/// Выполняет применение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Выбираемый профиль.</param>
		/// <param name="sourceUId">Идентификатор объекта с которым ассоциирован профиль.</param>
		/// <param name="key">Ключ блока профиля.</param>
		public void ApplyProfile(UserConnection userConnection, IProfileSerializable source, Guid sourceUId, string key) {
			userConnection.CheckArgumentNull("userConnection");
			// The overload without sourceUId stores and looks up the profile under source.UId.
			source.CheckArgumentNull("source");
			CheckProfileSerializer();
			ApplyProfileInternal(userConnection, source, sourceUId, key);
		}

		/// <summary>
		/// Выполняет применение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Выбираемый профиль.</param>
		public void ApplyProfile(UserConnection userConnection, IProfileSerializable source) {
			ApplyProfile(userConnection, source, string.Empty);
		}

		/// <summary>
		/// Выполняет применение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Выбираемый профиль.</param>
		/// <param name="key">Ключ блока профиля.</param>
		public void ApplyProfile(UserConnection userConnection, IProfileSerializable source, string key) {
			userConnection.CheckArgumentNull("userConnection");
			source.CheckArgumentNull("source");
			CheckProfileSerializer();
			ApplyProfileInternal(userConnection, source, source.UId, key);
		}

		#endregion

		#region Methods: Save

		/// <summary>
		/// Выполняет сохранение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Сохраняемы профиль.</param>
		/// <returns>Признак сохранения профиля.</returns>
		public bool SaveProfile(UserConnection userConnection, IProfileSerializable source) {
			return SaveProfile(userConnection, source, string.Empty);
		}

		/// <summary>
		/// Выполняет сохранение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Сохраняемы профиль.</param>
		/// <param name="key">Ключ блока профиля.</param>
		/// <returns>Признак сохранения профиля.</returns>
		public bool SaveProfile(UserConnection userConnection, IProfileSerializable source, string key) {
			userConnection.CheckArgumentNull("userConnection");
			source.CheckArgumentNull("source");
			CheckProfileSerializer();
			return SaveProfileInternal(userConnection, source, source.UId, key);
		}

		/// <summary>
		/// Выполняет сохранение профиля пользовательского интерфейса.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="source">Сохраняемы профиль.</param>
		/// <param name="sourceUId">Идентификатор объекта с которым ассоциирован профиль.</param>
		/// <param name="key">Ключ блока профиля.</param>
		/// <returns>Признак сохранения профиля.</returns>
		public bool SaveProfile(UserConnection userConnection, IProfileSerializable source, Guid sourceUId, string key) {
			userConnection.CheckArgumentNull("userConnection");
			source.CheckArgumentNull("source");
			CheckProfileSerializer();
			return SaveProfileInternal(userConnection, source, sourceUId, key);
		}

		#endregion

		#region Methods: Clear

		/// <summary>
		/// Запускает процесс очищения профиля для определенного объекта.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		/// <param name="source">Объект чей профиль будет очищен.</param>
		/// <param name="key">Ключ настроек.</param>
		public void ClearProfile(UserConnection userConnection, IProfileSerializable source, string key) {
			if (!_isProfileDataSelectCreated) {
				CreateProfileDataSelect(userConnection);
			}
			_contactIdParameter.Value = userConnection.CurrentUser.ContactId;
			_objectUIdParameter.Value = source.UId;
			_keyParameter.Value = key;
			Select select = _dbEngine.IsEmptyStringEqualNull && string.IsNullOrEmpty(key)
				? _selectWithKeyIsNullCondition
				: _selectWithKeyIsEqualCondition;
			SysProfileData sysProfileData = new SysProfileData(userConnection);
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						sysProfileData.Load(reader);
					}
				}
			}
			// When no row matched, Id is not loaded, so nothing is deleted; when several matched,
			// only the last one loaded is deleted.
			if (sysProfileData.GetIsColumnValueLoaded("Id")) {
				sysProfileData.Delete();
			}
		}

		/// <summary>
		/// Запускает процесс очищения профиля для определенного объекта.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		/// <param name="sourceUId">Идентификатор объекта чей профиль будет очищен.</param>
		/// <param name="key">Ключ настроек.</param>
		public void ClearProfile(UserConnection userConnection, Guid sourceUId, string key) {
			if (!_isProfileDataSelectCreated) {
				CreateProfileDataSelect(userConnection);
			}
			_contactIdParameter.Value = userConnection.CurrentUser.ContactId;
			_objectUIdParameter.Value = sourceUId;
			_keyParameter.Value = key;
			Select select = _dbEngine.IsEmptyStringEqualNull && string.IsNullOrEmpty(key)
				? _selectWithKeyIsNullCondition
				: _selectWithKeyIsEqualCondition;
			SysProfileData sysProfileData = new SysProfileData(userConnection);
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						sysProfileData.Load(reader);
					}
				}
			}
			if (sysProfileData.GetIsColumnValueLoaded("Id")) {
				sysProfileData.Delete();
			}
		}

		/// <summary>
		/// Запускает процесс очищения профилей для определенных объектов.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		/// <param name="sourceUIds">Идентификаторы объектов чьи профили будут очищены.</param>
		public void ClearProfile(UserConnection userConnection, IEnumerable<Guid> sourceUIds) {
			Collection<QueryParameter> queryParameters = new Collection<QueryParameter>();
			// Each Id becomes an unnamed parameter in the IN list; only rows of the current user's
			// contact are deleted.
			foreach (Guid id in sourceUIds) {
				queryParameters.Add(new QueryParameter(id));
			}
			Delete delete = new Delete(userConnection)
				.From("SysProfileData")
				.Where("ContactId")
					.IsEqual(new QueryParameter("contactId", userConnection.CurrentUser.ContactId))
				.And("ObjectId")
					.In(queryParameters) as Delete;
			delete.InitializeParameters();
			delete.Execute();
		}

		/// <summary>
		/// Выполняет очистку профиля пользователя.
		/// </summary>
		/// <param name="userConnection">Подключение к БД.</param>
		/// <param name="clearAll">Очищать все профили (если флаг равен true) или стандартные (если флаг равен false).</param>
		public void ClearProfile(UserConnection userConnection, bool clearAll) {
			// When clearAll is true, every profile row of the current contact is deleted;
			// otherwise only rows whose ObjectId belongs to a schema managed by PageSchemaManager
			// are deleted.
			if (clearAll) {
				Delete sourceDataDelete = new Delete(userConnection)
					.From("SysProfileData")
					.Where("ContactId")
						.IsEqual(new QueryParameter("contactId", userConnection.CurrentUser.ContactId)) as Delete;
				sourceDataDelete.InitializeParameters();
				sourceDataDelete.Execute();
			} else {
				Delete sourceDataDelete = new Delete(userConnection)
					.From("SysProfileData")
					.Where("ContactId")
						.IsEqual(new QueryParameter("contactId", userConnection.CurrentUser.ContactId))
					.And("ObjectId")
					.In(new Select(userConnection)
							.Column("Id")
						.From("SysSchema")
						.Where("ManagerName")
						.IsEqual(new QueryParameter("managerName", "PageSchemaManager"))) as Delete;
				sourceDataDelete.InitializeParameters();
				sourceDataDelete.Execute();
			}
		}

		#endregion

		#endregion
	}
}

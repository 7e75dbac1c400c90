/*
 * Keeps arbitrary objects in the database table named by the storage name, stored as
 * BinaryFormatter bytes in a Value column keyed by Key and an optional GroupKey. Writes go through
 * the tsp_AddPersistentStoreItem stored procedure, and reads take the row with the latest
 * CreatedOn for a key. Get and GetGroup both run their value streams through DeserializeStream,
 * which uses the same formatter instance that Add uses to serialize. Deletes remove every stored
 * version of the matching rows.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	public class PersistentStoreDBProvider
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly string _storageName;
		/// <summary>
		/// Shared by Add and the deserialization path, so stored bytes must be readable by this
		/// same formatter type.
		/// </summary>
		private readonly IFormatter _formatter = new BinaryFormatter();

		#endregion

		#region Constructors: Public

		public PersistentStoreDBProvider(UserConnection connection, string storageName)
		{
			_userConnection = connection;
			_storageName = storageName;
		}

		#endregion

		#region Methods: Private

		private Stream GetValueStream(string key, string groupKey) {
			var query = new Select(_userConnection)
				.Top(1)
				.Column("Key")
				.Column("Value")
				.From(_storageName)
				.Where("Key").IsEqual(Column.Parameter(key))
				as Select;
			// With no group key the lookup matches the key in any group, so the newest row across
			// groups wins.
			if (groupKey.IsNotNullOrEmpty()) {
				query.And("GroupKey").IsEqual(Column.Parameter(groupKey));
			}
			// Combined with Top(1), this keeps only the most recently created row when a key has
			// several versions.
			query.OrderByDesc("CreatedOn");
			HintsHelper.SpecifyNoLockHints(query, true);
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				using (var reader = query.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						return reader.GetStreamValue("Value");
					}
				}
			}
			// A missing key yields null, which DeserializeStream passes through, so Get also
			// returns null.
			return null;
		}

		private object DeserializeStream(Stream stream)
		{
			if (stream == null) {
				return null;
			}
			// Rewinds the stream so deserialization starts at the first byte.
			stream.Seek(0, SeekOrigin.Begin);
			return _formatter.Deserialize(stream);
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Поиск значения по ключу
		/// </summary>
		/// <param name="key">Ключ</param>
		/// <param name="groupKey">Ключ группы</param>
		public virtual object Get(string key, string groupKey = null)
		{
			using (var valueStream = GetValueStream(key, groupKey)) {
				return DeserializeStream(valueStream);
			}
		}

		/// <summary>
		/// Возвращает значения по ключу группы
		/// </summary>
		/// <param name="groupKey">Ключ группы</param>
		/// <returns>Коллекция внутренних ключей и значений</returns>
		public virtual IDictionary<string, object> GetGroup(string groupKey)
		{
			var results = new Dictionary<string, object>();
			// Finds the newest CreatedOn for each key in the group. Joining back on both Key and
			// CreatedOn then selects exactly that version's Value.
			var lastVersionSelect = new Select(_userConnection)
				.Column("Key")
				.Column(Func.Max("CreatedOn")).As("CreatedOn")
				.From(_storageName)
				.Where("GroupKey").IsEqual(Column.Parameter(groupKey))
				.GroupBy("Key");
			var selectQuery = new Select(_userConnection)
				.Distinct()
				.Column("LastVerSelect", "Key")
				.Column("MainSelect", "Value")
				.From(lastVersionSelect).As("LastVerSelect")
				.InnerJoin(_storageName).As("MainSelect")
					.On("MainSelect", "Key").IsEqual("LastVerSelect", "Key")
					.And("MainSelect","CreatedOn").IsEqual("LastVerSelect", "CreatedOn")
				.Where("MainSelect","GroupKey").IsEqual(Column.Parameter(groupKey))
				as Select;
			HintsHelper.SpecifyNoLockHints(selectQuery, true);
			selectQuery.ExecuteReader(reader =>
			{
				var key = reader.GetColumnValue<string>("Key");
				var value = DeserializeStream(reader.GetStreamValue("Value"));
				results.Add(key, value);
			});
			return results;
		}

		/// <summary>
		/// Добавит элемент в хранилище.
		/// </summary>
		/// <param name="key">Уникальный ключ значения.</param>
		/// <param name="value">Значение.</param>
		/// <param name="groupKey">Ключ группы.</param>
		public void Add(string key, object value, string groupKey)
		{
			// A null value is sent as an empty stream rather than being serialized.
			var valueStream = Stream.Null;
			try {
				if (value != null) {
					valueStream = new MemoryStream();
					_formatter.Serialize(valueStream, value);
				}
				var storedProcedure = new StoredProcedure(_userConnection, "tsp_AddPersistentStoreItem")
					.WithParameter("Key", key)
					.WithParameter("Value", valueStream)
					.WithParameter("StorageName", _storageName)
					as StoredProcedure;
				// The GroupKey parameter is only added when a group key is given.
				if (!groupKey.IsNullOrEmpty()) {
					storedProcedure.WithParameter("GroupKey", groupKey);
				}
				storedProcedure.PackageName = _userConnection.DBEngine.SystemPackageName;
				storedProcedure.Execute();
			}
			finally {
				valueStream.Dispose();
			}
		}

		/// <summary>
		/// Удалит элемент в хранилище.
		/// </summary>
		/// <param name="key">Ключ.</param>
		/// <param name="groupKey">Ключ группы.</param>
		public void Remove(string key, string groupKey = null)
		{
			var delete = new Delete(_userConnection)
				.From(_storageName)
				.Where("Key").IsEqual(Column.Parameter(key))
				as Delete;
			// Without a group key, every row with this key is deleted from all groups, including
			// all of its versions.
			if (!groupKey.IsNullOrEmpty()) {
				delete.And("GroupKey").IsEqual(Column.Parameter(groupKey));
			}

			delete.Execute();
		}

		/// <summary>
		/// Удаляет элементы с переданным ключом группы.
		/// </summary>
		/// <param name="groupKey">Ключ группы.</param>
		public void RemoveGroup(string groupKey)
		{
			(new Delete(_userConnection).From(_storageName)
				.Where("GroupKey").IsEqual(Column.Parameter(groupKey)) as Delete)
				.Execute();
		}

		#endregion
	}
}

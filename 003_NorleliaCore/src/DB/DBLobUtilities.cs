using System;
using System.IO;
using Norlelia.Common;

namespace Norlelia.Core.DB
{

	/// <summary>
	/// Класс, предоставляющий функционал для работы с Blob и Clob.
	/// </summary>
	public static class DBLobUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Добавляет <paramref name="data"/> к Blob полю.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		/// <param name="entitySchemaName">Название схемы сущности.</param>
		/// <param name="columnName">Название столбца.</param>
		/// <param name="id">Идентификатор записи.</param>
		/// <param name="data">Добавляемые данные.</param>
		public static void AppendBlob(UserConnection userConnection, string entitySchemaName, string columnName,
			Guid id, Stream data) {
			// The id is a Guid value and is not checked, so an empty Guid is sent as it is.
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(entitySchemaName, "entitySchemaName");
			ValidateUtilities.CheckArgumentNull(columnName, "columnName");
			ValidateUtilities.CheckArgumentNull(data, "data");
			var dbEngine = userConnection.DBEngine;
			// The SQL text comes from the engine, so how the append is expressed depends on the
			// database in use.
			string sqlText = dbEngine.GetAppendBlobSqlText(entitySchemaName, columnName);
			var query = new CustomQuery(userConnection, sqlText) {
				Parameters = {
					new QueryParameter("id", id, "Guid"),
					new QueryParameter("data", data)
				}
			};
			// Runs at once on the user connection; the stream is read by the call and is neither
			// rewound nor disposed here.
			query.Execute();
		}

		#endregion

	}
}

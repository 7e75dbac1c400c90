/*
 * Runs select, insert, update, delete and raw SQL through one user connection, checking arguments
 * first and opening a fresh executor for each call, disposed when the call returns.
 */
using System;
using System.Data;
using Norlelia.Common;

namespace Norlelia.Core.DB
{
	/// <summary>
	/// Утилита, обеспечивающая выполнение запросов.
	/// </summary>
	internal class QueryExecutor : IQueryExecutor
	{
		private readonly UserConnection _userConnection;

		internal QueryExecutor(UserConnection userConnection)
		{
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		public void ExecuteReader(Select select, Action<IDataReader> readAction)
		{
			ValidateUtilities.CheckArgumentNull(select, "select");
			ValidateUtilities.CheckArgumentNull(readAction, "readAction");
			// The reader is disposed before the executor, so readAction must consume all rows
			// inside the callback; the reader cannot be used afterwards.
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				// Each query object is bound to this executor's connection before running,
				// replacing any connection it carried.
				select.UserConnection = _userConnection;
				using (var reader = select.ExecuteReader(dbExecutor)) {
					readAction(reader);
				}
			}
		}

		public void ExecuteReader(string sqlText, QueryParameterCollection parameters, Action<IDataReader> readAction)
		{
			// Unlike the Select overload, the text must be non-empty and a parameter collection is
			// required, though it may hold no items.
			ValidateUtilities.CheckArgumentNullOrEmpty(sqlText, "sqlText");
			ValidateUtilities.CheckArgumentNull(parameters, "parameters");
			ValidateUtilities.CheckArgumentNull(readAction, "readAction");
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				using (var reader = dbExecutor.ExecuteReader(sqlText, parameters)) {
					readAction(reader);
				}
			}
		}

		public int Execute(Insert insert)
		{
			ValidateUtilities.CheckArgumentNull(insert, "insert");
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				insert.UserConnection = _userConnection;
				// Returns whatever integer the query's own Execute reports on this executor.
				return insert.Execute(dbExecutor);
			}
		}

		public int Execute(Update update)
		{
			ValidateUtilities.CheckArgumentNull(update, "update");
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				update.UserConnection = _userConnection;
				return update.Execute(dbExecutor);
			}
		}

		public int Execute(Delete delete)
		{
			ValidateUtilities.CheckArgumentNull(delete, "delete");
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				delete.UserConnection = _userConnection;
				return delete.Execute(dbExecutor);
			}
		}

		public TResult ExecuteScalar<TResult>(Select select)
		{
			// The null check reports this argument under the name "query" rather than "select".
			ValidateUtilities.CheckArgumentNull(select, "query");
			using (var dbExecutor = _userConnection.EnsureDBConnection()) {
				select.UserConnection = _userConnection;
				return select.ExecuteScalar<TResult>(dbExecutor);
			}
		}
	}
}

namespace Norlelia.Core.DB
{
	using System;
	using System.Data;

	#region Class: QueryExecutorExtension

	internal static class QueryExecutorExtension
	{

		#region Methods: Public

		/// <summary>
		/// Runs a select built by a condition chain (which returns <see cref="Query"/>) and reads the result.
		/// </summary>
		/// <param name="queryExecutor">Query executor.</param>
		/// <param name="select">The select.</param>
		/// <param name="readAction">Read action.</param>
		public static void ExecuteReader(this IQueryExecutor queryExecutor, Query select, Action<IDataReader> readAction) {
			queryExecutor.ExecuteReader((Select)select, readAction);
		}

		#endregion

	}

	#endregion

}

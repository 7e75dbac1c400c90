namespace Norlelia.Core.DB
{
	using System.Data;
	using Norlelia.Common;

	#region Class: QueryExtensions

	/// <summary>
	/// Выполнение запроса на выборку, полученного цепочкой вызовов как <see cref="Query"/>
	/// (условия Where/And/Or возвращают <see cref="Query"/>).
	/// </summary>
	public static class QueryExtensions
	{
		#region Methods: Private

		private static Select ToSelect(Query query) {
			var select = query as Select;
			if (select == null) {
				throw new InvalidTypeCastException(query.GetType(), typeof(Select));
			}
			return select;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Выполняет запрос на выборку и возвращает объект чтения данных.
		/// </summary>
		public static IDataReader ExecuteReader(this Query query, DBExecutor dbExecutor) {
			return ToSelect(query).ExecuteReader(dbExecutor);
		}

		/// <summary>
		/// Выполняет запрос на выборку и возвращает первую колонку первой строки.
		/// </summary>
		public static TResult ExecuteScalar<TResult>(this Query query) {
			return ToSelect(query).ExecuteScalar<TResult>();
		}

		/// <summary>
		/// Выполняет запрос на выборку и возвращает первую колонку первой строки.
		/// </summary>
		public static TResult ExecuteScalar<TResult>(this Query query, DBExecutor dbExecutor) {
			return ToSelect(query).ExecuteScalar<TResult>(dbExecutor);
		}

		#endregion
	}

	#endregion
}

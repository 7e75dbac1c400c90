using Norlelia.Common;

namespace Norlelia.Core.DB
{
	/// <summary>
	/// Класс, обеспечивающий построение текста запроса select, выполняющий
	/// обращение к соответствующим методам класса DBEngine.
	/// </summary>
	internal class QuerySqlTextBuilder : IQuerySqlTextBuilder
	{
		private readonly DBEngine _dbEngine;

		/// <summary>
		/// Builds select text through the engine it is given, so the SQL dialect is whatever that
		/// engine produces.
		/// </summary>
		public QuerySqlTextBuilder(DBEngine dbEngine)
		{
			ValidateUtilities.CheckArgumentNull(dbEngine, "dbEngine");
			_dbEngine = dbEngine;
		}

		public string GetQuerySqlText(Select select, HierarchicalSelectOptions hierarchicalSelectOptions)
		{
			ValidateUtilities.CheckArgumentNull(select, "select");
			ValidateUtilities.CheckArgumentNull(hierarchicalSelectOptions, "hierarchicalSelectOptions");
			// Both arguments are checked here, so a null reaches the engine only if the engine is
			// called directly.
			return _dbEngine.GetQuerySqlText(select, hierarchicalSelectOptions);
		}
	}
}

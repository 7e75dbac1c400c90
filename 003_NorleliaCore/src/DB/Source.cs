namespace Norlelia.Core.DB
{
	using Norlelia.Common;

	#region Class: Source

	public static class Source
	{

		#region Methods: Public

		/// <summary>
		/// Создает сырой SQL запрос.
		/// </summary>
		/// <param name="value">Текст запроса.</param>
		/// <returns>Объект запроса.</returns>
		public static QuerySourceExpression SqlText(string value)
		{
			return new QuerySourceExpression()
			{
				SqlText = value,
				ExpressionType = QuerySourceExpressionType.SqlText
			};
		}
		
		#endregion
		
	}

	#endregion

}

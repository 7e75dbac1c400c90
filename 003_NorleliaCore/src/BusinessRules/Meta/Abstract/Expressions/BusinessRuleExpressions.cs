namespace Norlelia.Core.BusinessRules.Meta.Abstract.Expressions
{

	/// <summary>
	/// Выражение-колонка бизнес-правила.
	/// </summary>
	internal interface IColumnBusinessRuleExpression : IBusinessRuleExpression
	{
		/// <summary>
		/// Путь к колонке в метаданных.
		/// </summary>
		string ColumnMetaPath
		{
			get;
		}
	}

	/// <summary>
	/// Выражение-константа бизнес-правила.
	/// </summary>
	internal interface IConstantBusinessRuleExpression : IBusinessRuleExpression
	{
		/// <summary>
		/// Тип данных значения.
		/// </summary>
		DataValueType DataValueType
		{
			// Tells consumers how to interpret the untyped Value.
			get;
		}

		/// <summary>
		/// Значение.
		/// </summary>
		object Value
		{
			get;
		}
	}
}

namespace Norlelia.Core.BusinessRules.Meta
{

	/// <summary>
	/// Тип сравнения в бизнес-правиле.
	/// </summary>
	internal enum BusinessRuleComparisonType
	{
		/// <summary>
		/// The only member, and therefore also the value of default(BusinessRuleComparisonType).
		/// </summary>
		Equal
	}

	/// <summary>
	/// Тип элемента бизнес-правила.
	/// </summary>
	internal enum BusinessRuleElementType
	{
		/// <summary>
		/// Holds the value 0, so an element type that was never assigned reads as UndefinedType.
		/// </summary>
		UndefinedType,
		ConstantBusinessRuleExpression,
		ColumnBusinessRuleExpression,
		ComparisonBusinessRuleCondition,
		BusinessRuleConditionGroup,
		DefaultValueBusinessRuleAction
	}

	/// <summary>
	/// Логическая операция группы условий бизнес-правила.
	/// </summary>
	internal enum BusinessRuleLogicalOperation
	{
		And,
		Or
	}

	/// <summary>
	/// Область применения бизнес-правила.
	/// </summary>
	internal enum BusinessRuleUsageType
	{
		/// <summary>
		/// Not a Flags enum, yet General (3) equals Server | Client (1 | 2) numerically; the
		/// members start at 1, so 0 matches none.
		/// </summary>
		Server = 1,
		Client = 2,
		General = 3
	}
}

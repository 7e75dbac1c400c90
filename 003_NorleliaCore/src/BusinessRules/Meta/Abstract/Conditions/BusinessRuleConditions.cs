namespace Norlelia.Core.BusinessRules.Meta.Abstract.Conditions
{
	using System.Collections.Generic;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Expressions;

	/// <summary>
	/// Группа условий бизнес-правила.
	/// </summary>
	/// <typeparam name="TBusinessRuleConditions">Тип коллекции условий.</typeparam>
	internal interface IBusinessRuleConditionGroup<out TBusinessRuleConditions> : IBusinessRuleCondition
		where TBusinessRuleConditions : IEnumerable<IBusinessRuleCondition>
	{
		/// <summary>
		/// Логическая операция.
		/// </summary>
		BusinessRuleLogicalOperation LogicalOperation
		{
			// And is 0, so a group whose operation was never set reads as And.
			get;
		}

		/// <summary>
		/// Условия группы.
		/// </summary>
		TBusinessRuleConditions Items
		{
			// Typed as a covariant sequence, so each implementation chooses its own collection
			// type for the items.
			get;
		}
	}

	/// <summary>
	/// Условие сравнения бизнес-правила.
	/// </summary>
	/// <typeparam name="TBusinessRuleExpression">Тип выражения.</typeparam>
	internal interface IComparisonBusinessRuleCondition<out TBusinessRuleExpression> : IBusinessRuleCondition
		where TBusinessRuleExpression : IBusinessRuleExpression
	{
		/// <summary>
		/// Левое выражение.
		/// </summary>
		TBusinessRuleExpression LeftExpression
		{
			get;
		}

		/// <summary>
		/// Тип сравнения.
		/// </summary>
		BusinessRuleComparisonType ComparisonType
		{
			get;
		}

		/// <summary>
		/// Правое выражение.
		/// </summary>
		TBusinessRuleExpression RightExpression
		{
			get;
		}
	}
}

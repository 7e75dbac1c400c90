namespace Norlelia.Core.BusinessRules.Meta.Abstract.Cases
{
	using Norlelia.Core.BusinessRules.Meta.Abstract.Conditions;

	/// <summary>
	/// Ветка бизнес-правила.
	/// </summary>
	/// <typeparam name="TBusinessRuleCondition">Тип условия.</typeparam>
	/// <typeparam name="TBusinessRuleExecutable">Тип исполняемой части.</typeparam>
	internal interface IBusinessRuleCase<out TBusinessRuleCondition, out TBusinessRuleExecutable>
		where TBusinessRuleCondition : IBusinessRuleCondition
		where TBusinessRuleExecutable : IBusinessRuleExecutable
	{
		/// <summary>
		/// Условие.
		/// </summary>
		TBusinessRuleCondition Condition
		{
			// The condition this branch tests before its executable part applies.
			get;
		}

		/// <summary>
		/// Исполняемая часть.
		/// </summary>
		TBusinessRuleExecutable Executable
		{
			get;
		}
	}
}

namespace Norlelia.Core.BusinessRules.Meta.Abstract
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Conditions;

	/// <summary>
	/// Бизнес-правило.
	/// </summary>
	/// <typeparam name="TBusinessRuleCondition">Тип условия срабатывания.</typeparam>
	/// <typeparam name="TBusinessRuleExecutable">Тип исполняемой части.</typeparam>
	internal interface IBusinessRule<out TBusinessRuleCondition, out TBusinessRuleExecutable>
		where TBusinessRuleCondition : IBusinessRuleCondition
		where TBusinessRuleExecutable : IBusinessRuleExecutable
	{
		/// <summary>
		/// Имя правила.
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Описание правила.
		/// </summary>
		LocalizableString Description
		{
			get;
		}

		/// <summary>
		/// Уникальный идентификатор схемы объекта.
		/// </summary>
		Guid EntitySchemaUId
		{
			get;
		}

		/// <summary>
		/// Область применения правила.
		/// </summary>
		BusinessRuleUsageType Type
		{
			get;
		}

		/// <summary>
		/// Условие срабатывания.
		/// </summary>
		TBusinessRuleCondition Trigger
		{
			// Both type parameters are declared out, so a rule with derived condition and
			// executable types can be used where one with their base types is expected.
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

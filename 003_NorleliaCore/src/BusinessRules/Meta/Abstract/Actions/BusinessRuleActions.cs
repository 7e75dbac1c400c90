namespace Norlelia.Core.BusinessRules.Meta.Abstract.Actions
{
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Expressions;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Действие бизнес-правила.
	/// </summary>
	internal interface IBusinessRuleAction : IBusinessRuleExecutable
	{
		/// <summary>
		/// Признак активности действия.
		/// </summary>
		bool Enabled
		{
			// A disabled action still sits inside the rule and still carries its Column and Value.
			get;
		}

		/// <summary>
		/// Описание действия.
		/// </summary>
		LocalizableString Description
		{
			get;
		}
	}

	/// <summary>
	/// Действие установки значения по умолчанию.
	/// </summary>
	/// <typeparam name="TBusinessRuleExpression">Тип выражения.</typeparam>
	internal interface IDefaultValueBusinessRuleAction<out TBusinessRuleExpression> : IBusinessRuleAction
		where TBusinessRuleExpression : IBusinessRuleExpression
	{
		/// <summary>
		/// Колонка.
		/// </summary>
		EntitySchemaColumn Column
		{
			// The column that receives the default value produced by Value.
			get;
		}

		/// <summary>
		/// Значение.
		/// </summary>
		TBusinessRuleExpression Value
		{
			get;
		}
	}
}

namespace Norlelia.Core.BusinessRules.Meta.Concrete.Expressions
{
	#region Using

	using Norlelia.Core.BusinessRules.Meta.Abstract.Expressions;

	#endregion

	#region Class: BaseBusinessRuleExpression

	/// <summary>
	/// Base of the expressions (operands) of business rule conditions and actions.
	/// </summary>
	internal abstract class BaseBusinessRuleExpression : BaseBusinessRuleElement, IBusinessRuleExpression
	{

		#region Constructors: Protected

		protected BaseBusinessRuleExpression() { }

		protected BaseBusinessRuleExpression(BaseBusinessRuleExpression source) : base(source) { }

		#endregion

	}

	#endregion

}

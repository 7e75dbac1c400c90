/*
 * Abstract base for business rule conditions; it adds nothing to the element base except
 * constructors that pass straight through to it.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Conditions
{
	using Norlelia.Core.BusinessRules.Meta.Abstract.Conditions;

	internal abstract class BaseBusinessRuleCondition : BaseBusinessRuleElement, IBusinessRuleCondition
	{

		#region Constructors: Protected

		protected BaseBusinessRuleCondition() { }

		protected BaseBusinessRuleCondition(BaseBusinessRuleCondition source) : base(source) { }

		#endregion

	}

}

namespace Norlelia.Core.BusinessRules.Meta.Concrete
{
	#region Using

	using Norlelia.Core.BusinessRules.Meta.Abstract;

	#endregion

	#region Class: BaseBusinessRuleExecutable

	/// <summary>
	/// Base of the parts of a business rule that are done when its condition holds.
	/// </summary>
	internal abstract class BaseBusinessRuleExecutable : BaseBusinessRuleElement, IBusinessRuleExecutable
	{

		#region Constructors: Protected

		protected BaseBusinessRuleExecutable() { }

		protected BaseBusinessRuleExecutable(BaseBusinessRuleExecutable source) : base(source) { }

		#endregion

	}

	#endregion

}

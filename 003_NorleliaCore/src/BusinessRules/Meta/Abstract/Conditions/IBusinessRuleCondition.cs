namespace Norlelia.Core.BusinessRules.Meta.Abstract.Conditions
{

	#region Interface: IBusinessRuleCondition

	/// <summary>
	/// Condition of a business rule.
	/// </summary>
	internal interface IBusinessRuleCondition
	{
	}

	#endregion

}

namespace Norlelia.Core.BusinessRules.Meta.Abstract.Expressions
{

	#region Interface: IBusinessRuleExpression

	/// <summary>
	/// Expression (operand) of a business rule condition or action.
	/// </summary>
	internal interface IBusinessRuleExpression
	{
	}

	#endregion

}

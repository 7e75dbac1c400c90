namespace Norlelia.Core.BusinessRules.Meta.Abstract
{

	#region Interface: IBusinessRuleExecutable

	/// <summary>
	/// Part of a business rule that is done when its condition holds.
	/// </summary>
	internal interface IBusinessRuleExecutable
	{
	}

	#endregion

}

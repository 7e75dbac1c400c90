namespace Norlelia.Core.BusinessRules.Models
{

	/// <summary>
	/// Event of a scope that starts business rules.
	/// </summary>
	public enum BusinessRuleTriggerType
	{
		AttributeValue,
		AttributeProperty,
		DataLoaded,
		ContextReady
	}

	/// <summary>
	/// Source of an expression value.
	/// </summary>
	public enum BusinessRuleExpressionType
	{
		Const,
		AttributeProperty,
		AttributeValue,
		SysSetting,
		SysValue
	}

	/// <summary>
	/// State of a scope when its rules run.
	/// </summary>
	public enum BusinessRuleContextStateType
	{
		Read,
		Add,
		Edit,
		Copy
	}
}

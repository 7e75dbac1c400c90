namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Result of an action that sets an attribute from an expression.
	/// </summary>
	[DataContract]
	public class BusinessRuleActionExecutionResult : BaseBusinessRuleActionExecutionResult
	{

		#region Properties: Public

		[DataMember(Name = "attributeName")]
		public string AttributeName { get; set; }

		[DataMember(Name = "value")]
		public BusinessRuleExecuteExpression Value { get; set; }

		#endregion

	}
}

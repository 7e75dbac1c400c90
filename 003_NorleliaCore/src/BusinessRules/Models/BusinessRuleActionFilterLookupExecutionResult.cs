namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Result of an action that filters the values of a lookup attribute.
	/// </summary>
	[DataContract]
	public class BusinessRuleActionFilterLookupExecutionResult : BaseBusinessRuleActionExecutionResult
	{

		#region Properties: Public

		[DataMember(Name = "attributeName")]
		public string AttributeName { get; set; }

		[DataMember(Name = "filter")]
		public BusinessRuleExecuteFilterValueExpression Filter { get; set; }

		#endregion

	}
}

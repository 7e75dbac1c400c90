namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Executed expression that carries a lookup filter.
	/// </summary>
	[DataContract]
	public class BusinessRuleExecuteFilterValueExpression : BusinessRuleExecuteExpression
	{

		#region Properties: Public

		[DataMember(Name = "value")]
		public Expressions.BusinessRuleFilterValueExpression Value { get; set; }

		#endregion

	}
}

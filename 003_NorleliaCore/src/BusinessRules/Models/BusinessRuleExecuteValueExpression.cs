namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Executed expression that carries one value.
	/// </summary>
	[DataContract]
	public class BusinessRuleExecuteValueExpression : BusinessRuleExecuteExpression
	{

		#region Properties: Public

		[DataMember(Name = "value")]
		public object Value { get; set; }

		#endregion

	}
}

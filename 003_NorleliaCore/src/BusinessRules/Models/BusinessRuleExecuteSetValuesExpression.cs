namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Executed expression that carries values for several attributes.
	/// </summary>
	[DataContract]
	public class BusinessRuleExecuteSetValuesExpression : BusinessRuleExecuteExpression
	{

		#region Properties: Public

		[DataMember(Name = "values")]
		public System.Collections.Generic.Dictionary<string, object> Values { get; set; }

		#endregion

	}
}

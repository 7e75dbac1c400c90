/*
 * Serialized result of one execute action: an enabled flag, an attribute expression, a computed
 * value and a type name.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Runtime.Serialization;
	using Norlelia.Core.BusinessRules.Models;

	/// <summary>
	/// KnownType lets the serializer write and read these concrete expression subtypes through the
	/// base-typed Value property.
	/// </summary>
	[DataContract]
	[KnownType(typeof(BusinessRuleExecuteFilterValueExpression))]
	[KnownType(typeof(BusinessRuleExecuteValueExpression))]
	[KnownType(typeof(BusinessRuleExecuteSetValuesExpression))]
	public class BusinessRulesExecuteActionResponse
	{
		[DataMember(Name = "enabled")]
		public bool Enabled { get; set; }

		[DataMember(Name = "expression")]
		public BusinessRulesAttributeExpressionResponse Expression { get; set; }

		[DataMember(Name = "value")]
		public BusinessRuleExecuteExpression Value { get; set; }

		[DataMember(Name = "typeName")]
		public string TypeName { get; set; }
	}
}

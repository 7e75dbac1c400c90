/*
 * Expression response with an untyped value; the KnownType entry lets a filter value expression be
 * serialized through that object member.
 */
using Norlelia.Core.BusinessRules.Models.Expressions;

namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Runtime.Serialization;

	[DataContract]
	[KnownType(typeof(BusinessRuleFilterValueExpression))]
	public class BusinessRulesValueExpressionResponse : BusinessRulesExpressionResponse
	{

		[DataMember(Name = "value")]
		public object Value { get; set; }
	}
}

/*
 * Request listing the scopes whose business rules are asked for; each scope gives a name, type and
 * model type under camel-case JSON keys.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Request
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetBusinessRulesRequest
	{

		[DataMember(Name = "scopes")]
		public List<BusinessRulesScopeRequest> Scopes { get; set; }
	}

	[DataContract]
	public class BusinessRulesScopeRequest {
		
		[DataMember(Name = "name")]
		public string Name { get; set; }
		
		[DataMember(Name = "type")]
		public string Type { get; set; }
		
		[DataMember(Name = "modelType")]
		public string ModelType { get; set; }
	}
}

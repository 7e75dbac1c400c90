/*
 * Business rules of one scope, identified by schema name, type and model type, with the whole rule
 * configuration passed as a single opaque string.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ScopeBusinessRulesResponse
	{

		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }

		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "modelType")]
		public string ModelType { get; set; }

		[DataMember(Name = "businessRulesConfig")]
		public string BusinessRulesConfig { get; set; }
	}
}

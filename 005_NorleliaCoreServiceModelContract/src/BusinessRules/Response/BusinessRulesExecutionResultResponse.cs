/*
 * Execution outcome for one scope, identified by its name, type and id, with the action results
 * and errors produced for it.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core.BusinessRules.Models;
	using Norlelia.Core.BusinessRules.Models.Errors;

	/// <summary>
	/// The KnownType list names the concrete action result types that the data contract serializer
	/// accepts inside the base-typed Actions list; a subtype not known to the serializer fails when
	/// serialized.
	/// </summary>
	[DataContract]
	[KnownType(typeof(BusinessRuleActionExecutionResult))]
	[KnownType(typeof(BusinessRuleActionChangeElementPropertyExecutionResult))]
	[KnownType(typeof(BusinessRuleActionFilterLookupExecutionResult))]
	public class BusinessRulesExecutionResultResponse
	{
		[DataMember(Name = "scopeName")]
		public string ScopeName { get; set; }

		[DataMember(Name = "scopeType")]
		public string ScopeType { get; set; }

		[DataMember(Name = "scopeId")]
		public string ScopeId { get; set; }

		[DataMember(Name = "actions")]
		public List<BaseBusinessRuleActionExecutionResult> Actions { get; set; }

		[DataMember(Name = "errors")]
		public List<BusinessRuleExecutionError> Errors { get; set; }
	}
}

/*
 * Response carrying per-scope business rule configurations under businessRules, alongside the
 * BaseResponse fields.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class BusinessRulesResponse : BaseResponse
	{

		[DataMember(Name = "businessRules")]
		public List<ScopeBusinessRulesResponse> BusinessRules { get; set; }
	}
}

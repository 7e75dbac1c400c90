/*
 * Response wrapping the per-scope execution results under the JSON key businessRulesResponse,
 * alongside the BaseResponse fields.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class BusinessRulesExecutionResponse : BaseResponse
	{

		[DataMember(Name = "businessRulesResponse")]
		public List<BusinessRulesExecutionResultResponse> Response { get; set; }
	}
}

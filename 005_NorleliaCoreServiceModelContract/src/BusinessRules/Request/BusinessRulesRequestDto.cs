/*
 * Request body with the contexts to evaluate, an event name and a business rules session id;
 * GetBusinessRulesContexts turns its contexts into model objects.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Request
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class BusinessRulesRequestDto
	{

		[DataMember(Name = "contexts")]
		public List<ContextDto> Contexts { get; set; }

		[DataMember(Name = "eventName")]
		public string EventName { get; set; }

		[DataMember(Name = "businessRulesSessionId")]
		public string BusinessRulesSessionId { get; set; }
	}
}

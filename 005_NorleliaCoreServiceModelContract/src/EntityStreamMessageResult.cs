/*
 * Reply to a streamed column transfer with the same fields as OperationResult, sent as message
 * body members rather than as a data contract.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;

	[MessageContract]
	public class EntityStreamMessageResult
	{
		#region Properties: Public

		[MessageBodyMember]
		public OperationResultCode Code { get; set; }

		[MessageBodyMember]
		public string Description { get; set; }

		[MessageBodyMember]
		public Guid RecordId { get; set; }

		[MessageBodyMember]
		public DateTime ModifiedOn { get; set; }

		#endregion
	}
}

/*
 * Data-contract result of an operation: a result code, a description, the affected record id and
 * that record's modification time.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class OperationResult
	{
		#region Properties

		[DataMember]
		public OperationResultCode Code { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public Guid RecordId { get; set; }

		[DataMember]
		public DateTime ModifiedOn { get; set; }
		#endregion
	}
}

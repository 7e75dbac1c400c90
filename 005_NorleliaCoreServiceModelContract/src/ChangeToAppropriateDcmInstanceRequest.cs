namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	/// <summary>
	/// Request naming the record, its entity schema and the current stage for choosing a DCM
	/// instance.
	/// </summary>
	[DataContract]
	public class ChangeToAppropriateDcmInstanceRequest : BaseProcessRequest
	{
		#region Properties: Public

		/// <summary>
		/// Entity schema name.
		/// </summary>
		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName { get; set; }

		/// <summary>
		/// Current record Id.
		/// </summary>
		[DataMember(Name = "recordId")]
		public Guid RecordId { get; set; }

		/// <summary>
		/// Current stage's Id.
		/// </summary>
		[DataMember(Name = "currentStageId")]
		public Guid CurrentStageId { get; set; }

		#endregion
	}
}

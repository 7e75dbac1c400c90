namespace Norlelia.Core.Process
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Information about one scheduled timer event of a process.
	/// </summary>
	[DataContract]
	public class TimerEventInfo
	{

		#region Properties: Public

		[DataMember(Name = "processSchemaUId")]
		public Guid ProcessSchemaUId { get; set; }

		[DataMember(Name = "elementUId")]
		public Guid ElementUId { get; set; }

		[DataMember(Name = "nextFireTime")]
		public DateTime? NextFireTime { get; set; }

		#endregion

	}
}

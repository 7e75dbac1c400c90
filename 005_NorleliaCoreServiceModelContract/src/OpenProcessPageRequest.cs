namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	/// <summary>
	/// Request for open process page.
	/// </summary>
	[Serializable]
	[DataContract]
	public class OpenProcessPageRequest : BaseProcessRequest
	{
		#region Properties: Public

		/// <summary>
		/// Process identifier.
		/// </summary>
		[DataMember(Name = "processId")]
		public Guid ProcessId {get; set;}

		#endregion
	}
}

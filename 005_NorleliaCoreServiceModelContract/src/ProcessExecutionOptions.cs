namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core;
	using System.Runtime.Serialization;

	/// <summary>
	/// Options for running a process; carried as the "processExecutionOptions" member of every
	/// request derived from BaseProcessRequest.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProcessExecutionOptions
	{
		#region Properties: Public

		/// <summary>
		/// The identifier of the user session whose data should be used to run the process. This parameter is intended
		/// for running process on behalf of another user.
		/// </summary>
		[DataMember(Name = "sessionId")]
		public Guid? SessionId { get; set; }

		#endregion
	}
}

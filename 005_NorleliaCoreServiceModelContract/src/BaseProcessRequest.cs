namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Nui.ServiceModel.DataContract;

	/// <summary>
	/// Common base for process requests; the constructor is protected so only derived requests are
	/// created, and the three flags travel with each of them.
	/// </summary>
	[Serializable]
	[DataContract]
	public class BaseProcessRequest : IQueryProcessExecutionData
	{
		#region Properties: Public

		/// <summary>
		/// Defines whether data should be collected after the process is executed.
		/// </summary>
		[DataMember(Name = "collectExecutionData")]
		public bool IncludeProcessExecutionData {get; set;}

		/// <summary>
		/// Defines whether execution should be transferred to the background mode synchronously.
		/// Background timeout will be ignored.
		/// </summary>
		[DataMember(Name = "forceBackgroundMode")]
		public bool ForceBackgroundMode {get; set;}

		/// <summary>
		/// Options for running the process.
		/// </summary>
		[DataMember(Name = "processExecutionOptions")]
		public ProcessExecutionOptions ProcessExecutionOptions { get; set; }

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes new instance of <see cref="BaseProcessRequest"/>.
		/// </summary>
		protected BaseProcessRequest()
		{
			
		}

		#endregion
	}
}

namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Runs the process once per input value, passing each through the parameter named by
	/// InputParameterName or InputParameterUId. Multiple page opening is nullable, so absent
	/// differs from false.
	/// </summary>
	[DataContract]
	public class BaseRunProcessForEachValueRequest : RunProcessRequest
	{
		#region Properties: Public

		/// <summary>
		/// Name of variable in process.
		/// </summary>
		[DataMember(Name = "inputParameterName")]
		public string InputParameterName {get; set;}

		/// <summary>
		/// Unique process parameter identifier to which values of an enumeration or record collection will be passed.
		/// </summary>
		[DataMember(Name = "inputParameterUId")]
		public Guid InputParameterUId {get; set;}

		/// <summary>
		/// Whether to support the opening of process page instances while running the specified process multiple times for each value.
		/// </summary>
		[DataMember(Name = "isSupportMultiplePageOpening")]
		public bool? IsSupportMultiplePageOpening { get; set; }

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes new instance of <see cref="BaseRunProcessForEachValueRequest"/>.
		/// </summary>
		protected BaseRunProcessForEachValueRequest()
		{
			
		}

		#endregion
	}
}

/*
 * Request contract that holds one iterator element identifier, serialized as "iteratorElementId",
 * for fetching multi-instance trace data.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	[DataContract]
	public class ProcessMultiInstanceTraceDataRequest
	{
		#region Properties: Public
		
		/// <summary>
		/// Iterator element identifier.
		/// </summary>
		[DataMember(Name = "iteratorElementId")]
		public Guid IteratorElementId {get; set;}

		#endregion
	}
}

/*
 * Request contract that identifies a single DCM process element by its UId, serialized as
 * "processElementUId", to ask for its status.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core;

	[Serializable]
	[DataContract]
	public class ProcessElementStatusRequest
	{
		#region Properties: Public

		/// <summary>
		/// Process element UId of DCM.
		/// </summary>
		[DataMember(Name = "processElementUId")]
		public Guid ProcessElementUId {get; set;}

		#endregion
	}
}

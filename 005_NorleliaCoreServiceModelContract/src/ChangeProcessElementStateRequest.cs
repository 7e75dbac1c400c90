/*
 * Request contract for changing a process element's state. It carries the element UId, a performer
 * change request and name-value pairs for technical activities.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.ObjectModel;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract]
	public class ChangeProcessElementStateRequest
	{
		#region Properties: Public

		[DataMember(Name = "elementUId")]
		public Guid ElementUId { get; set; }

		[DataMember(Name = "performer")]
		public ChangeProcessElementPerformerRequest Performer { get; set; }

		[DataMember(Name = "technicalActivityValues")]
		public Collection<NameValuePair> TechnicalActivityValues { get; set; }

		#endregion
	}
}

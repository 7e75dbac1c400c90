using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	/// <summary>
	/// Container for caption response
	/// </summary>
	[DataContract]
	public class CaptionBaseResponse : BaseResponse
	{
		/// <summary>
		/// Caption value
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }
	}
}

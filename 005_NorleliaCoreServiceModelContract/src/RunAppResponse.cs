/*
 * Returns a redirect URL string under redirectUrl.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	[DataContract]
	public class RunAppResponse : BaseResponse
	{
		[DataMember(Name = "redirectUrl")]
		public string RedirectUrl { get; set; }
	}
}

/*
 * Data-contract response that carries a single URL and marks itself successful as soon as it is
 * constructed.
 */
namespace Norlelia.Core.ServiceModelContract
{
	#region Namespace: System

	using System;
	using System.Runtime.Serialization;

	#endregion

	[Serializable]
	[DataContract]
	public class UrlBaseResponse : BaseResponse
	{
		#region Constructors: Public

		public UrlBaseResponse()
			: base() {
			Success = true;
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "url")]
		public string Url { get; set;}

		#endregion
	}
}

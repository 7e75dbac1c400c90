/*
 * Base for data-contract responses: a success flag and error details, written under the names
 * success and errorInfo. Success defaults to true.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Nui.ServiceModel.DataContract;

	[Serializable]
	[DataContract]
	public class BaseResponse
	{
		public BaseResponse()
		{
			// DataContractSerializer does not run this constructor, so the true default applies
			// only to instances built in code.
			Success = true;
		}

		[DataMember(Name = "success")]
		public bool Success { get; set; }

		[DataMember(Name = "errorInfo")]
		public ErrorInfo ErrorInfo { get; set; }
	}
}

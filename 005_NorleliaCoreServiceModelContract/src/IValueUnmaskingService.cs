namespace Norlelia.Core.ServiceModelContract
{
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Service contract.
	/// </summary>
	[ServiceContract(Name = "ValueUnmaskingService", Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public interface IValueUnmaskingService
	{
		/// <summary>
		/// Returns unmasked value.
		/// </summary>
		/// <param name="request">Request containing masked value and column schema.</param>
		/// <returns>Response containing unmasked value.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST",
			UriTemplate = "GetUnmaskedValue",
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare)]
		ValueUnmaskingResponse GetUnmaskedValue(ValueUnmaskingRequest request);
	} // interface IValueUnmaskingService
}

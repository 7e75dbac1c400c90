using System.ServiceModel;
using System.ServiceModel.Web;

namespace Norlelia.Core.ServiceModelContract
{
	/// <summary>
	/// Service for working with the process log.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "ProcessLogService")]
	public interface IProcessLogService
	{
		/// <summary>
		/// Receives data from the process log according to the request parameters.
		/// </summary>
		/// <param name="request">Request object.</param>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare)]
		void GetProcessMultiInstanceTraceData(ProcessMultiInstanceTraceDataRequest request);
	}
}

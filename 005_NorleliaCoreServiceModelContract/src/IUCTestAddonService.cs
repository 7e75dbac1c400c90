namespace Norlelia.Core.ServiceModelContract
{
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Service contract.
	/// </summary>
	[ServiceContract(Name = "UCTestAddonService", Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public interface IUCTestAddonService
	{
		/// <summary>
		/// Returns undeclared UC test-addon properties.
		/// </summary>
		/// <param name="schemaName">Test-addon schema name.</param>
		/// <returns>Service response.</returns>
		[OperationContract, WebInvoke(Method = "POST", UriTemplate = "GetTestAddonProperties",
			RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.WrappedRequest)]
		UCTestAddonServiceResponse GetTestAddonProperties(string schemaName);
	}
}

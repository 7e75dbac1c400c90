/*
 * Declares a WCF web contract with one JSON POST operation that takes a schema name and returns
 * its caption response.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Norlelia.Core.ServiceModelContract
{
	[ServiceContract(Name = "SchemaInfoService", Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public interface ISchemaInfoService
	{
		/// <summary>
		/// The request is wrapped, so the JSON body must be an object whose schemaName property
		/// carries the argument.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetSchemaCaption")]
		CaptionBaseResponse GetSchemaCaption(string schemaName);
	}
}

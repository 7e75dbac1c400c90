/*
 * Contract with one JSON POST operation that takes both identifiers from the query string and
 * returns a SchemaVersionInfoResponse; IProcessSchemaManagerService declares the same template and
 * signature.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;
	using System.ServiceModel.Activation;
	using Norlelia.Common;

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "DcmSchemaManagerService")]
	public interface IDcmSchemaManagerService
	{
		#region Methods: Public

		#region SchemaVersion

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetSchemaVersionInfo?parentSchemaUId={parentSchemaUId}&packageUId={packageUId}")]
		SchemaVersionInfoResponse GetSchemaVersionInfo(string parentSchemaUId, string packageUId);

		#endregion

		#endregion
	}
}

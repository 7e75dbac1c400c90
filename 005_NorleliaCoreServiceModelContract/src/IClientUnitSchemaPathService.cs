/*
 * Declares a WCF contract with one JSON POST endpoint. It returns the paths for a client unit
 * schema, looked up by the schema's name.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Provides methods for gets client unit schema paths.
	/// </summary>
	[ServiceContract(Name="ClientUnitSchemaPathService", Namespace="http://Norlelia.WebApp.ServiceModel")]
	public interface IClientUnitSchemaPathService
	{
			
		/// <summary>
		/// The schemaName is bound from the {schemaName} URL segment, so the request needs no body.
		/// A path variable like this must be a string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetPathsBySchemaName/{schemaName}", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		GetPathsBySchemaNameResponse GetPathsBySchemaName(string schemaName);
	}
}

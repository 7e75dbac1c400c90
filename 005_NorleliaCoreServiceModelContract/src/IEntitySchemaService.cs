/*
 * Declares a WCF contract with one JSON POST endpoint that returns an entity schema looked up by
 * its Guid.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Provides methods for managing server EntitySchema.
	/// </summary>
	[ServiceContract(Name="EntitySchemaService", Namespace="http://Norlelia.WebApp.ServiceModel")]
	public interface IEntitySchemaService
	{
			
		/// <summary>
		/// WrappedRequest means the JSON body must be an object with an entitySchemaUId member, not
		/// a bare Guid.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetEntitySchemaByUId", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest)]
		EntitySchemaResponse GetEntitySchemaByUId(System.Guid entitySchemaUId);
	}
}

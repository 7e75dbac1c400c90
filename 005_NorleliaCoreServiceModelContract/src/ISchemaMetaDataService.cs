/*
 * Declares a WCF web contract with two POST operations. One returns schema metadata for a request
 * object, and the other saves a package difference built from a metadata DTO.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Norlelia.Core.ServiceModelContract.Designers;

namespace Norlelia.Core.ServiceModelContract
{
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "SchemaMetaDataService")]
	public interface ISchemaMetaDataService
	{
		/// <summary>
		/// The body style is bare, so the request body maps directly onto the single parameter
		/// instead of sitting inside a named wrapper.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "GetSchemaMetaData")]
		SchemaMetaDataResponse GetSchemaMetaData(RequestSchemaMetaData requestSchemaMetaData);
		
		/// <summary>
		/// The DTO is likewise read bare from the body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "SavePackageDifference")]
		BaseResponse SavePackageDifference(SchemaMetaDataDto schemaMetaDataDto);
	}
}

/*
 * REST contract for process schemas: preparing a schema or an existing user-task schema for
 * editing, loading, publishing, copying, deleting, validating and setting the actual version.
 * Every operation except Export is a POST. Schema ids travel in the path or query string, while
 * filter, data and stream inputs come from the body. Members marked Obsolete stay exposed as
 * endpoints, since the attribute only warns compiled callers; several of them point to
 * SchemaManagerService, whose operations also take a managerName.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.IO;
	using System.ServiceModel;
	using System.ServiceModel.Web;
	using System.ServiceModel.Activation;
	using Norlelia.Common;

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "ProcessSchemaManagerService")]
	public interface IProcessSchemaManagerService
	{
		#region Methods: Public
		
		#region GetServiceSchemaForEdit

		/// <summary>
		/// Both Prepare operations take the schema UId from the query string and answer with a JSON
		/// string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "PrepareSchemaForEdit?schemaUId={schemaUId}")]
		string PrepareSchemaForEdit(string schemaUId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "PrepareExistingUserTaskSchemaForEdit?schemaUId={schemaUId}")]
		string PrepareExistingUserTaskSchemaForEdit(string schemaUId);

		#endregion

		#region Save

		/// <summary>
		/// The body is read as a raw stream; the obsolete message names no replacement.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "Save")]
		[Obsolete("7.9.0 | Method is not in use and will be removed in upcoming builds")]
		string Save(System.IO.Stream data);

		#endregion

		#region Load

		/// <summary>
		/// The schema UId is the path segment before /Load.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "{schemaUId}/Load",
			RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		string Load(string schemaUId);

		#endregion

		#region GetUniqueNameAndCaption

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUniqueNameAndCaption")]
		[Obsolete("7.9.0 | Method is not in use and will be removed in upcoming builds. Use SchemaManagerService.GetUniqueNameAndCaption instead.")]
		string GetUniqueNameAndCaption();

		#endregion

		#region GetSchemaVersionInfo

		/// <summary>
		/// Same template and signature as in IDcmSchemaManagerService, so a client can call either
		/// service the same way.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetSchemaVersionInfo?parentSchemaUId={parentSchemaUId}&packageUId={packageUId}")]
		SchemaVersionInfoResponse GetSchemaVersionInfo(string parentSchemaUId, string packageUId);

		#endregion

		#region Publish

		/// <summary>
		/// Takes no argument, so nothing in this request names a schema.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "Publish")]
		string Publish();

		/// <summary>
		/// processActivity arrives as the raw body stream.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetProcessActivityResultsLookupGridData")]
		string GetProcessActivityResultsLookupGridData(Stream processActivity);

		#endregion

		#region GetSchemasByFilter

		/// <summary>
		/// filter does not appear in the template, so it is the bare request body; the answer is a
		/// JSON string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetSchemasByFilter")]
		string GetSchemasByFilter(string filter);

		#endregion

		#region Copy

		/// <summary>
		/// data is read from the bare request body, bound the same way as filter above.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "Copy",
			RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		string Copy(string data);

		#endregion
		
		#region Delete

		/// <summary>
		/// The schema UId comes from the query string, and no body is returned.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "Delete?schemaUId={schemaUId}")]
		void Delete(string schemaUId);

		#endregion

		#region Export

		/// <summary>
		/// The only GET in this contract; its replacement, SchemaManagerService.Export, also needs
		/// a managerName.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "Export/{schemaUId}")]
		[Obsolete("7.9.0 | Method is not in use and will be removed in upcoming builds. Use SchemaManagerService.Export instead")]
		void Export(string schemaUId);

		#endregion

		#region CheckHasNoForeignLock

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "CheckHasNoForeignLock?schemaUId={schemaUId}")]
		[Obsolete("7.9.0 | Method is not in use and will be removed in upcoming builds. Use SchemaManagerService.CheckHasNoForeignLock instead")]
		string CheckHasNoForeignLock(string schemaUId);

		#endregion

		#region GetInvalidElements

		/// <summary>
		/// The null default helps only direct C# callers; over HTTP, hostProcessSchemaName is
		/// whatever the query string supplies.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetInvalidElements?schemaUId={schemaUId}&hostProcessSchemaName={hostProcessSchemaName}")]
		string GetInvalidElements(string schemaUId, string hostProcessSchemaName = null);

		#endregion

		#region SetIsActualVersion

		/// <summary>
		/// Reports its outcome through BaseResponse rather than a plain string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "SetIsActualVersion?schemaUId={schemaUId}")]
		BaseResponse SetIsActualVersion(string schemaUId);

		#endregion

		#region GetActualVersionUId

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "GetActualVersionUId?schemaUId={schemaUId}")]
		ActualVersionSchemaInfoResponse GetActualVersionUId(string schemaUId);
		#endregion

		#region Methods: Console
		#region PingApplication
		/// <summary>
		/// Takes nothing and returns a JSON boolean, so a client can check that the service
		/// answers.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "PingApplication")]
		bool PingApplication();
		#endregion

		#endregion
		#endregion
	}
}

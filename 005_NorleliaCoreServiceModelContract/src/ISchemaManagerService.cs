/*
 * Generic schema-manager contract: each operation takes a managerName with a schema UId where
 * needed, both from the query string. Its operations are the replacements that the obsolete
 * IProcessSchemaManagerService operations point to. Export is a void GET, and the others are JSON
 * POSTs returning strings.
 */
namespace Norlelia.Core.ServiceModelContract {
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "SchemaManagerService")]
	public interface ISchemaManagerService {

		#region Methods: Public

		#region GetUniqueNameAndCaption

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUniqueNameAndCaption?managerName={managerName}")]
		string GetUniqueNameAndCaption(string managerName);

		#endregion

		#region Export
		[OperationContract]
		[WebGet(UriTemplate = "Export?managerName={managerName}&schemaUId={schemaUId}")]
		void Export(string managerName, string schemaUId);
		#endregion
		
		#region CheckHasNoForeignLock
		/// <summary>
		/// Uses the same query-string pair as Export, but as a POST that answers with a JSON
		/// string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "CheckHasNoForeignLock?managerName={managerName}&schemaUId={schemaUId}")]
		string CheckHasNoForeignLock(string managerName, string schemaUId);
		#endregion

		#endregion

	}
}

/*
 * REST contract for starting, continuing, cancelling and signalling business processes and for
 * reading process-element execution data. Many actions come in pairs: a GET taking arguments only
 * from the URL, and a POST on the same template whose extra Stream parameter receives the raw
 * request body. Every Stream-taking operation is marked RawMessageFormatter. The C# overloads
 * RunProcess and GetExecutionData get distinct WCF names through OperationContract.Name, because a
 * contract cannot hold two operations with one name.
 */
namespace Norlelia.Core.ServiceModelContract
{
	#region Using Directives

	using System;
	using System.IO;
	using System.ComponentModel;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	#endregion

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "ProcessEngineService")]
	public interface IProcessEngineService
	{

		#region Methods: Public

		#region Service Operation

		#region ExecuteProcess

		/// <summary>
		/// GET variant whose only input is the schema name from the first path segment.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "{processSchemaName}/Execute")]
		void ExecuteProcess(string processSchemaName);

		#endregion

		#region ExecuteProcessPost

		/// <summary>
		/// Shares its template with the GET above, and the HTTP method tells the two apart; the
		/// body arrives unparsed in input.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "{processSchemaName}/Execute")]
		[RawMessageFormatter]
		[Description("Operation is deprecated. Use /RunProcess operation instead")]
		void ExecuteProcessPost(string processSchemaName, System.IO.Stream input);

		#endregion

		#region ExecuteProcessByCaptionPost

		/// <summary>
		/// Takes no URL arguments; its only input is the raw body stream, which is declared as
		/// JSON.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "ExecuteByCaption",
			BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json)]
		[RawMessageFormatter]
		[Description("Operation is deprecated. Use /RunProcess operation instead")]
		void ExecuteProcessByCaptionPost(System.IO.Stream input);

		#endregion

		#region ExecuteProcessByUId

		[OperationContract]
		[WebGet(UriTemplate = "{processSchemaUId}/ExecuteByUId")]
		void ExecuteProcessByUId(string processSchemaUId);

		#endregion

		#region ExecuteProcessByUIdPost

		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate = "{processSchemaUId}/ExecuteByUId")]
		[RawMessageFormatter]
		[Description("Operation is deprecated. Use /RunProcess operation instead")]
		void ExecuteProcessByUIdPost(string processSchemaUId, System.IO.Stream input);

		#endregion

		/// <summary>
		/// processName is bound from the path, so no parameter is left for the body; this overload
		/// keeps the WCF name RunProcess, and the request-object overload is exposed as Run.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "{processName}/RunProcess",
			BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		[Description("Operation is deprecated. Use /RunProcess operation instead")]
		string RunProcess(string processName);

		#region ExecuteProcessWithResult

		/// <summary>
		/// resultParameterName comes from the query string, and the process schema name comes from
		/// the path.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "{processSchemaName}/Execute?ResultParameterName={resultParameterName}")]
		string ExecuteProcessWithResult(string processSchemaName, string resultParameterName);

		#endregion

		#region ExecuteProcessWithResultPost

		/// <summary>
		/// A bare body style allows only one body parameter, so both strings are bound from the URL
		/// and the stream takes the body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "{processSchemaName}/Execute?ResultParameterName={resultParameterName}")]
		[RawMessageFormatter]
		string ExecuteProcessWithResultPost(string processSchemaName, string resultParameterName, System.IO.Stream input);

		#endregion

		#region GetExecutionData

		/// <summary>
		/// Both ids come from the query string; the request-object overload further down is exposed
		/// as ProcessExecutionDataRequest.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate="GetExecutionData?ProcElUId={procElUId}&RecordId={recordId}",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		string GetExecutionData(string procElUId, string recordId);

		#endregion

		#region CompeleteExecuting

		/// <summary>
		/// Void GET with all three arguments in the query string; CompleteExecution below is a POST
		/// that takes only the element id, from the path, and returns a string.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "CompleteExecuting?procElUId={procElUId}&entitySchemaName={entitySchemaName}&entityId={entityId}",
			BodyStyle = WebMessageBodyStyle.Bare)]
		void CompleteExecuting(string procElUId, string entitySchemaName, string entityId);

		#endregion

		#region CompeleteExecution

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "{procElUId}/CompleteExecution",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		string CompleteExecution(string procElUId);

		#endregion

		#region ExecuteProcessElementByUId

		[OperationContract]
		[WebGet(UriTemplate = "ExecProcElByUId/{procElUId}?", BodyStyle = WebMessageBodyStyle.Bare)]
		void ExecuteProcessElementByUId(string procElUId);

		#endregion

		#region CancelExecution

		/// <summary>
		/// Input comes only from the raw body stream; CancelExecutionBySchemaId takes a schema id
		/// from the query and returns a JSON string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "CancelExecution", BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json)]
		[RawMessageFormatter]
		void CancelExecution(System.IO.Stream data);

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "CancelExecutionBySchemaId?schemaId={schemaId}",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		string CancelExecutionBySchemaId(string schemaId);

		#endregion

		#region ThrowSignal

		/// <summary>
		/// The signal comes from the query string; the POST twin below uses the same template and
		/// adds a raw body.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "ThrowSignal?signal={signal}", BodyStyle = WebMessageBodyStyle.Bare)]
		void ThrowSignal(string signal);

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "ThrowSignal?signal={signal}",
		BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json)]
		[RawMessageFormatter]
		void ThrowSignalPost(string signal, Stream input);

		#endregion

		#region ContinueExecuting

		/// <summary>
		/// processUId comes from the path; the POST twin adds the raw body as input.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "{processUId}/ContinueExecuting", RequestFormat = WebMessageFormat.Json)]
		void ContinueExecuting(string processUId);

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "{processUId}/ContinueExecuting",
			BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json)]
		[RawMessageFormatter]
		void ContinueExecutingPost(string processUId, Stream input);

		#endregion

		#region EnableProcess

		/// <summary>
		/// Enable and Disable differ only in name and template; each reads sysSchemaId from the
		/// query string and returns no body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "EnableProcess?sysSchemaId={sysSchemaId}",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		void EnableProcess(string sysSchemaId);

		#endregion

		#region DisableProcess

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "DisableProcess?sysSchemaId={sysSchemaId}",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		void DisableProcess(string sysSchemaId);

		#endregion

		#region RunProcess

		/// <summary>
		/// Renamed Run because the operation name RunProcess is already taken; the request object
		/// is read from the bare body.
		/// </summary>
		[OperationContract(Name="Run")]
		[WebInvoke(Method = "POST", UriTemplate = "RunProcess", BodyStyle = WebMessageBodyStyle.Bare,
			ResponseFormat = WebMessageFormat.Json)]
		RunProcessResponse RunProcess(RunProcessRequest request);

		#endregion

		#region RunProcess

		[OperationContract(Name = "RunSpecifiedProcessVersion")]
		[WebInvoke(Method = "POST", UriTemplate = "RunSpecifiedProcessVersion", BodyStyle = WebMessageBodyStyle.Bare,
			ResponseFormat = WebMessageFormat.Json)]
		RunProcessResponse RunSpecifiedProcessVersion(RunSpecifiedProcessVersionRequest request);

		#endregion

		#region GetRunningProcessCount

		/// <summary>
		/// Returns a plain int, which is written as a JSON number.
		/// </summary>
		[OperationContract(Name = "GetRunningProcessCount")]
		[WebInvoke(Method = "POST", UriTemplate = "GetRunningProcessCount", BodyStyle = WebMessageBodyStyle.Bare,
			ResponseFormat = WebMessageFormat.Json)]
		int GetRunningProcessCount(GetRunningProcessCountRequest request);

		#endregion
		
		#region GetExecutionData

		/// <summary>
		/// Renamed so it stays distinct from the query-string GetExecutionData above; the request
		/// object comes from the body.
		/// </summary>
		[OperationContract(Name = "ProcessExecutionDataRequest")]
		[WebInvoke(Method = "POST", UriTemplate = "GetExecutionData",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		ProcessExecutionDataResponse GetExecutionData(ProcessExecutionDataRequest request);

		#endregion

		#endregion

		#endregion

	}
}

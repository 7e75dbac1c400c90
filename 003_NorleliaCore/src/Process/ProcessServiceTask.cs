namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Net;

	#endregion

	#region Class: ProcessServiceTask

	/// <summary>
	/// Task of a compiled process that calls a method of a SOAP web service; the result of the
	/// previous service task is passed as the arguments, and the call result becomes the result of
	/// the process.
	/// </summary>
	public class ProcessServiceTask : ProcessFlowElement
	{

		#region Properties: Public

		/// <summary>
		/// Address of the WSDL of the service.
		/// </summary>
		public string WSDLUrl { get; set; }

		/// <summary>
		/// Name of the service.
		/// </summary>
		public string WebService { get; set; }

		/// <summary>
		/// Name of the method.
		/// </summary>
		public string WebMethod { get; set; }

		/// <summary>
		/// Whether the method takes arguments.
		/// </summary>
		public string WebMethodParameters { get; set; }

		#endregion

		#region Methods: Protected

		protected override bool InternalExecute(ProcessExecutingContext context) {
			var invoker = new SoapInvoker(new Uri(WSDLUrl), null);
			object result = string.IsNullOrWhiteSpace(WebMethodParameters)
				? invoker.InvokeMethod<object>(WebService, WebMethod)
				: invoker.InvokeMethod<object>(WebService, WebMethod, context.Process.Result as object[]);
			context.Process.Result = result;
			return true;
		}

		#endregion

	}

	#endregion

}

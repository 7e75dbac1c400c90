namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization.Json;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Dispatcher;
	using System.ServiceModel.Description;
	using System.ServiceModel.Web;
	using System.Text;
	using System.Xml;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Newtonsoft.Json.Serialization;

	/// <summary>
	/// Dispatch formatter that leaves request reading to the wrapped formatter and writes replies
	/// with Json.NET instead of the data contract serializer.
	/// </summary>
	public class ResponseJsonFormatter : IDispatchMessageFormatter
	{
		#region Fields: Private

		/// <summary>
		/// The formatter this one replaced; used only for reading requests.
		/// </summary>
		private readonly IDispatchMessageFormatter _basicDispatchMessageFormatter;
		private readonly OperationDescription _operation;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Takes the operation for its reply action and the formatter to delegate requests to.
		/// </summary>
		public ResponseJsonFormatter(OperationDescription operation, IDispatchMessageFormatter inner) {
			_operation = operation;
			_basicDispatchMessageFormatter = inner;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Requests are read exactly as the wrapped formatter would.
		/// </summary>
		public void DeserializeRequest(Message message, object[] parameters) {
			_basicDispatchMessageFormatter.DeserializeRequest(message, parameters);
		}

		/// <summary>
		/// Serializing response message.
		/// </summary>
		public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result) {
			// Check WebOperationContext.Current for null before setting the ContentType
			if (WebOperationContext.Current != null) {
				// Set WCF to generate JSON responses for the caller
				WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
			}
			// Json.NET attributes such as JsonConverter apply here, which is why the dictionary
			// collections serialize as JSON objects.
			string response = JsonConvert.SerializeObject(result);
			// WCF messages take an XML reader, so the JSON text is reread through the JSON-to-XML
			// reader; maximum quotas keep large replies from being rejected.
			XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(response), XmlDictionaryReaderQuotas.Max);
			// The 1 below is for the Reply Action
			Message message = Message.CreateMessage(messageVersion, _operation.Messages[1].Action, reader);
			// Marks the body as JSON so the web encoder writes it as JSON, not XML.
			message.Properties.Add("WebBodyFormatMessageProperty", new WebBodyFormatMessageProperty(WebContentFormat.Json));
			// A reply is built for every call, including a null result, which Json.NET writes as
			// null.
			return message;
		}

		#endregion
	}

	/// <summary>
	/// Special attribute to decorate your operations implementation class with in order to have Json
	/// request and reply serialization and deserialization. This particular implementation of the serialization
	/// works for response and however JsonAttribute works fine if to use request and response.
	/// </summary>
	public class ResponseJsonFormatterAttribute : Attribute, IOperationBehavior
	{
		#region Methods: Public
		
		/// <summary>
		/// No validation is done.
		/// </summary>
		public void Validate(OperationDescription operationDescription) { }

		/// <summary>
		/// Wraps whatever formatter the operation already has, so request reading stays as before.
		/// </summary>
		public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation) {
			dispatchOperation.Formatter = new ResponseJsonFormatter(operationDescription, dispatchOperation.Formatter);
		}

		/// <summary>
		/// Only service-side use is supported; applying it on a client always throws.
		/// </summary>
		public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// No binding parameters are added.
		/// </summary>
		public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }

		#endregion
	}
}

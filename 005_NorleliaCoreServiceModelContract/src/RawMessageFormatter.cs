/*
 * Operation behavior that wraps an operation's dispatch formatter. Each request is re-encoded
 * through the web message encoder before the wrapped formatter binds parameters. Putting
 * RawMessageFormatterAttribute on an operation installs RawMessageFormatter in place of its
 * current formatter. Replies pass through to the wrapped formatter unchanged.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Dispatcher;
	using System.ServiceModel.Description;
	using System.ServiceModel.Channels;

	internal class RawMessageFormatter : IDispatchMessageFormatter
	{

		#region Fields: Private

		private readonly IDispatchMessageFormatter _originalFormatter;

		#endregion

		#region Constructors: Public

		public RawMessageFormatter(IDispatchMessageFormatter originalFormatter) {
			_originalFormatter = originalFormatter;
		}

		#endregion

		#region IDispatchMessageFormatter Members

		/// <summary>
		/// Writes the incoming message into a buffer with a web encoder and reads it back,
		/// producing a new message in that encoding. Writing consumes the original message, so only
		/// newMessage can be used afterwards.
		/// </summary>
		public void DeserializeRequest(Message message, object[] parameters) {
			var encodingBindingElement = new WebMessageEncodingBindingElement();
			MessageEncoder webEncoder = encodingBindingElement.CreateMessageEncoderFactory().Encoder;
			// Both the pool and the buffer limit are int.MaxValue, so no size limit is applied at
			// this step.
			BufferManager bufferManager = BufferManager.CreateBufferManager(int.MaxValue, int.MaxValue);
			ArraySegment<byte> buffer = webEncoder.WriteMessage(message, int.MaxValue, bufferManager);
			Message newMessage = webEncoder.ReadMessage(buffer, bufferManager);
			bufferManager.ReturnBuffer(buffer.Array);
			// Merges properties: it copies the original message's properties, overlays those of
			// the new message, then writes the result into the new message. Values from the new
			// message win where both have the same key.
			var properties = new MessageProperties(message.Properties);
			properties.CopyProperties(newMessage.Properties);
			newMessage.Properties.CopyProperties(properties);
			_originalFormatter.DeserializeRequest(newMessage, parameters);
		}

		public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result) {
			return _originalFormatter.SerializeReply(messageVersion, parameters, result);
		}

		#endregion
	}

	internal class RawMessageFormatterAttribute : Attribute, IOperationBehavior
	{
		#region IOperationBehavior Members

		public void Validate(OperationDescription operationDescription) {
		}

		public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation) {
			// Wraps the formatter already assigned, so the usual parameter binding still runs, now
			// on the re-encoded message.
			dispatchOperation.Formatter = new RawMessageFormatter(dispatchOperation.Formatter);
		}

		public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) {
		}

		public void AddBindingParameters(OperationDescription operationDescription
			, BindingParameterCollection bindingParameters) {
		}
		#endregion
	}
}

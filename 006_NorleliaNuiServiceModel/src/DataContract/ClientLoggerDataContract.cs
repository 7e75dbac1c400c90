/*
 * Client log contracts: PostClientLog carries a list of entries, each with message text, a
 * ClientLogMessageType and a logger name; SspServiceAccess gives each type a name.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Web.Http.Abstractions;

	[SspServiceAccess("ClientLoggerDataContract")]
	public class ClientLoggerDataContract
	{
		/// <summary>
		/// Backing field for MessageType; the property reads and writes it with no checks.
		/// </summary>
		private ClientLogMessageType _messageType;

		public string Message { get; set; }

		public ClientLogMessageType MessageType
		{
			get => _messageType;
			set => _messageType = value;
		}

		public string LoggerName { get; set; }
	}

	[SspServiceAccess("PostClientLog")]
	public class PostClientLog
	{
		public List<ClientLoggerDataContract> LogItems { get; set; }
	}
}

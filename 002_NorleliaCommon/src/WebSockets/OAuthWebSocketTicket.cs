/*
 * Carries a web socket ticket string together with its UTC creation time; only the ticket is
 * serialized, under the name "ticket".
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Common.WebSockets
{
	[DataContract]
	public class OAuthWebSocketTicket
	{
		public OAuthWebSocketTicket(string ticket, DateTime generatedAtUtc)
		{
			Ticket = ticket;
			GeneratedAtUtc = generatedAtUtc;
		}

		[DataMember(Name = "ticket")]
		public string Ticket { get; }

		[IgnoreDataMember]
		public DateTime GeneratedAtUtc { get; }
	}
}

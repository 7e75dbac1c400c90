/*
 * Saves a ticket with its auth data and UTC expiry, reporting the outcome as a bool, and later
 * looks the data up by the ticket string.
 */
namespace Norlelia.Common.WebSockets
{
	using System;
	using System.Threading.Tasks;

	public interface IOAuthWebSocketTicketStorage
	{
		Task<bool> SaveTicketAsync(OAuthWebSocketTicket ticket, IOAuthUserDataCachable authData,
			DateTime expirationUtc);

		Task<IOAuthUserDataCachableWithExpiration> GetAuthDataByTicketAsync(string ticket);
	}
}

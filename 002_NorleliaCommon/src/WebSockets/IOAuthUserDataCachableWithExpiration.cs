/*
 * Adds a UTC expiration time to the cacheable user data.
 */
namespace Norlelia.Common.WebSockets
{
	using System;

	public interface IOAuthUserDataCachableWithExpiration : IOAuthUserDataCachable
	{
		DateTime ExpirationDateUtc { get; }
	}
}

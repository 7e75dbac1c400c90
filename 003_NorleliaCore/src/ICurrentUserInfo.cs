/*
 * Internal interface exposing only the current user's identifier, as a read-only Guid.
 */
namespace Norlelia.Core
{
	using System;

	internal interface ICurrentUserInfo
	{
		Guid UserId { get;}
	}
}

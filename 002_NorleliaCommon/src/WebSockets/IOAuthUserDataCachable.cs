/*
 * Exposes a user name, a stay-signed-in flag and a string form of the user data.
 */
namespace Norlelia.Common.WebSockets
{
	public interface IOAuthUserDataCachable
	{
		string UserName { get; }
		bool StaySignedIn { get; }

		string ToUserDataString();
	}
}

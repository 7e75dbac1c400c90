/*
 * Contract for a session store whose contents can be cleared.
 */
namespace Norlelia.Core.Store
{
	public interface ISessionStore
	{
		void Clear();
	}
}

/*
 * Lists the scopes a cache can live at: session, workspace or application.
 */
namespace Norlelia.Core.Store
{
	public enum CacheLevel
	{
		Session,

		Workspace,

		Application
	}
}

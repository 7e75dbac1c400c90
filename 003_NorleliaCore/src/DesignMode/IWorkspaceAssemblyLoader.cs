/*
 * Loads a workspace's assembly, and reports whether that assembly is initialized for a named
 * workspace on a user connection.
 */
using System.Reflection;
using Norlelia.Core;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.DesignMode
{
	public interface IWorkspaceAssemblyLoader
	{
		Assembly LoadAssemblyToWorkspace(SysWorkspace workspace);
		bool GetIsWorkspaceAssemblyInitialized(UserConnection userConnection, string workspaceName);
	}
}

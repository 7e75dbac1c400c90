/*
 * Loads the workspace assembly from a file on disk, by default the path FileDesignModePathBuilder
 * gives. The file's bytes are read and loaded into memory, and the assembly is attached to the
 * workspace. Initialization is judged only by that file existing; the connection and workspace
 * name are validated and not otherwise used.
 */
namespace Norlelia.Core.DesignMode {
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Packages;
	using Norlelia.IO;

	public class FileSystemWorkspaceAssemblyLoader : IWorkspaceAssemblyLoader
	{
		#region fields

		private IFile _fileWrapper;

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Virtual and settable so that file access can be replaced; every read and existence check
		/// here goes through it.
		/// </summary>
		internal virtual IFile FileWrapper {
			get {
				return _fileWrapper ?? (_fileWrapper = new Norlelia.Common.IO.FileWrapper());
			}
			set {
				_fileWrapper = value;
			}
		}
		#endregion

		#region Methods: Internal

		internal Assembly LoadAssemblyToWorkspace(SysWorkspace workspace, string assemblyPath = null) {
			if (string.IsNullOrEmpty(assemblyPath)) {
				assemblyPath = FileDesignModePathBuilder.GetAssemblyPath();
			}
			byte[] assemblyData = FileWrapper.ReadAllBytes(assemblyPath);
			var assembly = Assembly.Load(assemblyData);
			workspace.WorkspaceAssembly = assembly;
			return assembly;
		}
		public Assembly LoadAssemblyToWorkspace(SysWorkspace workspace) {
			return LoadAssemblyToWorkspace(workspace, null);
		}

		public bool GetIsWorkspaceAssemblyInitialized(UserConnection userConnection, string workspaceName) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNullOrEmpty(workspaceName, "workspaceName");
			string assemblyPath = FileDesignModePathBuilder.GetAssemblyPath();
			bool result = FileWrapper.Exists(assemblyPath);
			return result;
		}

		#endregion
	}
}

/*
 * Loads a workspace assembly whose bytes are stored on the workspace record. The bytes and every
 * module from the file storage are written to a fresh temp folder, and the assembly is loaded from
 * that file and attached to the workspace. The stored bytes are then cleared. A second method
 * checks the SysWorkspace row with the given name through a SQL condition on AssemblyData.
 */
namespace Norlelia.Core.DesignMode {

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Packages.FileStorage;

	public class DBWorkspaceAssemblyLoader : IWorkspaceAssemblyLoader
	{
		/// <summary>
		/// When AssemblyData is null, nothing is written and null is assigned to WorkspaceAssembly.
		/// In both cases AssemblyData is set to null afterwards, so a later call finds no bytes and
		/// returns null.
		/// </summary>
		internal Assembly LoadAssemblyToWorkspace(SysWorkspace workspace, IFileStorage fileStorage) {
			byte[] assemblyData = workspace.GetBytesValue("AssemblyData");
			Assembly assembly = null;
			// Mono has no Assembly.LoadModule(name, bytes) and reads modules from the files beside their assembly: the
			// assembly and its modules are written to a folder of their own and the assembly is loaded from there.
			string folder = Path.Combine(Path.GetTempPath(), "norlelia-workspace-" + Guid.NewGuid().ToString("N"));
			if (assemblyData != null) {
				Directory.CreateDirectory(folder);
				File.WriteAllBytes(Path.Combine(folder, "Workspace.dll"), assemblyData);
				using (IFileStorageTransaction transaction = fileStorage.BeginTransaction()) {
					// Each storage entry becomes a file named after its key plus ".netmodule" (key
					// Part1 gives Part1.netmodule), next to Workspace.dll.
					foreach (KeyValuePair<string,byte[]> module in transaction.Get()) {
						File.WriteAllBytes(Path.Combine(folder, string.Concat(module.Key, ".netmodule")), module.Value);
					}
				}
				assembly = Assembly.LoadFile(Path.Combine(folder, "Workspace.dll"));
			}
			workspace.WorkspaceAssembly = assembly;
			workspace.SetBytesValue("AssemblyData", null);
			return assembly;
		}
		
		public Assembly LoadAssemblyToWorkspace(SysWorkspace workspace) {
			return LoadAssemblyToWorkspace(workspace, new WorkspaceModuleStorage(workspace.SystemUserConnection));
		}

		public bool GetIsWorkspaceAssemblyInitialized(UserConnection userConnection, string workspaceName) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNullOrEmpty(workspaceName, "workspaceName");
			var select = new Select(userConnection)
				.Column(Column.Const(1))
					.From("SysWorkspace")
				.Where("Name").IsEqual(Column.Parameter(workspaceName))
					.And().OpenBlock("AssemblyData").Not().IsNull()
					.Or(Func.DataLength("AssemblyData")).IsEqual(Column.Parameter(0)) as Select;
			// The query selects the constant 1 for a matching row, and that value is read as true.
			return select.ExecuteScalar<bool>();
		}
	}
}

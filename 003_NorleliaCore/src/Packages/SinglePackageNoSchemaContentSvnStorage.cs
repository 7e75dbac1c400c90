/*
 * Working-copy storage for a single package that keeps descriptors but writes no raw schema
 * content. The constructor points StorageDirectoryPath at the package's folder under the workspace
 * package copy path. The sealed overrides turn schema content saving into a no-op and limit the
 * files returned for deletion in a directory.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System.Collections.Generic;
	using global::Common.Logging;
	using Norlelia.Core.Configuration;
	using Norlelia.IO;

	#endregion

	/// <summary>
	/// Saves the package without schema content in the working copy.
	/// </summary>
	internal class SinglePackageNoSchemaContentSvnStorage : SinglePackageSvnStorage
	{
		#region Constructors: Public

		public SinglePackageNoSchemaContentSvnStorage(
				Norlelia.Core.UserConnection userConnection, SysPackage package, ISourceControlManager sourceControlManager)
				: base(userConnection, package, sourceControlManager) {
			string packageCopyPath = userConnection.Workspace.PackageCopyPath;
			// This replaces whatever StorageDirectoryPath the base constructor set, because it
			// runs after the base constructor.
			StorageDirectoryPath = SourceControlPathUtilities.GetPackageWorkingCopyPath(packageCopyPath, package.Name);
		}

		#endregion

		#region Methods: Protected

		protected sealed override void SaveSchemaContent(Package package, SchemaDescriptor schema,
				IPackageContentProvider contentProvider) {
			// Save only descriptors without raw schemas.
		}

		protected sealed override IEnumerable<string> GetDirectoryFilesToDelete(string directoryPath) {
			// Only *.json files in the directory are returned as deletion candidates.
			return DirectoryWrapper.GetFiles(directoryPath, "*.json");
		}

		#endregion

	}
}

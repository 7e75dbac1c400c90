/*
 * Saves packages to the workspace's package copy directory in design mode and then brings the
 * database-side bookkeeping into line. Save first sets packages that the determiner reports as not
 * editable to NotChanged, then runs the base save. If that save succeeds,
 * PerformAfterSaveProcessing handles each modified package: it regenerates the resource checksums,
 * clears the changed flag, and computes checksums for changed schemas, which are written in one
 * batch. Storage directories are filtered through the package validator, and only .json files are
 * offered for deletion.
 */
using System;
using System.Collections.Generic;
using DotNetConstants = System.IO.Path;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.IO;

namespace Norlelia.Core.Packages
{

	#region Class: PackageFileDesignModeStorage

	internal class PackageFileDesignModeStorage : PackageNonRemovableResourcesStorage
	{

		#region Fields: Private

		private readonly SysWorkspace _workspace;
		private readonly WorkspaceUtilities _workspaceUtilities;
		private readonly PackageElementUtilities _packageElementUtilities;
		private readonly IEditablePackageDeterminer _determiner;
		private readonly IPackageValidator _packageValidator;

		#endregion

		#region Constructors: Public

		public PackageFileDesignModeStorage(SysWorkspace workspace, WorkspaceUtilities workspaceUtilities,
			PackageElementUtilities packageElementUtilities, IEditablePackageDeterminer determiner,
			IPackageValidator packageValidator) : base(workspace.PackageCopyPath) {
			ValidateUtilities.CheckArgumentNull(workspaceUtilities, "workspaceUtilities");
			ValidateUtilities.CheckArgumentNull(packageElementUtilities, "packageElementUtilities");
			ValidateUtilities.CheckArgumentNull(determiner, "determiner");
			ValidateUtilities.CheckArgumentNull(packageValidator, "packageValidator");
			_workspace = workspace;
			_workspaceUtilities = workspaceUtilities;
			_packageElementUtilities = packageElementUtilities;
			_determiner = determiner;
			_packageValidator = packageValidator;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Skips schemas that are not modified or that have a recorded item error, so only schemas
		/// without errors get fresh checksums. Each checksum is computed from the schema's
		/// directory, which is found by its OriginalName under the package directory.
		/// </summary>
		private List<SchemaDescriptor> CalculateChecksumsForChangedSchemas(Package package) {
			var changedSchemas = new List<SchemaDescriptor>();
			var packageDirectoryPath = GetPackageDirectoryPath(package.Name);
			foreach (var schemaDescriptor in package.Schemas) {
				if (!schemaDescriptor.IsModified || ItemErrors.Contains(schemaDescriptor.UId)) {
					continue;
				}
				var schemaDirectoryPath = GetSchemaDirectoryPath(packageDirectoryPath, schemaDescriptor.OriginalName);
				CalculateSchemaChecksum(schemaDescriptor, schemaDirectoryPath);
				changedSchemas.Add(schemaDescriptor);
			}
			return changedSchemas;
		}

		private void RegeneratePackageResourceChecksums(Package package, Guid packageId) {
			CreatePackageDBResourcesStorage(_workspace.UserConnection, package, packageId)
				.RegeneratePackageResourceChecksums(HashProvider);
		}

		/// <summary>
		/// Must run before the base save so that the state of non-editable packages is already
		/// NotChanged when saving begins.
		/// </summary>
		private void MarkNotEditablePackagesAsNotChanged() {
			LogInfoOperationStart("MarkNotEditablePackagesAsNotChanged");
			foreach (var package in Packages) {
				if (!_determiner.GetIsPackageEditable(package)) {
					package.State = PackageStorageObjectState.NotChanged;
				}
			}
			LogInfoOperationEnd("MarkNotEditablePackagesAsNotChanged");
		}

		private void ClearIsChangedStatus(Guid packageId) {
			_workspaceUtilities.ClearIsChangedStatus(packageId);
		}

		private void UpdateSchemasChecksums(List<SchemaDescriptor> schemas) {
			_workspaceUtilities.UpdateSchemasChecksums(_workspace.UserConnection, _workspace.Id, schemas);
		}

		/// <summary>
		/// Only modified packages are processed, and the database update of schema checksums is
		/// skipped entirely when no checksum was computed.
		/// </summary>
		private void PerformAfterSaveProcessing() {
			var schemasWithUpdatedChecksums = new List<SchemaDescriptor>();
			foreach (var package in Packages) {
				if (!package.IsModified) {
					continue;
				}
				// The resource checksum storage and the changed-status reset both take the
				// package's database id, so it is looked up from the UId once here.
				var packageId =_packageElementUtilities.GetPackageIdByUId(package.UId);
				RegeneratePackageResourceChecksums(package, packageId);
				ClearIsChangedStatus(packageId);
				schemasWithUpdatedChecksums.AddRange(CalculateChecksumsForChangedSchemas(package));
			}
			if (schemasWithUpdatedChecksums.IsNotEmpty()) {
				UpdateSchemasChecksums(schemasWithUpdatedChecksums);
			}
		}

		#endregion

		#region Methods: Protected

		protected sealed override void SaveSchemaContent(Package package, SchemaDescriptor schemaDescriptor,
			IPackageContentProvider contentProvider) {
			// Only schemas in the Changed state are written; any other state returns without
			// saving content.
			if (schemaDescriptor.State != PackageStorageObjectState.Changed) {
				return;
			}
			base.SaveSchemaContent(package, schemaDescriptor, contentProvider);
		}

		protected sealed override IEnumerable<string> GetDirectoryFilesToDelete(string directoryPath) {
			// Only files with the .json extension in the directory are returned as deletion
			// candidates.
			return DirectoryWrapper.GetFiles(directoryPath, "*" + ".json");
		}

		protected override IEnumerable<string> GetStorageDirectories() {
			// The last path segment of each directory is taken as the package name, and the
			// directory is kept only if the validator accepts that name.
			return base.GetStorageDirectories().Where(directory => {
				var name = DotNetConstants.GetFileName(directory);
				return _packageValidator.GetIsPackageValid(name);
			});
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Builds a resource storage from this storage's content provider and an XML serializer
		/// bound to the given connection.
		/// </summary>
		internal virtual PackageDBResourcesStorage CreatePackageDBResourcesStorage(UserConnection userConnection,
			Package package, Guid packageId) {
			var packageContentProvider = GetPackageContentProvider();
			IPackageResourceSerializer serializer = new PackageResourceXmlSerializer(userConnection);
			return new PackageDBResourcesStorage(userConnection, packageId, package, packageContentProvider, serializer);
		}

		#endregion

		#region Methods: Public

		public override bool Save(IPackageContentProvider packageContentProvider) {
			MarkNotEditablePackagesAsNotChanged();
			var result = base.Save(packageContentProvider);
			// After-save processing runs only when the base save reports success.
			if (result) {
				PerformAfterSaveProcessing();
			}
			return result;
		}

		#endregion

	}

	#endregion
}

/*
 * Loads and maintains one package's working copy, built under the workspace package copy path and
 * backed by source control. Whether the package's repository URI is reachable is checked lazily
 * and cached. When it is not reachable, loading is skipped, directories are created with plain
 * file-system calls, moves are dropped, changes are not applied and an empty change set is
 * returned. When it is reachable and the package was not installed from a repository, loading
 * reads the package from the working copy, stamps repository id, head revision and install type,
 * and marks elements the current user has locked.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DesignMode;

	internal class SinglePackageSvnStorage : PackageSvnStorage
	{

		#region Fields: Private

		private readonly SysPackage _package;
		private readonly ISourceControlManager _sourceControlManager;
		private readonly string _packageCopyPath;
		/// <summary>
		/// Separate flag so a cached false is not recomputed; the accessibility probe runs once per
		/// instance once it has succeeded or failed with an illegal URL.
		/// </summary>
		private bool _isIsSourceControlPathExistsInitialized;
		private bool _isSourceControlPathExists;
		/// <summary>
		/// Built on the first read of SourceUri, or set directly through its internal setter, which
		/// bypasses that build.
		/// </summary>
		private Uri _sourceUri;

		#endregion

		#region Constructors: Public

		public SinglePackageSvnStorage(UserConnection userConnection, SysPackage package,
				ISourceControlManager sourceControlManager)
			: base(userConnection) {
			if (package == null) {
				throw new ArgumentNullException("package");
			}
			_package = package;
			_sourceControlManager = sourceControlManager;
			_packageCopyPath = userConnection.Workspace.PackageCopyPath;
			// The storage directory is the copy path joined with the package name, e.g. copy path
			// Pkgs and name Base give Pkgs\Base on Windows.
			StorageDirectoryPath = SourceControlPathUtilities.GetPackageWorkingCopyPath(_packageCopyPath,
				package.Name);
			SchemaContentSaver = new FileSchemaContentProvider(_packageCopyPath);
		}

		#endregion

		#region Properties: Private

		private bool IsSourceControlPathExists {
			get {
				if (!_isIsSourceControlPathExistsInitialized) {
					_isSourceControlPathExists = GetIsPathExists();
					_isIsSourceControlPathExistsInitialized = true;
				}
				return _isSourceControlPathExists;
			}
		}

		#endregion

		#region Properties: Public

		public override Uri SourceUri {
			get {
				if (_sourceUri == null) {
					ISourceControlAuthManager authManager = SourceControlUtilities.CreateSourceControlAuthManager(
						UserConnection);
					// The repository root URI for this package is resolved first, then the
					// generator adds name and version; the result is cached, so a later version
					// change on the package does not alter it.
					Uri rootPackageUri = authManager.GetUriById(_package.SysRepositoryId, _package.Name);
					var packageUriGenerator = PackageUriGeneratorFactory.CreateInstance();
					_sourceUri = packageUriGenerator.GetPackageUri(rootPackageUri, _package.Name, _package.Version);
				}
				return _sourceUri;
			}
			internal set {
				_sourceUri = value;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Only an illegal-URL error counts as "not present". Any other exception escapes through
		/// IsSourceControlPathExists, leaving the flag uninitialized so the next access probes
		/// again.
		/// </summary>
		private bool GetIsPathExists() {
			try {
				_sourceControlManager.ValidateAccessibility(SourceUri);
				return true;
			} catch (SourceControlOperationIllegalUrlException) {
				return false;
			}
		}

		private bool GetIsPackageInstallFromRepository() {
			return _package.InstallType == SysPackageInstallType.Repository;
		}

		/// <summary>
		/// Group 1 of the pattern is the element name; on a miss itemName is null and false is
		/// returned.
		/// </summary>
		private bool TryGetPackageItemName(string lockedFile, Regex regex, out string itemName) {
			Match match = regex.Match(lockedFile);
			itemName = null;
			bool isSuccess = match.Success;
			if (isSuccess) {
				itemName = match.Groups[1].Value;
			}
			return isSuccess;
		}

		private void SpecifyItemsLocks(Package package, IEnumerable<string> itemNames,
				PackageStorageObjectType objectType) {
			foreach (string itemName in itemNames) {
				Descriptor descriptor = package.FindElementByName(itemName, objectType);
				// Names with no matching element of that type in the package are ignored.
				if (descriptor != null) {
					descriptor.IsLocked = true;
				}
			}
		}

		private void SpecifyPackageItemsLocks(Package package, string packageWorkingCopyPath) {
			IEnumerable<string> lockedFiles = _sourceControlManager.GetLockedInWorkingCopyFilesByCurrentUser(
				packageWorkingCopyPath);
			var lockedSchemaNames = new HashSet<string>();
			var lockedSqlScriptNames = new HashSet<string>();
			var lockedAssemblyNames = new HashSet<string>();
			var lockedDataNames = new HashSet<string>();
			// For a locked file ending in Schemas\Contact\metadata.json, group 1 is Contact; the
			// capture is greedy and runs to the last backslash, so Schemas\Contact\Sub\a.js yields
			// Contact\Sub.
			var schemaRegex = new Regex(@"Schemas\\+(.*)\\");
			var sqlScriptRegex = new Regex(@"SqlScripts\\+(.*)\\");
			var assemblyRegex = new Regex(@"Assemblies\\+(.*)\\");
			var dataRegex = new Regex(@"Data\\+(.*)\\");
			// Patterns are tried in a fixed order and a file counts only for the first that
			// matches, so it lands in at most one set; the HashSets drop repeats when several
			// files of one element are locked.
			foreach (string lockedFile in lockedFiles) {
				string itemName;
				if (TryGetPackageItemName(lockedFile, schemaRegex, out itemName)) {
					lockedSchemaNames.Add(itemName);
				} else if (TryGetPackageItemName(lockedFile, sqlScriptRegex, out itemName)) {
					lockedSqlScriptNames.Add(itemName);
				} else if (TryGetPackageItemName(lockedFile, assemblyRegex, out itemName)) {
					lockedAssemblyNames.Add(itemName);
				} else if (TryGetPackageItemName(lockedFile, dataRegex, out itemName)) {
					lockedDataNames.Add(itemName);
				}
			}
			SpecifyItemsLocks(package, lockedSchemaNames, PackageStorageObjectType.Schema);
			SpecifyItemsLocks(package, lockedSqlScriptNames, PackageStorageObjectType.SqlScript);
			SpecifyItemsLocks(package, lockedAssemblyNames, PackageStorageObjectType.Assembly);
			SpecifyItemsLocks(package, lockedDataNames, PackageStorageObjectType.Data);
		}

		protected override void LoadInternal() {
			// Nothing is loaded when the repository URI is unreachable or the package came from a
			// repository install.
			if (!IsSourceControlPathExists) {
				return;
			}
			if (GetIsPackageInstallFromRepository()) {
				return;
			}
			string packageWorkingCopyPath = StorageDirectoryPath;
			Package package = LoadPackage(packageWorkingCopyPath);
			// A null result from LoadPackage means nothing is added.
			if (package != null) {
				package.RepositoryId = _package.SysRepositoryId;
				package.RepositoryRevisionNumber = _sourceControlManager.GetHeadRevisionNumber(SourceUri);
				package.InstallType = SysPackageInstallType.Default;
				SpecifyPackageItemsLocks(package, packageWorkingCopyPath);
				Add(package, isDbPackage: true);
			}
		}

		/// <summary>
		/// Every package name maps to this storage's own directory, since it holds only one
		/// package.
		/// </summary>
		protected override string GetPackageDirectoryPath(string packageName) {
			return StorageDirectoryPath;
		}

		protected override string GetFullSchemaDataDirectoryPath(string packageName, string name) {
			// Element paths are built from the package copy path and the given package name, not
			// from StorageDirectoryPath.
			return SourceControlPathUtilities.GetPackageElementPath(_packageCopyPath, packageName, name,
				PackageStorageObjectType.Data);
		}

		protected override string GetFullSqlScriptDirectoryPath(string packageName, string name) {
			return SourceControlPathUtilities.GetPackageElementPath(_packageCopyPath, packageName, name,
				PackageStorageObjectType.SqlScript);
		}

		protected override void MoveDirectory(string packageDirectoryPath, SchemaDescriptor schema,
				string schemaDirectoryPath) {
			// A schema that came from another package is moved out of that package's folder under
			// the workspace working copy path, using its old name. Otherwise, a renamed schema is
			// moved within this package. A schema with neither is left in place.
			if (!string.IsNullOrEmpty(schema.PreviousPackageName)) {
				string oldSchemaPackageDirectoryPath = Path.Combine(_package.SysWorkspace.WorkingCopyPath,
					schema.PreviousPackageName, SchemasDirectoryName, schema.OldName);
				// This calls the two-path overload below, which does nothing when the
				// source-control path is unreachable.
				MoveDirectory(oldSchemaPackageDirectoryPath, schemaDirectoryPath);
			} else if (schema.IsRenamed) {
				string oldSchemaDirectoryPath = Path.Combine(packageDirectoryPath,
					SchemasDirectoryName, schema.OldName);
				MoveDirectory(oldSchemaDirectoryPath, schemaDirectoryPath);
			}
		}

		/// <summary>
		/// Without a reachable source-control path, the directory is created directly on disk
		/// instead of through the base class.
		/// </summary>
		protected override void CreateDirectory(string directoryPath) {
			if (IsSourceControlPathExists) {
				base.CreateDirectory(directoryPath);
			} else {
				DirectoryWrapper.CreateDirectory(directoryPath);
			}
		}

		/// <summary>
		/// Moves are dropped entirely when the source-control path is unreachable.
		/// </summary>
		protected override void MoveDirectory(string sourceDirectoryPath, string targetDirectoryPath) {
			if (IsSourceControlPathExists) {
				base.MoveDirectory(sourceDirectoryPath, targetDirectoryPath);
			}
		}

		/// <summary>
		/// Fallback shared by the four Create...Directory overrides: compute the standard subfolder
		/// path, create it if missing, and return that path either way.
		/// </summary>
		protected override string CreateSchemasDirectory(string parentDirectoryPath) {
			if (IsSourceControlPathExists) {
				return base.CreateSchemasDirectory(parentDirectoryPath);
			}
			string directoryPath = GetSchemasDirectoryPath(parentDirectoryPath);
			CreateDirectoryIfNotExists(directoryPath);
			return directoryPath;
		}

		protected override string CreateAssembliesDirectory(string parentDirectoryPath) {
			if (IsSourceControlPathExists) {
				return base.CreateAssembliesDirectory(parentDirectoryPath);
			}
			string directoryPath = GetReferenceAssembliesDirectoryPath(parentDirectoryPath);
			CreateDirectoryIfNotExists(directoryPath);
			return directoryPath;
		}

		protected override string CreateSqlScriptsDirectory(string parentDirectoryPath) {
			if (IsSourceControlPathExists) {
				return base.CreateSqlScriptsDirectory(parentDirectoryPath);
			}
			string directoryPath = GetSqlScriptsDirectoryPath(parentDirectoryPath);
			CreateDirectoryIfNotExists(directoryPath);
			return directoryPath;
		}

		protected override string CreatePackageDataDirectory(string parentDirectoryPath) {
			if (IsSourceControlPathExists) {
				return base.CreatePackageDataDirectory(parentDirectoryPath);
			}
			string directoryPath = GetSchemaDatasDirectoryPath(parentDirectoryPath);
			CreateDirectoryIfNotExists(directoryPath);
			return directoryPath;
		}

		/// <summary>
		/// Working-copy changes are pushed to source control only when the path is reachable;
		/// otherwise this does nothing.
		/// </summary>
		protected override void ApplyChanges() {
			if (IsSourceControlPathExists) {
				_sourceControlManager.ApplySourceControlChanges(StorageDirectoryPath);
			}
		}

		protected override PackageStorageChangeCollection GetChanges() {
			if (IsSourceControlPathExists) {
				return base.GetChanges();
			}
			// An empty collection rather than null, so callers can iterate without a check.
			return new PackageStorageChangeCollection();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// A new file-based provider over the workspace package copy path is returned on each call.
		/// </summary>
		public override IPackageContentProvider GetPackageContentProvider() {
			return new PackageContentFileProvider(UserConnection.Workspace.PackageCopyPath);
		}

		#endregion

	}
}

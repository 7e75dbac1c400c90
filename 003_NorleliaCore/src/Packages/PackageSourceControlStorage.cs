/*
 * Loads packages into a file-based package storage by checking them out of source control
 * repositories. LoadInternal and Load pick a repository URI, then LoadPackages finds which
 * repository holds each package, updates that package's working copy folder, reads the package
 * from it, marks items the current user has locked and, when LoadOptions asks, recurses into
 * dependencies with the parent's repository as first choice. The optional list of installed
 * packages steers which repository is probed first and lets packages installed from a repository
 * be skipped. LoadPackageDescriptors walks the same dependency tree but reads only descriptors
 * from one given source URI.
 */
namespace Norlelia.Core.Packages
{
	#region Imported Namespaces

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.Hosting;
	using System.Text.RegularExpressions;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Class of virtual package storage, works with SourceControl.
	/// </summary>
	internal class PackageSourceControlStorage : PackageFileStorage
	{
		#region Constructors

		/// <summary>
		/// Runs no argument checks and leaves the root package name, version and storage id at
		/// their defaults, all of which LoadInternal and the exception messages read.
		/// </summary>
		public PackageSourceControlStorage(ISourceControlManager sourceControlManager,
			ISourceControlAuthManager authManager, string workingCopyPath,
			IEnumerable<Package> packages = null) : base(workingCopyPath)
		{
			_sourceControlManager = sourceControlManager;
			_authManager = authManager;
			_workingCopyPath = workingCopyPath;
			_packages = packages;
		}

		public PackageSourceControlStorage(string rootPackageName, string rootPackageVersion, Guid packageStorageId,
			ISourceControlManager sourceControlManager, ISourceControlAuthManager authManager, string workingCopyPath,
			IEnumerable<Package> packages = null) : base(workingCopyPath)
		{
			// rootPackageVersion is not checked and may be null or empty.
			ValidateUtilities.CheckArgumentNullOrEmpty(rootPackageName, "rootPackageName");
			ValidateUtilities.CheckArgumentEmpty(packageStorageId, "packageStorageId");
			ValidateUtilities.CheckArgumentNull(sourceControlManager, "sourceControlManager");
			ValidateUtilities.CheckArgumentNull(authManager, "authManager");
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			_rootPackageName = rootPackageName;
			_sourceControlManager = sourceControlManager;
			_authManager = authManager;
			_workingCopyPath = workingCopyPath;
			_packageStorageId = packageStorageId;
			_packages = packages;
			_rootPackageVersion = rootPackageVersion;
		}

		#endregion

		#region Private properties
		private readonly string _rootPackageName;
		private readonly string _rootPackageVersion;
		private readonly Guid _packageStorageId;
		private readonly ISourceControlManager _sourceControlManager;
		private readonly string _workingCopyPath;
		private readonly ISourceControlAuthManager _authManager;
		/// <summary>
		/// May be null; then repository lookup starts at the priority URI and no package counts as
		/// installed from a repository.
		/// </summary>
		private readonly IEnumerable<Package> _packages;
		private BasePackageUriGenerator _uriGenerator;

		private IEnumerable<Uri> Uris {
			get { return _authManager.Uris; }
		}

		private BasePackageUriGenerator UriGenerator {
			// Created on first use and reused for every URI built by this storage.
			get { return _uriGenerator ?? (_uriGenerator = PackageUriGeneratorFactory.CreateInstance()); }
		}

		private Package FindInstaledPackage(string packageName, string packageVersion) {
			// Name and version must both match exactly; the first match wins.
			return _packages.FirstOrDefault(package => package.Name == packageName && package.PackageVersion == packageVersion);
		}

		/// <summary>
		/// Search order is the repository recorded for an installed copy of this exact version,
		/// then the priority URI, then every other URI known to the auth manager.
		/// </summary>
		private Uri FindPackageUriRepository(string packageName, string packageVersion, Uri prioritySourceUri) {
			if (!_packages.IsNullOrEmpty()) {
				Package package = FindInstaledPackage(packageName, packageVersion);
				if (package != null)
				{
					Guid repositoryId = package.RepositoryId;
					// An installed package with no recorded repository is an error, not a reason
					// to search the other repositories.
					if (GuidUtilities.IsEmpty(repositoryId)) {
						throw new InvalidObjectStateException(string.Format(new LocalizableString(ResourceManagerName,
							"PackageSourceControlStorage.Exception.PackageWithoutSourceControlStorages"), _rootPackageName,
							packageName));
					}
					Uri packageUri = _authManager.GetUriById(repositoryId, packageName);
					// If the recorded repository lacks this version, the search falls through to
					// the priority URI.
					if (IsPackageExist(packageUri, packageName, packageVersion)) {
						return packageUri;
					}
				}
			}
			if (IsPackageExist(prioritySourceUri, packageName, packageVersion)) {
				return prioritySourceUri;
			}
			foreach (Uri uri in Uris) {
				// The priority URI was already probed above, so it is skipped here; the comparison
				// ignores case.
				if (!UriUtilities.EqualsIgnoreCase(uri, prioritySourceUri) &&
					IsPackageExist(uri, packageName, packageVersion)) {
					return uri;
				}
			}
			// Null lets each caller decide: LoadPackages throws, Load returns false.
			return null;
		}

		private Uri GetPackageUri(Uri basePackageUri, string packageName, string packageVersion) {
			return UriGenerator.GetPackageUri(basePackageUri, packageName, packageVersion);
		}

		private string GetPackagePath(string packageName) {
			return SourceControlPathUtilities.GetPackageWorkingCopyPath(_workingCopyPath, packageName);
		}

		/// <summary>
		/// Matches by name only, unlike FindInstaledPackage, so an installed copy of any version
		/// counts.
		/// </summary>
		private bool GetIsPackageInstallFromRepository(string packageName) {
			if (!_packages.IsNullOrEmpty()) {
				Package package = _packages.Find(item => item.Name == packageName);
				if (package != null) {
					return package.InstallType == SysPackageInstallType.Repository;
				}
			}
			return false;
		}

		private void LoadPackages(string packageName, string packageVersion, Uri prioritySourceUri) {
			Package package = FindPackageByName(packageName);
			bool isPackageInstallFromRepository = GetIsPackageInstallFromRepository(packageName);
			// Packages already in this storage, or installed from a repository, are not loaded
			// again and their dependencies are not followed.
			if (package != null || isPackageInstallFromRepository) {
				return;
			}
			Uri baseUri = FindPackageUriRepository(packageName, packageVersion, prioritySourceUri);
			if (baseUri == null) {
				throw new ItemNotFoundException(new LocalizableString(ResourceManagerName,
					"PackageSourceControlStorage.Exception.PackageNotFoundInAnySourceControlStorages"), _rootPackageName,
					packageName, _rootPackageVersion, packageVersion);
			}
			Uri packageUri = GetPackageUri(baseUri, packageName, packageVersion);
			string workingCopyPath = GetPackagePath(packageName);
			// Revision 0 is passed through, and the revision the update returns is stored on the
			// package below.
			int repositoryRevisionNumber = _sourceControlManager.Update(packageUri, workingCopyPath, 0);
			package = LoadPackage(workingCopyPath);
			// A working copy with no readable package is skipped without error, and its
			// dependencies are not visited.
			if (package == null) {
				return;
			}
			package.RepositoryRevisionNumber = repositoryRevisionNumber;
			package.RepositoryId = _authManager.GetIdByUri(baseUri);
			SpecifyPackageItemsLocks(package, workingCopyPath);
			Add(package, true);
			if (LoadOptions.LoadPackagesDependencies) {
				foreach (Package dependency in package.DependsOn) {
					// The parent's base URI becomes the priority URI, e.g. a root loaded from
					// repository A has each dependency probed in A before the other URIs.
					LoadPackages(dependency.Name, dependency.PackageVersion, baseUri);
				}
			}
		}

		private void SpecifyPackageItemsLocks(Package package, string packageWorkingCopyPath) {
			IEnumerable<string> lockedFiles = _sourceControlManager.GetLockedInWorkingCopyFilesByCurrentUser(packageWorkingCopyPath);
			var schemasWithLock = new HashSet<string>();
			var sqlScriptsWithLock = new HashSet<string>();
			var assembliesWithLock = new HashSet<string>();
			var dataWithLock = new HashSet<string>();
			// Each pattern captures greedily up to the last backslash after the folder name, e.g.
			// ...\Schemas\Account\metadata.json yields Account.
			Regex schemaPathRegex = new Regex(@"Schemas\\+(.*)\\");
			Regex sqlScriptPathRegex = new Regex(@"SqlScripts\\+(.*)\\");
			Regex assemblyPathRegex = new Regex(@"Assemblies\\+(.*)\\");
			Regex dataPathRegex = new Regex(@"Data\\+(.*)\\");
			foreach (string file in lockedFiles) {
				string itemName;
				// The else-if order means a path matching several patterns is counted only under
				// the first one that matches.
				if (TryGetPackageItemName(file, schemaPathRegex, out itemName)) {
					schemasWithLock.Add(itemName);
				} else if (TryGetPackageItemName(file, sqlScriptPathRegex, out itemName)) {
					sqlScriptsWithLock.Add(itemName);
				} else if (TryGetPackageItemName(file, assemblyPathRegex, out itemName)) {
					assembliesWithLock.Add(itemName);
				} else if (TryGetPackageItemName(file, dataPathRegex, out itemName)) {
					dataWithLock.Add(itemName);
				}
			}
			SpecifyItemsLocks(package, schemasWithLock, PackageStorageObjectType.Schema);
			SpecifyItemsLocks(package, sqlScriptsWithLock, PackageStorageObjectType.SqlScript);
			SpecifyItemsLocks(package, assembliesWithLock, PackageStorageObjectType.PackageAssembly);
			SpecifyItemsLocks(package, dataWithLock, PackageStorageObjectType.PackageData);
		}

		private bool TryGetPackageItemName(string lockedFile, Regex regex, out string itemName) {
			Match match = regex.Match(lockedFile);
			itemName = null;
			bool success = match.Success;
			if (success) {
				itemName = match.Groups[1].Value;
			}
			return success;
		}

		/// <summary>
		/// Names with no matching element of that type in the package are ignored.
		/// </summary>
		private void SpecifyItemsLocks(Package package, IEnumerable<string> itemNames, PackageStorageObjectType objectType) {
			foreach (string itemName in itemNames) {
				Descriptor descriptor = package.FindElementByName(itemName, objectType);
				if (descriptor != null) {
					descriptor.IsLocked = true;
				}
			}
		}

		private bool IsPackageExist(Uri uri, string packageName, string packageVersion) {
			// A package counts as present when its descriptor file under the generated package URI
			// is reachable.
			Uri packageDescriptorUri =
				UriUtilities.Append(GetPackageUri(uri, packageName, packageVersion), DescriptorFileName);
			try {
				_sourceControlManager.ValidateAccessibility(packageDescriptorUri);
			}
			catch (SourceControlSecurityException) {
				// Security errors propagate so bad credentials are not mistaken for a missing
				// package; any other failure means absent.
				throw;
			}
			catch (Exception) {
				return false;
			}
			return true;
		}

		#endregion

		#region Protected methods
		protected override void LoadInternal() {
			// The storage id chooses the repository probed first for the root package.
			Uri repositoryUri = _authManager.GetUriById(_packageStorageId, null);
			LoadPackages(_rootPackageName, _rootPackageVersion, repositoryUri);
			// Run once after the whole dependency tree has been loaded, not after each package.
			SpecifyDependencies();
			SpecifyPackageSchemaData();
		}
		#endregion

		#region Internal methods
		public override IPackageContentProvider GetPackageContentProvider() {
			return new PackageContentFileProvider(StorageDirectoryPath);
		}

		public bool Load(string packageName, string packageVersion, Guid repositoryId) {
			Uri repositoryUri = _authManager.GetUriById(repositoryId, null);
			// Returns false instead of throwing when no repository has the package; the found base
			// URI then becomes the first choice inside LoadPackages.
			Uri packageUri = FindPackageUriRepository(packageName, packageVersion, repositoryUri);
			if (packageUri == null) {
				return false;
			}
			LoadPackages(packageName, packageVersion, packageUri);
			SpecifyDependencies();
			SpecifyPackageSchemaData();
			return true;
		}

		/// <summary>
		/// Loads packages descriptor in package storage.
		/// </summary>
		/// <param name="packageName">Name of loaded package.</param>
		/// <param name="packageVersion">Version of loaded package.</param>
		/// <param name="sourceUri">Uri of SVN source.</param>
		public void LoadPackageDescriptors(string packageName, string packageVersion, Uri sourceUri) {
			// An already present package ends the recursion here.
			Package package = FindPackageByName(packageName);
			if (package != null) {
				return;
			}
			Uri packageUri = GetPackageUri(sourceUri, packageName, packageVersion);
			string workingCopyPath = GetPackagePath(packageName);
			// Passes false for useInfinityDepth, so a fresh checkout is not recursive; the
			// returned revision is not kept.
			_sourceControlManager.Update(packageUri, workingCopyPath, 0, false);
			package = LoadPackageDescriptor(workingCopyPath);
			if (package == null) {
				return;
			}
			Add(package, true);
			// Unlike LoadPackages, this always follows dependencies whatever LoadOptions says, and
			// sets no lock, revision or repository data.
			foreach (Package dependPackage in package.DependsOn) {
				LoadPackageDescriptors(dependPackage.Name, packageVersion, sourceUri);
			}
		}
		#endregion
	}
}

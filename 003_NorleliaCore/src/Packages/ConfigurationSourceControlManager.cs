namespace Norlelia.Core.Packages {

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Менеджер операций уровня конфигурации над репозиторием исходных кодов.
	/// </summary>
	internal class ConfigurationSourceControlManager : ISourceControlPackageCommiter
	{
		#region Fields: Private

		/// <summary>
		/// Performs the actual commit, import, lock and directory operations; this class only
		/// decides the order and the paths passed to them.
		/// </summary>
		private readonly ISourceControlManager _sourceControlManager;
		private readonly BasePackageUriGenerator _uriGenerator;
		private readonly ISourceControlAuthManager _authManager;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ConfigurationSourceControlManager"/>.
		/// </summary>
		/// <param name="sourceControlManager">Менеджер операций над репозиторием исходных кодов.</param>
		/// <param name="uriGenerator">Генератор URI путей к пакетам.</param>
		/// <param name="authManager">Менеджер авторизации в системе контроля версиями.</param>
		public ConfigurationSourceControlManager(ISourceControlManager sourceControlManager,
				BasePackageUriGenerator uriGenerator, ISourceControlAuthManager authManager) {
			ValidateUtilities.CheckArgumentNull(sourceControlManager, "sourceControlManager");
			ValidateUtilities.CheckArgumentNull(uriGenerator, "uriGenerator");
			ValidateUtilities.CheckArgumentNull(authManager, "authManager");
			_sourceControlManager = sourceControlManager;
			_uriGenerator = uriGenerator;
			_authManager = authManager;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Ensures the standard branches and tags folders exist next to the package content under
		/// the package root. Used only after a first-time import, so an existing repository layout
		/// is left as it is.
		/// </summary>
		private void CreateAdditionalRemoteDirectories(Uri baseUri, string packageName, string logMessage = null) {
			Uri rootUri = _uriGenerator.GetPackageRootUri(baseUri, packageName);
			// A set, so the two folders are requested once each even if both URIs came out equal.
			HashSet<Uri> directories = new HashSet<Uri> {
				UriUtilities.Append(rootUri, BasePackageUriGenerator.BranchesName),
				UriUtilities.Append(rootUri, BasePackageUriGenerator.TagsName),
			};
			_sourceControlManager.CreateDirectoriesIfNotExist(directories, logMessage);
		}

		/// <summary>
		/// Выполняет фиксацию в репозитории исходных кодов целиком пакета без разбивки на элементы.
		/// </summary>
		/// <param name="package">Пакет.</param>
		/// <param name="workingCopyPath">Путь к рабочей копии.</param>
		/// <param name="commitMessage">Описание фиксации.</param>
		/// <returns>Номер ревизии.</returns>
		private int Commit(SysPackage package, string workingCopyPath, string commitMessage) {
			// The revision the package was last synced to is passed to the commit together with
			// the working copy path.
			int revision = package.RepositoryRevisionNumber;
			string workingCopyPathForCommit = SourceControlPathUtilities.GetPackageWorkingCopyPath(workingCopyPath, package.Name);
			// Commit happens before any unlock, so the items stay locked until the new revision
			// exists.
			int newRevision = _sourceControlManager.Commit(workingCopyPathForCommit, revision, commitMessage);
			Uri baseUri = _authManager.GetUriById(package.SysRepositoryId, package.Name);
			Uri packageUri = _uriGenerator.GetPackageUri(baseUri, package.Name, package.Version);
			// Locks on items removed by this commit are released through the remote URI, since
			// those items no longer exist in the working copy.
			_sourceControlManager.UnlockDeletedItems(packageUri, newRevision);
			// Locks on the remaining working copy content are released last.
			_sourceControlManager.UnlockContent(workingCopyPathForCommit);
			return newRevision;
		}

		/// <summary>
		/// Выполняет фиксацию в репозитории исходных кодов пакета.
		/// </summary>
		/// <param name="package">Пакет.</param>
		/// <param name="workingCopyPath">Путь к рабочей копии.</param>
		/// <param name="commitMessage">Описание фиксации.</param>
		/// <returns>Номер ревизии.</returns>
		private int Import(SysPackage package, string workingCopyPath, string commitMessage) {
			// An import has no prior revision, so the remote URI is resolved before anything is
			// sent.
			Uri baseUri = _authManager.GetUriById(package.SysRepositoryId, package.Name);
			Uri packageUri = _uriGenerator.GetPackageUri(baseUri, package.Name, package.Version);
			string workingCopyPathForCommit = SourceControlPathUtilities.GetPackageWorkingCopyPath(workingCopyPath, package.Name);
			// The import returns a revision, which is then used as the base for the follow-up
			// commit.
			var newRevision = _sourceControlManager.Import(workingCopyPathForCommit, packageUri, commitMessage);
			// Changes applied to the working copy after the import are committed on top of the
			// imported revision, so the import creates two revisions and the second one is
			// returned.
			_sourceControlManager.ApplySourceControlChanges(workingCopyPathForCommit);
			newRevision = _sourceControlManager.Commit(workingCopyPathForCommit, newRevision, commitMessage);
			// Branches and tags are created only here, on first-time import, not on ordinary
			// commits.
			CreateAdditionalRemoteDirectories(baseUri, package.Name, commitMessage);
			_sourceControlManager.UnlockContent(workingCopyPathForCommit);
			return newRevision;
		}

		/// <summary>
		/// Adds the working copy path of each element to the list of paths to commit, skipping
		/// elements whose state is Created. A path already in the list is not added twice.
		/// </summary>
		private void AddPackageElementPaths(ICollection<string> paths, string workingCopyPath, string packageName,
				IEnumerable<Descriptor> elementsCollection, PackageStorageObjectType elementType) {
			foreach (var element in elementsCollection) {
				if (element.State != PackageStorageObjectState.Created) {
					string elementPath;
					// Resources are committed as one folder per package, so the element name is
					// ignored and an empty name is passed.
					if (elementType == PackageStorageObjectType.Resource) {
						elementPath = SourceControlPathUtilities.GetPackageElementPath(workingCopyPath, packageName,
							string.Empty, elementType);
					} else if (elementType == PackageStorageObjectType.SchemaResource) {
						// The cast is not checked, so every element passed with type
						// SchemaResource must be a SchemaResourceDescriptor.
						var schemaResource = element as SchemaResourceDescriptor;
						// The name gets the manager name as a suffix, with "SchemaManager"
						// removed. For example, schema "Account" with manager
						// "EntitySchemaManager" gives "Account.Entity".
						var managerName = schemaResource.ManagerName.Replace("SchemaManager", string.Empty);
						elementPath = SourceControlPathUtilities.GetPackageElementPath(workingCopyPath, packageName,
							schemaResource.Name + "." + managerName, elementType);
					} else {
						elementPath = SourceControlPathUtilities.GetPackageElementPath(workingCopyPath, packageName,
							element.Name, elementType);
					}
					// Elements of the same type can map to one path (every Resource does), so
					// duplicates are dropped here.
					if (!paths.Contains(elementPath)) {
						paths.Add(elementPath);
					}
				}
			}
		}

		/// <summary>
		/// Выполняет фиксацию в репозитории исходных кодов пакета разбивкой по элементам.
		/// </summary>
		/// <param name="package">Пакет.</param>
		/// <param name="packageDescriptor">Пакет.</param>
		/// <param name="workingCopyPath">Путь к рабочей копии.</param>
		/// <param name="commitMessage">Описание фиксации.</param>
		/// <returns>Номер ревизии.</returns>
		private int Commit(SysPackage package, Package packageDescriptor, string workingCopyPath, string commitMessage) {
			string workingCopyPathForCommit = SourceControlPathUtilities.GetPackageWorkingCopyPath(workingCopyPath, package.Name);
			string packageName = package.Name;
			int revision = package.RepositoryRevisionNumber;
			string packageDescriptorPath = SourceControlPathUtilities.GetPackageDescriptorPath(workingCopyPath, packageName);
			// The package descriptor is always committed, even when no element qualifies.
			var paths = new Collection<string> { packageDescriptorPath };
			AddPackageElementPaths(paths, workingCopyPath, packageName, packageDescriptor.Schemas, PackageStorageObjectType.Schema);
			AddPackageElementPaths(paths, workingCopyPath, packageName, packageDescriptor.SqlScripts, PackageStorageObjectType.SqlScript);
			AddPackageElementPaths(paths, workingCopyPath, packageName, packageDescriptor.PackageData, PackageStorageObjectType.ScriptFile);
			AddPackageElementPaths(paths, workingCopyPath, packageName, packageDescriptor.ReferenceAssemblies, PackageStorageObjectType.Assembly);
			AddPackageElementPaths(paths, workingCopyPath, packageName, packageDescriptor.SchemaResources, PackageStorageObjectType.SchemaResource);
			AddPackageElementPaths(paths, workingCopyPath, packageName, packageDescriptor.CoreResources, PackageStorageObjectType.Resource);
			// Only the collected paths are committed; other changes in the working copy are not
			// included.
			var newRevision = _sourceControlManager.Commit(workingCopyPathForCommit, paths, revision, commitMessage);
			Uri baseUri = _authManager.GetUriById(package.SysRepositoryId, packageName);
			Uri packageUri = _uriGenerator.GetPackageUri(baseUri, packageName, package.Version);
			_sourceControlManager.UnlockDeletedItems(packageUri, newRevision);
			_sourceControlManager.UnlockContent(workingCopyPathForCommit);
			return newRevision;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Выполняет фиксацию в репозитории исходных кодов пакета целиком без разбивки на элементы.
		/// </summary>
		/// <param name="package">Пакет.</param>
		/// <param name="packagesCopyPath">Путь к каталогу с копиями пакетов.</param>
		/// <param name="commitMessage">Описание фиксации.</param>
		/// <param name="sourceControlSaveType">Тип сохранения в репозитории исходных кодов.</param>
		/// <returns>Номер ревизии.</returns>
		public int CommitPackage(SysPackage package, string packagesCopyPath, string commitMessage = null,
				SourceControlSaveType sourceControlSaveType = SourceControlSaveType.Commit) {
			// Any save type other than Commit is handled as a first-time import of the whole
			// package, even when an element descriptor is passed.
			if (sourceControlSaveType != SourceControlSaveType.Commit) {
				return Import(package, packagesCopyPath, commitMessage);
			}
			return Commit(package, packagesCopyPath, commitMessage);
		}

		/// <summary>
		/// Выполняет фиксацию в репозитории исходных кодов пакета разбивкой по элементам.
		/// </summary>
		/// <param name="package">Пакет.</param>
		/// <param name="packageDescriptor">Пакет.</param>
		/// <param name="packagesCopyPath">Путь к каталогу с копиями пакетов.</param>
		/// <param name="commitMessage">Описание фиксации.</param>
		/// <param name="sourceControlSaveType">Тип сохранения в репозитории исходных кодов.</param>
		/// <returns>Номер ревизии.</returns>
		public int CommitPackage(SysPackage package, Package packageDescriptor, string packagesCopyPath, string commitMessage = null,
				SourceControlSaveType sourceControlSaveType = SourceControlSaveType.Commit) {
			if (sourceControlSaveType != SourceControlSaveType.Commit) {
				return Import(package, packagesCopyPath, commitMessage);
			}
			return Commit(package, packageDescriptor, packagesCopyPath, commitMessage);
		}

		#endregion

	}

}

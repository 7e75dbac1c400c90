/*
 * Builds the workspace from the file system. The working directory is the design-mode bin path,
 * and per-package source folders and assembly paths come from a workspace assembly files manager
 * rather than from downloads. When module descriptors are created, workspace files are first
 * downloaded from the DB package storage if the constructor flag allows it (the public constructor
 * sets it to true). After that, every package's Visual Studio descriptor is actualized. The files
 * manager, descriptor manager and clock are created lazily and can be replaced through setters.
 * After a successful build, web.config gets a new UTC write time.
 */
using System.Collections.Generic;
using System.IO;
using Norlelia.Common;
using Norlelia.Core.DesignMode;
using Norlelia.Core.Packages;
using Norlelia.Core.Packages.FileStorage;

namespace Norlelia.Core.Compilation
{
	#region Class:FileSystemWorkspaceBuilder

	/// <summary>
	/// Строитель рабочей области (папки /Norlelia.WebApp.sln) на основе файловой системы.
	/// </summary>
	internal class FileSystemWorkspaceBuilder : WorkspaceBuilder
	{
		/// <summary>
		/// When false, CreateModuleDescriptors skips the download and only actualizes package
		/// descriptors.
		/// </summary>
		private readonly bool _updateWorkspaceSolution;

		#region Fields: Private
		private IWorkspaceAssemblyFilesManager _workspaceAssemblyFilesManager;
		private IVisualStudioPackageDescriptorManager _packageDescriptorManager;
		private DateTimeProvider _dateTimeProvider;
		#endregion

		#region Constructors: Internal

		internal FileSystemWorkspaceBuilder(AppConnection appConnection, IFileStorage fileStorage,
			bool updateWorkspaceSolution)
				: base(appConnection, fileStorage) {
			_updateWorkspaceSolution = updateWorkspaceSolution;
		}
		#endregion
		
		#region Constructors Public
		/// <summary>
		/// Конструктор протоинстанса рабочей области.
		/// </summary>
		public FileSystemWorkspaceBuilder(AppConnection appConnection, IFileStorage fileStorage)
			: this(appConnection, fileStorage, true) {
		}
		#endregion
		
		#region Properties: Internal
		/// <summary>
		/// Директория исходных кодов пакетов.
		/// </summary>
		internal override string WorkingDir {
			// Has no setter and no cache; the bin path is recomputed on every read.
			get { return FileDesignModePathBuilder.GetBinPath(); }
		}
		internal IWorkspaceAssemblyFilesManager WorkspaceAssemblyFilesManager {
			get {
				// First use builds the manager around an editable package determiner created with
				// the system user connection.
				return _workspaceAssemblyFilesManager ?? (_workspaceAssemblyFilesManager =
					GetWorkspaceAssemblyFilesManager());
			}
			set { _workspaceAssemblyFilesManager = value; }
		}

		internal IVisualStudioPackageDescriptorManager PackageDescriptorManager {
			get {
				// Built on WorkspaceAssemblyFilesManager, so reading this property first also
				// creates the files manager.
				return _packageDescriptorManager
					?? (_packageDescriptorManager = new VisualStudioPackageDescriptorManager(WorkspaceAssemblyFilesManager));
			}
			set { _packageDescriptorManager = value; }
		}

		internal DateTimeProvider DateTimeProvider {
			// Replaceable so the timestamp written to web.config can come from a different clock.
			get { return _dateTimeProvider ?? (_dateTimeProvider = new DateTimeProvider()); }
			set { _dateTimeProvider = value; }
		}
		#endregion
		
		#region Methods: Private

		private IWorkspaceAssemblyFilesManager GetWorkspaceAssemblyFilesManager() {
			var factory = new EditablePackageDeterminerFactory(AppConnection.SystemUserConnection);
			return new WorkspaceAssemblyFilesManager(factory.GetDeterminer());
		}
		private void UpdateWorkspaceSolution(IEnumerable<ModuleDescriptor> moduleDescriptors) {
			var downloader = new PackageContentDownloader(PackageDBStorage.GetPackageContentProvider());
			// Files for the current workspace and the given modules are fetched through a new
			// downloader over the DB storage's content provider.
			WorkspaceAssemblyFilesManager.DownloadWorkspaceFiles(AppConnection.Workspace, moduleDescriptors,
				downloader);
		}

		private void ActualizePackageDescriptors(IList<ModuleDescriptor> moduleDescriptors) {
			// Visits every package of every module, so a package listed in two modules is
			// actualized twice.
			foreach (ModuleDescriptor moduleDescriptor in moduleDescriptors) {
				foreach (Package package in moduleDescriptor.Packages) {
					PackageDescriptorManager.ActualizePackageDescriptors(package);
				}
			}
		}
		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override IList<ModuleDescriptor> CreateModuleDescriptors() {
			IList<ModuleDescriptor> moduleDescriptors = base.CreateModuleDescriptors();
			// The download runs before actualizing, so descriptors are actualized against the
			// freshly downloaded files.
			if (_updateWorkspaceSolution) {
				UpdateWorkspaceSolution(moduleDescriptors);
			}
			ActualizePackageDescriptors(moduleDescriptors);
			return moduleDescriptors;
		}

		/// <inheritdoc />
		protected override void OnWorkspaceBuildFinish(bool buildSucceeded) {
			if (buildSucceeded) {
				// Touching the write time of web.config is the usual way to make ASP.NET treat its
				// configuration as changed.
				string webConfig = Path.Combine(FileDesignModePathBuilder.GetWebApplicationPath(null), @"web.config");
				// Only a successful build updates the timestamp; the base handler runs in both
				// cases.
				FileWrapper.SetLastWriteTimeUtc(webConfig, DateTimeProvider.UtcNow);
			}
			base.OnWorkspaceBuildFinish(buildSucceeded);
		}

		/// <summary>
		/// Возвращает подключенные сборки для пакетов.
		/// </summary>
		/// <param name="packages">Пакеты.</param>
		/// <returns>Пути к сборкам.</returns>
		protected override IEnumerable<string> GetReferencedAssembliesPaths(IEnumerable<Package> packages) {
			var pathes = new List<string>();
			foreach (Package package in packages) {
				IDictionary<string, string> assemblyPa = WorkspaceAssemblyFilesManager.GetWorkspaceAssembliesPathesForPackage(package);
				// Only the dictionary values, the assembly paths, are kept; the keys are dropped.
				pathes.AddRange(assemblyPa.Values);
			}
			return pathes;
		}

		/// <summary>
		/// Возвращает пути к папкам пакетов с исходными кодами C#.
		/// </summary>
		/// <param name="packages">Пакеты.</param>
		/// <returns>Пути к папкам пакетов с исходными кодами C#.</returns>
		protected override IEnumerable<string> GetSourcesPaths(IEnumerable<Package> packages) {
			var directoryPathes = new List<string>();
			foreach (Package package in packages) {
				IDictionary<string, ICollection<string>> packageSourcesPathes = WorkspaceAssemblyFilesManager.GetWorkspaceSourcePathesForPackage(package);
				// Every path collection of a package is flattened into one list; a package with no
				// entries adds nothing.
				foreach (ICollection<string> pathes in packageSourcesPathes.Values) {
					directoryPathes.AddRange(pathes);
				}
			}
			return directoryPathes;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Выполняет обновление рабочей области (/Content/DesignMode/Project/).
		/// </summary>
		public virtual void UpdateWorkspaceSolution() {
			// The order is needed: storage is created for the workspace, then loaded, and only
			// then composed into module descriptors.
			CreatePackageStorage(AppConnection.Workspace);
			PackageDBStorage.Load();
			IEnumerable<ModuleDescriptor> moduleDescriptors = WorkspaceComposer.Compose(PackageDBStorage);
			UpdateWorkspaceSolution(moduleDescriptors);
		}
		#endregion
	}
	#endregion
}

namespace Norlelia.Core.Packages
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Common.IO;
	using Norlelia.Core.Compilation;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Packages.FileStorage;
	using Norlelia.IO;

	#region Class: WorkspaceBuilder

	/// <summary>
	/// Builds the configuration assembly of a workspace from the packages in its database: one module a
	/// package, compiled after the modules it depends on; the modules are kept in the file storage.
	/// </summary>
	public abstract class WorkspaceBuilder : IWorkspaceBuilder
	{

		#region Fields: Private

		private readonly IFileStorage _fileStorage;
		private IWorkspaceComposer _workspaceComposer;
		private IDirectory _directoryWrapper;
		private IFile _fileWrapper;
		private string _workingDir;

		#endregion

		#region Constructors: Protected

		protected WorkspaceBuilder(AppConnection appConnection, IFileStorage fileStorage) {
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			ValidateUtilities.CheckArgumentNull(fileStorage, "fileStorage");
			AppConnection = appConnection;
			_fileStorage = fileStorage;
		}

		#endregion

		#region Properties: Protected

		protected AppConnection AppConnection { get; private set; }

		protected ILog Logger { get; } = LogManager.GetLogger("Build");

		protected IDirectory DirectoryWrapper {
			get {
				return _directoryWrapper ?? (_directoryWrapper = IOFactory.Instance.GetDirectoryWrapper());
			}
		}

		protected IFile FileWrapper {
			get {
				return _fileWrapper ?? (_fileWrapper = IOFactory.Instance.GetFileWrapper());
			}
		}

		/// <summary>
		/// Packages of the workspace being built.
		/// </summary>
		protected PackageDBStorage PackageDBStorage { get; private set; }

		protected IWorkspaceComposer WorkspaceComposer {
			get {
				return _workspaceComposer ?? (_workspaceComposer = new WorkspaceComposer());
			}
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Folder the sources and modules are written to.
		/// </summary>
		internal virtual string WorkingDir {
			get {
				return _workingDir;
			}
			set {
				_workingDir = value;
			}
		}

		#endregion

		#region Properties: Public

		public bool IncludeDebugInformation { get; set; }

		public int WarningLevel { get; set; }

		/// <summary>
		/// Whether the sources of all modules are written, not only of those built.
		/// </summary>
		public bool ExtractAllSources { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Steps of the build: a module after the modules it depends on, the independent ones together.
		/// </summary>
		private static IEnumerable<IList<ModuleDescriptor>> GetBuildSteps(IEnumerable<ModuleDescriptor> modules) {
			var levels = new Dictionary<ModuleDescriptor, int>();
			var schedule = new BuildSchedule<ModuleDescriptor>(modules);
			foreach (ModuleDescriptor module in schedule.Items) {
				levels[module] = module.DependsOnModules.Select(dependency => levels[dependency] + 1)
					.DefaultIfEmpty(0).Max();
			}
			return levels.GroupBy(level => level.Value).OrderBy(group => group.Key)
				.Select(group => (IList<ModuleDescriptor>)group.Select(level => level.Key).ToList()).ToList();
		}

		#endregion

		#region Methods: Protected

		protected abstract IEnumerable<string> GetSourcesPaths(IEnumerable<Package> packages);

		protected abstract IEnumerable<string> GetReferencedAssembliesPaths(IEnumerable<Package> packages);

		/// <summary>
		/// Folder of the workspace given under the folder given (the temporary folder when none is given).
		/// </summary>
		protected internal static string PrepareWorkspacePath(string folderPath, string workspaceName) {
			return Path.Combine(string.IsNullOrEmpty(folderPath) ? Path.GetTempPath() : folderPath, workspaceName);
		}

		/// <summary>
		/// Loads the packages of the workspace given.
		/// </summary>
		protected void CreatePackageStorage(SysWorkspace workspace) {
			PackageDBStorage = new PackageDBStorage(AppConnection, workspace.Id);
		}

		protected virtual IList<ModuleDescriptor> CreateModuleDescriptors() {
			return WorkspaceComposer.Compose(PackageDBStorage).ToList();
		}

		protected virtual bool CheckIfModuleSourcesNeedToBeInitialized(ModuleDescriptor moduleDescriptor) {
			return moduleDescriptor.NeedBuild;
		}

		/// <summary>
		/// Fills the sources and referenced assemblies of the modules.
		/// </summary>
		protected virtual void InitializeContent(IList<ModuleDescriptor> moduleDescriptors) {
			foreach (ModuleDescriptor module in moduleDescriptors) {
				if (CheckIfModuleSourcesNeedToBeInitialized(module)) {
					module.SourcesPaths = GetSourcesPaths(module.Packages).ToList();
				}
				module.ReferencedAssembliesPaths = GetReferencedAssembliesPaths(module.Packages).ToList();
			}
		}

		protected virtual void OnWorkspaceBuildFinish(bool buildSucceeded) {
			Logger.InfoFormat("Workspace {0} build finished, succeeded: {1}", AppConnection.Workspace.Name, buildSucceeded);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds the workspace; returns the errors and warnings of the compilation. A successful build stores what
		/// the program loads at its next start (DBWorkspaceAssemblyLoader): the assembly in SysWorkspace.AssemblyData
		/// and exactly its modules in the file storage; a failed one leaves both as they were.
		/// </summary>
		public CompilerErrorCollection Build() {
			var errors = new CompilerErrorCollection();
			CreatePackageStorage(AppConnection.Workspace);
			PackageDBStorage.Load();
			IList<ModuleDescriptor> moduleDescriptors = CreateModuleDescriptors();
			InitializeContent(moduleDescriptors);
			bool result;
			using (IFileStorageTransaction transaction = _fileStorage.BeginTransaction()) {
				List<string> storedModules = transaction.Get().Select(module => module.Key).ToList();
				var compiler = new BaseCompiler(transaction, WorkingDir) {
					IncludeDebugInformation = IncludeDebugInformation,
					WarningLevel = WarningLevel
				};
				// The sources are compiled against the assemblies the program runs with, the workspace assembly
				// that an earlier build loaded excepted.
				string assemblyName = Path.GetFileNameWithoutExtension(compiler.ConfigurationAssembly.AssemblyPath);
				compiler.CoreLibraries = AppDomain.CurrentDomain.GetAssemblies()
					.Where(assembly => !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
					.GroupBy(assembly => assembly.GetName().Name).Where(group => group.Key != assemblyName)
					.Select(group => group.First().Location).ToList();
				compiler.ModuleCompilationFinish += (sender, args) => {
					if (args.Results != null) {
						errors.AddRange(args.Results.Errors);
					}
				};
				result = compiler.Build(GetBuildSteps(moduleDescriptors), out string assemblyPath, out IList<string> modules);
				if (result) {
					byte[] assemblyData = File.Exists(assemblyPath) ? File.ReadAllBytes(assemblyPath) : null;
					new Update(AppConnection.SystemUserConnection, "SysWorkspace")
						.Set("AssemblyData", Column.Parameter(assemblyData, "Binary"))
						.Where("Id").IsEqual(Column.Parameter(AppConnection.Workspace.Id))
						.Execute();
				}
				transaction.Keep(result ? moduleDescriptors.Select(module => module.Hash) : storedModules);
			}
			OnWorkspaceBuildFinish(result);
			return errors;
		}

		#endregion

	}

	#endregion
}

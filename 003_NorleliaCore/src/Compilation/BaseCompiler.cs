/*
 * Builds an ordered list of module build steps into one configuration assembly, and refreshes
 * package descriptor times from files on disk. Build stores the steps and starts a background scan
 * of referenced assembly paths. It then prepares every step at once: a module that needs building
 * gets a source-fetching task started now and a compile task left unstarted, and any other module
 * gets a download task from the file storage transaction, also started now. Steps then run in
 * order, each adding its module paths to the configuration assembly and rebuilding it when needed.
 * A single cancellation token source is shared by all tasks, so one failed compile stops the build
 * with false.
 */
namespace Norlelia.Core.Compilation {

	#region Using Directives
	
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Threading;
	using System.Threading.Tasks;
	using log4net;
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Packages.FileStorage;

	#endregion

	/// <summary>
	/// Per-build state lives in private fields that Build reinitializes at the start of every call.
	/// </summary>
	internal class BaseCompiler : ICompiler {

		#region Constructors: Public
		/// <summary>
		/// CoreLibraries starts empty here; ExecuteBuildStep later adds the configuration assembly
		/// path to it after step 0.
		/// </summary>
		public BaseCompiler(IFileStorageTransaction fileStorageTransaction, string workingDir) {
			ValidateUtilities.CheckArgumentNull(fileStorageTransaction, "fileStorageTransaction");
			ValidateUtilities.CheckArgumentNullOrEmpty(workingDir, "workingDir");
			_fileStorageTransaction = fileStorageTransaction;
			WorkingDir = workingDir;
			CoreLibraries = new List<string>();
		}

		#endregion

		#region Fields: Private

		private const string ResourceManagerName = "Norlelia.Core";
		/// <summary>
		/// Resource key for the message logged when Build catches an OperationCanceledException.
		/// </summary>
		private const string OperationCanceled = "WorkspaceCompiler.Exception.OperationCanceled";

		private readonly IFileStorageTransaction _fileStorageTransaction;
		/// <summary>
		/// Shared by every task created in one Build call; BuildModule cancels it when a compile
		/// fails, which makes the remaining steps stop.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;
		private CancellationToken _cancellationToken;
		/// <summary>
		/// Outer list index is the step index; a later step may compile against what earlier steps
		/// added to the configuration assembly.
		/// </summary>
		private IList<IList<ModuleDescriptor>> _buildSteps;
		/// <summary>
		/// Kept parallel to _buildSteps: entry i holds the tasks of step i, and each task yields
		/// one module file path.
		/// </summary>
		private List<IList<Task<string>>> _tasksForBuildingAndDownloadingModules;
		/// <summary>
		/// Number of modules needing compilation per step; ExecuteBuildStep reads the next step's
		/// count to decide whether to rebuild.
		/// </summary>
		private List<int> _compilationsOnStep;
		/// <summary>
		/// Union of referenced assembly paths of all modules in all steps; CompileSources reads its
		/// Result.
		/// </summary>
		private Task<IEnumerable<string>> _getAssembliesTask;
		private static readonly ILog _log = LogManager.GetLogger("Build");

		#endregion

		#region Fields: Protected

		protected readonly string WorkingDir;
		/// <summary>
		/// Holds every source-fetching task from all steps, so that a cancelled step can wait for
		/// all of them before it throws.
		/// </summary>
		protected List<Task<IEnumerable<string>>> TasksForGettingSources;
		
		#endregion

		#region Properties: Public

		/// <summary>
		/// ExecuteBuildStep replaces this value with a Union that also holds the configuration
		/// assembly path.
		/// </summary>
		public IEnumerable<string> CoreLibraries { get; set; }

		public bool IncludeDebugInformation { get; set; }

		public int WarningLevel { get; set; }

		/// <summary>
		/// CompileSources joins this value with "/target:module" and a /doc option, so a
		/// replacement string must hold only further options.
		/// </summary>
		private string _compilerOptions = "/warnaserror:0108,0114";

		public string CompilerOptions {
			get => _compilerOptions;
			set => _compilerOptions = value;
		}

		private IConfigurationAssembly _configurationAssembly;
		/// <summary>
		/// Created lazily on first read; the internal setter lets a different implementation be set
		/// before Build reads it.
		/// </summary>
		public IConfigurationAssembly ConfigurationAssembly {
			get {
				return _configurationAssembly
					?? (_configurationAssembly = CreateConfigurationAssembly());
			}
			internal set => _configurationAssembly = value;
		}

		private IWorkspaceAssemblyCompiler _workspaceAssemblyCompiler;
		/// <summary>
		/// Same lazy pattern; the default is a WorkspaceAssemblyCompiler.
		/// </summary>
		public IWorkspaceAssemblyCompiler WorkspaceAssemblyCompiler {
			get {
				return _workspaceAssemblyCompiler
					?? (_workspaceAssemblyCompiler = CreateSourceCodeProvider());
			}
			internal set => _workspaceAssemblyCompiler = value;
		}

		#endregion

		#region Events: Public

		public event EventHandler<BuildStepStartEventArgs> BuildStepStart;
		public event EventHandler<BuildStepFinishEventArgs> BuildStepFinish;
		public event EventHandler<ModuleBuildStartEventArgs> ModuleBuildStart;
		public event EventHandler<ModuleBuildFinishEventArgs> ModuleBuildFinish;
		public event EventHandler<FetchModuleSourcesStartEventArgs> FetchModuleSourcesStart;
		public event EventHandler<FetchModuleSourcesFinishEventArgs> FetchModuleSourcesFinish;
		public event EventHandler<ModuleCompilationResultEventArgs> ModuleCompilationFinish;

		#endregion

		#region Methods: Private

		/// <summary>
		/// The same path is used as the compile output and as the download target, so built and
		/// downloaded modules end up in one place.
		/// </summary>
		private string GetModuleFilePath(ModuleDescriptor module) {
			return Path.Combine(WorkingDir, module.ModuleFileName);
		}

		/// <summary>
		/// The HashSet drops duplicates, so a path referenced by two modules is returned once. The
		/// method only reads ReferencedAssembliesPaths; the two log messages bracket that scan.
		/// </summary>
		private IEnumerable<string> GetAssemblies(IEnumerable<IList<ModuleDescriptor>> buildSteps) {
			var assemblies = new HashSet<string>();
			_log.Info(
				new LocalizableString(
					ResourceManagerName, "WorkspaceCompiler.Message.DownloadAssemblyStarted"));
			foreach (ModuleDescriptor module in buildSteps.SelectMany(buildStep => buildStep)) {
				IEnumerable<string> localAssemblies = module.ReferencedAssembliesPaths;
				assemblies.UnionWith(localAssemblies);
			}
			_log.Info(
				new LocalizableString(
					ResourceManagerName, "WorkspaceCompiler.Message.DownloadAssemblyFinished"));
			return assemblies;
		}

		/// <summary>
		/// Runs as the body of a build task and returns the module path on success. It returns null
		/// on a cancelled start or a failed compile, and in both cases it cancels the shared
		/// source, which ExecuteBuildStep then turns into a stop.
		/// </summary>
		private string BuildModule(ModuleDescriptor module, Task<IEnumerable<string>> getSourcesTask) {
			EventUtilities.RaiseSafe(ModuleBuildStart, this, new ModuleBuildStartEventArgs(module));
			string moduleFilePath = GetModuleFilePath(module);
			if (_cancellationToken.IsCancellationRequested) {
				_cancellationTokenSource.Cancel(true);
				return null;
			}
			// The sources task was started during preparation and may still be running; waiting
			// with the token throws OperationCanceledException if the build is cancelled
			// meanwhile.
			if(!getSourcesTask.IsCompleted) {
				getSourcesTask.Wait(_cancellationToken);
			}
			if (!_getAssembliesTask.IsCompleted) {
				_getAssembliesTask.Wait(_cancellationToken);
			}
			_log.Info(
				string.Format(
					new LocalizableString(
						ResourceManagerName, "WorkspaceCompiler.Message.ModuleCompilationStarted"), module.Name));
			var sw = Stopwatch.StartNew();
			// The stopwatch covers the compile and the ModuleBuildFinish handlers, but not the
			// waits above.
			bool result = CompileModule(module, getSourcesTask.Result, moduleFilePath);
			EventUtilities.RaiseSafe(ModuleBuildFinish, this, new ModuleBuildFinishEventArgs(module, result));
			sw.Stop();
			_log.Info(
				string.Format(
					new LocalizableString(
						ResourceManagerName, "WorkspaceCompiler.Message.ModuleCompilationFinished"),
					module.Name, sw.Elapsed.ToString("c")));
			if (result) {
				return moduleFilePath;
			} else {
				// A failure here cancels all other modules' tasks and all later steps through the
				// shared token.
				_cancellationTokenSource.Cancel(true);
				return null;
			}
		}

		private CompilerResults CompileSources(IEnumerable<string> sourceFilePathes, string moduleFilePath) {
			// Puts the XML doc next to the module: for a module path "w/M.dll" the option becomes
			// /doc:"w/M.dll.xml".
			var docFilePath = string.Format("/doc:\"{0}{1}\"", moduleFilePath, ".xml");
			// "/target:module" makes the compiler emit a module instead of an assembly;
			// ExecuteBuildStep passes that file to ConfigurationAssembly.AddModule.
			CompilerParameters compilerParameters = new CompilerParameters {
				GenerateExecutable = false,
				GenerateInMemory = false,
				OutputAssembly = moduleFilePath,
				CompilerOptions = string.Join(" ", new[] {"/target:module", CompilerOptions, docFilePath}),
				IncludeDebugInformation = IncludeDebugInformation,
				WarningLevel = WarningLevel
			};
			compilerParameters.ReferencedAssemblies.AddRange(CoreLibraries.ToArray());
			// Build has already waited on this task, so reading Result here does not block.
			compilerParameters.ReferencedAssemblies.AddRange(_getAssembliesTask.Result.ToArray());
			return WorkspaceAssemblyCompiler.CompileAssemblyFromFile(compilerParameters, sourceFilePathes.ToArray());
		}

		private bool CompileModule(ModuleDescriptor module, IEnumerable<string> sourceFilePathes,
				string moduleFilePath) {
			CompilerResults results = CompileSources(sourceFilePathes, moduleFilePath);
			bool hasErrors = results.Errors.HasErrors;
			var args = new ModuleCompilationResultEventArgs(hasErrors) { Module = module, Results = results };
			EventUtilities.RaiseSafe(ModuleCompilationFinish, this, args);
			// Only modules that compile cleanly are stored in the transaction, keyed by
			// module.Hash, the same key DownloadModule uses to fetch them.
			if (!hasErrors) {
				_fileStorageTransaction.Add(module.Hash, moduleFilePath);
			} else {
				foreach (CompilerError error in results.Errors) {
					_log.Info(error);
				}
			}
			return !hasErrors;
		}

		private Task<string> CreateBuildModuleTask(ModuleDescriptor module,
				Task<IEnumerable<string>> getSourcesTask) {
			// Created but not started, so ExecuteBuildStep can start it only when its step runs,
			// after earlier steps have rebuilt the configuration assembly. If the token is
			// cancelled before that, the task ends as cancelled and does not run.
			return new Task<string>((() => BuildModule(module, getSourcesTask)), _cancellationTokenSource.Token);
		}

		private string DownloadModule(ModuleDescriptor module) {
			_log.Info(
				string.Format(
					new LocalizableString(
						ResourceManagerName, "WorkspaceCompiler.Message.DownloadModuleStarted"), module.Name));
			string moduleFilePath = GetModuleFilePath(module);
			// Copies the stored module for this hash into the working directory path that is
			// returned.
			_fileStorageTransaction.Get(module.Hash, moduleFilePath);
			_log.Info(
				string.Format(
					new LocalizableString(
						ResourceManagerName, "WorkspaceCompiler.Message.DownloadModuleFinished"), module.Name));
			return moduleFilePath;
		}

		private Task<string> StartDownloadModuleTask(ModuleDescriptor module) {
			// Started at once during preparation, so downloads overlap with the compiles of
			// earlier steps.
			return Task<string>.Factory.StartNew(() => DownloadModule(module), _cancellationToken);
		}

		private Task<IEnumerable<string>> StartGetAssembliesTask() {
			return Task<IEnumerable<string>>.Factory.StartNew(() => GetAssemblies(_buildSteps),
									_cancellationToken, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
		}

		/// <summary>
		/// Appends one entry to each per-step list, so steps must be prepared in order from 0 to
		/// keep the list index equal to stepIndex.
		/// </summary>
		private void PrepareBuildStep(int stepIndex) {
			_compilationsOnStep.Add(0);
			_tasksForBuildingAndDownloadingModules.Add(new List<Task<string>>());
			foreach (ModuleDescriptor module in _buildSteps[stepIndex]) {
				if (module.NeedBuild) {
					PrepareBuildModuleStep(stepIndex, module);
				} else {
					PrepareDownloadModuleStep(stepIndex, module);
				}
			}
		}

		/// <summary>
		/// Returns false if cancellation is seen only after the rebuild. Earlier cancellation is
		/// raised as OperationCanceledException, which Build catches.
		/// </summary>
		private bool ExecuteBuildStep(int stepIndex) {
			_cancellationToken.ThrowIfCancellationRequested();
			EventUtilities.RaiseSafe(BuildStepStart, this,
				new BuildStepStartEventArgs(stepIndex, _buildSteps[stepIndex]));
			// Select is lazy; All enumerates it so each task still in Created state, which means a
			// compile task, gets started. Download tasks are already running and are skipped.
			_tasksForBuildingAndDownloadingModules[stepIndex].Select(task => {
				if (task.Status == TaskStatus.Created) {
					task.Start();
				}
				return true;
			}).All(isStarted => isStarted);
			foreach (Task<string> task in _tasksForBuildingAndDownloadingModules[stepIndex]) {
				// Waiting on a cancelled task throws AggregateException; it is swallowed here
				// because the token check below ends the step instead.
				try {
					task.Wait();
				} catch (AggregateException) when (task.IsCanceled) {
				}
				// Before throwing, waits for every source-fetching task. It ignores the exception
				// only when all inner exceptions are task cancellations.
				if (_cancellationToken.IsCancellationRequested) {
					try {
						Task.WaitAll(TasksForGettingSources.ToArray());
					} catch (AggregateException e) when (e.InnerExceptions.All(ex => ex is TaskCanceledException)) {
					}
				}
				_cancellationToken.ThrowIfCancellationRequested();
				// A failed build task returns null, but it has also cancelled the token, so the
				// check above throws before a null path could reach AddModule.
				string path = task.Result;
				ConfigurationAssembly.AddModule(path);
			}
			_log.Info(
				new LocalizableString(
					ResourceManagerName, "WorkspaceCompiler.Message.AssemblyBuildStarted"));
			// Rebuilds on the last step or when the next step compiles something. For compile
			// counts [1, 0, 2], step 0 skips the rebuild because step 1 has no compiles, step 1
			// rebuilds because step 2 has 2, and step 2 rebuilds as the last step.
			if (stepIndex == _buildSteps.Count - 1 || _compilationsOnStep[stepIndex + 1] > 0) {
				_cancellationToken.ThrowIfCancellationRequested();
				ConfigurationAssembly.Rebuild();	
			}
			// Runs only once, after step 0, so every later compile references the configuration
			// assembly; Union keeps the path from appearing twice.
			if (stepIndex == 0) {
				CoreLibraries = CoreLibraries.Union(
						new[] { Path.GetFullPath(ConfigurationAssembly.AssemblyPath) });
			}
			_log.Info(
				new LocalizableString(
					ResourceManagerName, "WorkspaceCompiler.Message.AssemblyBuildFinished"));
			if (_cancellationToken.IsCancellationRequested) {
				EventUtilities.RaiseSafe(BuildStepFinish, this,
					new BuildStepFinishEventArgs(stepIndex, false));
				return false;
			}
			EventUtilities.RaiseSafe(BuildStepFinish, this,
				new BuildStepFinishEventArgs(stepIndex, true));
			return true;
		}

		private IConfigurationAssembly CreateConfigurationAssembly() {
			// The configuration assembly is given the same version as the executing assembly.
			return new ConfigurationAssembly(
				new AssemblyName("Norlelia.Configuration") {
					Version = Assembly.GetExecutingAssembly().GetName().Version
				}, WorkingDir);
		}

		private IWorkspaceAssemblyCompiler CreateSourceCodeProvider() {
			return new WorkspaceAssemblyCompiler();
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Virtual; an override that skips the counter would change the rebuild decision in
		/// ExecuteBuildStep.
		/// </summary>
		protected virtual void PrepareBuildModuleStep(int stepIndex, ModuleDescriptor module) {
			//Код для подсчета количества модулей для компиляции текущего шага.
			_compilationsOnStep[stepIndex]++;
			Task<IEnumerable<string>> getSourcesTask = StartGetModuleSourcesTask(module);
			TasksForGettingSources.Add(getSourcesTask);
			Task<string> buildModuleTask = CreateBuildModuleTask(module, getSourcesTask);
			_tasksForBuildingAndDownloadingModules[stepIndex].Add(buildModuleTask);
		}

		/// <summary>
		/// Virtual hook for modules with NeedBuild false; the task it adds must yield the module
		/// file path.
		/// </summary>
		protected virtual void PrepareDownloadModuleStep(int stepIndex, ModuleDescriptor module) {
			Task<string> downloadModuleTask = StartDownloadModuleTask(module);
			_tasksForBuildingAndDownloadingModules[stepIndex].Add(downloadModuleTask);
		}

		/// <summary>
		/// Starts immediately, raises the start and finish events around reading SourcesPaths, and
		/// returns the same sequence it passed to the finish event.
		/// </summary>
		protected Task<IEnumerable<string>> StartGetModuleSourcesTask(ModuleDescriptor module) {
			return Task<IEnumerable<string>>.Factory.StartNew(
				() => {
					EventUtilities.RaiseSafe(
						FetchModuleSourcesStart, this, new FetchModuleSourcesStartEventArgs(module));
					IEnumerable<string> sources = module.SourcesPaths;
					EventUtilities.RaiseSafe(FetchModuleSourcesFinish,
						this, new FetchModuleSourcesFinishEventArgs(module, sources));
					return sources;
				}, _cancellationTokenSource.Token, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns false when a step fails or the build is cancelled. After a failing step the out
		/// values still come from the configuration assembly; on cancellation assemblyPath stays
		/// empty and modules stays null. AggregateException is logged per inner exception and
		/// rethrown.
		/// </summary>
		public bool Build(IEnumerable<IList<ModuleDescriptor>> buildSteps, out string assemblyPath,
				out IList<string> modules) {
			bool result = true;
			assemblyPath = string.Empty;
			modules = null;
			// Copied to a list so steps can be indexed by number.
			_buildSteps = buildSteps.ToList();
			int stepsCount = _buildSteps.Count;
			_cancellationTokenSource = new CancellationTokenSource();
			_cancellationToken = _cancellationTokenSource.Token;
			TasksForGettingSources = new List<Task<IEnumerable<string>>>(stepsCount);
			_tasksForBuildingAndDownloadingModules = new List<IList<Task<string>>>(stepsCount);
			_compilationsOnStep = new List<int>(stepsCount);
			try {
				_getAssembliesTask = StartGetAssembliesTask();
				for (var stepIndex = 0; stepIndex < stepsCount; stepIndex++) {
					PrepareBuildStep(stepIndex);
				}
				// All steps are prepared before this wait, so downloads and source fetching
				// already run while assembly paths are gathered.
				_getAssembliesTask.Wait(_cancellationToken);
				for (var stepIndex = 0; stepIndex < stepsCount; stepIndex++) {
					result = ExecuteBuildStep(stepIndex);
					if (!result) {
						break;
					}
				}
				modules = ConfigurationAssembly.Modules.ToList();
				assemblyPath = ConfigurationAssembly.AssemblyPath;
			} catch (OperationCanceledException operationCanceledException) {
				result = false;
				string errorMsg = string.Format(new LocalizableString(ResourceManagerName, OperationCanceled),
										  operationCanceledException.Source);
				_log.Info(errorMsg, operationCanceledException);
			} catch (AggregateException exception) {
				foreach (var innerException in exception.InnerExceptions) {
					_log.Info(innerException.Message, innerException);
				}
				throw;
			}
			// Logged after both success and cancellation; a rethrown AggregateException skips it.
			_log.Warn(new LocalizableString(ResourceManagerName, "WorkspaceCompiler.Message.BuildFinished"));
			return result;
		}

		#endregion
	}

	#region class VisualStudioPackageDescriptorManager

	/// <summary>
	/// Sets ModifiedOnUtc on a package's schemas and reference assemblies from the last write times
	/// of their files, read from a cache of directory scans.
	/// </summary>
	internal class VisualStudioPackageDescriptorManager : IVisualStudioPackageDescriptorManager
	{

		#region Constructors

		public VisualStudioPackageDescriptorManager(IWorkspaceAssemblyFilesManager workspaceAssemblyFilesManager) {
			_workspaceAssemblyFilesManager = workspaceAssemblyFilesManager;
		}

		#endregion

		#region Fields

		private readonly IWorkspaceAssemblyFilesManager _workspaceAssemblyFilesManager;
		/// <summary>
		/// Built on the first ActualizePackageDescriptors call; later calls on the same instance
		/// reuse it.
		/// </summary>
		private Dictionary<string, FileInfo> _fileInfoCache; // key: full file path, value: file info

		/// <summary>
		/// Возвращает все workspace-е пути схемы с исходниками.
		/// </summary>
		private IDictionary<string, ICollection<string>> _workspaceSourcePathes;

		/// <summary>
		/// Возвращает все workspace-е пути сборок с пакетами.
		/// </summary>
		private IDictionary<string, string> _workspaceAssembliesPathes;

		#endregion

		#region Methods: Private

		/// <summary>
		/// A path missing from the scanned directories raises FileNotFoundException naming the
		/// descriptor, its package and the path.
		/// </summary>
		private DateTime GetFileLastWriteTimeUtcFromCache(string path, Descriptor descriptor) {
			if (!_fileInfoCache.ContainsKey(path)) {
				throw new FileNotFoundException(
					string.Format(new LocalizableString("Norlelia.Core",
						"VisualStudioPackageDescriptorManager.Exception.ReadPackageDependencyDescriptor"), descriptor.Name, descriptor.Package.OriginalName, path), path);
			}
			return _fileInfoCache[path].LastWriteTimeUtc;
		}

		/// <summary>
		/// Without a pattern only the top-level files of the directory are added; with a pattern
		/// the search is recursive. Dictionary.Add throws if the same full path is added twice.
		/// </summary>
		private void AddToFileInfoCache(string path, string searchPattern = null) {
			var dirInfo = new DirectoryInfo(path);
			var files = string.IsNullOrEmpty(searchPattern)
				? dirInfo.GetFiles()
				: dirInfo.GetFiles(searchPattern, SearchOption.AllDirectories);
			foreach (var file in files) {
				_fileInfoCache.Add(file.FullName, file);
			}
		}

		private void InitializeFileInfoCache() {
			_fileInfoCache = new Dictionary<string, FileInfo>();
			// поиск файлов только в директории генерации
			string autogeneratedSourcesFolderPath =
				FileDesignModePathBuilder.GetWorkspaceAutogeneratedSourcesPath();
			AddToFileInfoCache(autogeneratedSourcesFolderPath);
			// поиск файлов только в директории пакетов
			string packagesPath = FileDesignModePathBuilder.GetWorkspacePackagesPath();
			AddToFileInfoCache(packagesPath, "*.cs");
			string externalAssemblyFolderPath = FileDesignModePathBuilder.GetWorkspaceExternalAssembliesPath();
			AddToFileInfoCache(externalAssemblyFolderPath);
		}

		/// <summary>
		/// The schema gets the latest write time among its source files; if one file was written at
		/// t1 and another later at t2, the schema gets t2. With no source paths the value stays
		/// DateTime.MinValue.
		/// </summary>
		private void AdjustSchemaModificationTime(SchemaDescriptor schema) {
			string managerName = schema.ManagerName;
			// Для схем разметок не важны файлы (css, js и т.д.)
			if (managerName == "ClientUnitSchemaManager" || managerName == "DcmSchemaManager") {
				return;
			}
			DateTime modifiedOnUtc = DateTime.MinValue;
			foreach (string sourcePath in _workspaceSourcePathes[schema.OriginalName]) {
				DateTime fileModifiedOnUtc = GetFileLastWriteTimeUtcFromCache(sourcePath, schema);
				if (fileModifiedOnUtc > modifiedOnUtc) {
					modifiedOnUtc = fileModifiedOnUtc;
				}
			}
			schema.ModifiedOnUtc = modifiedOnUtc;
		}

		private void AdjustAssemblyModificationTime(AssemblyDescriptor assembly) {
			// The dictionary indexer throws KeyNotFoundException when the assembly name has no
			// workspace path.
			string assemblyPath = _workspaceAssembliesPathes[assembly.Name];
			assembly.ModifiedOnUtc = GetFileLastWriteTimeUtcFromCache(assemblyPath, assembly);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Each path map must be loaded before the descriptors that read it, which is why the two
		/// fetches sit just before their loops.
		/// </summary>
		public void ActualizePackageDescriptors(Package package) {
			if (_fileInfoCache == null) {
				InitializeFileInfoCache();
			}
			
			_workspaceSourcePathes = _workspaceAssemblyFilesManager.GetWorkspaceSourcePathesForPackage(package);
			foreach (SchemaDescriptor descriptor in package.Schemas) {
				AdjustSchemaModificationTime(descriptor);
			}

			_workspaceAssembliesPathes = _workspaceAssemblyFilesManager.GetWorkspaceAssembliesPathesForPackage(package);
			foreach (AssemblyDescriptor descriptor in package.ReferenceAssemblies) {
				AdjustAssemblyModificationTime(descriptor);
			}
		}
		#endregion
	}

	#endregion

	#region class WorkspaceAssemblyCompiler

	internal class WorkspaceAssemblyCompiler : IWorkspaceAssemblyCompiler
	{

		#region Methods: Public

		/// <summary>
		/// A new CSharpCodeProvider is created for each call and used only for this one compile.
		/// </summary>
		public CompilerResults CompileAssemblyFromFile(CompilerParameters parameters, params string[] fileNames) {
			// Mono's provider: the Roslyn CodeDom provider starts bin\roslyn\csc.exe as a Windows program.
			var csharpCodeProvider = new Microsoft.CSharp.CSharpCodeProvider();
			return csharpCodeProvider.CompileAssemblyFromFile(parameters, fileNames);
		}

		#endregion
	}

	#endregion

}

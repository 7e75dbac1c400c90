/*
 * Builds the compilation workspace from package content stored in the database. The working
 * directory is resolved on first read and then cached. With debug information it comes from the
 * CompilerSourcesTempFolderPath app setting passed through PrepareWorkspacePath; otherwise it is
 * the app temp directory joined with the workspace name. Before the base class initializes
 * content, that directory is created, or emptied file by file if it already exists. Each package's
 * C# schema sources and referenced assemblies are then downloaded into it, and their paths are
 * returned to the base builder. Both download methods get a fresh downloader from an overridable
 * factory method.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Packages;
using Norlelia.Core.Packages.FileStorage;

#region Class:DBWorkspaceBuilder
namespace Norlelia.Core.Compilation
{

	/// <summary>
	/// Строитель рабочей области (папки /Norlelia.WebApp.sln) базируемый на данных в БД.
	/// </summary>
	internal class DBWorkspaceBuilder : WorkspaceBuilder
	{

		#region Constants: Private
		/// <summary>
		/// Resource key of the localizable message logged when a file in the working directory
		/// cannot be deleted.
		/// </summary>
		private const string SourceDirectoryNotDeletedMessage =
			"WorkspaceManager.Exception.SourceDirectoryNotDeleted";
		private const string ResourceManagerName = "Norlelia.Core";
		#endregion

		#region Fields: Private
		/// <summary>
		/// Stays null until WorkingDir is first read or assigned, so a value given through the
		/// setter replaces the computed temp path.
		/// </summary>
		private string _workingDir;
		#endregion

		#region Constructors: Public
		/// <summary>
		/// Конструктор екземпляра рабочей области.
		/// </summary>
		public DBWorkspaceBuilder(AppConnection appConnection, IFileStorage fileStorage)
			: base(appConnection, fileStorage) {
		}
		#endregion

		#region Properties: Internal
		/// <summary>
		/// Директория исходных кодов пакетов.
		/// </summary>
		internal override string WorkingDir {
			// Cached after the first read, so a later change of IncludeDebugInformation or the
			// workspace name does not move the directory.
			get { return _workingDir ?? (_workingDir = GetTempFilesFolderPath()); }
			set { _workingDir = value; }
		}
		#endregion

		#region Methods: Private
		private string GetTempFilesFolderPath() {
			string tempFolder;
			string appCode = AppConnection.Workspace.Name;
			if (IncludeDebugInformation) {
				string compilerWorkingFolder = ConfigurationManager.AppSettings["CompilerSourcesTempFolderPath"];
				tempFolder = PrepareWorkspacePath(compilerWorkingFolder, appCode);
			} else {
				// For example, an AppTempDirectory of "C:\Temp" and a workspace named "Default"
				// give "C:\Temp\Default".
				tempFolder = Path.Combine(AppConnection.AppSettings.AppTempDirectory, appCode);
			}
			return tempFolder;
		}

		private void ProcessSourcesDirectory() {
			// An existing directory is emptied rather than deleted, so the folder itself survives.
			if (DirectoryWrapper.Exists(WorkingDir)) {
				DeleteOrRenameFiles(WorkingDir);
			} else {
				DirectoryWrapper.CreateDirectory(WorkingDir);
			}
		}

		/// <summary>
		/// Recurses depth-first: files at this level first, then each subdirectory; directories are
		/// only emptied, never removed.
		/// </summary>
		private void DeleteOrRenameFiles(string directoryName) {
			var files = DirectoryWrapper.GetFiles(directoryName);
			foreach (var filePath in files) {
				try {
					FileWrapper.Delete(filePath);
				} catch (UnauthorizedAccessException e) {
					LogDeleteFolderError(directoryName, e);
				} catch (IOException e) {
					LogDeleteFolderError(directoryName, e);
					// A file that fails with an IOException is logged and then moved to the name
					// from GetUniqueFileName; an exception from that move is not caught and ends
					// the cleanup.
					string newFilePath = FileUtilities.GetUniqueFileName(directoryName, filePath);
					FileWrapper.Move(filePath, newFilePath);
				}
			}
			var subDirectories = DirectoryWrapper.GetDirectories(directoryName);
			foreach (var subDirectory in subDirectories) {
				DeleteOrRenameFiles(subDirectory);
			}
		}

		private void LogDeleteFolderError(string directoryName, SystemException e) {
			var messageFormat = new LocalizableString(ResourceManagerName, SourceDirectoryNotDeletedMessage);
			// Directory name and exception are passed as format arguments and logged at Info
			// level.
			Logger.InfoFormat(messageFormat, directoryName, e);
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// Возвращает пути к папкам пакетов с исходными кодами C#.
		/// </summary>
		/// <param name="packages">Пакеты.</param>
		/// <returns>Пути к папкам пакетов с исходными кодами C#.</returns>
		protected override IEnumerable<string> GetSourcesPaths(IEnumerable<Package> packages) {
			IPackageContentProvider packageContentProvider = PackageDBStorage.GetPackageContentProvider();
			IPackageContentDownloader downloader = CreatePackageContentDownloader();
			var directoriesPath = new List<string>();
			foreach (Package package in packages) {
				// Each entry pairs a directory name with its source content; every entry is
				// downloaded under WorkingDir and adds one path.
				var sourceSchemas = packageContentProvider.GetSchemasSources(package);
				foreach (KeyValuePair<string, string> directory in sourceSchemas) {
					string directoryName = directory.Key;
					string filePath = downloader.DownloadSource(package, WorkingDir, directoryName, directory.Value);
					directoriesPath.Add(filePath);
				}
			}
			return directoriesPath;
		}

		/// <summary>
		/// Возвращает подключенные сборки для пакетов.
		/// </summary>
		/// <param name="packages">Пакеты.</param>
		/// <returns>Пути к сборкам.</returns>
		protected override IEnumerable<string> GetReferencedAssembliesPaths(IEnumerable<Package> packages) {
			IPackageContentDownloader downloader = CreatePackageContentDownloader();
			var pathes = new List<string>();
			foreach (Package package in packages) {
				// Assemblies go into the same WorkingDir as the sources.
				var assembolies = downloader.DownloadAssemblies(package, WorkingDir);
				pathes.AddRange(assembolies);
			}
			return pathes;
		}

		/// <inheritdoc />
		protected override void InitializeContent(IList<ModuleDescriptor> moduleDescriptors) {
			// Clearing comes first so files left from an earlier run are gone before the base
			// class fills the directory.
			ProcessSourcesDirectory();
			base.InitializeContent(moduleDescriptors);
		}

		/// <inheritdoc />
		protected override bool CheckIfModuleSourcesNeedToBeInitialized(ModuleDescriptor moduleDescriptor) {
			// ExtractAllSources forces every module's sources to be initialized even when the base
			// check would skip it.
			return base.CheckIfModuleSourcesNeedToBeInitialized(moduleDescriptor) || ExtractAllSources;
		}
		#endregion

		#region Methods: Internal
		/// <summary>
		/// Each call builds a new downloader over the content provider of the DB package storage;
		/// being virtual, it can be overridden to supply another downloader.
		/// </summary>
		internal virtual IPackageContentDownloader CreatePackageContentDownloader() {
			return new PackageContentDownloader(PackageDBStorage.GetPackageContentProvider());
		}
		#endregion
	}
}
#endregion

/*
 * Implements the package installer service on top of the base class. It receives package archives
 * into the download folder, either in one piece or in ordered chunks, then installs them, creates
 * and restores configuration backups, validates packages, and exports selected packages as a zip
 * stream. Most public operations run inside InvokeWithLogging, so their localized progress
 * messages and any failure go to the install log; a new upload session first moves the previous
 * log aside. Unzip, temp repository and download paths come from the cached base properties, while
 * the backup path is recomputed from the configuration runtime directory on each use.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.IO;
    using Norlelia.Core.Packages;
    using Norlelia.Core.Applications.Abstractions.Installation;
    using Norlelia.Core.Applications.Abstractions.Packages;
    using Norlelia.Core.Applications.Abstractions.Installation.Backup;
    using Norlelia.Core.Packages.Operations;
    using Norlelia.Core.Packages.Validation;
    using Norlelia.Core.ContentGeneration;
    using Sellezo.ConfigurationActivityLog.Abstractions.Models;
    using Sellezo.ConfigurationActivityLog.Abstractions.Interfaces;
    using Sellezo.ConfigurationActivityLog.Abstractions.Context;
	using Sellezo.ConfigurationActivityLog.Abstractions.Constants;
    using Sellezo.FeatureToggling;

    internal class PackageInstallerServiceInternal : BaseInstallerServiceInternal, IPackageInstallerServiceInternal
	{
		private const string CanManageSolutionCode = "CanManageSolution";

        private readonly UserConnection _userConnection;
		private readonly IStreamToFileSaver _streamToFileSaver;
        private readonly IPackageZipInstaller _packageZipInstaller;
        private readonly IPackageValidationManager _packageValidationManager;
        private readonly IPackageBackupManager _packageBackupManager;
        private readonly IFile _fileWrapper;
        private readonly IDirectory _directory;
        private readonly IZipFile _zipFile;
        /// <summary>
        /// These two services are resolved from the container when the instance is constructed, not
        /// injected.
        /// </summary>
        private readonly IConfigurationActivityLogger _configurationActivityLogger = CoreApiContainer.Resolve<IConfigurationActivityLogger>();
        private readonly IInstallationLogProvider _installationLogProvider = CoreApiContainer.Resolve<IInstallationLogProvider>();
        private IConfigurationRuntimeDirectoryProvider _configurationRuntimeDirectoryProvider;
        /// <summary>
        /// Resolved once. If the container returns null, a default
        /// ConfigurationRuntimeDirectoryProvider is created and cached instead.
        /// </summary>
        private IConfigurationRuntimeDirectoryProvider ConfigurationRuntimeDirectoryProvider {
			get {
				return _configurationRuntimeDirectoryProvider
					?? (_configurationRuntimeDirectoryProvider = CoreApiContainer.Resolve<IConfigurationRuntimeDirectoryProvider>()
						?? new ConfigurationRuntimeDirectoryProvider());
			}
		}

        /// <summary>
        /// Not cached: every access resolves the runtime directory and builds the backup path
        /// again.
        /// </summary>
        private string PackageBackupPath => GetConfigurationBackupPath();
        internal IPackageZipExporter PackageZipExporter {
            // Resolved from the container on first use, unless a value was assigned through the
            // internal setter.
            get => _packageZipExporter ??= CoreApiContainer.Resolve<IPackageZipExporter>();
            set => _packageZipExporter = value;
        }

        private IPackageZipExporter _packageZipExporter;

        internal PackageInstallerServiceInternal(UserConnection userConnection, IStreamToFileSaver streamToFileSaver,
            IPackageExtractor packageExtractor, IPackageZipInstaller packageZipInstaller, IPackageInstallationDirectoryProvider installationDirectoryProvider,
            IPackageInstallFileLogAppender fileLogAppender, IPackageStorageFactory packageStorageFactory, IPackageValidationManager packageValidationManager,
            IPackageBackupManager packageBackupManager, ISecurePathUtilities securePathUtilities, IFile fileWrapper, IDirectory directory, IZipFile zipFile)
			: base(installationDirectoryProvider, fileLogAppender, securePathUtilities, packageExtractor, packageStorageFactory, directory)
		{
			_userConnection = ValidateUtilities.EnsureDependencyNotNull(userConnection, nameof(userConnection));
			_streamToFileSaver = ValidateUtilities.EnsureDependencyNotNull(streamToFileSaver, nameof(streamToFileSaver));
            _packageZipInstaller = ValidateUtilities.EnsureDependencyNotNull(packageZipInstaller, nameof(packageZipInstaller));
			_packageBackupManager = ValidateUtilities.EnsureDependencyNotNull(packageBackupManager, nameof(packageBackupManager));
            _packageValidationManager = ValidateUtilities.EnsureDependencyNotNull(packageValidationManager, nameof(packageValidationManager));
            // UploadPackage assigns this wrapper to the base FileWrapper. It is also used directly
            // to read the log and the export archive.
            _fileWrapper = ValidateUtilities.EnsureDependencyNotNull(fileWrapper, nameof(fileWrapper));
            // The same directory instance is also handed to the base constructor.
            _directory = ValidateUtilities.EnsureDependencyNotNull(directory, nameof(directory));
            _zipFile = ValidateUtilities.EnsureDependencyNotNull(zipFile, nameof(zipFile));
		}

        private static bool GetIsNewUploadSession(IUploadFileInfo uploadingFileInfo) {
			// A non-chunked upload gives true, the first chunk of a chunked upload gives true, and
			// any later chunk gives false, so the log is renamed only once per upload.
			return (!uploadingFileInfo.IsChunkedUpload) || uploadingFileInfo.IsFirstChunk;
		}

        private static PackageValidationOptions CreatePackageValidationOptions() {
			// Only schema validation can be switched on here, through the global setting;
			// hierarchy, schema data and SQL script checks stay off. Manually deactivated packages
			// are checked only when that feature toggle is enabled.
			bool validateConfigurationOnPackageChange = GlobalAppSettings.FeatureValidateConfigurationOnChange;
            return new PackageValidationOptions {
				ValidateHierarchy = false,
				ValidateSchemaData = false,
				ValidateSchemas = validateConfigurationOnPackageChange,
				ValidateSqlScripts = false,
                ValidateManuallyDeactivatedPackages = Features.GetIsEnabled<PackageFeatures.ThrowErrorWhenInstallManuallyDeactivatedPackage>()
            };
		}

		private void HandleUploadingData(IUploadFileInfo uploadingFileInfo, Action<IUploadFileInfo, string> uploadingFileAction) {
            // The name is checked against the download folder before the action runs. A name that
            // escapes the folder throws ArgumentException, and nothing is written.
            string uploadingFilePath = GetFullPathForUploadingFile(uploadingFileInfo.FileName);
            uploadingFileAction(uploadingFileInfo, uploadingFilePath);
		}

		private string GetConfigurationBackupPath()
		{
			string configurationRuntimeDirectory = ConfigurationRuntimeDirectoryProvider.GetConfigurationRuntimeDirectory();
			string backupPath = ConfigurationContentPathBuilder.GetConfigurationBackupDirectory(configurationRuntimeDirectory);
			return backupPath;
		}

        private bool InstallFromArchive(string uploadingFilePath) {
            LogInfo("InstallZipPackage.Message.ExtractingPackages");
			// Unlike ExtractPackage, this path does not recreate the temp repository before
			// extracting.
			PackageExtractor.Extract(uploadingFilePath, PackageUnzipPath);
			var packageInstallOptions = PackageInstallOptions.Default;
            // Data changes are backed up during this install.
            packageInstallOptions.BackupDataChanges = true;
            return InstallFromUnzippedFiles(PackageUnzipPath, TempRepositoryPath, packageInstallOptions);
		}
        
        private bool InstallFromUnzippedFiles(string sourcePath, string tempFilesPath, PackageInstallOptions packageInstallOptions) {
            LogInfo("InstallZipPackage.Message.StartingPackageInstallation");
            var result = _packageZipInstaller.Install(sourcePath, tempFilesPath, packageInstallOptions);
			LogInfo("InstallZipPackage.Message.FinishedPackageInstallation");
			return result;
		}

		private void UploadChunkedFile(IUploadFileInfo uploadingFileInfo, string uploadingFilePath) {
            // The content stream is disposed once this chunk has been written.
            using (Stream fileStream = uploadingFileInfo.GetContent()) {
				string uploadingFileName = uploadingFileInfo.FileName;
				int uploadedPercent = uploadingFileInfo.UploadedPercent;
				// The first chunk creates or overwrites the file and later chunks append to it.
				// Chunks must therefore arrive in order, with the first one first; otherwise a
				// later chunk extends whatever file is already there.
				if (uploadingFileInfo.IsFirstChunk) {
					LogInfo("InstallZipPackage.Message.LoadingFile", uploadingFileName, uploadedPercent);
					_streamToFileSaver.Save(fileStream, uploadingFilePath);
				} else {
					LogInfo("InstallZipPackage.Message.AppendingChunkToFile", uploadingFileName, uploadedPercent);
					_streamToFileSaver.Append(fileStream, uploadingFilePath);
				}
			}
		}

		private void UploadNonChunkedFile(IUploadFileInfo uploadingFileInfo, string uploadingFilePath) {
			string uploadingFileName = uploadingFileInfo.FileName;
			int uploadedPercent = uploadingFileInfo.UploadedPercent;
			LogInfo("InstallZipPackage.Message.LoadingFile", uploadingFileName, uploadedPercent);
			// Writes the whole content in one call, replacing any file of the same name.
			_streamToFileSaver.Save(uploadingFileInfo.GetContent(), uploadingFilePath);
		}

        private void LogFailedInstallPackagesActivity(string name) {
            // Nothing is recorded while the activity logging feature is off.
            if (!_configurationActivityLogger.IsFeatureEnabled) {
                return;
            }

            // The same id identifies the activity record and is passed to SaveLogToSysFile, which
            // links the saved log to that record.
            var id = Guid.NewGuid();
			string description = string.Format(
				new LocalizableString(
					"Norlelia.Core",
					"PackageInstallerServiceInternal.ConfigurationActivityLog.FailValidation.Description"),
					name);

			// The record marks a failed application install with error status and hangs under the
			// current parent activity taken from the context.
			ConfigurationActivityLogModel model = new ConfigurationActivityLogModel
			{
				Id = id,
				OperationId = ConfigurationActivityLogConstants.Operations.InstallApplication,
				OperationDate = DateTime.UtcNow,
				ElementName = name,
				TypeId = ConfigurationActivityLogConstants.Types.Application,
				ApplicationCode = name,
				Description = description,
				StatusId = ConfigurationActivityLogConstants.Statuses.Error,
				ParentId = ConfigurationActivityContext.CurrentParentId
			};
                        
			_configurationActivityLogger.Log(_userConnection, model);

            _installationLogProvider.SaveLogToSysFile(_userConnection, id, "ConfActivityLog", null);
        }

        public void UploadPackage(IUploadFileInfo uploadingFileInfo) {
            ValidateUtilities.CheckArgumentNull(uploadingFileInfo, nameof(uploadingFileInfo));
            ValidateUtilities.CheckArgumentNullOrEmpty(uploadingFileInfo.FileName, "uploadingFileInfo.FileName");
			// A new session swaps in the injected file wrapper and then renames the old log. This
			// happens before InvokeWithLogging attaches the file, so the session writes into a
			// fresh install.log.
			if (GetIsNewUploadSession(uploadingFileInfo)) {
                FileWrapper = _fileWrapper;
                RenamePreviousLogFile();
            }
			// The upload, and any failure it raises, is written to the install log.
			InvokeWithLogging(() => {
                if (uploadingFileInfo.IsChunkedUpload) {
					HandleUploadingData(uploadingFileInfo, UploadChunkedFile);
				} else {
					HandleUploadingData(uploadingFileInfo, UploadNonChunkedFile);
				}
			});
		}

        public bool InstallPackage(string zipPackageName)
		{
			ValidateUtilities.CheckArgumentNullOrEmpty(zipPackageName, nameof(zipPackageName));
			return InvokeWithLogging(() => {
				// The path check runs inside the logging scope, so a rejected name is also
				// recorded in the install log.
				string uploadingFilePath = GetFullPathForUploadingFile(zipPackageName);
                return InstallFromArchive(uploadingFilePath);
			});
		}

		public Stream GetLogFile()
		{
			// Not wrapped in the logging scope. The caller owns the returned stream and must
			// dispose it.
			var fs = _fileWrapper.OpenRead(LogFilePath);
			return fs;
		}

		/// <summary>
		/// Create configuration backup. / Создает резервную копию конфигурации.
		/// </summary>
		/// <param name="zipPackageName">Zip package name. / Имя zip-пакета.</param>
		public void CreateBackup(string zipPackageName)
		{
			ValidateUtilities.CheckArgumentNullOrEmpty(zipPackageName, nameof(zipPackageName));
			InvokeWithLogging(() => {
                LogInfo("InstallZipPackage.Message.BackupStarted");
                string uploadingFilePath = GetFullPathForUploadingFile(zipPackageName);
				// Here the package is extracted before the temp repository is recreated, the
				// reverse of the order used in ExtractPackage.
				PackageExtractor.Extract(uploadingFilePath, PackageUnzipPath);
                if (!GlobalAppSettings.ReuseUnzippedPackagesOnInstallApp) {
                    _directory.CreateOrReplaceDirectory(TempRepositoryPath);
				}
                // The options carry the cached unzip and temp paths, the freshly computed backup
                // path and the current auto-activation toggle.
                var createOptions = new CreateBackupOptions {
                    PackageUnzipPath = PackageUnzipPath,
                    TempRepositoryPath = TempRepositoryPath,
                    PackageBackupPath =  PackageBackupPath,
                    PackageInstallOptions = new PackageInstallOptions
                    {
                        AutoActivateInactivePluginPackages = Features.GetIsEnabled<PackageFeatures.AutoActivateInactivePluginPackages>()
                    }
                };
                _packageBackupManager.CreateBackup(createOptions);
                LogInfo("InstallZipPackage.Message.BackupFinished");
			});
		}

		/// <summary>
		/// Create configuration backup. / Создает резервную копию конфигурации.
		/// </summary>
		/// <param name="appInfo">Installed application info. / Информация об установленном приложении.</param>
		public void CreateBackup(InstalledAppInfo appInfo) {
			ValidateUtilities.CheckArgumentNullOrEmpty(appInfo.ZipPackageName, "zipPackageName");
			InvokeWithLogging(() => {
				LogInfo("InstallZipPackage.Message.BackupStarted");
				string uploadingFilePath = GetFullPathForUploadingFile(appInfo.ZipPackageName);
				PackageExtractor.Extract(uploadingFilePath, PackageUnzipPath);
				if (!GlobalAppSettings.ReuseUnzippedPackagesOnInstallApp) {
					_directory.CreateOrReplaceDirectory(TempRepositoryPath);
				}
				// This overload scopes the backup to the application code.
				_packageBackupManager.CreateBackup(PackageUnzipPath, TempRepositoryPath, PackageBackupPath, appInfo.Code);
				LogInfo("InstallZipPackage.Message.BackupFinished");
			});
		}

		/// <summary>
		/// Restores the configuration from the backup version. / Производит восстановление конфигурации на основанию резервной копии.
		/// </summary>
		/// <param name="appCode">Application code. / Код приложения.</param>
		/// <returns>Returns True if backup restore has been finished, otherwise returns False. / Возвращает True
		/// если восстановление приложения завершилось успешно, иначе возвращает False.</returns>
		public bool RestoreFromBackup(string appCode)
		{
			return InvokeWithLogging(() => {
				LogInfo("ConfigurationRestoring.Message.StartingConfigurationRestoring");
				// The manager's result is passed back unchanged. The finish message is logged only
				// when the manager returns rather than throws.
				bool result = _packageBackupManager.RestoreFromBackup(PackageBackupPath, appCode);
				LogInfo("ConfigurationRestoring.Message.FinishedConfigurationRestoring");
				return result;
			});
		}


		/// <summary>
		/// Restores the configuration from the backup version. / Производит восстановление конфигурации на основанию резервной копии.
		/// </summary>
		/// <param name="installPackageData">Reinstall packages data. / Переустановить данные пакетов</param>
		/// <param name="ignoreSqlScriptBackwardCompatibilityCheck">Ignore SQL script backward compatibility check. / Игнорировать проверку обратной совместимости SQL-скриптов</param>
		/// <returns>Returns True if backup restore has been finished, otherwise returns False. / Возвращает True
		/// если восстановление приложения завершилось успешно, иначе возвращает False.</returns>
		public bool RestoreFromBackup(bool installPackageData, bool ignoreSqlScriptBackwardCompatibilityCheck) {
			return InvokeWithLogging(() => {
				LogInfo("ConfigurationRestoring.Message.StartingConfigurationRestoring");
				// Options start from the defaults; the caller's flags and the current feature
				// toggles are laid over them.
				var packageInstallOptions = PackageInstallOptions.Default;
				packageInstallOptions.InstallPackageData = installPackageData;
				packageInstallOptions.IgnoreSqlScriptBackwardCompatibilityCheck = ignoreSqlScriptBackwardCompatibilityCheck;
                packageInstallOptions.AutoActivateInactivePluginPackages = Features.GetIsEnabled<PackageFeatures.AutoActivateInactivePluginPackages>();
				packageInstallOptions.ProcessInstallBehavior = Features.GetIsEnabled<PackageFeatures.ProcessPackageInstallBehavior>();
                // RestoreData is set to true only when this setting is on; otherwise it keeps its
                // default value.
                if (GlobalAppSettings.FeatureUseAppEventsEntityChangeTracking) {
					packageInstallOptions.RestoreData = true;
				}

				bool result = _packageBackupManager.RestoreFromBackup(PackageBackupPath, packageInstallOptions);
				LogInfo("ConfigurationRestoring.Message.FinishedConfigurationRestoring");
				return result;
			});
		}

		public PackageValidation Validate(InstalledAppInfo appInfo) {
			return InvokeWithLogging(() => {
                // Options are built fresh on each call, so the current setting and toggle values
                // apply.
                var options = CreatePackageValidationOptions();

                LogInfo("InstallZipPackage.Message.ValidationStarted");
                ExtractPackage(appInfo);
				// The candidate storage covers the extracted package and the temp repository. It
				// is validated against the default storage, which serves as the reference.
				var packageStorage = CreatePackageStorage(TempRepositoryPath, PackageUnzipPath);
				var referenceSchemaStorage = CreatePackageStorage();
                var validation = _packageValidationManager.Validate(packageStorage, referenceSchemaStorage, options);
                LogInfo("InstallZipPackage.Message.ValidationFinished");

                // A null result is returned without recording anything. Only a non-null, invalid
                // result is recorded as a failed install under the application name.
                if (validation != null && !validation.IsValid) {
                    LogFailedInstallPackagesActivity(appInfo.Name); 
                }

                return validation;
			});
		}

		public Stream GetZipPackages(IList<string> packageNames)
		{
			// The permission check runs before any file system work.
			UserConnection.Current.DBSecurityEngine.CheckCanExecuteOperation(CanManageSolutionCode);
			string repositoryTempDirectory = CoreApiContainer.Resolve<ITempDirectoryInfo>().GetTempDirectoryPath();
			string packageTempDirectory = System.IO.Path.Combine(repositoryTempDirectory, "Packages");
			// The folder is deleted with its contents and recreated, so the export holds only the
			// packages from this call.
			if (_directory.Exists(packageTempDirectory)) {
				_directory.Delete(packageTempDirectory, true);
			}
			_directory.CreateDirectory(packageTempDirectory);

			// Only packages whose name is in packageNames are exported.
			PackageZipExporter.Export(packageTempDirectory, package => packageNames.Contains(package.Name));

			string zipFilePath = System.IO.Path.Combine(repositoryTempDirectory, "Packages.zip");
			// Any old archive is deleted so the zip is built fresh from the current folder
			// contents.
			if (_fileWrapper.Exists(zipFilePath)) {
				_fileWrapper.Delete(zipFilePath);
			}

			_zipFile.CreateFromDirectory(packageTempDirectory, zipFilePath);
			// The caller owns the returned stream and must dispose it; the zip file stays on disk.
			var stream = _fileWrapper.OpenRead(zipFilePath);
			return stream;
		}
	}
}

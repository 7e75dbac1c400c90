/*
 * Shared base for the package installer services. It lazily resolves and caches installation paths
 * from the directory provider, checks that uploaded file names stay inside the download folder,
 * unzips packages and routes log output to a per-installation file. Derived operations wrap their
 * work in InvokeWithLogging, which attaches the install log file for the length of the call,
 * records any exception with local paths stripped, and rethrows it. LogInfo and LogWarn write
 * localized messages through a logger named "InstallZipPackage", the same name the NLog file
 * appender hooks its target into.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using System;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Common.IO;
	using Norlelia.Core.Applications.Abstractions.Packages;
    using Norlelia.Core.Packages;
    using Norlelia.Core.Packages.Operations;
    using Norlelia.IO;

    internal class BaseInstallerServiceInternal
	{
		/// <summary>
		/// Name of the current install log. RenamePreviousLogFile moves it aside under a
		/// tick-stamped name before a new upload session starts.
		/// </summary>
		private const string LogFileName = "install.log";

		private const string ResourceManagerName = "Norlelia.Core";

		private readonly IPackageInstallationDirectoryProvider _installationDirectoryProvider;
		private readonly IPackageInstallFileLogAppender _fileLogAppender;
		private readonly ISecurePathUtilities _securePathUtilities;
        private readonly IPackageStorageFactory _packageStorageFactory;
        private readonly IDirectory _directory;

        private string _packageUnzipPath;
        private string _packageDownloadPath;
        private string _logFilePath;
        private string _tempRepositoryPath;
        private IFile _fileWrapper;
		private ILog _log;
		internal BaseInstallerServiceInternal(IPackageInstallationDirectoryProvider installationDirectoryProvider,
            IPackageInstallFileLogAppender fileLogAppender, ISecurePathUtilities securePathUtilities,
            IPackageExtractor packageExtractor, IPackageStorageFactory packageStorageFactory, IDirectory directory)
		{
			_installationDirectoryProvider =
				ValidateUtilities.EnsureDependencyNotNull(installationDirectoryProvider,
                    nameof(installationDirectoryProvider));
			_fileLogAppender = ValidateUtilities.EnsureDependencyNotNull(fileLogAppender, nameof(fileLogAppender));
			_securePathUtilities =
				ValidateUtilities.EnsureDependencyNotNull(securePathUtilities, nameof(securePathUtilities));
            _packageStorageFactory = ValidateUtilities.EnsureDependencyNotNull(packageStorageFactory, nameof(packageStorageFactory));
            _directory = ValidateUtilities.EnsureDependencyNotNull(directory, nameof(directory));
			PackageExtractor = ValidateUtilities.EnsureDependencyNotNull(packageExtractor, nameof(packageExtractor));
		}

		/// <summary>
		/// Each path property asks the provider once and caches the result for this instance. A
		/// null result is not cached, so the provider is asked again on the next access.
		/// </summary>
		protected string PackageUnzipPath => _packageUnzipPath ?? (_packageUnzipPath = _installationDirectoryProvider.GetSourceDirectory());

		protected string PackageDownloadPath => _packageDownloadPath ?? (_packageDownloadPath = _installationDirectoryProvider.GetPackageDownloadPath());

		protected string LogFilePath => _logFilePath ?? (_logFilePath = _installationDirectoryProvider.GetLogFilePath(LogFileName));

		protected IPackageExtractor PackageExtractor { get; }

		protected string TempRepositoryPath => _tempRepositoryPath ?? (_tempRepositoryPath = _installationDirectoryProvider.GetDestinationDirectory());

        /// <summary>
        /// Falls back to a new FileWrapper when none was assigned. Derived classes can assign their
        /// own, so that existence checks and moves go through an injected wrapper.
        /// </summary>
        protected IFile FileWrapper
        {
            get { return _fileWrapper ?? (_fileWrapper = new FileWrapper()); }
            set { _fileWrapper = value; }
        }

        /// <summary>
        /// The logger name must match a pattern the file appender hooks; otherwise messages would
        /// not reach the install log file.
        /// </summary>
        protected internal ILog Log
		{
			get { return _log ?? (_log = LogManager.GetLogger("InstallZipPackage")); }
			internal set { _log = value; }
		}

		private void LogError(Exception exception)
		{
			// The full exception text, including the stack trace, passes through RemoveLocalPath
			// before logging, so local file system paths are removed from the message.
			string message = _securePathUtilities.RemoveLocalPath(exception.ToString());
			Log.Error(message);
		}

		protected TResult InvokeWithLogging<TResult>(Func<TResult> action)
		{
			// The catch sits inside the using block, so the error is logged while the file target
			// is still attached and lands in the install log. The registration is disposed only
			// afterwards, and the bare throw keeps the original stack trace.
			using (_fileLogAppender.Register(LogFilePath)) {
				try {
					return action();
				} catch (Exception e) {
					LogError(e);
					throw;
				}
			}
		}

		protected void LogInfo(string messagekey, params object[] args) {
			// The level check avoids building the localizable string when info logging is off.
			if (Log.IsInfoEnabled) {
				var localizableString = new LocalizableString(ResourceManagerName, messagekey);
				Log.InfoFormat(localizableString, args);
			}
		}
		
		protected void LogWarn(string messagekey, params object[] args) {
			if (Log.IsWarnEnabled) {
				var localizableString = new LocalizableString(ResourceManagerName, messagekey);
				Log.WarnFormat(localizableString, args);
			}
		}
		
        protected void RenamePreviousLogFile()
		{
			// Ticks make the name differ per call, giving a name of the form install_<ticks>.log
			// in the same log folder.
			string newPackageName = $"install_{DateTime.Now.Ticks}.log";
            string targetPath = _installationDirectoryProvider.GetLogFilePath(newPackageName);
            // When there is no previous log, nothing is moved and the session simply starts a
            // fresh file.
            if (FileWrapper.Exists(LogFilePath)) {
                FileWrapper.Move(LogFilePath, targetPath);
            }
        }

        protected string GetFullPathForUploadingFile(string uploadingFileName) {
			string uploadingFilePath = System.IO.Path.Combine(PackageDownloadPath, uploadingFileName);
			// This rooted base is used only for the containment check. An empty download path
			// falls back to the current directory.
			string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(PackageDownloadPath) ? "." : PackageDownloadPath);
			// The trailing separator makes the prefix check match whole folder names. With base
			// C:\pkg\, a resolved C:\pkg2\a.zip fails the check even though it starts with C:\pkg.
			if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
					!basePath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
				basePath += System.IO.Path.DirectorySeparatorChar;
			}
			// Example with download folder C:\pkg: the name a.zip resolves to C:\pkg\a.zip and
			// passes, while ..\x.zip resolves to C:\x.zip and is rejected. An absolute name
			// outside the folder also fails, because Combine keeps the rooted argument.
			string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, uploadingFileName));
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
				throw new ArgumentException("File name must refer to a file inside the package download folder.",
					nameof(uploadingFileName));
			}
			// The returned path is the plain combination built above, not the normalized path used
			// for the check.
			return uploadingFilePath;
		}

        protected void ExtractPackage(InstalledAppInfo installedAppInfo) {
            // Unless unzipped packages are reused, the temp repository is recreated empty before
            // extraction.
            if (!GlobalAppSettings.ReuseUnzippedPackagesOnInstallApp) {
                _directory.CreateOrReplaceDirectory(TempRepositoryPath);
            }
            string uploadingFilePath = GetFullPathForUploadingFile(installedAppInfo.ZipPackageName);
            PackageExtractor.Extract(uploadingFilePath, PackageUnzipPath);
        }

        /// <summary>
        /// When both arguments are non-empty, the storage is built over TempRepositoryPath and
        /// PackageUnzipPath; otherwise the factory's default storage is created.
        /// </summary>
        protected PackageStorage CreatePackageStorage(string storageDirectory = "", string sourceRepository = "") {
            if (storageDirectory.IsNotNullOrEmpty() && sourceRepository.IsNotNullOrEmpty()) {
                return _packageStorageFactory.Create(TempRepositoryPath, PackageUnzipPath);
            }
            return _packageStorageFactory.Create();
        }

        /// <summary>
        /// Same logging scope as the generic overload, for work that returns no result.
        /// </summary>
        protected void InvokeWithLogging(Action action) {
            using (_fileLogAppender.Register(LogFilePath)) {
                try {
                    action();
                } catch (Exception e) {
                    LogError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns only the bare file name, not the full LogFilePath.
        /// </summary>
        public string GetLogFileName() {
            return LogFileName;
        }
    }
}

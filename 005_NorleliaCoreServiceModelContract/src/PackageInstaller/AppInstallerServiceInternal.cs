/*
 * Installs, uninstalls, deletes, creates and licenses applications from zip packages, handing the
 * package work to an injected app installer and package managers. It takes its extraction paths
 * and logging helpers from the base installer. An install extracts the uploaded zip into the unzip
 * path and reads app descriptors when that feature is on. It then resolves marketplace duplicates
 * behind feature flags and finds apps already installed with errors. Those apps are uninstalled
 * before the new install, inside a configuration activity log context. Each public member runs its
 * work through the base InvokeWithLogging wrapper, and activity log records are keyed by a fresh
 * Guid that later status updates refer to.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.ServiceModel;
	using global::Common.Logging;
	using Sellezo.ConfigurationActivityLog.Abstractions.Constants;
	using Sellezo.ConfigurationActivityLog.Abstractions.Context;
	using Sellezo.ConfigurationActivityLog.Abstractions.Models;
	using Sellezo.FeatureToggling;
	using Norlelia.Common;
	using Norlelia.Common.Threading;
	using Norlelia.Core.Applications;
	using Norlelia.Core.Applications.Abstractions;
	using Norlelia.Core.Applications.Abstractions.Sellezon;
	using Norlelia.Core.Applications.Abstractions.Installation;
	using Norlelia.Core.Applications.Abstractions.Marketplace;
	using Norlelia.Core.Applications.Abstractions.Packages;
	using Norlelia.Core.Applications.Abstractions.Validators;
	using Norlelia.Core.Applications.Abstractions.WebAPI;
	using Norlelia.Core.Applications.Installation;
	using Norlelia.Core.Applications.Marketplace;
	using Norlelia.Core.Applications.Packages;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Packages.Operations;
	using Norlelia.IO;

	/// <summary>
	/// Every dependency is fixed at construction. The per-install working locations,
	/// TempRepositoryPath and PackageUnzipPath, come from the base class.
	/// </summary>
	class AppInstallerServiceInternal: BaseInstallerServiceInternal, IAppInstallerServiceInternal, IFileSystemAppInstaller
	{
		private readonly UserConnection _userConnection;
		private readonly IAppInstaller _appInstaller;
		private readonly IPackageManager _packageManager;
		private readonly ISystemPackageManager _systemPackageManager;
		private readonly IAppCreator _appCreator;
		private readonly IFeature _feature;
		private readonly IPackageStorageFactory _packageStorageFactory;
		private readonly IAppInfoFileStorage _appInfoFileStorage;
		private readonly IInstalledMarketplaceAppsDuplicateResolver _installedMarketplaceAppsDuplicateResolver;
		private readonly ISecurePathUtilities _securePathUtilities;
		private readonly IAppValidator _appValidator;
		private readonly IAppDownloader _appDownloader;
		private readonly ICompilationErrorsValidator _compilationErrorsValidator;
		private readonly Sellezo.ConfigurationActivityLog.Abstractions.Interfaces.IConfigurationActivityLogger _configurationActivityLogger;

		internal AppInstallerServiceInternal(UserConnection userConnection, IPackageInstallationDirectoryProvider installationDirectoryProvider,
			IPackageInstallFileLogAppender fileLogAppender, ISecurePathUtilities securePathUtilities, IDirectory directory, IPackageExtractor packageExtractor,
			IAppInstaller appInstaller, IPackageManager packageManager, ISystemPackageManager systemPackageManager, IAppCreator appCreator,
			IFeature feature, IPackageStorageFactory packageStorageFactory, IAppInfoFileStorage appInfoFileStorage, 
			IInstalledMarketplaceAppsDuplicateResolver installedMarketplaceAppsDuplicateResolver, IAppValidator appValidatorResolver,
			IAppDownloader appDownloader, ICompilationErrorsValidator compilationErrorsValidator,
			Sellezo.ConfigurationActivityLog.Abstractions.Interfaces.IConfigurationActivityLogger configurationActivityLogger)
			: base(installationDirectoryProvider, fileLogAppender, securePathUtilities, packageExtractor, packageStorageFactory, directory)
		{
			// Each dependency is checked with EnsureDependencyNotNull, so a missing registration
			// fails when the service is built rather than partway through an install.
			_userConnection = ValidateUtilities.EnsureDependencyNotNull(userConnection, nameof(userConnection));
			_appValidator = ValidateUtilities.EnsureDependencyNotNull(appValidatorResolver, nameof(appValidatorResolver));
			_appInstaller = ValidateUtilities.EnsureDependencyNotNull(appInstaller, nameof(appInstaller));
			_packageManager = ValidateUtilities.EnsureDependencyNotNull(packageManager, nameof(packageManager));
			_systemPackageManager = ValidateUtilities.EnsureDependencyNotNull(systemPackageManager, nameof(systemPackageManager));
			_appCreator = ValidateUtilities.EnsureDependencyNotNull(appCreator, nameof(appCreator));
			_feature = ValidateUtilities.EnsureDependencyNotNull(feature, nameof(feature));
			_packageStorageFactory = ValidateUtilities.EnsureDependencyNotNull(packageStorageFactory, nameof(packageStorageFactory));
			_appInfoFileStorage = ValidateUtilities.EnsureDependencyNotNull(appInfoFileStorage, nameof(appInfoFileStorage));
			_installedMarketplaceAppsDuplicateResolver = ValidateUtilities.EnsureDependencyNotNull(installedMarketplaceAppsDuplicateResolver,
				nameof(installedMarketplaceAppsDuplicateResolver));
			// The same instance is also handed to the base constructor; this copy is used to strip
			// local paths from logged exception text.
			_securePathUtilities = securePathUtilities;
			_appDownloader = ValidateUtilities.EnsureDependencyNotNull(appDownloader, nameof(appDownloader));
			_compilationErrorsValidator = ValidateUtilities.EnsureDependencyNotNull(compilationErrorsValidator, nameof(compilationErrorsValidator));
			_configurationActivityLogger = ValidateUtilities.EnsureDependencyNotNull(configurationActivityLogger, nameof(configurationActivityLogger));
		}

		/// <summary>
		/// The toggle is queried on each call rather than stored in a field.
		/// </summary>
		private static bool NeedResolveDuplicatesOnAppInstallFromMarketplace() {
			return Features.GetIsEnabled<AppsFeatures.ResolveDuplicatesOnAppInstallFromMarketplace>();
		}

		/// <summary>
		/// Queried on each call, like the marketplace toggle above; it gates the remote marketplace
		/// lookups done for file installs.
		/// </summary>
		private static bool NeedResolveDuplicatesOnAppInstallFromFile() {
			return Features.GetIsEnabled<AppsFeatures.ResolveDuplicatesOnAppInstallFromFile>();
		}

		/// <summary>
		/// The marketplace client is resolved from ClassFactory only when file-based duplicate
		/// resolution actually runs, and EnsureDependencyNotNull rejects a missing registration.
		/// </summary>
		private static IAppMarketplaceApiClient GetAppMarketplaceApiClientService() {
			return ValidateUtilities.EnsureDependencyNotNull(
				ClassFactory.Resolve<IAppMarketplaceApiClient>(), nameof(IAppMarketplaceApiClient));
		}

		/// <summary>
		/// "Crm" passes, but "sub/Crm" fails because Path.GetFileName returns "Crm", which differs
		/// from the input. "." and ".." are rejected explicitly because GetFileName leaves them
		/// unchanged.
		/// </summary>
		private static void ValidateFileSystemAppName(string name) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, nameof(name));
			if (!string.Equals(name, Path.GetFileName(name), StringComparison.Ordinal)
					|| name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
					|| name == "." || name == "..") {
				throw new ArgumentException("name must be a valid file name without path separators.", nameof(name));
			}
		}

		/// <summary>
		/// Applies the same file-name rules as the app name, plus a case-insensitive .zip extension
		/// check. "Crm.ZIP" passes, while "Crm.zip.txt" fails.
		/// </summary>
		private static void ValidateZipPackageFileName(string zipPackageName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(zipPackageName, nameof(zipPackageName));
			if (!string.Equals(zipPackageName, Path.GetFileName(zipPackageName), StringComparison.Ordinal)
					|| zipPackageName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
					|| zipPackageName == "." || zipPackageName == "..") {
				throw new ArgumentException("zipPackageName must be a valid file name without path separators.", nameof(zipPackageName));
			}
			if (!Path.GetExtension(zipPackageName).Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
				throw new ArgumentException("zipPackageName must reference a .zip file.", nameof(zipPackageName));
			}
		}

		/// <summary>
		/// Requests the license stream for the customer and the executing assembly version, then
		/// loads it. The using block disposes the stream even if LoadLicense throws.
		/// </summary>
		private void LoadTrialLicense(ILicManager licManager, IWebLicRequest webLicRequest) {
			LogInfo("AppInstallerService.Message.LoadingTrialLicense");
			string productVersion = AssemblyUtilities.GetExecutingAssemblyVersion().ToString();
			using (Stream licStream = webLicRequest.GetLicResponse(licManager.CustomerId, productVersion)) {
				licManager.LoadLicense(licStream);
			}
			LogInfo("AppInstallerService.Message.TrialLicenseLoaded");
		}

		/// <summary>
		/// Marks the install as an app install and always backs up data changes. The overwrite flag
		/// comes from the "OverwriteTargetStorageChanges" feature value. Deep dependency analysis
		/// is disabled when the caller ignores advanced checks, as file-system installs do.
		/// </summary>
		private PackageInstallOptions GetAppPackageInstallOptions(bool ignoreAdvancedDependencyCheck) {
			PackageInstallOptions installOptions = PackageInstallOptions.Default;
			installOptions.IsAppInstalling = true;
			installOptions.ComposeOptions.OverwriteTargetStorageChanges = _feature.GetValue("OverwriteTargetStorageChanges");
			installOptions.ProcessInstallBehavior = Features.GetIsEnabled<PackageFeatures.ProcessPackageInstallBehavior>();
			installOptions.BackupDataChanges = true;
			installOptions.DisableDeepDependencyAnalysisAndRepair = ignoreAdvancedDependencyCheck;
			return installOptions;
		}

		/// <summary>
		/// When the descriptor feature is off, this returns false with a null list, and the caller
		/// falls back to the single code on installedAppInfo. Otherwise it reads packages from the
		/// extracted folder, so it must run after extraction.
		/// </summary>
		private bool TryReadAppInfos(out List<AppInfo> appInfos) {
			if (!GlobalAppSettings.FeatureUseAppDescriptor) {
				appInfos = null;
				return false;
			}
			IPackageCompositeStorage packageStorage = _packageStorageFactory.Create(TempRepositoryPath, PackageUnzipPath);
			IEnumerable<Package> packages = packageStorage.LoadFileContentPackages();
			bool isReadSuccessful = _appInfoFileStorage.TryReadAppInfos(packages, out IEnumerable<AppInfo> appInfoObjects);
			appInfos = appInfoObjects != null ? appInfoObjects.ToList() : null;
			return isReadSuccessful;
		}

		/// <summary>
		/// Runs the async lookup synchronously through AsyncPump. It succeeds only when the call
		/// succeeded, the app exists on the marketplace and the id is non-empty. Exceptions are
		/// logged as warnings with local paths removed, and the method returns false with a null
		/// id, so a failed lookup does not abort the install.
		/// </summary>
		private bool TryGetMarketplaceAppId(IAppMarketplaceApiClient appMarketplaceApiClient, MarketplaceAppSearchRequest request,
				out string marketplaceAppId) {
			var getMarketplaceIdResultFetched = false;
			MarketplaceAppIdSearchResult getIdResult = null;
			try {
				getIdResult = AsyncPump.Run(() => appMarketplaceApiClient.TryGetMarketplaceAppId(request));
				getMarketplaceIdResultFetched = getIdResult.Success
					&& getIdResult.ExistsOnMarketplace
					&& !getIdResult.MarketplaceAppId.IsNullOrEmpty();
			} catch (Exception e) {
				var exceptionMessage = _securePathUtilities.RemoveLocalPath(e.ToString());
				LogWarn("AppInstallerService.Message.GetMarketplaceAppIdError", request.AppCode, request.AppFileName, exceptionMessage);
			}
			marketplaceAppId = getMarketplaceIdResultFetched ? getIdResult.MarketplaceAppId : null;
			return getMarketplaceIdResultFetched;
		}

		/// <summary>
		/// Only a package with exactly one app code is paired with the known marketplace id;
		/// packages with several codes skip resolution.
		/// </summary>
		private void ResolveDuplicatesOnAppInstallFromMarketplace(IInstalledAppInfo installedAppInfo, IList<string> appCodes) {
			if (!NeedResolveDuplicatesOnAppInstallFromMarketplace()) {
				return;
			}
			if (appCodes.Count != 1) {
				return;
			}
			_installedMarketplaceAppsDuplicateResolver.ResolveAppsDuplicates(
				new[] {(
					MarketplaceAppId: installedAppInfo.MarketplaceAppId,
					AppCode: appCodes[0]
				)}
			);
		}

		/// <summary>
		/// With descriptors, each app code gets its own lookup, and codes not found are dropped.
		/// Without descriptors, one lookup is made by file name, so Code "Crm" searches for
		/// "Crm.zip". If nothing is found, the resolver is not called.
		/// </summary>
		private void ResolveDuplicatesOnAppInstallFromFile(IInstalledAppInfo installedAppInfo, bool containsAppInfos, IList<string> appCodes) {
			if (!NeedResolveDuplicatesOnAppInstallFromFile()) {
				return;
			}
			IAppMarketplaceApiClient appMarketplaceApiClient = GetAppMarketplaceApiClientService();
			(string MarketplaceAppId, string AppCode)[] appIdsPairFormFile;
			if (containsAppInfos) {
				appIdsPairFormFile = appCodes
					.Select(appCode => {
						var request = new MarketplaceAppSearchRequest {AppCode = appCode};
						var succeeded = TryGetMarketplaceAppId(appMarketplaceApiClient, request, out var marketplaceAppId);
						return succeeded
							? (MarketplaceAppId: marketplaceAppId, AppCode: appCode)
							: (MarketplaceAppId: null, AppCode: appCode);
					})
					.Where(x => x.MarketplaceAppId != null)
					.ToArray();
			} else {
				var marketplaceSearchRequest = new MarketplaceAppSearchRequest { AppFileName = $"{installedAppInfo.Code}.zip" };
				var succeeded = TryGetMarketplaceAppId(appMarketplaceApiClient, marketplaceSearchRequest, out var marketplaceAppId);
				appIdsPairFormFile = succeeded
					? new[] { (MarketplaceAppId: marketplaceAppId, AppCode: installedAppInfo.Code) }
					: Array.Empty<(string MarketplaceAppId, string AppCode)>();
			}
			if (appIdsPairFormFile.Length == 0) {
				return;
			}
			_installedMarketplaceAppsDuplicateResolver.ResolveAppsDuplicates(appIdsPairFormFile);
		}
		
		/// <summary>
		/// An empty MarketplaceAppId routes to the file-based path, which looks ids up remotely;
		/// otherwise the id already on installedAppInfo is used.
		/// </summary>
		private void ResolveAppsDuplicates(IInstalledAppInfo installedAppInfo, bool containsAppInfos, IList<string> appCodes) {
			if (installedAppInfo.MarketplaceAppId.IsNullOrEmpty()) {
				ResolveDuplicatesOnAppInstallFromFile(installedAppInfo, containsAppInfos, appCodes);
				return;
			}
			ResolveDuplicatesOnAppInstallFromMarketplace(installedAppInfo, appCodes);
		}

		/// <summary>
		/// An empty required version skips the check. A version the validator rejects adds the
		/// RequiredPlatformVersion error type.
		/// </summary>
		private void CheckRequiredPlatformVersion(AppInstallInfo app) {
			if (app.RequiredPlatformVersion.IsNullOrEmpty()) {
				return;
			}
			if (!_appValidator.ValidateRequiredPlatformVersion(app.RequiredPlatformVersion)) {
				app.ErrorTypes.Add(AppInstallErrorType.RequiredPlatformVersion);
			}
		}

		private void CheckMissedDependencies(AppInstallInfo app) {
			if (app.MissingDependencies.Any()) {
				app.ErrorTypes.Add(AppInstallErrorType.MissedDependencies);
			}
		}

		/// <summary>
		/// ErrorTypes is replaced with a new set for each app before the checks, so results from
		/// earlier calls do not carry over and repeated error types collapse.
		/// </summary>
		private void AppInstallValidation(IEnumerable<AppInstallInfo> appInstallInfos) {
			foreach (AppInstallInfo app in appInstallInfos) {
				app.ErrorTypes = new HashSet<string>();
				CheckRequiredPlatformVersion(app);
				CheckMissedDependencies(app);
			}
		}

		/// <summary>
		/// The ids returned here select the uninstall-then-install path in InstallApp when the list
		/// is non-empty.
		/// </summary>
		private IList<Guid> GetAppsInstalledWithErrors(IList<string> appCodes) {
			IList<Guid> appIdsForUninstall = new List<Guid>();
			foreach (var appCode in appCodes) {
				if (_appInstaller.IsAppInstalledWithError(appCode, out Guid appId)) {
					appIdsForUninstall.Add(appId);
				}
			}
			return appIdsForUninstall;
		}

		/// <summary>
		/// The code falls back to ZipPackageName when Code is null, and the name falls back to the
		/// code when Name is empty. With Code null, ZipPackageName "Crm.zip" and Name "", both
		/// become "Crm.zip". The record is written before the context opens; uninstall and install
		/// then run inside the context scoped to that id.
		/// </summary>
		private bool UninstallAndInstallAppsWithLogging(IList<Guid> appIdsForUninstall, AppInstallParameters installParameters) {
			var activityLogId = Guid.NewGuid();
			var installedAppInfo = installParameters.InstalledAppInfo;
			string applicationCode = installedAppInfo?.Code ?? installedAppInfo?.ZipPackageName;
			string applicationName = string.IsNullOrEmpty(installedAppInfo?.Name) ? applicationCode : installedAppInfo?.Name;
			CreateInitialLogRecord(activityLogId, applicationCode, applicationName);
			bool installSuccessful;
			using (new ConfigurationActivityContext(activityLogId)) {
				UninstallApps(appIdsForUninstall);
				installSuccessful = _appInstaller.Install(installParameters);
			}
			return installSuccessful;
		}

		/// <summary>
		/// Each Uninstall result is ignored, so the install that follows runs whatever the
		/// uninstall outcome.
		/// </summary>
		private void UninstallApps(IList<Guid> appIds) {
			var errorMessages = new List<string>();
			foreach (var appId in appIds) {
				_appInstaller.Uninstall(_systemPackageManager, appId, errorMessages);
			}
		}

		/// <summary>
		/// Writes an InstallApplication record stamped in UTC. Its Id is the caller's Guid, so the
		/// activity context opened afterwards refers to this record.
		/// </summary>
		private void CreateInitialLogRecord(Guid activityLogId, string applicationCode, string applicationName) {
				var configurationActivityLogModel = new ConfigurationActivityLogModel {
					Id = activityLogId,
					OperationId = ConfigurationActivityLogConstants.Operations.InstallApplication,
					OperationDate = DateTime.UtcNow,
					ElementName = applicationCode,
					TypeId = ConfigurationActivityLogConstants.Types.Application,
					ApplicationCode = applicationName
				};
				_configurationActivityLogger.Log(_userConnection, configurationActivityLogModel);
		}

		/// <summary>
		/// The Create record is written before the app is created. If the result carries an error
		/// message, or Create throws, the record is marked Error with that message. A bare throw
		/// rethrows the exception with its original stack.
		/// </summary>
		private AppSellezonResult CreateAppWithActivityLogging(INewAppInfo appInfo) {
			Guid activityLogId = LogApplicationCreate(appInfo.Code, appInfo.Name);
			try {
				using (new ConfigurationActivityContext(activityLogId)) {
					AppSellezonResult sellezonResult = _appCreator.Create(appInfo);
					if (sellezonResult.ErrorMessage.IsNotNullOrEmpty()) {
						UpdateLogRecordStatus(activityLogId, sellezonResult.ErrorMessage);
					}
					return sellezonResult;
				}
			} catch (Exception exception) {
				UpdateLogRecordStatus(activityLogId, exception.Message);
				throw;
			}
		}

		/// <summary>
		/// Only the status and description fields are changed. The description is prefixed with
		/// "Error occurs: ".
		/// </summary>
		private void UpdateLogRecordStatus(Guid logId, string message) {
			_configurationActivityLogger.UpdateExistingLogRecord(_userConnection, logId,
				new Dictionary<string, object> {
					{ "StatusId", ConfigurationActivityLogConstants.Statuses.Error },
					{ "Description", $"Error occurs: {message}" }
				}
			);
		}

		private Guid LogApplicationCreate(string applicationCode, string applicationName) {
			var activityLogId = Guid.NewGuid();
			var configurationActivityLogModel = new ConfigurationActivityLogModel {
				Id = activityLogId,
				OperationId = ConfigurationActivityLogConstants.Operations.Create,
				OperationDate = DateTime.UtcNow,
				ElementName = applicationCode,
				TypeId = ConfigurationActivityLogConstants.Types.Application,
				ApplicationCode = applicationName
			};
			_configurationActivityLogger.Log(_userConnection, configurationActivityLogModel);
			return activityLogId;
		}

		/// <summary>
		/// Returns true once the download call completes without throwing.
		/// </summary>
		public bool DownloadApp(Uri uri) {
			ValidateUtilities.CheckArgumentNull(uri, nameof(uri));
			RenamePreviousLogFile();
			InvokeWithLogging(() => _appDownloader.DownloadApp(uri));
			return true;
		}

		/// <summary>
		/// The compilation check runs only when checkCompilationErrors is true and advanced
		/// dependency checks are not ignored.
		/// </summary>
		public bool InstallApp(IInstalledAppInfo installedAppInfo, bool checkCompilationErrors = false,
				bool ignoreAdvancedDependencyCheck = false) {
			return InvokeWithLogging(() => {
				if (!ignoreAdvancedDependencyCheck && checkCompilationErrors) {
					_compilationErrorsValidator.ValidateNoCompilationErrors();
				}
				
				// An empty MarketplaceLink selects the from-file start message; otherwise the
				// marketplace message also logs LastUpdate in invariant culture.
				if (installedAppInfo.MarketplaceLink.IsNullOrEmpty()) {
					LogWarn("AppInstallerService.Message.InstallAppFromFileStarted", installedAppInfo.Name,
						installedAppInfo.Code);
				} else {
					LogWarn("AppInstallerService.Message.InstallAppFromMarketplaceStarted", installedAppInfo.Name,
						installedAppInfo.Code, installedAppInfo.LastUpdate.ToString(CultureInfo.InvariantCulture));
				}
				LogWarn("InstallZipPackage.Message.ExtractingPackages");
				string fullPathFileUpload = GetFullPathForUploadingFile(installedAppInfo.ZipPackageName);
				// Extraction must come before TryReadAppInfos, which reads the packages from
				// PackageUnzipPath.
				PackageExtractor.Extract(fullPathFileUpload, PackageUnzipPath);
				bool containsAppInfos = TryReadAppInfos(out List<AppInfo> appInfos);
				// Without descriptors, only the code on installedAppInfo is used; with them, every
				// descriptor code is processed.
				var appCodes = !containsAppInfos 
					? new List<string> {installedAppInfo.Code}
					: appInfos.Select(appInfo => appInfo.Code).ToList();
				// Duplicate resolution and the error-app lookup both finish before anything is
				// installed.
				ResolveAppsDuplicates(installedAppInfo, containsAppInfos, appCodes);
				IList<Guid> appIdsForUninstall = GetAppsInstalledWithErrors(appCodes);
				PackageInstallOptions installOptions = GetAppPackageInstallOptions(ignoreAdvancedDependencyCheck);
				var installParameters = new AppInstallParameters {
					SourcePath = PackageUnzipPath,
					DestinationPath = TempRepositoryPath,
					InstallOptions = installOptions,
					InstalledAppInfo = installedAppInfo,
					OriginalSourcePath = fullPathFileUpload
				};
				// Only when some app was installed with errors does the logged
				// uninstall-then-install path run. Otherwise the installer is called directly and
				// no InstallApplication record is written here.
				bool result = appIdsForUninstall.Count > 0
					? UninstallAndInstallAppsWithLogging(appIdsForUninstall, installParameters)
					: _appInstaller.Install(installParameters);
				string resultMessageCode = result
					? "AppInstallerService.Message.InstallAppFinishedSuccessfully"
					: "AppInstallerService.Message.InstallAppError";
				LogWarn(resultMessageCode);
				return result;
			});
		}

		/// <summary>
		/// Both inputs are validated before any path is built from them. Name doubles as the app
		/// code, and the install skips the compilation check and deep dependency analysis.
		/// </summary>
		public bool InstallAppFromFileSystem(string name, string zipPackageName) {
			ValidateFileSystemAppName(name);
			ValidateZipPackageFileName(zipPackageName);

			IInstalledAppInfo installedAppInfo = new InstalledAppInfo {
				Name = name,
				Code = name,
				ZipPackageName = zipPackageName
			};
			return InstallApp(installedAppInfo, checkCompilationErrors: false, ignoreAdvancedDependencyCheck: true);
		}

		/// <summary>
		/// Both Success and ActiveLicAlreadyExists lead to loading the license. Any other result is
		/// returned unchanged without loading.
		/// </summary>
		public AddTrialLicenseResult OrderAppLicense(IInstalledAppInfo appInfo, ILicManager licManager, IWebLicRequest webLicRequest) {
			return InvokeWithLogging(() => {
				if (!appInfo.IsLicenseRequired) {
					LogInfo("AppInstallerService.Message.LicenseIsNotRequired");
					return AddTrialLicenseResult.LicenseIsNotRequired;
				}
				LogInfo("AppInstallerService.Message.AddingTrialLicense");
				AddTrialLicenseResult result = webLicRequest.AddTrialLicense(licManager.CustomerId, appInfo.Code);
				if (result == AddTrialLicenseResult.Success || result == AddTrialLicenseResult.ActiveLicAlreadyExists) {
					LogInfo("AppInstallerService.Message.TrialLicenseAdded");
					LoadTrialLicense(licManager, webLicRequest);
					return result;
				}
				LogInfo("AppInstallerService.Message.TrialLicenseNotAdded");
				return result;
			});
		}

		/// <summary>
		/// The result of the installer's Uninstall is returned as is, and any error details are
		/// appended to the caller's errorMessages.
		/// </summary>
		public bool UninstallApp(Guid appId, IList<string> errorMessages) {
			return InvokeWithLogging(() => {
				LogWarn("AppInstallerService.Message.UninstallApp");
				bool result = _appInstaller.Uninstall(_systemPackageManager, appId, errorMessages);
				string resultMessageCode = result
					? "AppInstallerService.Message.UninstallAppFinishedSuccessfully"
					: "AppInstallerService.Message.UninstallAppError";
				LogWarn(resultMessageCode);
				return result;
			});
		}

		/// <summary>
		/// Reuses the uninstall message codes but logs them at info level rather than as warnings.
		/// </summary>
		public bool DeletePackage(string packageName, IList<string> errorMessages) {
			return InvokeWithLogging(() => {
				LogInfo("AppInstallerService.Message.UninstallApp");
				bool result = _appInstaller.DeletePackage(_packageManager, packageName, errorMessages);
				string resultMessageCode = result
					? "AppInstallerService.Message.UninstallAppFinishedSuccessfully"
					: "AppInstallerService.Message.UninstallAppError";
				LogInfo(resultMessageCode);
				return result;
			});
		}

		/// <summary>
		/// The activity logging and error-status update happen inside CreateAppWithActivityLogging;
		/// this wrapper only adds InvokeWithLogging.
		/// </summary>
		public AppSellezonResult CreateApp(INewAppInfo appInfo) {
			return InvokeWithLogging(() => {
				AppSellezonResult result = CreateAppWithActivityLogging(appInfo);
				return result;
			});
		}

		[Obsolete("8.3.1 | Method is not in use and will be removed in upcoming releases. " +
			"Use AppInstallInfoResponse GetInstallInfoFromDescriptors(" +
			"ApplicationDescriptorInfoRequest applicationDescriptorInfoRequest) instead")]
		public ICollection<AppInstallInfo> Validate(ApplicationValidationInfo[] appValidationInfos) {
			// A null or empty array is rejected inside the wrapper. Each entry becomes an
			// AppInstallInfo whose ErrorTypes is filled by AppInstallValidation.
			return InvokeWithLogging(() => {
				ValidateUtilities.CheckArgumentNullOrEmpty(appValidationInfos, nameof(appValidationInfos));
				var appInstallInfos = appValidationInfos.Select(app =>new AppInstallInfo {
					Name = app.Name,
					Code = app.Code,
					RequiredPlatformVersion = app.RequiredPlatformVersion
				}).ToList();
				AppInstallValidation(appInstallInfos);
				return appInstallInfos;
			});
		}
	}
}

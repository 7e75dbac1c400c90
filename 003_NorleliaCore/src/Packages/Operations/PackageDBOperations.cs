/*
 * Loads packages from the database and saves them to it through PackageDBStorage, turning storage
 * and install events into localized log4net messages. Save picks one content provider from the
 * packages and adds every package to a nested storage subclass. That subclass attaches this
 * class's handlers only while the base save runs. Save then optionally regenerates dependency
 * bundles and builds the workspace. Error and warning handlers raise a shared result field that
 * can only move to a higher value, and Save returns it. Because the field is reset at the start of
 * each Save, concurrent saves on one instance would share it.
 */
namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;
	using System.CodeDom.Compiler;
	using System.Linq;
	using log4net;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Compilation;

	/// <summary>
	/// Represents package operations in DB storage.
	/// </summary>
	internal class PackageDBOperations : ISystemPackageLoader, ISystemPackageSaver
	{
		#region Constants: Private

		/// <summary>
		/// Every LocalizableString in this class resolves its text through this resource manager
		/// name.
		/// </summary>
		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private readonly AppConnection _appConnection;

		private readonly ILog _log = LogManager.GetLogger("InstallZipPackage");

		private readonly ICombinedSchemaGenerator _combinedSchemaGenerator;

		private readonly ISchemaManagerProvider _schemaManagerProvider;

		private readonly IWorkspaceBuilder _workspaceBuilder;

		/// <summary>
		/// Holds the highest result seen during the current Save; Save resets it to Success, and
		/// only SetPackageSaveResult raises it.
		/// </summary>
		private PackageSavingResult _packageSavingResult;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="PackageDBOperations"/> class.
		/// </summary>
		/// <param name="appConnection">Application connection.</param>
		/// <param name="combinedSchemaGenerator">Combined schema generator.</param>
		/// <param name="schemaManagerProvider">Schema manager providder.</param>
		/// <param name="workspaceBuilder">Builder workspace.</param>
		public PackageDBOperations(AppConnection appConnection, ICombinedSchemaGenerator combinedSchemaGenerator,
			ISchemaManagerProvider schemaManagerProvider, IWorkspaceBuilder workspaceBuilder) {
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			ValidateUtilities.CheckArgumentNull(combinedSchemaGenerator, "combinedSchemaGenerator");
			ValidateUtilities.CheckArgumentNull(schemaManagerProvider, "schemaManagerProvider");
			ValidateUtilities.CheckArgumentNull(workspaceBuilder, "workspaceBuilder");
			_appConnection = appConnection;
			_combinedSchemaGenerator = combinedSchemaGenerator;
			_schemaManagerProvider = schemaManagerProvider;
			_workspaceBuilder = workspaceBuilder;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// The handlers attached here must match the set removed in UnSubscribeFrom;
		/// PackageDBStorageInternal.Save pairs the two calls in try/finally.
		/// </summary>
		private void SubscribeTo(PackageDBStorage storage) {
			storage.PackageSaved += OnPackageSaved;
			storage.SchemaSaved += OnPackageSchemaSaved;
			storage.ResourceSaved += OnPackageResourceSaved;
			storage.AssemblySaved += OnPackageAssemblySaved;
			storage.SqlScriptSaved += OnPackageSqlScriptSaved;
			storage.SchemaDataSaved += OnPackageSchemaDataSaved;
			storage.ItemOperationError += OnItemOperationError;
		}

		private void SubscribeTo(PackageInstallUtilities installUtilities) {
			installUtilities.InstallStart += OnInstallStart;
			installUtilities.InstallError += OnInstallError;
			installUtilities.InstallSuccess += OnInstallSuccess;
			installUtilities.SchemaDBActionsAdded += OnSchemaDBActionsAdded;
			installUtilities.InstallMessage += OnInstallMessage;
		}

		private void UnSubscribeFrom(PackageDBStorage storage) {
			storage.PackageSaved -= OnPackageSaved;
			storage.SchemaSaved -= OnPackageSchemaSaved;
			storage.ResourceSaved -= OnPackageResourceSaved;
			storage.AssemblySaved -= OnPackageAssemblySaved;
			storage.SqlScriptSaved -= OnPackageSqlScriptSaved;
			storage.SchemaDataSaved -= OnPackageSchemaDataSaved;
			storage.ItemOperationError -= OnItemOperationError;
		}

		private void UnSubscribeFrom(PackageInstallUtilities installUtilities) {
			installUtilities.InstallStart -= OnInstallStart;
			installUtilities.InstallError -= OnInstallError;
			installUtilities.InstallSuccess -= OnInstallSuccess;
			installUtilities.SchemaDBActionsAdded -= OnSchemaDBActionsAdded;
			installUtilities.InstallMessage -= OnInstallMessage;
		}

		/// <summary>
		/// The level check comes first, so the localized string is built only when Info logging is
		/// on. The resolved text serves as a format string, so its placeholders must match args.
		/// </summary>
		private void LogInfo(string messagekey, params object[] args) {
			if (_log.IsInfoEnabled) {
				var message = new LocalizableString(ResourceManagerName, messagekey);
				_log.InfoFormat((string)message, args);
			}
		}

		private void LogWarning(string messagekey, params object[] args) {
			if (_log.IsWarnEnabled) {
				var message = new LocalizableString(ResourceManagerName, messagekey);
				_log.WarnFormat((string)message, args);
			}
		}

		private void LogError(string messagekey, params object[] args) {
			if (_log.IsErrorEnabled) {
				var message = new LocalizableString(ResourceManagerName, messagekey);
				_log.ErrorFormat((string)message, args);
			}
		}

		private void OnPackageSaved(object sender, PackageStoragePackageSavingEventArgs eventArgs) {
			string packageName = eventArgs.Package.Name;
			LogInfo("InstallZipPackage.Message.PackageSaved", packageName);
		}

		private void OnPackageSchemaSaved(object sender, PackageStorageSchemaSavingEventArgs eventArgs) {
			string packageName = eventArgs.Package.Name;
			string schemaName = eventArgs.Schema.Name;
			LogInfo("InstallZipPackage.Message.SchemaSaved", schemaName, packageName);
		}

		private void OnPackageResourceSaved(object sender, PackageStorageResourceSavingEventArgs eventArgs) {
			Package package = eventArgs.Package;
			string packageName = package.Name;
			// The package state is logged in its localized form rather than as the raw enum name.
			string state = package.State.ToLocalizedString();
			LogInfo("InstallZipPackage.Message.PackageResourceStateMessage", state, packageName);
		}

		private void OnPackageAssemblySaved(object sender, PackageStorageAssemblySavedEventArgs eventArgs) {
			string packageName = eventArgs.Package.Name;
			string assemblyName = eventArgs.Assembly.Name;
			LogInfo("InstallZipPackage.Message.AssemblySaved", assemblyName, packageName);
		}

		private void OnPackageSqlScriptSaved(object sender, PackageSqlScriptSavedEventArgs eventArgs) {
			string packageName = eventArgs.Package.Name;
			string sqlScriptName = eventArgs.SqlScript.Name;
			LogInfo("InstallZipPackage.Message.SqlScriptSaved", sqlScriptName, packageName);
		}

		private void OnPackageSchemaDataSaved(object sender, PackageSchemaDataSavedEventArgs eventArgs) {
			string packageName = eventArgs.Package.Name;
			string schemaDataName = eventArgs.SchemaData.Name;
			LogInfo("InstallZipPackage.Message.SchemaDataSaved", schemaDataName, packageName);
		}

		private void OnInstallStart(object sender, InstallStartEventArgs eventArgs) {
			// Only these four operation types log a start message; any other type,
			// LookupSchemaData included, is silent.
			switch (eventArgs.OperationType) {
				case PackageInstallOperationType.SchemaData:
					LogInfo("InstallZipPackage.Message.InstallPackagesSchemaData");
					break;
				case PackageInstallOperationType.SchemaAssociatedData:
					LogInfo("InstallZipPackage.Message.UpdateModifiedSchemasAssociatedData");
					break;
				case PackageInstallOperationType.SchemaDBStructure:
					LogInfo("InstallZipPackage.Message.SaveEntitySchemasStructureInDB");
					break;
				case PackageInstallOperationType.SqlScript:
					LogInfo("InstallZipPackage.Message.InstallPackagesSqlSripts");
					break;
				default:
					break;
			}
		}

		private void OnInstallError(object sender, InstallErrorEventArgs eventArgs) {
			object[] messageFormatArgs = GetErrorMessageFormatArgs(eventArgs);
			// For an operation type not listed below, message stays empty and the exception is
			// logged with empty text, yet the result is still raised to Error.
			string message = string.Empty;
			switch (eventArgs.OperationType) {
				case PackageInstallOperationType.SchemaData:
				case PackageInstallOperationType.LookupSchemaData:
					message = new LocalizableString(ResourceManagerName,
						"InstallZipPackage.Message.InstallPackageDataErrorMessage");
					break;
				case PackageInstallOperationType.SchemaAssociatedData:
					message = new LocalizableString(ResourceManagerName,
						"InstallZipPackage.Message.InstallSchemaAssociatedDataErrorMessage");
					break;
				case PackageInstallOperationType.SchemaDBStructure:
					message = new LocalizableString(ResourceManagerName,
						"InstallZipPackage.Message.InstallSchemaDBStructureErrorMessage");
					break;
				case PackageInstallOperationType.SqlScript:
					message = new LocalizableString(ResourceManagerName, "InstallZipPackage.Message.InstallSqlScriptErrorMessage");
					break;
			}
			// The localized texts take {0} name, {1} package name, {2} UId and {3} error text, in
			// the order built by GetErrorMessageFormatArgs.
			message = string.Format(message, messageFormatArgs);
			_log.Error(message, eventArgs.Exception);
			SetPackageSaveResult(PackageSavingResult.Error);
		}

		private void OnItemOperationError(object sender, ItemOperationErrorEventArgs eventArgs) {
			// Descriptor may be null; then both name and uid are null and format as empty text.
			var name = eventArgs.Descriptor != null ? eventArgs.Descriptor.Name : null;
			Guid? uid = eventArgs.Descriptor?.UId;
			var message = new LocalizableString(ResourceManagerName, "InstallZipPackage.Message.ItemOperationFailed");
			_log.Error(string.Format((string)message, name, uid), eventArgs.Exception);
			SetPackageSaveResult(PackageSavingResult.Error);
		}

		private object[] GetErrorMessageFormatArgs(InstallErrorEventArgs args) {
			// For a DbOperationException the SQL text is appended directly after the message, with
			// no separator.
			var errorMessage = args.Exception.Message;
			var dbOpEx = args.Exception as DbOperationException;
			if (dbOpEx != null) {
				errorMessage += dbOpEx.SqlText;
			}
			var messageFormatArgs = new object[] { args.Name, args.PackageName, args.UId, errorMessage };
			return messageFormatArgs;
		}

		private void OnInstallSuccess(object sender, InstallSuccessEventArgs eventArgs) {
			string name = eventArgs.Name;
			string packageName = eventArgs.PackageName;
			switch (eventArgs.OperationType) {
				case PackageInstallOperationType.SchemaDBStructure:
					LogInfo("InstallZipPackage.Message.SchemaDBStructureSaved", name, packageName);
					break;
				case PackageInstallOperationType.SchemaData:
					LogInfo("InstallZipPackage.Message.SchemaDataInstalled", name, packageName);
					break;
				case PackageInstallOperationType.LookupSchemaData:
					LogInfo("InstallZipPackage.Message.LookupSchemaDataInstalled", name, packageName);
					break;
				case PackageInstallOperationType.SchemaAssociatedData:
					LogInfo("InstallZipPackage.Message.SchemaSourceCodeSaved", name, packageName);
					break;
				case PackageInstallOperationType.SqlScript:
					LogInfo("InstallZipPackage.Message.SqlScriptInstalled", name, packageName);
					break;
				default:
					break;
			}
		}

		private void OnInstallMessage(object sender, InstallMessageEventArgs eventArgs) {
			switch (eventArgs.MessageType) {
				case MessageType.Debug:
					_log.Info(eventArgs.Message);
					break;
				case MessageType.Error:
					_log.Error(eventArgs.Message);
					SetPackageSaveResult(PackageSavingResult.Error);
					break;
				case MessageType.Warning:
					_log.Warn(eventArgs.Message);
					SetPackageSaveResult(PackageSavingResult.Warning);
					break;
				default:
					break;
			}
		}

		private void OnSchemaDBActionsAdded(object sender, SchemaDBActionsAddedEventArgs eventArgs) {
			string packageName = eventArgs.PackageName;
			string name = eventArgs.Name;
			// The format s\.fff prints the seconds component and milliseconds. For example, 1250
			// ms gives 1.250, and because minutes are dropped, 61.25 s also prints 1.250.
			string duration = eventArgs.Duration.ToString(@"s\.fff");
			string messageKey = eventArgs.Result == SchemaDBActionsAddingResult.Skipped ?
				"InstallZipPackage.Message.SchemaDBActionsSkipped" : "InstallZipPackage.Message.SchemaDBActionsAdded";
			LogInfo(messageKey, name, packageName, duration);
		}

		private void LogCompilerResult(CompilerErrorCollection compilerErrors) {
			// An empty collection logs nothing and leaves the result unchanged.
			if (compilerErrors.Count == 0) {
				return;
			}
			LogInfo("InstallZipPackage.Message.BuildConfigurationDllResult");
			// Errors are logged first, then warnings; since SetPackageSaveResult only raises,
			// whichever of Error and Warning compares higher is what remains.
			if (compilerErrors.HasErrors) {
				SetPackageSaveResult(PackageSavingResult.Error);
				foreach (CompilerError compilerError in compilerErrors) {
					if (compilerError.IsWarning) {
						continue;
					}
					// Errors without a file name use the shorter message without a position.
					if (string.IsNullOrEmpty(compilerError.FileName)) {
						LogError("InstallZipPackage.Message.CompilationErrorMessage", compilerError.ErrorNumber,
							compilerError.ErrorText);
					} else {
						LogError("InstallZipPackage.Message.SourceErrorMessage", compilerError.FileName,
							compilerError.Line, compilerError.Column, compilerError.ErrorNumber, compilerError.ErrorText);
					}
				}
			}
			if (compilerErrors.HasWarnings) {
				SetPackageSaveResult(PackageSavingResult.Warning);
				foreach (CompilerError compilerWarning in compilerErrors) {
					if (!compilerWarning.IsWarning) {
						continue;
					}
					// Warnings always use the positional message, even when FileName is empty.
					LogWarning("InstallZipPackage.Message.SourceWarningMessage", compilerWarning.FileName,
						compilerWarning.Line, compilerWarning.Column, compilerWarning.ErrorNumber, compilerWarning.ErrorText);
				}
			}
		}

		/// <summary>
		/// Compares by the enum's underlying order, so once a higher value is set, later calls with
		/// lower values have no effect.
		/// </summary>
		private void SetPackageSaveResult(PackageSavingResult packageSavingResult) {
			if (_packageSavingResult < packageSavingResult) {
				_packageSavingResult = packageSavingResult;
			}
		}

		private IPackageContentProvider GetPackageContentProvider(IEnumerable<Package> packages) {
			// Prefers the first changed, non-deleted package that has a provider, and falls back
			// to the first deleted one only if none exists. A null result means Save adds and
			// saves nothing and returns Success.
			var package = packages.FirstOrDefault(p => p.PackageContentProvider != null && p.IsChanged && !p.IsDeleted);
			IPackageContentProvider packageContentProvider = null;
			if (package != null) {
				packageContentProvider = package.PackageContentProvider;
			} else {
				var deletedPackage = packages.FirstOrDefault(p => p.PackageContentProvider != null && p.IsDeleted);
				if (deletedPackage != null) {
					packageContentProvider = deletedPackage.PackageContentProvider;
				}
			}
			return packageContentProvider;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates package DB storage instance.
		/// </summary>
		/// <returns>Package DB storage instance.</returns>
		protected virtual PackageDBStorage CreatePackageDBStorage(Func<Package, bool> loadPackageFilter = null) {
			// Passes this instance so the nested storage can attach the logging handlers during
			// its save; the workspace id comes from the connection.
			return new PackageDBStorageInternal(this, _appConnection, _appConnection.WorkspaceId) { LoadPackageFilter = loadPackageFilter };
		}

		#endregion

		#region Methods: Public

		public IEnumerable<Package> Load(Func<Package, bool> packageFilter) {
			PackageDBStorage dbStorage = CreatePackageDBStorage(packageFilter);
			LogInfo("InstallZipPackage.Message.LoadingDBPackages");
			// Packages and the provider are read only after Load, so they reflect the filtered
			// load.
			dbStorage.Load();
			IEnumerable<Package> packages = dbStorage.Packages;
			IPackageContentProvider packageContentProvider = dbStorage.GetPackageContentProvider();
			// Every loaded package gets the same storage-wide provider, which
			// GetPackageContentProvider can later pick up when these packages are saved.
			packages.ForEach(package => package.PackageContentProvider = packageContentProvider);
			return packages;
		}

		/// <summary>
		/// Loads packages.
		/// </summary>
		/// <returns>Packages.</returns>
		public IEnumerable<Package> Load() {
			// The always-true filter keeps every package the storage loads.
			return Load(package => true);
		}

		/// <summary>
		/// Saves packages.
		/// </summary>
		/// <param name="packages">Packages.</param>
		/// <param name="options">Package install options.</param>
		/// <returns>Package saving result.</returns>
		public PackageSavingResult Save(IEnumerable<Package> packages, PackageInstallOptions options) {
			ValidateUtilities.CheckArgumentNull(packages, "packages");
			ValidateUtilities.CheckArgumentNull(options, "options");
			// The reset makes each call report only its own events.
			_packageSavingResult = PackageSavingResult.Success;
			IPackageContentProvider packageContentProvider = GetPackageContentProvider(packages);
			if (packageContentProvider != null) {
				PackageDBStorage dbStorage = CreatePackageDBStorage();
				dbStorage.PackageInstallOptions = options;
				// All packages are added, including those without a provider, yet the single
				// provider chosen above drives the whole save.
				packages.ForEach(package => dbStorage.Add(package, true));
				dbStorage.Save(packageContentProvider);
				if (options.IncludeDependencySources) {
					LogInfo("InstallZipPackage.Message.GeneratingBundles");
					// Runs after the save, so the cleared cache and the regenerated bundles follow
					// the newly saved packages.
					_schemaManagerProvider.ClearCache();
					_combinedSchemaGenerator.RegenerateIncludeDependencySources(true);
				}
				if (options.RegenerateSchemaSources) {
					LogInfo("InstallZipPackage.Message.BuildingConfigurationDll");
					// Build errors and warnings reach the returned result through
					// LogCompilerResult.
					CompilerErrorCollection compilerErrors = _workspaceBuilder.Build();
					LogCompilerResult(compilerErrors);
				}
			}
			// Also returns Success when no provider was found and nothing was written.
			return _packageSavingResult;
		}

		#endregion

		#region Nested: PackageDBStorageInternal

		private class PackageDBStorageInternal : PackageDBStorage
		{
			#region Fields: Private

			private readonly PackageDBOperations _packageDBOperations;

			#endregion

			#region Constructors: Public

			/// <summary>
			/// Initializes new instance of <see cref="PackageDBStorageInternal"/>.
			/// </summary>
			public PackageDBStorageInternal(PackageDBOperations packageDBOperations, 
					AppConnection appConnection, Guid workspaceId) : base(appConnection, workspaceId) {
				ValidateUtilities.CheckArgumentNull(packageDBOperations, "packageDBOperations");
				_packageDBOperations = packageDBOperations;
			}

			#endregion

			#region Properties: Public

			public Func<Package, bool> LoadPackageFilter { get; set; }

			#endregion

			#region Methods: Internal

			/// <summary>
			/// The filter runs after the base load; for example, a filter matching one package name
			/// returns a list of just those packages. A null filter returns the base list as is.
			/// </summary>
			internal override IList<Package> LoadPackages() {
				var packages = base.LoadPackages();
				if (LoadPackageFilter != null) {
					return packages.Where(LoadPackageFilter).ToList();
				}
				return packages;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// Handlers are attached only around the base save. The finally block detaches them in
			/// reverse order even when the save throws, so the outer instance stays subscribed only
			/// for this save.
			/// </summary>
			public override bool Save(IPackageContentProvider packageContentProvider) {
				try {
					_packageDBOperations.SubscribeTo(this);
					_packageDBOperations.SubscribeTo(InstallUtilities);
					return base.Save(packageContentProvider);
				} finally {
					_packageDBOperations.UnSubscribeFrom(InstallUtilities);
					_packageDBOperations.UnSubscribeFrom(this);
				}
			}

			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Wraps a compiler error collection; the private setter fixes it at construction.
	/// </summary>
	internal class CompileFinishedEventArgs : EventArgs
	{
		#region Constructors: Internal

		internal CompileFinishedEventArgs(CompilerErrorCollection compilerErrors) {
			CompilerErrors = compilerErrors;
		}

		#endregion

		#region Properties: Internal

		internal CompilerErrorCollection CompilerErrors {
			get;
			private set;
		}

		#endregion
	}
}

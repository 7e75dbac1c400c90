/*
 * Manages Subversion locks, reverts and commit serialization for package files in a workspace's
 * working copy, through a lazily created SharpSvn-based client whose credentials and configuration
 * folder come from the current user connection. Package elements are mapped first to relative
 * paths (package, then Schemas, Assemblies, SqlScripts or Data, then the element name), then to
 * repository URIs and back to local file paths. Locking lists the remote files with their locks
 * and rejects any file locked by another login or missing locally. It then locks the rest in one
 * call and undoes partial locks on failure. Commits are serialized by locking a shared
 * CommitLocker file at the repository root: call CheckCommitLockerExists, then StartCommit, then
 * EndCommit. Client errors are turned into typed exceptions by ThrowException.
 */
namespace Norlelia.Core.Packages {

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Configuration;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Web.Hosting;
	using global::Common.Logging;
	using SharpSvn;
	using SharpSvn.Security;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	#endregion

	#region Class: SvnManager

	/// <summary>
	/// Представляет менеджер блокировок, работа осуществляется только с файлами (без заглавия директорий).
	/// Блокировка производиться путем захвата самих файлов скриптов без заглавия упаковки.
	/// </summary>
	public class SvnManager : ILockerManager {

		#region Constants: Public

		private static readonly global::Common.Logging.ILog _log = 
			global::Common.Logging.LogManager.GetLogger(typeof(SvnManager));

		/// <summary>
		/// Name of the root-level marker file whose lock serializes commits; lock preparation skips
		/// it so ordinary element locks never take it.
		/// </summary>
		private const string CommitLockerFileName = "CommitLocker";

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;
		/// <summary>
		/// Created on first use by the SvnClient property and reset to null after a
		/// SecurityException, so the next access builds a client with freshly read credentials.
		/// </summary>
		private ISvnClient _svnClient;
		private string _currentContactName;
		private string _sourceControlLogin;
		private SvnUnlockArgs _svnUnlockArgs;
		private static string _svnRootPathNotFoundExceptionMessage;
		private static string _updateToHeadRevisionExceptionMessage;
		/// <summary>
		/// Both paths fall back to the workspace values until a setter overrides them;
		/// GetLocalFilePath relies on SourceUri being the exact prefix of every listed item URI.
		/// </summary>
		private string _workingCopyPath;
		private string _sourceUri;

		/// <summary>
		/// Путь к файлам подключения к APR.
		/// </summary>
		private static string _svnConfigPath = string.Empty;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Throws when the connection is null; everything else is read from it lazily.
		/// </summary>
		public SvnManager(UserConnection userConnection) {
			if (userConnection == null) {
				throw new ArgumentNullOrEmptyException("userConnection");
			}
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Private

		private ISvnClient SvnClient {
			// Wiring both handlers here means every client operation turns failures into typed
			// exceptions and settles conflicts by keeping the local copy.
			get {
				if (_svnClient == null) {
					_svnClient = CreateSvnClient(_userConnection);
					_svnClient.SvnError += OnSvnError;
					_svnClient.Conflict += OnSvnClientConflict;
				}
				return _svnClient;
			}
		}

		/// <summary>
		/// Used as the lock comment, so other users see this contact name in the ItemIsLocked
		/// message.
		/// </summary>
		private string CurrentContactName {
			get {
				return _currentContactName ?? (_currentContactName = _userConnection.CurrentUser.ContactName);
			}
		}

		/// <summary>
		/// Lock ownership checks compare this login to SvnLockInfo.Owner; the same login, with the
		/// realm prefix, is sent as the user name in CreateSvnClient.
		/// </summary>
		private string SourceControlLogin {
			get {
				return _sourceControlLogin ?? (_sourceControlLogin = _userConnection.CurrentUser.SourceControlLogin);
			}
		}

		/// <summary>
		/// BreakLock lets the unlock remove a lock even when this client lacks its token.
		/// </summary>
		private SvnUnlockArgs SvnUnlockArgs {
			get {
				return _svnUnlockArgs ?? (_svnUnlockArgs = new SvnUnlockArgs {
					BreakLock = true
				});
			}
		}

		internal static string SvnRootPathNotFoundExceptionMessage {
			get {
				return _svnRootPathNotFoundExceptionMessage ?? (_svnRootPathNotFoundExceptionMessage = 
					new LocalizableString("Norlelia.Core", "SvnException.RootPathNotFoundException"));
			}
		}

		internal static string UpdateToHeadRevisionExceptionMessage {
			get {
				return _updateToHeadRevisionExceptionMessage ?? (_updateToHeadRevisionExceptionMessage = 
					new LocalizableString("Norlelia.Core", "SvnException.UpdateToHeadRevision"));
			}
		}

		#endregion

		#region Properties: Internal

		internal string WorkingCopyPath {
			get {
				return _workingCopyPath
					?? (_workingCopyPath = _userConnection.Workspace.WorkingCopyPath);
			}
			set {
				_workingCopyPath = value;
			}
		}

		internal string SourceUri {
			get {
				return _sourceUri ?? (_sourceUri =
					_userConnection.Workspace.RepositoryUri.ToString());
			}
			set {
				_sourceUri = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Shared by all instances; read by GetRealmPrefix each time a client is built, so a change
		/// only affects clients created afterwards.
		/// </summary>
		public static string Realm { get; set; }

		#endregion

		#region Events: Public

		/// <summary>
		/// Происходит при ошибочной блокировке элемента.
		/// </summary>
		public event EventHandler<SourceControlLockErrorEventArgs> LockError;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Raises LockError only when subscribers exist; lockedByName is set only for the
		/// foreign-lock case.
		/// </summary>
		private void OnLockError(string itemName, string errorMessage, string lockedByName = null) {
			if (LockError == null) {
				return;
			}
			var args = new SourceControlLockErrorEventArgs(itemName, errorMessage, lockedByName);
			LockError(this, args);
		}

		/// <summary>
		/// Returns the hosting site name with every character invalid in file names or paths
		/// removed, or "Console" outside ASP.NET hosting, so each site gets its own configuration
		/// folder.
		/// </summary>
		private static string GetFolderNameBySite() {
			const string workingCopyPathPrefix = "Console";
			IApplicationHost applicationHost = HostingEnvironment.ApplicationHost;
			if (applicationHost != null) {
				var invalidPathChars =
					new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
				var regex = new Regex(string.Format("[{0}]", Regex.Escape(invalidPathChars)));
				string siteName = applicationHost.GetSiteName();
				return regex.Replace(siteName, string.Empty);
			}
			return workingCopyPathPrefix;
		}

		/// <summary>
		/// The first non-empty result is cached in the static field, so later calls ignore the
		/// userConnection argument.
		/// </summary>
		private static string GetSvnConfigPathInternal(UserConnection userConnection) {
			if (string.IsNullOrEmpty(_svnConfigPath)) {
				_svnConfigPath = Path.Combine(Path.GetTempPath(), "Svn", GetFolderNameBySite(),
					userConnection.Workspace.Number.ToString());
			}
			return _svnConfigPath;
		}

		private static string CreateSvnConfigPath(UserConnection userConnection) {
			string svnConfigPath = GetSvnConfigPathInternal(userConnection);
			if (!Directory.Exists(svnConfigPath)) {
				Directory.CreateDirectory(svnConfigPath);
			}
			return svnConfigPath;
		}

		/// <summary>
		/// Deletes the whole cached configuration folder recursively; the next CreateSvnConfigPath
		/// call recreates it.
		/// </summary>
		private static void DeleteSvnConfigPath(UserConnection userConnection) {
			string svnConfigPath = GetSvnConfigPathInternal(userConnection);
			if (Directory.Exists(svnConfigPath)) {
				Directory.Delete(svnConfigPath, true);
			}
		}

		/// <summary>
		/// Every client error goes through ThrowException, which always throws; when it is a
		/// SecurityException the client is dropped first so the next access reauthenticates.
		/// </summary>
		private void OnSvnError(object sender, SvnErrorEventArgs e) {
			try {
				ThrowException(SourceUri, e.Exception, _userConnection);
			} catch(SecurityException) {
				_svnClient = null;
				throw;
			}
		}

		private void OnSvnClientConflict(object sender, SvnConflictEventArgs e) {
			// MineFull keeps the full local version of a conflicted file.
			e.Choice = SvnAccept.MineFull;
		}

		/// <summary>
		/// The package directory sits directly under the working copy and repository root, so the
		/// package name alone is its relative path.
		/// </summary>
		private string GetPackageDirectoryVirtualPath(string packageName) {
			return packageName;
		}

		private string GetSchemasDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "Schemas");
		}

		private string GetSchemaDirectoryVirtualPath(string packageDirectoryPath, string schemaName) {
			return Path.Combine(GetSchemasDirectoryVirtualPath(packageDirectoryPath), schemaName);
		}

		private string GetAssembliesDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "Assemblies");
		}

		private string GetAssemblyDirectoryVirtualPath(string packageDirectoryPath, string assemblyName) {
			// The assembly folder is named without the extension, e.g. package "Pkg" with
			// "Foo.dll" gives Pkg, Assemblies, Foo joined by the platform separator.
			assemblyName = Path.GetFileNameWithoutExtension(assemblyName);
			return Path.Combine(GetAssembliesDirectoryVirtualPath(packageDirectoryPath), assemblyName);
		}

		private string GetSqlScriptsDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "SqlScripts");
		}

		private string GetSqlScriptDirectoryVirtualPath(string packageDirectoryPath, string sqlScriptName) {
			return Path.Combine(GetSqlScriptsDirectoryVirtualPath(packageDirectoryPath), sqlScriptName);
		}

		private string GetSchemaDatasDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "Data");
		}

		private string GetSchemaDataDirectoryVirtualPath(string packageDirectoryPath, string schemaDataName) {
			return Path.Combine(GetSchemaDatasDirectoryVirtualPath(packageDirectoryPath), schemaDataName);
		}

		/// <summary>
		/// Appends the relative path to SourceUri; with an empty path it points at the repository
		/// root.
		/// </summary>
		private Uri VirtualPathToUri(string virtualPath) {
			return new Uri(Path.Combine(SourceUri, virtualPath));
		}

		private string GetLocalFilePath(Uri repositoryUri) {
			string localPath = repositoryUri.ToString()
				.Substring(SourceUri.Length)
				.TrimStart(Path.AltDirectorySeparatorChar);
			localPath = localPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			return Path.Combine(WorkingCopyPath, localPath);
		}

		/// <summary>
		/// Returns the local files to lock, or null with a message and a LockError event when the
		/// item has no listed files, any file is locked by another login, or an unlocked file is
		/// missing locally; a missing file already locked by this login is skipped without error.
		/// </summary>
		private Collection<string> GetPreparedLocalFilePathsForLock(string itemName,
				IEnumerable<SvnListEventArgs> svnItems, out string message) {
			message = null;
			if (svnItems.IsNullOrEmpty()) {
				message = string.Format(
					new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemNotFound"),
					itemName);
				OnLockError(itemName, message);
				return null;
			}
			var preparedLocalFilePaths = new Collection<string>();
			foreach (SvnListEventArgs svnItem in svnItems) {
				if (Path.GetFileName(svnItem.Path).Equals(CommitLockerFileName)) {
					continue;
				}
				// Checked before the local path, so a foreign lock is reported even when the file
				// is absent locally.
				if (svnItem.Lock != null && svnItem.Lock.Owner != SourceControlLogin) {
					message = string.Format(
						new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemIsLocked"),
						itemName, svnItem.Lock.Comment);
					OnLockError(itemName, message, svnItem.Lock.Owner);
					return null;
				}
				string localFilePath = GetLocalFilePath(svnItem.Uri);
				if (File.Exists(localFilePath)) {
					preparedLocalFilePaths.Add(localFilePath);
				} else if (svnItem.Lock == null) {
					message = string.Format(
						new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemOutOfDate"),
						itemName);
					OnLockError(itemName, message);
					return null;
				}
			}
			return preparedLocalFilePaths;
		}

		private bool InternalTryLock(string itemName, Collection<string> preparedLocalFilePaths,
				out string message) {
			var itemNames = new Collection<string> {
				itemName
			};
			return InternalTryLock(itemNames, preparedLocalFilePaths, out message);
		}

		/// <summary>
		/// A false result from LockSvnItems yields a message naming the single item or a
		/// comma-separated quoted list; exceptions from the lock pass through unchanged.
		/// </summary>
		private bool InternalTryLock(Collection<string> itemNames, Collection<string> preparedLocalFilePaths,
				out string message) {
			message = null;
			if (!LockSvnItems(preparedLocalFilePaths)) {
				message = itemNames.Count == 1
					? string.Format(new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemIsNotLocked"), itemNames[0])
					: string.Format(new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemsIsNotLocked"),
						GetQuotedNames(itemNames));
				return false;
			}
			return true;
		}

		/// <summary>
		/// An empty list counts as success without contacting the server. StealLock takes over any
		/// lock the caller has not already rejected.
		/// </summary>
		private bool LockSvnItems(ICollection<string> preparedLocalFilePaths) {
			if (preparedLocalFilePaths.Count == 0) {
				return true;
			}
			var svnLockArgs = new SvnLockArgs {
				Comment = CurrentContactName,
				StealLock = true
			};
			var lockedFilePaths = new Collection<string>();
			// Records each path the server actually locked, so a failure part way can release
			// exactly those.
			svnLockArgs.Notify += delegate(object sender, SvnNotifyEventArgs e) {
				if (e.Action == SvnNotifyAction.LockLocked) {
					lockedFilePaths.Add(e.Path);
				}
			};
			try {
				return SvnClient.Lock(preparedLocalFilePaths, svnLockArgs);
			} catch {
				if (!lockedFilePaths.IsNullOrEmpty()) {
					SvnClient.Unlock(lockedFilePaths, SvnUnlockArgs);
				}
				throw;
			}
		}

		/// <summary>
		/// E.g. ["A", "B"] gives "\"A\", \"B\""; an empty collection gives an empty string.
		/// </summary>
		private string GetQuotedNames(Collection<string> itemNames) {
			string quotedNames = string.Empty;
			foreach (string itemName in itemNames) {
				if (!string.IsNullOrEmpty(quotedNames)) {
					quotedNames += ", ";
				}
				quotedNames += "\"" + itemName + "\"";
			}
			return quotedNames;
		}

		/// <summary>
		/// Keeps only files whose lock owner equals this login and that exist in the working copy;
		/// null or empty input gives an empty collection.
		/// </summary>
		private Collection<string> GetLocalFilePathsLockedByUser(IEnumerable<SvnListEventArgs> svnItems) {
			var localFilePaths = new Collection<string>();
			if (svnItems.IsNullOrEmpty()) {
				return localFilePaths;
			}
			foreach (SvnListEventArgs svnItem in svnItems) {
				if (svnItem.Lock == null || svnItem.Lock.Owner != SourceControlLogin) {
					continue;
				}
				string localFilePath = GetLocalFilePath(svnItem.Uri);
				if (File.Exists(localFilePath)) {
					localFilePaths.Add(localFilePath);
				}
			}
			return localFilePaths;
		}

		private void UnlockSvnItems(IEnumerable<SvnListEventArgs> svnItems) {
			Collection<string> localFilePaths = GetLocalFilePathsLockedByUser(svnItems);
			if (localFilePaths.Count > 0) {
				SvnClient.Unlock(localFilePaths, SvnUnlockArgs);
			}
		}

		/// <summary>
		/// True only if the local path exists and its status shows at least one file that is
		/// versioned and not merely scheduled for addition.
		/// </summary>
		private bool GetIsSvnPathExists(string virtualPath) {
			string localPath = Path.Combine(WorkingCopyPath, virtualPath);
			if (!Directory.Exists(localPath) && !File.Exists(localPath)) {
				return false;
			}
			Collection<SvnStatusEventArgs> svnStatuses;
			// Status runs at infinite depth with all entries, so a directory counts when any file
			// below it is committed.
			SvnClient.GetStatus(localPath, CreateSvnStatusArgs(), out svnStatuses);
			return svnStatuses.Any(svnStatus => svnStatus.NodeKind == SvnNodeKind.File &&
				svnStatus.LocalContentStatus != SvnStatus.NotVersioned &&
				svnStatus.LocalContentStatus != SvnStatus.Added);
		}

		/// <summary>
		/// Lazy iterator: nothing is queried until enumeration, and each new enumeration repeats
		/// both the status and the remote list calls.
		/// </summary>
		private IEnumerable<SvnListEventArgs> GetSvnItems(string virtualPath) {
			if (!GetIsSvnPathExists(virtualPath)) {
				yield break;
			}
			// The remote list includes lock details and all depths; only file entries are yielded
			// because locks are taken on files, not directories.
			var svnUriTarget = SvnTarget.FromUri(VirtualPathToUri(virtualPath));
			var svnListArgs = new SvnListArgs {
				Depth = SvnDepth.Infinity,
				RetrieveLocks = true
			};
			Collection<SvnListEventArgs> svnItems;
			SvnClient.GetList(svnUriTarget, svnListArgs, out svnItems);
			foreach (SvnListEventArgs svnItem in svnItems.Where(svnItem =>
					svnItem.Entry.NodeKind == SvnNodeKind.File)) {
				yield return svnItem;
			}
		}

		private string GetSchemaDirectoryLocalPath(string packageName, string schemaName) {
			string virtualPath = GetSchemaDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), schemaName);
			return Path.Combine(WorkingCopyPath, virtualPath);
		}

		private string GetAssemblyDirectoryLocalPath(string packageName, string assemblyName) {
			string virtualPath = GetAssemblyDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName),
				assemblyName);
			return Path.Combine(WorkingCopyPath, virtualPath);
		}

		private string GetSqlScriptDirectoryLocalPath(string packageName, string sqlScriptName) {
			string virtualPath = GetSqlScriptDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName),
				sqlScriptName);
			return Path.Combine(WorkingCopyPath, virtualPath);
		}

		private string GetSchemaDataDirectoryLocalPath(string packageName, string schemaDataName) {
			string virtualPath = GetSchemaDataDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName),
				schemaDataName);
			return Path.Combine(WorkingCopyPath, virtualPath);
		}

		/// <summary>
		/// Applies the single-path overload to each root.
		/// </summary>
		private void RemoveFoldersWithoutRevision(Collection<string> localSchemaDirectoryPaths) {
			foreach (string rootDirectoryPath in localSchemaDirectoryPaths) {
				RemoveFoldersWithoutRevision(rootDirectoryPath);
			}
		}

		/// <summary>
		/// Walks down from the root and deletes, recursively, every directory for which no
		/// repository id can be read. Paths containing "\.svn" and missing paths are left alone.
		/// </summary>
		private void RemoveFoldersWithoutRevision(string rootDirectoryPath) {
			if (!Directory.Exists(rootDirectoryPath) || rootDirectoryPath.Contains("\\.svn")) {
				return;
			}
			Guid repositoryId;
			// A folder that yields an id is kept and its subfolders are checked one by one.
			if (SvnClient.TryGetRepositoryId(rootDirectoryPath, out repositoryId)) {
				foreach (string directoryPath in Directory.GetDirectories(rootDirectoryPath)) {
					RemoveFoldersWithoutRevision(directoryPath);
				}
			} else {
				Directory.Delete(rootDirectoryPath, true);
			}
		}

		private SvnStatusArgs CreateSvnStatusArgs(SvnDepth svnDepth = SvnDepth.Infinity) {
			return new SvnStatusArgs {
				Depth = svnDepth,
				RetrieveAllEntries = true
			};
		}

		/// <summary>
		/// These four wrappers share the GetElementSvnItems delegate signature, so one helper can
		/// lock, unlock or check any element type.
		/// </summary>
		private IEnumerable<SvnListEventArgs> GetSchemaSvnItems(string packageName, string schemaName) {
			string virtualPath = GetSchemaDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), schemaName);
			return GetSvnItems(virtualPath);
		}

		private IEnumerable<SvnListEventArgs> GetAssemblySvnItems(string packageName, string assemblyName) {
			string virtualPath = GetAssemblyDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName),
				assemblyName);
			return GetSvnItems(virtualPath);
		}

		private IEnumerable<SvnListEventArgs> GetSqlScriptSvnItems(string packageName, string sqlScriptName) {
			string virtualPath = GetSqlScriptDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName),
				sqlScriptName);
			return GetSvnItems(virtualPath);
		}

		private IEnumerable<SvnListEventArgs> GetSchemaDataSvnItems(string packageName, string schemaDataName) {
			string virtualPath = GetSchemaDataDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName),
				schemaDataName);
			return GetSvnItems(virtualPath);
		}

		/// <summary>
		/// A non-empty message from preparation means failure and stops before any lock call; a
		/// null prepared list never reaches InternalTryLock.
		/// </summary>
		private bool TryLockPackageElement(string packageName, string elementName,
				GetElementSvnItems getElementSvnItems, out string message) {
			Collection<string> preparedLocalFilePaths = GetPreparedLocalFilePathsForLock(elementName,
				getElementSvnItems(packageName, elementName), out message);
			if (!string.IsNullOrEmpty(message)) {
				return false;
			}
			return InternalTryLock(elementName, preparedLocalFilePaths, out message);
		}

		/// <summary>
		/// Picks the listing for the element's own type, so a mixed collection can be locked in one
		/// pass; unknown types raise ItemNotFoundException.
		/// </summary>
		private IEnumerable<SvnListEventArgs> GetSvnItemsByElementType(PackageElementInfo packageElementInfo) {
			string packageName = packageElementInfo.PackageName;
			string elementName = packageElementInfo.ElementName;
			switch (packageElementInfo.Type) {
				case PackageStorageObjectType.Schema:
					return GetSchemaSvnItems(packageName, elementName);
				case PackageStorageObjectType.Assembly:
					return GetAssemblySvnItems(packageName, elementName);
				case PackageStorageObjectType.SqlScript:
					return GetSqlScriptSvnItems(packageName, elementName);
				case PackageStorageObjectType.SchemaData:
					return GetSchemaDataSvnItems(packageName, elementName);
			}
			throw new ItemNotFoundException(packageElementInfo.Type.ToString());
		}

		/// <summary>
		/// Gathers files from all elements first and locks them together in one call. Elements with
		/// no listed files are skipped silently, unlike the single-element path. Any element's
		/// preparation error fails the whole batch before anything is locked, with one message line
		/// per failed element.
		/// </summary>
		private bool TryLockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				GetSvnItemsByElementInfo getSvnItemsByElementInfo, out string message) {
			var resultMessage = new StringBuilder();
			var itemNames = new Collection<string>();
			var preparedLocalFilePaths = new Collection<string>();
			foreach (PackageElementInfo packageElementInfo in packageElementsInfo) {
				string itemName = packageElementInfo.ElementName;
				itemNames.Add(itemName);
				IEnumerable<SvnListEventArgs> svnItems = getSvnItemsByElementInfo(packageElementInfo);
				if (svnItems.IsNullOrEmpty()) {
					continue;
				}
				string itemMessage;
				Collection<string> currentPreparedLocalFilePaths =
					GetPreparedLocalFilePathsForLock(itemName, svnItems, out itemMessage);
				if (!string.IsNullOrEmpty(itemMessage)) {
					resultMessage.AppendLine(itemMessage);
				} else {
					preparedLocalFilePaths.AddRange(currentPreparedLocalFilePaths);
				}
			}
			message = resultMessage.ToString();
			if (!string.IsNullOrEmpty(message)) {
				return false;
			}
			// Nothing to lock, e.g. every element had no listed files, counts as success.
			if (preparedLocalFilePaths.Count == 0) {
				return true;
			}
			// All element names, including skipped ones, go into the failure message if the batch
			// lock returns false.
			return InternalTryLock(itemNames, preparedLocalFilePaths, out message);
		}

		/// <summary>
		/// Collects this login's locked local files across all elements and releases them in a
		/// single unlock call with the client's default unlock options.
		/// </summary>
		private void UnlockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				GetElementSvnItems getElementSvnItems) {
			var localFilePaths = new Collection<string>();
			foreach (PackageElementInfo packageElementInfo in packageElementsInfo) {
				string packageName = packageElementInfo.PackageName;
				string elementName = packageElementInfo.ElementName;
				localFilePaths.AddRange(GetLocalFilePathsLockedByUser(getElementSvnItems(packageName, elementName)));
			}
			if (localFilePaths.Count > 0) {
				SvnClient.Unlock(localFilePaths);
			}
		}

		/// <summary>
		/// Reverts each affected group folder (e.g. Pkg, Schemas) once, even when several elements
		/// share it. Then it deletes the unversioned folders inside the elements' own directories.
		/// Elements whose directory is missing locally are ignored, and nothing happens if none
		/// exist.
		/// </summary>
		private void RevertPackageElement(IEnumerable<PackageElementInfo> packageElementsInfo,
				GetElementDirectoryLocalPath getElementDirectoryLocalPath,
				GetElementGroupDirectoryVirtualPath getElementGroupDirectoryVirtualPath) {
			var localPaths = new Collection<string>();
			var localGroupPaths = new Collection<string>();
			foreach (PackageElementInfo packageElementInfo in packageElementsInfo) {
				string packageName = packageElementInfo.PackageName;
				string elementName = packageElementInfo.ElementName;
				string localPath = getElementDirectoryLocalPath(packageName, elementName);
				if (!Directory.Exists(localPath)) {
					continue;
				}
				localPaths.Add(localPath);
				string localGroupPath = Path.Combine(WorkingCopyPath,
					getElementGroupDirectoryVirtualPath(packageName));
				if (!localGroupPaths.Contains(localGroupPath)) {
					localGroupPaths.Add(localGroupPath);
				}
			}
			if (localGroupPaths.Count == 0) {
				return;
			}
			var svnRevertArgs = new SvnRevertArgs {
				Depth = SvnDepth.Infinity
			};
			SvnClient.Revert(localGroupPaths, svnRevertArgs);
			RemoveFoldersWithoutRevision(localPaths);
		}

		private SvnResolveArgs CreateSvnResolveArgs() {
			return new SvnResolveArgs {
				Depth = SvnDepth.Infinity
			};
		}

		/// <summary>
		/// Lists only the files directly under the repository root, which is where the CommitLocker
		/// lives.
		/// </summary>
		private bool GetIsCommitLockerExistsInSvn() {
			var svnUriTarget = SvnTarget.FromUri(new Uri(SourceUri));
			var svnListArgs = new SvnListArgs {
				Depth = SvnDepth.Files
			};
			Collection<SvnListEventArgs> svnItems;
			SvnClient.GetList(svnUriTarget, svnListArgs, out svnItems);
			foreach (SvnListEventArgs svnItem in svnItems) {
				if (svnItem.Entry.NodeKind == SvnNodeKind.File && svnItem.Name == CommitLockerFileName) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Any existing local file is replaced with an empty one; the using block closes the handle
		/// before the file is hidden and scheduled for addition.
		/// </summary>
		private void CreateCommitLocker(string filePath) {
			if (File.Exists(filePath)) {
				File.Delete(filePath);
			}
			using (File.Create(filePath)) { }
			FileUtilities.SetHiddenAttribute(filePath);
			SvnClient.Add(filePath);
		}

		/// <summary>
		/// Commits only the file itself (depth Empty) and keeps this user's existing locks. The new
		/// revision is passed to the callback only when a commit result is returned.
		/// </summary>
		private void UploadCommitLockerInSvn(string filePath, Action<SysUserInfo,
				int> setRevisionNumberInWorkspace) {
			SvnCommitResult commitResult;
			var svnCommitArgs = new SvnCommitArgs {
				Depth = SvnDepth.Empty,
				KeepLocks = true
			};
			SvnClient.Commit(filePath, svnCommitArgs, out commitResult);
			if (commitResult != null) {
				setRevisionNumberInWorkspace(_userConnection.CurrentUser, (int)commitResult.Revision);
			}
		}

		/// <summary>
		/// Same as the overload above, with the package id passed through to the callback.
		/// </summary>
		private void UploadCommitLockerInSvn(string filePath, Guid packageId, Action<SysUserInfo, Guid,
				int> setRevisionNumberInWorkspace) {
			SvnCommitResult commitResult;
			var svnCommitArgs = new SvnCommitArgs {
				Depth = SvnDepth.Empty,
				KeepLocks = true
			};
			SvnClient.Commit(filePath, svnCommitArgs, out commitResult);
			if (commitResult != null) {
				setRevisionNumberInWorkspace(_userConnection.CurrentUser, packageId, (int)commitResult.Revision);
			}
		}
		/// <summary>
		/// Queries the repository, not the working copy, so the result shows a lock held by any
		/// user; null when the file is unlocked.
		/// </summary>
		private SvnLockInfo GetCommitLockerLockInfo() {
			SvnInfoEventArgs svnInfoEventArgs;
			SvnClient.GetInfo(VirtualPathToUri(CommitLockerFileName), out svnInfoEventArgs);
			return svnInfoEventArgs.Lock;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Logs the error with login and workspace details, then always throws. Authorization
		/// failures and failed DAV requests become SecurityException. Not-found errors for the root
		/// URI report a missing root path. Other codes map to out-of-date, illegal URL, hook, lock
		/// or forbidden exceptions, and everything else gets the generic message.
		/// </summary>
		internal static void ThrowException(string sourceUri, SvnException exception,
			UserConnection userConnection) {
			var message = new StringBuilder();
			message.AppendLine(exception.Message);
			message.Append("SvnErrorCode: ");
			message.Append(exception.SvnErrorCode);
			message.AppendLine();
			message.Append("SvnErrorCategory: ");
			message.Append(exception.SvnErrorCategory);
			message.AppendLine();
			message.Append("UserLogin: '");
			message.Append(userConnection.CurrentUser.SourceControlLogin);
			message.Append("'");
			message.AppendLine();
			message.Append("Workspace Number: ");
			message.Append(userConnection.Workspace.Number);
			message.AppendLine();
			message.Append("Workspace Name: ");
			message.Append(userConnection.Workspace.Name);
			message.AppendLine();
			_log.Error(message.ToString());
			SvnErrorCode svnErrorCode = exception.SvnErrorCode;
			if ((exception is SvnAuthorizationException) ||
					((exception is SvnRepositoryIOException) &&
						(svnErrorCode == SvnErrorCode.SVN_ERR_RA_DAV_REQUEST_FAILED))) {
				throw new SecurityException(exception.Message, exception);
			}
			// A not-found error for any path other than the root falls through to the switch and
			// becomes an out-of-date exception.
			if ((exception is SvnFileSystemException) &&
					(svnErrorCode == SvnErrorCode.SVN_ERR_FS_NOT_FOUND) &&
					(((SvnUriTarget)exception.Targets).Uri.OriginalString == sourceUri)) {
				throw new SourceControlOperationException(SvnRootPathNotFoundExceptionMessage, exception);
			}
			string exceptionMessage;
			switch (svnErrorCode) {
				case SvnErrorCode.SVN_ERR_ENTRY_NOT_FOUND:
				case SvnErrorCode.SVN_ERR_WC_PATH_NOT_FOUND:
				case SvnErrorCode.SVN_ERR_FS_NOT_FOUND:
				case SvnErrorCode.SVN_ERR_FS_ID_NOT_FOUND:
				case SvnErrorCode.SVN_ERR_FS_TXN_OUT_OF_DATE:
				case SvnErrorCode.SVN_ERR_FS_OUT_OF_DATE:
				case SvnErrorCode.SVN_ERR_RA_OUT_OF_DATE:
					throw new SourceControlOutOfDateException(UpdateToHeadRevisionExceptionMessage, exception);
				case SvnErrorCode.SVN_ERR_RA_ILLEGAL_URL:
					throw new SourceControlOperationIllegalUrlException(string.Format(
						new LocalizableString("Norlelia.Core", "SvnException.RepositoryIllegalUrl"), sourceUri),
						sourceUri);
				case SvnErrorCode.SVN_ERR_REPOS_HOOK_FAILURE:
					throw new SvnHookException(exception);
				case SvnErrorCode.SVN_ERR_WC_LOCKED:
				case SvnErrorCode.SVN_ERR_WC_NOT_LOCKED:
				case SvnErrorCode.SVN_ERR_WC_INVALID_LOCK:
				case SvnErrorCode.SVN_ERR_FS_PATH_ALREADY_LOCKED:
				case SvnErrorCode.SVN_ERR_FS_PATH_NOT_LOCKED:
				case SvnErrorCode.SVN_ERR_FS_BAD_LOCK_TOKEN:
				case SvnErrorCode.SVN_ERR_FS_NO_LOCK_TOKEN:
				case SvnErrorCode.SVN_ERR_FS_LOCK_OWNER_MISMATCH:
				case SvnErrorCode.SVN_ERR_FS_NO_SUCH_LOCK:
				case SvnErrorCode.SVN_ERR_FS_LOCK_EXPIRED:
				case SvnErrorCode.SVN_ERR_REPOS_LOCKED:
				case SvnErrorCode.SVN_ERR_REPOS_POST_LOCK_HOOK_FAILED:
				case SvnErrorCode.SVN_ERR_RA_NOT_LOCKED:
				case SvnErrorCode.SVN_ERR_CLIENT_MISSING_LOCK_TOKEN:
				case SvnErrorCode.SVN_ERR_CLIENT_NO_LOCK_TOKEN:
					exceptionMessage = new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemsIsLocked");
					break;
				case SvnErrorCode.SVN_ERR_RA_DAV_FORBIDDEN:
					exceptionMessage = string.Format(
						new LocalizableString("Norlelia.Core", "SvnException.RepositoryForbiddenUrl"),
						sourceUri);
					break;
				default:
					exceptionMessage = GetSvnExceptionMainMessage(exception);
					break;
			}
			throw new SourceControlOperationException(exceptionMessage, exception);
		}

		internal static string GetSvnExceptionMainMessage() {
			return GetSvnExceptionMainMessage(null);
		}

		internal static string GetSvnExceptionMainMessage(SvnException e) {
			return new LocalizableString("Norlelia.Core", "SvnException.MainException");
		}

		/// <summary>
		/// A revision above zero is shown as its number; zero or less shows the head-revision
		/// caption instead.
		/// </summary>
		internal static string GetSvnUpdateOperationFalseException(string path, int revision) {
			if (revision > 0) {
			return string.Format(
				new LocalizableString("Norlelia.Core", "SvnException.UpdateOperationFalseException"),
					path, revision);
			}
			return string.Format(
				new LocalizableString("Norlelia.Core", "SvnException.UpdateOperationFalseException"),
				path, new LocalizableString("Norlelia.Core", "SvnManager.HeadRevision.Caption"));
		}

		internal static string GetRealmPrefix() {
			string realm = Realm;
		 	if (string.IsNullOrWhiteSpace(realm)) {
				return string.Empty;
			}
			byte[] realmBuffer = Encoding.UTF8.GetBytes(realm);
			return "@1-" + Convert.ToBase64String(realmBuffer, Base64FormattingOptions.None).TrimEnd('=') + "\\";
		}

		/// <summary>
		/// Loads configuration from the per-site folder and allows commits without a log message.
		/// It clears cached authentication, supplies the realm-prefixed login and password, and
		/// accepts server certificates through the Windows and file trust handlers.
		/// </summary>
		internal static ISvnClient CreateSvnClient(UserConnection userConnection) {
			var svnClient = new SvnClientWrapper();
			svnClient.LoadConfiguration(CreateSvnConfigPath(userConnection), true);
			svnClient.Configuration.LogMessageRequired = false;
			SvnAuthentication auth = svnClient.Authentication;
			auth.Clear();
			auth.DefaultCredentials = new NetworkCredential(GetRealmPrefix() + userConnection.CurrentUser.SourceControlLogin, userConnection.CurrentUser.SourceControlPassword);
			auth.SslServerTrustHandlers += SvnAuthentication.SubversionWindowsSslServerTrustHandler;
			auth.SslServerTrustHandlers += SvnAuthentication.SubversionFileSslServerTrustHandler;
			return svnClient;
		}

		internal IEnumerable<SvnListEventArgs> GetPackageSvnItems(string packageName) {
			string virtualPath = GetPackageDirectoryVirtualPath(packageName);
			return GetSvnItems(virtualPath);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Throws when the workspace is null or when either the repository URI or the working copy
		/// path is empty.
		/// </summary>
		public static void CheckWorkspaceRepositoryParameters(SysWorkspace workspace) {
			if (workspace == null) {
				throw new ArgumentNullOrEmptyException("workspace");
			}
			if (string.IsNullOrEmpty(workspace.RepositoryUri) || string.IsNullOrEmpty(workspace.WorkingCopyPath)) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"PackageSvnStorage.Exception.SvnParametersNotInitialized"));
			}
		}

		/// <summary>
		/// Requires both the folder on disk and a repository URI readable from it.
		/// </summary>
		public bool GetIsWorkingCopyExist(string workingCopyPath) {
			return Directory.Exists(workingCopyPath) && (SvnClient.GetUriFromWorkingCopy(workingCopyPath) != null);
		}

		public bool GetIsWorkingCopyExist() {
			return GetIsWorkingCopyExist(WorkingCopyPath);
		}

		/// <summary>
		/// Listing enumerates lazily, so this contacts the server only when the package folder
		/// holds a committed file locally.
		/// </summary>
		public bool ExistsPackage(string packageName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			return GetPackageSvnItems(packageName).IsNotEmpty();
		}

		public bool ExistsSchema(string packageName, string schemaName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(schemaName)) {
				throw new ArgumentNullOrEmptyException("schemaName");
			}
			return GetSchemaSvnItems(packageName, schemaName).IsNotEmpty();
		}

		/// <summary>
		/// Same dispatch as GetSvnItemsByElementType, but an unknown type raises
		/// UnsupportedTypeException.
		/// </summary>
		public IEnumerable<SvnListEventArgs> GetPackageElementSvnItems(string packageName,
				string elementName, PackageStorageObjectType elementType) {
			switch (elementType) {
				case PackageStorageObjectType.Schema:
					return GetSchemaSvnItems(packageName, elementName);
				case PackageStorageObjectType.Assembly:
					return GetAssemblySvnItems(packageName, elementName);
				case PackageStorageObjectType.SqlScript:
					return GetSqlScriptSvnItems(packageName, elementName);
				case PackageStorageObjectType.SchemaData:
					return GetSchemaDataSvnItems(packageName, elementName);
			}
			throw new UnsupportedTypeException(elementType.ToString());
		}

		/// <summary>
		/// True as soon as any listed file carries a lock owned by a different login.
		/// </summary>
		public bool GetIsPackageElementHasForeignLock(string packageName, string elementName,
				PackageStorageObjectType elementType) {
			IEnumerable<SvnListEventArgs> svnItems = GetPackageElementSvnItems(packageName, elementName, elementType);
			foreach (SvnListEventArgs svnItem in svnItems) {
				if (svnItem.Lock != null && svnItem.Lock.Owner != SourceControlLogin) {
					return true;
				}
			}
			return false;
		}

		public bool GetIsPackageHasForeignLock(string packageName) {
			return false;
		}

		/// <summary>
		/// True as soon as any listed file is locked by this login.
		/// </summary>
		public bool GetIsPackageElementHasUserLock(string packageName, string elementName,
				PackageStorageObjectType elementType) {
			IEnumerable<SvnListEventArgs> svnItems = GetPackageElementSvnItems(packageName, elementName, elementType);
			foreach (SvnListEventArgs svnItem in svnItems) {
				if (svnItem.Lock != null && svnItem.Lock.Owner == SourceControlLogin) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Locks every committed file of the package except CommitLocker, after the same
		/// foreign-lock and missing-file checks used for elements.
		/// </summary>
		public bool TryLockPackage(string packageName, out string message) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			Collection<string> preparedLocalFilePaths = GetPreparedLocalFilePathsForLock(packageName,
				GetPackageSvnItems(packageName), out message);
			if (!string.IsNullOrEmpty(message)) {
				return false;
			}
			return InternalTryLock(packageName, preparedLocalFilePaths, out message);
		}

		public bool TryLockSchema(string packageName, string schemaName, out string message) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(schemaName)) {
				throw new ArgumentNullOrEmptyException("schemaName");
			}
			return TryLockPackageElement(packageName, schemaName, GetSchemaSvnItems, out message);
		}

		public bool TryLockSchemas(IEnumerable<PackageElementInfo> packageSchemaNames,
				out string message) {
			if (packageSchemaNames == null) {
				throw new ArgumentNullOrEmptyException("packageSchemaNames");
			}
			return TryLockPackageElements(packageSchemaNames,
				packageElement => GetSchemaSvnItems(packageElement.PackageName, packageElement.ElementName),
				out message);
		}

		/// <summary>
		/// Releases only locks held by this login on files present locally; other users' locks are
		/// never touched.
		/// </summary>
		public void UnlockPackage(string packageName) {
			UnlockSvnItems(GetPackageSvnItems(packageName));
		}

		public void UnlockSchema (string packageName, string schemaName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(schemaName)) {
				throw new ArgumentNullOrEmptyException("schemaName");
			}
			UnlockSvnItems(GetSchemaSvnItems(packageName, schemaName));
		}

		/// <summary>
		/// An empty relative path lists from the repository root, covering every package.
		/// </summary>
		public void UnlockAll() {
			UnlockSvnItems(GetSvnItems(string.Empty));
		}

		/// <summary>
		/// A pure reachability probe: the listing is discarded, and a failure surfaces as an
		/// exception through the client's error handler.
		/// </summary>
		public void CheckRepositoryBranch(Uri uriPath) {
			var svnUriTarget = SvnTarget.FromUri(uriPath);
			Collection<SvnListEventArgs> svnItems = null;
			SvnClient.GetList(svnUriTarget, out svnItems);
		}

		public bool GetIsWorkspaceUpdateNeed(SysWorkspace workspace) {
			// Update is needed when the URI's last changed revision is newer than the revision
			// stored for the workspace.
			return GetHeadRevisionNumber(new Uri(workspace.RepositoryUri)) > workspace.RepositoryRevisionNumber;
		}

		public bool GetIsPackageUpdateNeed(int repositoryRevisionNumber) {
			return GetHeadRevisionNumber(new Uri(SourceUri)) > repositoryRevisionNumber;
		}

		/// <summary>
		/// Returns the revision that last changed the URI, not the repository's newest revision
		/// number.
		/// </summary>
		public long GetHeadRevisionNumber(Uri uriPath) {
			SvnInfoEventArgs result;
			SvnClient.GetInfo(SvnTarget.FromUri(uriPath), out result);
			return result.LastChangeRevision;
		}

		public bool AssemblyExists(string packageName, string assemblyName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(assemblyName)) {
				throw new ArgumentNullOrEmptyException("assemblyName");
			}
			return GetAssemblySvnItems(packageName, assemblyName).IsNotEmpty();
		}

		public bool TryLockAssembly(string packageName, string assemblyName, out string message) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(assemblyName)) {
				throw new ArgumentNullOrEmptyException("assemblyName");
			}
			return TryLockPackageElement(packageName, assemblyName, GetAssemblySvnItems, out message);
		}

		public bool TryLockAssemblies(IEnumerable<PackageElementInfo> packageAssemblyNames,
			out string message) {
			if (packageAssemblyNames == null) {
				throw new ArgumentNullOrEmptyException("packageAssemblyNames");
			}
			return TryLockPackageElements(packageAssemblyNames,
				packageElement => GetAssemblySvnItems(packageElement.PackageName, packageElement.ElementName),
				out message);
		}

		public void UnlockAssembly(string packageName, string assemblyName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(assemblyName)) {
				throw new ArgumentNullOrEmptyException("assemblyName");
			}
			UnlockSvnItems(GetAssemblySvnItems(packageName, assemblyName));
		}

		public bool SqlScriptExists(string packageName, string sqlScriptName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(sqlScriptName)) {
				throw new ArgumentNullOrEmptyException("sqlScriptName");
			}
			return GetSqlScriptSvnItems(packageName, sqlScriptName).IsNotEmpty();
		}

		public bool TryLockSqlScript(string packageName, string sqlScriptName, out string message) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(sqlScriptName)) {
				throw new ArgumentNullOrEmptyException("sqlScriptName");
			}
			return TryLockPackageElement(packageName, sqlScriptName, GetSqlScriptSvnItems, out message);
		}

		public bool TryLockSqlScripts(IEnumerable<PackageElementInfo> packageSqlScriptNames,
			out string message) {
			if (packageSqlScriptNames == null) {
				throw new ArgumentNullOrEmptyException("packageSqlScriptNames");
			}
			return TryLockPackageElements(packageSqlScriptNames,
				packageElement => GetSqlScriptSvnItems(packageElement.PackageName, packageElement.ElementName),
				out message);
		}

		public void UnlockSqlScript(string packageName, string sqlScriptName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(sqlScriptName)) {
				throw new ArgumentNullOrEmptyException("sqlScriptName");
			}
			UnlockSvnItems(GetSqlScriptSvnItems(packageName, sqlScriptName));
		}

		public bool SchemaDataExists(string packageName, string schemaDataName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(schemaDataName)) {
				throw new ArgumentNullOrEmptyException("schemaDataName");
			}
			return GetSchemaDataSvnItems(packageName, schemaDataName).IsNotEmpty();
		}

		public bool TryLockSchemaData(string packageName, string schemaDataName, out string message) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(schemaDataName)) {
				throw new ArgumentNullOrEmptyException("schemaDataName");
			}
			return TryLockPackageElement(packageName, schemaDataName, GetSchemaDataSvnItems, out message);
		}

		public bool TryLockSchemaDatas(IEnumerable<PackageElementInfo> packageSchemaDataNames,
			out string message) {
			if (packageSchemaDataNames == null) {
				throw new ArgumentNullOrEmptyException("packageSchemaDataNames");
			}
			return TryLockPackageElements(packageSchemaDataNames,
				packageElement => GetSchemaDataSvnItems(packageElement.PackageName, packageElement.ElementName),
				out message);
		}

		public void UnlockSchemaData(string packageName, string schemaDataName) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (string.IsNullOrEmpty(schemaDataName)) {
				throw new ArgumentNullOrEmptyException("schemaDataName");
			}
			UnlockSvnItems(GetSchemaDataSvnItems(packageName, schemaDataName));
		}

		/// <summary>
		/// Only the four element types are supported; any other type throws without touching the
		/// working copy.
		/// </summary>
		public void RevertElements(IEnumerable<PackageElementInfo> packageElementsInfo,
			PackageStorageObjectType elementsType) {
			if (packageElementsInfo == null) {
				throw new ArgumentNullOrEmptyException("packageElementsInfo");
			}
			switch (elementsType) {
				case PackageStorageObjectType.Schema:
					RevertPackageElement(packageElementsInfo, GetSchemaDirectoryLocalPath,
						GetSchemasDirectoryVirtualPath);
					return;
				case PackageStorageObjectType.Assembly:
					RevertPackageElement(packageElementsInfo, GetAssemblyDirectoryLocalPath,
						GetAssembliesDirectoryVirtualPath);
					return;
				case PackageStorageObjectType.SqlScript:
					RevertPackageElement(packageElementsInfo, GetSqlScriptDirectoryLocalPath,
						GetSqlScriptsDirectoryVirtualPath);
					return;
				case PackageStorageObjectType.SchemaData:
					RevertPackageElement(packageElementsInfo, GetSchemaDataDirectoryLocalPath,
						GetSchemaDatasDirectoryVirtualPath);
					return;
			}
			throw new UnsupportedTypeException(elementsType.ToString());
		}

		public void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				PackageStorageObjectType elementsType) {
			if (packageElementsInfo == null) {
				throw new ArgumentNullOrEmptyException("packageElementsInfo");
			}
			switch (elementsType) {
				case PackageStorageObjectType.Schema:
					UnlockPackageElements(packageElementsInfo, GetSchemaSvnItems);
					return;
				case PackageStorageObjectType.Assembly:
					UnlockPackageElements(packageElementsInfo, GetAssemblySvnItems);
					return;
				case PackageStorageObjectType.SqlScript:
					UnlockPackageElements(packageElementsInfo, GetSqlScriptSvnItems);
					return;
				case PackageStorageObjectType.SchemaData:
					UnlockPackageElements(packageElementsInfo, GetSchemaDataSvnItems);
					return;
			}
			throw new UnsupportedTypeException(elementsType.ToString());
		}

		/// <summary>
		/// Reverts recursively from the given path, or from WorkingCopyPath when it is null or
		/// empty. Unversioned folders are deleted only after the revert reports success.
		/// </summary>
		public bool Revert(string workingCopyPath = null) {
			var svnRevertArgs = new SvnRevertArgs {
				Depth = SvnDepth.Infinity
			};
			if (workingCopyPath.IsNullOrEmpty()) {
				workingCopyPath = WorkingCopyPath;
			}
			if (SvnClient.Revert(workingCopyPath, svnRevertArgs)) {
				RemoveFoldersWithoutRevision(workingCopyPath);
				return true;
			}
			return false;
		}

		/// <summary>
		/// First marks conflicts under the path as resolved with the merged content, then re-locks
		/// every file this login already holds. StealLock lets these locks be taken again before
		/// committing.
		/// </summary>
		public void CommitPrepare(string path) {
			SvnClient.Resolve(path, SvnAccept.Merged, CreateSvnResolveArgs());
			Collection<string> preparedLocalFilePaths = GetLocalFilePathsLockedByUser(GetSvnItems(string.Empty));
			LockSvnItems(preparedLocalFilePaths);
		}

		/// <summary>
		/// If the marker is in the repository but missing locally, the working copy is out of date
		/// and an exception is thrown. If it is missing from the repository, it is created, added
		/// and committed, and the callback records the new revision.
		/// </summary>
		public void CheckCommitLockerExists(Action<SysUserInfo, int> setRevisionNumberInWorkspace) {
			string filePath = Path.Combine(WorkingCopyPath, CommitLockerFileName);
			if (GetIsCommitLockerExistsInSvn()) {
				if (File.Exists(filePath)) {
					return;
				}
				throw new SourceControlOutOfDateException(string.Format(
					new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemNotFound"), CommitLockerFileName));
			}
			CreateCommitLocker(filePath);
			UploadCommitLockerInSvn(filePath, setRevisionNumberInWorkspace);
		}

		public void CheckCommitLockerExists(Guid packageId, Action<SysUserInfo, Guid, int> setRevisionNumberInWorkspace) {
			string filePath = Path.Combine(WorkingCopyPath, CommitLockerFileName);
			if (GetIsCommitLockerExistsInSvn()) {
				if (File.Exists(filePath)) {
					return;
				}
				throw new SourceControlOutOfDateException(string.Format(
					new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemNotFound"), CommitLockerFileName));
			}
			CreateCommitLocker(filePath);
			UploadCommitLockerInSvn(filePath, packageId, setRevisionNumberInWorkspace);
		}

		/// <summary>
		/// Polls the marker's lock every 500 ms and gives up with a busy exception after 300 polls,
		/// roughly 150 seconds. It then locks the working-copy file without stealing, so a lock
		/// taken by someone else in between makes the call fail rather than override it.
		/// </summary>
		public bool StartCommit() {
			int counter = 0;
			while (GetCommitLockerLockInfo() != null) {
				if (counter == 300) {
					throw new SourceControlServerIsBusyException(
						new LocalizableString("Norlelia.Core", "SvnManager.ServerIsBusy.Caption"));
				}
				Thread.Sleep(500);
				counter++;
			}
			string filePath = Path.Combine(WorkingCopyPath, CommitLockerFileName);
			var svnLockArgs = new SvnLockArgs {
				Comment = CurrentContactName,
				StealLock = false
			};
			return SvnClient.Lock(filePath, svnLockArgs);
		}

		/// <summary>
		/// Releases the marker only when this login owns its lock, so calling it without a prior
		/// StartCommit has no effect.
		/// </summary>
		public void EndCommit() {
			SvnLockInfo commitLocker = GetCommitLockerLockInfo();
			if ((commitLocker != null) && (commitLocker.Owner == SourceControlLogin)) {
				string filePath = Path.Combine(WorkingCopyPath, CommitLockerFileName);
				SvnClient.Unlock(filePath);
			}
		}

		/// <summary>
		/// Accepts elements of mixed types in one batch, each listed according to its own type.
		/// </summary>
		public bool TryLockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				out string message) {
			if (packageElementsInfo == null) {
				throw new ArgumentNullOrEmptyException("packageElementsInfo");
			}
			return TryLockPackageElements(packageElementsInfo, GetSvnItemsByElementType, out message);
		}

		/// <summary>
		/// Cleanup errors do not throw here; when cleanup reports failure, the shared configuration
		/// folder is deleted so the next client recreates it.
		/// </summary>
		public void CleanUp(string workingCopyPath) {
			var areg = new SvnCleanUpArgs {
				ThrowOnError = false
			};
			if (!SvnClient.CleanUp(workingCopyPath, areg)) {
				DeleteSvnConfigPath(_userConnection);
			}
		}

		#endregion

		#region Delegate

		/// <summary>
		/// Maps a package and element to the element's absolute directory in the working copy.
		/// </summary>
		private delegate string GetElementDirectoryLocalPath(string packageName, string elementName);

		/// <summary>
		/// Maps a package to the relative folder holding one element type, which
		/// RevertPackageElement reverts as a whole.
		/// </summary>
		private delegate string GetElementGroupDirectoryVirtualPath(string packageName);

		private delegate IEnumerable<SvnListEventArgs> GetElementSvnItems(string packageName, string elementName);

		private delegate IEnumerable<SvnListEventArgs> GetSvnItemsByElementInfo(PackageElementInfo info);

		#endregion
	}

	#endregion
}

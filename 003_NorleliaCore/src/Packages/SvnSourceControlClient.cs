/*
 * Wraps a Subversion client library behind the source-control client interface. Most public
 * operations first find the repository URI, often from a working-copy path, and then run their
 * work through ExecuteSvnOperation. That method creates a configured and authenticated client for
 * the one call, hooks its error and conflict events, and disposes it afterwards. Library errors
 * reach ThrowException through OnSvnError, where they are logged and mapped by error code to the
 * module's own exception types, with local paths stripped when security utilities are set. The
 * current source URI, the auth descriptor picked by the latest client creation and the collected
 * conflict paths live on the instance, so overlapping calls on one instance share them.
 */
namespace Norlelia.Core.Packages {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Security;
  using System.Text;
  using System.IO;
  using SharpSvn;
  using SharpSvn.Security;
  using Norlelia.Common;
  using Norlelia.Common.IO;
  using Norlelia.Core;
  using Norlelia.IO;

  /// <summary>
  /// <see cref="ISourceControlClient"/> implementation for Subversion.
  /// </summary>
  internal class SvnSourceControlClient: ISourceControlClient {

    #region Constants: Private
    /// <summary>
    /// Resource set name passed to every LocalizableString in this class when building messages.
    /// </summary>
    private const string ResourceManagerName = "Norlelia.Core";
    /// <summary>
    /// SetPropertyMimeType treats this value as binary content. Files with it get only
    /// svn:mime-type, while files with any other type also get eol-style and charset properties.
    /// </summary>
    private const string OctetStreamMimeTypeValue = "application/octet-stream";
    #endregion
    
    #region Fields: Private
    /// <summary>
    /// Logger object.
    /// </summary>
    private static readonly global::Common.Logging.ILog _log = global::Common.Logging.LogManager.
      GetLogger("Svn");
    /// <summary>
    /// Supplies the auth root folder, per-URI login data and the flag that decides whether this
    /// class authenticates the client itself.
    /// </summary>
    private readonly ISourceControlAuthManager _authManager;
    /// <summary>
    /// Both workspace fields only appear in error log entries. The internal constructor sets them
    /// to 0 and an empty string.
    /// </summary>
    private readonly int _workspaceNumber;
    private readonly string _workspaceName;
    /// <summary>
    /// Set by ExecuteSvnOperation only when it is given a URI, so a call made with a null URI keeps
    /// the previous value. ThrowException compares not-found targets against it and puts it into
    /// the illegal-URL and forbidden messages.
    /// </summary>
    private string _currentSourceUri;
    /// <summary>
    /// Assigned in CreateSvnClient and SaveAuthData. While it is set, SvnConfigPathInternal points
    /// into a per-source subfolder of the auth root.
    /// </summary>
    private SourceControlAuthDescriptor _authDescriptor;
    /// <summary>
    /// Null when the internal constructor is used. Every use goes through ?., so messages then keep
    /// their local paths.
    /// </summary>
    private readonly ISecurityUtilities _securityUtilities;
    /// <summary>
    /// Static caches of localized text, shared by all instances and filled on first read.
    /// </summary>
    private static string _svnRootPathNotFoundExceptionMessage;
    private static string _updateToHeadRevisionExceptionMessage;
    /// <summary>
    /// Paths reported as conflicts during an update. They are cleared whenever update args are
    /// created and resolved afterwards by ResolveConflicts.
    /// </summary>
    private ICollection<string> _conflictPaths;

    private IDirectory _directoryWrapper;

    private IFile _fileWrapper;
    #endregion

    #region Constructors: Internal
    /// <summary>
    /// Leaves security utilities null and the workspace number and name at 0 and empty, so none of
    /// these checks run.
    /// </summary>
    internal SvnSourceControlClient(ISourceControlAuthManager authManager) {
      ValidateUtilities.CheckArgumentNull(authManager, "authManager");
      _authManager = authManager;
      _workspaceNumber = 0;
      _workspaceName = string.Empty;
    }
    #endregion

    #region Constructors: Public
    public SvnSourceControlClient(ISourceControlAuthManager authManager, int workspaceNumber, string workspaceName,
        ISecurityUtilities securityUtilities) {
      // The negative-number check comes before the null checks, so when both problems occur this
      // state exception is the one thrown.
      if (workspaceNumber < 0) {
        throw new InvalidObjectStateException(new LocalizableString(ResourceManagerName,
          "SourceControlClient.Exception.WorkspaceNumberCannotBeNegative"));
      }
      ValidateUtilities.CheckArgumentNull(authManager, "authManager");
      ValidateUtilities.CheckArgumentNullOrEmpty(workspaceName, "workspaceName");
      ValidateUtilities.CheckArgumentNull(securityUtilities, "securityUtilities");
      _authManager = authManager;
      _workspaceNumber = workspaceNumber;
      _workspaceName = workspaceName;
      _securityUtilities = securityUtilities;
    }
    #endregion

    #region Fields: Internal
    /// <summary>
    /// Lazily creates the default directory wrapper on first read. Assigning a value replaces it
    /// for every later file-system call in this class.
    /// </summary>
    internal IDirectory DirectoryWrapper {
      get {
        return _directoryWrapper ?? (_directoryWrapper = new DirectoryWrapper());
      }
      set {
        _directoryWrapper = value;
      }
    }
    /// <summary>
    /// Lazily creates the default file wrapper on first read. The setter swaps the wrapper used for
    /// all file existence checks.
    /// </summary>
    internal IFile FileWrapper {
      get {
        return _fileWrapper ?? (_fileWrapper = new FileWrapper());
      }
      set {
        _fileWrapper = value;
      }
    }

    #endregion

    #region Properties: Private
    
    private static string SvnRootPathNotFoundExceptionMessage {
      get {
        // The LocalizableString is converted to string when it is stored, so every instance reuses
        // the text resolved on the first read.
        return _svnRootPathNotFoundExceptionMessage ?? (_svnRootPathNotFoundExceptionMessage =
          new LocalizableString(ResourceManagerName, "SvnException.RootPathNotFoundException"));
      }
    }

    private static string UpdateToHeadRevisionExceptionMessage {
      get {
        return _updateToHeadRevisionExceptionMessage ?? (_updateToHeadRevisionExceptionMessage =
          new LocalizableString(ResourceManagerName, "SvnException.UpdateToHeadRevision"));
      }
    }
    /// <summary>
    /// Without an auth descriptor, configuration lives directly in the auth root. Otherwise it
    /// lives in a subfolder named after the source-control descriptor; for example, root "auth" and
    /// name "main" give "auth\main". The value is recomputed on every read, so it follows the
    /// latest descriptor.
    /// </summary>
    private string SvnConfigPathInternal {
      get {
        string sourceControlAuthPath = _authManager.SourceControlAuthPath;
        if (_authDescriptor == null) {
          return sourceControlAuthPath;
        }
        sourceControlAuthPath = Path.Combine(sourceControlAuthPath, 
          _authDescriptor.SourceControlDescriptor.Name);
        return sourceControlAuthPath;
      }
    }
    /// <summary>
    /// Created lazily so that instances which never update need no collection.
    /// </summary>
    private ICollection<string> ConflictPaths {
      get {
        return _conflictPaths ??
          (_conflictPaths = new Collection<string>());
      }
    }
    #endregion
    
    #region Fields: Private
    /// <summary>
    /// Static, so the realm is shared by every client in the process and changes login names for
    /// all of them through GetRealmPrefix.
    /// </summary>
    private static string _realm;
    #endregion
    
    #region Properties: Public
    public static string Realm {
      get { return _realm; }
      set {
        _realm = value;
        // Each assignment is logged with its value, including null.
        _log.InfoFormat("Realm is set to [{0}]", _realm);
      }
    }

    #endregion

    #region Events: Public
    /// <summary>
    /// With subscribers, conflicts are reported to them and left unresolved. Without subscribers,
    /// they are resolved automatically, and ProcessWorkingCopyConflicts returns at once.
    /// </summary>
    public event EventHandler<string> Conflict;

    #endregion
    
    #region Delegates: Private
    /// <summary>
    /// Shape of the work passed to ExecuteSvnOperation; it receives the freshly configured client
    /// for that call.
    /// </summary>
    private delegate void ExecuteSvnOperationMethod(ISvnClient client);
    #endregion

    #region Methods: Private

    #region Methods: Computing

    /// <summary>
    /// Fills the same template either with the revision number or, for 0 and below, with the
    /// localized head-revision caption. For example, revision 12 gives the path and 12, and
    /// revision 0 gives the path and the head caption.
    /// </summary>
    private static string GetSvnUpdateOperationFalseException(string path, int revision) {
      if (revision > 0) {
        return string.Format(
          new LocalizableString(ResourceManagerName, "SvnException.UpdateOperationFalseException"),
           path, revision);
      }
      return string.Format(
        new LocalizableString(ResourceManagerName, "SvnException.UpdateOperationFalseException"),
         path, new LocalizableString(ResourceManagerName, "SvnManager.HeadRevision.Caption"));
    }

    /// <summary>
    /// Called after a successful revert. It walks folders depth-first: missing paths and paths
    /// containing \.svn are skipped, a folder with a readable repository id has its subfolders
    /// visited, and a folder with no repository id is deleted with all its content.
    /// </summary>
    private void RemoveFoldersWithoutRevision(ISvnClient svnCilent, string rootDirectoryPath) {
      // The \.svn check keeps the walk out of the working copy's administrative area, so it is
      // never deleted as unversioned.
      if (!DirectoryWrapper.Exists(rootDirectoryPath) || rootDirectoryPath.Contains(@"\.svn")) {
        return;
      }
      Guid repositoryId;
      bool revision = svnCilent.TryGetRepositoryId(rootDirectoryPath, out repositoryId);
      if (revision) {
        string[] directories = DirectoryWrapper.GetDirectories(rootDirectoryPath);
        foreach (string directory in directories) {
          RemoveFoldersWithoutRevision(svnCilent, directory);
        }
        return;
      }
      // Recursive delete; nothing below this folder is visited first, because it holds no
      // versioned content worth keeping.
      DirectoryWrapper.Delete(rootDirectoryPath, true);
    }

    #endregion

    #region Methods: Exception
    /// <summary>
    /// Always throws, and the order of checks decides the type. Security failures come first, then
    /// a missing root URI, then the error-code switch, and last a generic operation exception.
    /// </summary>
    private void ThrowException(SvnException svnException) {
      LogException(svnException);
      var svnErrorCode = svnException.SvnErrorCode;
      // Authorization and authentication failures, and DAV request failures on repository IO,
      // become security exceptions. When the target is a URI target with a name, that name is
      // carried in the source-control security exception.
      if (svnException is SvnAuthorizationException ||
        (svnException is SvnRepositoryIOException && svnErrorCode == SvnErrorCode.SVN_ERR_RA_DAV_REQUEST_FAILED) ||
        svnException is SvnAuthenticationException) {
          SvnUriTarget uriException = svnException.Targets as SvnUriTarget;
          if (uriException != null && !uriException.TargetName.IsNullOrEmpty()) {
            throw new SourceControlSecurityException(svnException.Message, uriException.TargetName, svnException);
          }
          throw new SecurityException(svnException.Message, svnException);
      }
      // A not-found error whose target equals the current source URI, compared ignoring case,
      // means the configured root itself is missing. Other not-found errors fall through to the
      // out-of-date case below.
      if (svnException is SvnFileSystemException && svnErrorCode == SvnErrorCode.SVN_ERR_FS_NOT_FOUND &&
          svnException.Targets != null) {
        var uriaTarget = svnException.Targets as SvnUriTarget;
        // When Targets is not an SvnUriTarget, it is read as a Uri. Any other target type yields
        // no target and skips this mapping.
        var target = uriaTarget != null ? uriaTarget.Uri : svnException.Targets as Uri;
        if (target != null && target.OriginalString.EqualsIgnoreCase(_currentSourceUri)) {
          throw CreateSourceControlOperationException<SourceControlOperationException>(
              SvnRootPathNotFoundExceptionMessage, svnException);
          }
      }
      // Default text, used by the lock codes after they swap it and by every code not listed in
      // the switch.
      string message = new LocalizableString(ResourceManagerName, "SvnException.MainException");
      switch (svnErrorCode) {
        case SvnErrorCode.SVN_ERR_ENTRY_NOT_FOUND:
        case SvnErrorCode.SVN_ERR_WC_PATH_NOT_FOUND:
        case SvnErrorCode.SVN_ERR_FS_NOT_FOUND:
        case SvnErrorCode.SVN_ERR_FS_ID_NOT_FOUND:
        case SvnErrorCode.SVN_ERR_FS_TXN_OUT_OF_DATE:
        case SvnErrorCode.SVN_ERR_FS_OUT_OF_DATE:
        case SvnErrorCode.SVN_ERR_RA_OUT_OF_DATE:
          // All not-found and out-of-date codes map to one out-of-date exception whose message
          // asks for an update to the head revision.
          throw CreateSourceControlOperationException<SourceControlOutOfDateException>(
              UpdateToHeadRevisionExceptionMessage, svnException);
        case SvnErrorCode.SVN_ERR_RA_ILLEGAL_URL:
          message = string.Format(
            new LocalizableString(ResourceManagerName, "SvnException.RepositoryIllegalUrl"),
             _currentSourceUri);
          // The illegal-URL exception also carries the current source URL. Exists and
          // GetLocalFilePathsForLock catch this type to treat the item as absent.
          var illegalUrlException =
            CreateSourceControlOperationException<SourceControlOperationIllegalUrlException>(
              message, svnException);
          illegalUrlException.SourceUrl = _currentSourceUri;
          throw illegalUrlException;
        case SvnErrorCode.SVN_ERR_REPOS_HOOK_FAILURE:
          throw CreateSourceControlOperationException<SvnHookException>(message, svnException);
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
          // The lock-related codes only change the message and then fall through to the generic
          // throw after the switch.
          message = new LocalizableString(ResourceManagerName, "SvnLockMessage.ItemsIsLocked");
          break;
        case SvnErrorCode.SVN_ERR_RA_DAV_FORBIDDEN:
          // Forbidden responses keep the generic type, but their message names the current source
          // URI.
          message = string.Format(
            new LocalizableString(ResourceManagerName, "SvnException.RepositoryForbiddenUrl"),
            _currentSourceUri);
          break;
      }
      // Reached by the lock codes, the forbidden code and any other code, with whatever message
      // the switch left.
      throw CreateSourceControlOperationException<SourceControlOperationException>(
        message, svnException);
    }

    /// <summary>
    /// Builds a multi-line entry from the message, the root cause when it has text, the error code,
    /// the category and the workspace number and name. Local paths are not removed here, unlike in
    /// the thrown exceptions.
    /// </summary>
    private void LogException(SvnException svnException) {
      var logMessage = new StringBuilder();
      logMessage.AppendLine(svnException.Message);
      if (svnException.RootCause != null && svnException.RootCause.Message.IsNotNullOrEmpty()) {
        logMessage.Append("RootCause: ");
        logMessage.AppendLine(svnException.RootCause.Message);
      }
      logMessage.Append("SvnErrorCode: ");
      logMessage.Append(svnException.SvnErrorCode);
      logMessage.AppendLine();
      logMessage.Append("SvnErrorCategory: ");
      logMessage.Append(svnException.SvnErrorCategory);
      logMessage.AppendLine();
      logMessage.Append("Workspace Number: ");
      logMessage.Append(_workspaceNumber);
      logMessage.AppendLine();
      logMessage.Append("Workspace Name: ");
      logMessage.Append(_workspaceName);
      logMessage.AppendLine();     
      _log.Error(logMessage.ToString());
    }

    /// <summary>
    /// T must expose a public (string, Exception) constructor, because Activator calls it with
    /// those two arguments. RootCause is dereferenced without a null check, and local paths are
    /// stripped from both messages, when security utilities are set, before they are wrapped.
    /// </summary>
    private T CreateSourceControlOperationException<T>(string message, SvnException svnException)
        where T : SourceControlOperationException {
      // With ?. followed by ??, a null result from RemoveLocalPath also falls back to the raw
      // message.
      var innerMessage = _securityUtilities?.RemoveLocalPath(svnException.Message) ?? svnException.Message;
      var rootCauseMwssage = _securityUtilities?.RemoveLocalPath(svnException.RootCause.Message) ??
        svnException.RootCause.Message;
      var innerException = new Exception(innerMessage);
      var exception = (T)Activator.CreateInstance(typeof(T), message, innerException);
      exception.RootCause = new Exception(rootCauseMwssage);
      // The code is stored as the enum member's name text.
      exception.SvnErrorCode = svnException.SvnErrorCode.ToString();
      return exception;
    }

    #endregion

    #region Methods: Event Handlers
    /// <summary>
    /// Subscribed during every client's lifetime, so each library error event is turned into a
    /// mapped exception by ThrowException.
    /// </summary>
    private void OnSvnError(object sender, SvnErrorEventArgs e) {
      ThrowException(e.Exception);
    }

    /// <summary>
    /// With no subscribers, the local full version is chosen at once. Otherwise the conflicted
    /// file's full path is passed to the subscribers and the choice is left untouched.
    /// </summary>
    private void OnSvnClientConflict(object sender, SvnConflictEventArgs e) {
      if (Conflict == null) {
        e.Choice = SvnAccept.MineFull;
        return;
      }
      var filePath = e.Conflict.FullPath;
      Conflict(sender, filePath);
    }
    #endregion

    #region Methods: Configuration

    private string GetRealmPrefix() {
      var realm = Realm;
      if (string.IsNullOrWhiteSpace(realm)) {
        return string.Empty;
      }
      return "@1-" + Convert.ToBase64String(Encoding.UTF8.GetBytes(realm)).TrimEnd('=') + @"\";
    }

    /// <summary>
    /// Creates the folder on demand before the library loads configuration from it; the property is
    /// read again, so the path matches the current descriptor.
    /// </summary>
    private string CreateSvnConfigPath() {
      if (!DirectoryWrapper.Exists(SvnConfigPathInternal)) {
        DirectoryWrapper.CreateDirectory(SvnConfigPathInternal);
      }
      return SvnConfigPathInternal;
    }

    private void AddConflictPath(string filePath) {
      // Conflicts inside the administrative area are ignored, so they are never resolved or
      // reported.
      if (filePath.Contains(@"\.svn")) {
        return;
      }
      ConflictPaths.Add(filePath);
    }

    /// <summary>
    /// A revision of 0 or below leaves the revision unset. Depth is Files instead of Infinity when
    /// asked. The conflict hook records each conflicted file, and the clear at the end means these
    /// args must be created just before the update they serve.
    /// </summary>
    private SvnUpdateArgs CreateSvnUpdateArgs(int revision = 0, bool useInfinityDepth = true) {
      var args = new SvnUpdateArgs{
        Depth = useInfinityDepth ? SvnDepth.Infinity : SvnDepth.Files
      };
      if (revision > 0) {
        args.Revision = new SvnRevision(revision);
      }
      args.Conflict += (sender, e) => {
        AddConflictPath(e.MyFile);
      };
      ConflictPaths.Clear();
      return args;
    }

    /// <summary>
    /// Only without Conflict subscribers: every recorded path is resolved by taking the
    /// repository's full version, and the list is then emptied. With subscribers, the recorded
    /// paths stay for them.
    /// </summary>
    private void ResolveConflicts(ISvnClient client) {
      if (Conflict == null) {
        foreach (var conflictPath in ConflictPaths) {
          client.Resolve(conflictPath, SvnAccept.TheirsFull);
        }
        ConflictPaths.Clear();
      }
    }

    /// <summary>
    /// Removes the whole configuration folder of the current source, including anything the library
    /// saved there.
    /// </summary>
    private void DeleteSvnConfigPath() {
      if (DirectoryWrapper.Exists(SvnConfigPathInternal)) {
        DirectoryWrapper.Delete(SvnConfigPathInternal, true);
      }
    }

    /// <summary>
    /// Cleanup reports failure through its result instead of throwing. On failure the configuration
    /// folder is deleted, so the next client starts from fresh configuration.
    /// </summary>
    private void CleanUp(ISvnClient client, string path) {
      if (!DirectoryWrapper.Exists(path)) {
        return;
      }
      var args = new SvnCleanUpArgs {
        ThrowOnError = false
      };
      if (!client.CleanUp(path, args)) {
        DeleteSvnConfigPath();
      }
    }

    /// <summary>
    /// Unlocks by URL and breaks the locks. Error events are cancelled and ThrowOnError is off, so
    /// items that fail to unlock are passed over without an exception.
    /// </summary>
    private void RemoteUnlock(Collection<Uri> uris, ISvnClient client) {
      if (uris.IsNullOrEmpty()) {
        return;
      }
      var args = new SvnUnlockArgs {
        BreakLock = true,
        ThrowOnError = false
      };
      args.SvnError += (sender, e) => { e.Cancel = true; };
      client.RemoteUnlock(uris, args);
    }

    /// <summary>
    /// Resolves the URI through a separate short-lived client created with a null URI, so the
    /// current source URI and auth descriptor stay as they were.
    /// </summary>
    private int InternalGetHeadRevisionNumber(ISvnClient client, string workingCopyPath) {
      Uri uri = GetUriFromWorkingCopy(workingCopyPath);
      return InternalGetHeadRevisionNumber(client, uri);
    }

    private Uri InternalGetUriFromWorkingCopy(ISvnClient client, string workingCopyPath) {
      return client.GetUriFromWorkingCopy(workingCopyPath);
    }

    /// <summary>
    /// A null URI leaves the stored current URI unchanged. Handlers are detached in finally, before
    /// the client is disposed, even when the operation throws.
    /// </summary>
    private void ExecuteSvnOperation(Uri sourceControlUri, ExecuteSvnOperationMethod svnOperationMethod) {
      if (sourceControlUri != null) {
        _currentSourceUri = sourceControlUri.ToString();
      }

      using (var client = CreateSvnClient(sourceControlUri)) {
        try {
          client.SvnError += OnSvnError;
          client.Conflict += OnSvnClientConflict;
          svnOperationMethod(client);
        }
        finally {
          client.SvnError -= OnSvnError;
          client.Conflict -= OnSvnClientConflict;
        }
      }
    }

    /// <summary>
    /// An empty message becomes null. KeepLocks keeps the working copy's locks after the commit,
    /// and infinity depth includes the whole tree.
    /// </summary>
    private SvnCommitArgs CreateSvnCommitArgs(string logMessage) {
      return new SvnCommitArgs {
        LogMessage = string.IsNullOrEmpty(logMessage) ? null : logMessage,
        KeepLocks = true,
        Depth = SvnDepth.Infinity
      };
    }

    /// <summary>
    /// Empty depth imports only the given path itself, not its children.
    /// </summary>
    private SvnImportArgs CreateSvnImportArgs(string logMessage) {
      return new SvnImportArgs {
        LogMessage = string.IsNullOrEmpty(logMessage) ? null : logMessage,
        Depth = SvnDepth.Empty
      };
    }

    /// <summary>
    /// BreakLock lets the unlock succeed even when the lock is not held through this working copy.
    /// </summary>
    private SvnUnlockArgs CreateSvnUnlockArgs() {
      return new SvnUnlockArgs{
        BreakLock = true
      };
    }

    /// <summary>
    /// A forced lock steals an existing lock. The lock comment is the login from the auth data for
    /// this URI.
    /// </summary>
    private SvnLockArgs CreateSvnLockArgs(Uri sourceControlUri, bool isForceLock) {
      var authData = GetAuthDescriptor(sourceControlUri);
      return new SvnLockArgs {
        StealLock = isForceLock,
        Comment = authData.Login
      };
    }



    /// <summary>
    /// Locks either one path or a collection, and the single path wins when both are given. Nothing
    /// to lock returns true without calling the library. Files reported as locked are collected, so
    /// if Lock throws partway, those files are unlocked before the exception is rethrown.
    /// </summary>
    private bool InternalLock(
        ISvnClient client,
        Uri sourceControlUri,
        bool isForceLock,
        ICollection<string> localFilePaths = null,
        string localFilePath = null) {
      if (localFilePaths.IsNullOrEmpty() && localFilePath.IsNullOrEmpty()) {
        return true;
      }
      SvnLockArgs args = CreateSvnLockArgs(sourceControlUri, isForceLock);
      var lockedFilePaths = new Collection<string>();
      args.Notify += (sender, e) => {
        if (e.Action == SvnNotifyAction.LockLocked) {
          lockedFilePaths.Add(e.Path);
        }
      };
      try {
        return !localFilePath.IsNullOrEmpty()
          ? client.Lock(localFilePath, args)
          : client.Lock(localFilePaths, args);
      } catch {
        if (!lockedFilePaths.IsNullOrEmpty()) {
          SvnUnlockArgs lockedArgs = CreateSvnUnlockArgs();
          client.Unlock(lockedFilePaths, lockedArgs);
        }
        throw;
      }
    }

    private SvnResolveArgs CreateSvnResolveArgs() {
      return new SvnResolveArgs {
        Depth = SvnDepth.Infinity
      };
    }

    private SvnListArgs CreateSvnListArgs() {
      return new SvnListArgs {
        Depth = SvnDepth.Infinity,
        RetrieveLocks = true
      };
    }

    /// <summary>
    /// Runs a full-depth status over all entries and keeps the paths whose local lock owner matches
    /// the login exactly, case included.
    /// </summary>
    private IEnumerable<string> GetLockedItems(ISvnClient client, string workingCopyPath,
      SourceControlAuthDescriptor authDescriptor) {
      var lockedFiles = new List<string>();
      var svnStatusArgs = new SvnStatusArgs {
        RetrieveAllEntries = true,
        Depth = SvnDepth.Infinity
      };
      client.GetStatus(workingCopyPath, svnStatusArgs, out var svnStatusEventArgsCollection);
      foreach (var item in svnStatusEventArgsCollection) {
        var localLock = item.LocalLock;
        if (localLock == null || localLock.Owner != authDescriptor.Login) {
          continue;
        }
        lockedFiles.Add(item.Path);
      }
      return lockedFiles;
    }

    /// <summary>
    /// Lazy iterator: the list request runs only when the result is enumerated, so it must be
    /// consumed while the client is still alive. Only file entries are yielded; directories are
    /// dropped.
    /// </summary>
    private IEnumerable<SvnListEventArgs> GetSvnItems(ISvnClient client, Uri sourceControlUri) {
      var target = SvnTarget.FromUri(sourceControlUri);
      var args = CreateSvnListArgs();
      Collection<SvnListEventArgs> list = null;
      client.GetList(target, args, out list);
      foreach (var item in list) {
        if (item.Entry.NodeKind == SvnNodeKind.File) {
          yield return item;
        }
      }
    }

    /// <summary>
    /// Cuts the root URI's length off the item URI, trims the leading slash, switches to the
    /// platform separator and joins the result with the working copy. Example on Windows: root "R"
    /// and item "R/a/b.txt" give "a/b.txt", then "a\b.txt", then "wc\a\b.txt". The prefix text
    /// itself is never compared.
    /// </summary>
    private string GetLocalFilePath(Uri repositoryUri, Uri sourceControlRootUri, string workingCopyPath) {
      var localFilePath =
        repositoryUri.ToString().Substring(
            sourceControlRootUri.ToString().Length).TrimStart(
            Path.AltDirectorySeparatorChar);
      localFilePath =
          localFilePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
      return Path.Combine(workingCopyPath, localFilePath);
    }

    /// <summary>
    /// Returns local paths of files whose repository lock belongs to the given login and that also
    /// exist on disk. A null or empty item set gives an empty collection.
    /// </summary>
    private Collection<string> GetLocalFilePathsLockedByUser(string login, IEnumerable<SvnListEventArgs> svnItems, Uri sourceControlUri,
      string workingCopyPath) {
      var localFilePaths = new Collection<string>();
      if (svnItems.IsNullOrEmpty()) {
        return localFilePaths;
      }
      foreach (var item in svnItems) {
        if (item.Lock == null || item.Lock.Owner != login) {
          continue;
        }
        var localFilePath = GetLocalFilePath(item.Uri, sourceControlUri, workingCopyPath);
        if (FileWrapper.Exists(localFilePath)) {
          localFilePaths.Add(localFilePath);
        }
      }
      return localFilePaths;
    }

    private SvnInfoArgs CreateSvnInfoArgs() {
      return new SvnInfoArgs {
        Depth = SvnDepth.Empty
      };
    }

    /// <summary>
    /// Lists the URI and takes the first file entry; First throws when the listing holds no file.
    /// The result is null when that file has no lock.
    /// </summary>
    private SvnLockInfo GetSvnLockInfoByFile(ISvnClient client, Uri sourceFileUri) {
      var filesCollection = GetSvnItems(client, sourceFileUri);
      SvnListEventArgs file = filesCollection.First();
      return file.Lock;
    }

    /// <summary>
    /// Runs one operation. A missing lock gives false; otherwise the comparison decides from the
    /// owner name. The local path is only checked for a value.
    /// </summary>
    private bool GetIsFileLockedByUser(Uri sourceFileUri, string localFilePath, Func<string, bool> loginComparison) {
      ValidateUtilities.CheckArgumentNullOrEmpty(localFilePath, "localFilePath");
      bool isLocked = false;
      ExecuteSvnOperation(sourceFileUri, client => {
        var svnLockInfo = GetSvnLockInfoByFile(client, sourceFileUri);
        isLocked = svnLockInfo != null;
        if (isLocked) {
          isLocked = loginComparison(svnLockInfo.Owner);
        }
      });
      return isLocked;
    }

    /// <summary>
    /// Only acts with a URI. The login gets the realm prefix, so an empty realm leaves the login
    /// unchanged.
    /// </summary>
    private void InitializeSvnClientAuthentication(ISvnClient svnClient, Uri sourceUri) {
      if (sourceUri != null) {
        var authDescriptor = GetAuthDescriptor(sourceUri);
        string realmLogin = GetRealmPrefix() + authDescriptor.Login;
        svnClient.Authenticate(realmLogin, authDescriptor.Password);
      }
    }

    #endregion

    /// <summary>
    /// KeepLocal schedules the item for deletion in the repository but leaves the local file in
    /// place.
    /// </summary>
    private SvnDeleteArgs CreateDeleteArgs() {
      return new SvnDeleteArgs {
        KeepLocal = true
      };
    }

    /// <summary>
    /// A revision of None keeps the status local instead of checking the repository for newer
    /// revisions.
    /// </summary>
    private SvnStatusArgs CreateSvnStatusArgs(SvnDepth svnDepth) {
      return new SvnStatusArgs {
        Depth = svnDepth,
        Revision = SvnRevision.None
      };
    }

    /// <summary>
    /// Missing items are scheduled for deletion when the file still exists or the path still maps
    /// to a repository URI; unversioned items are added. After a pass that added a directory, the
    /// whole pass runs again with a new client, so entries inside new folders get their own pass. A
    /// pass that adds no directory ends the recursion.
    /// </summary>
    private void ActualizeSvnStructure(string workingCopyPath, Uri sourceControlUri) {
      bool isFolderAdded = false;
      ExecuteSvnOperation(sourceControlUri, (client) => {
        foreach (var itemStatus in SvnGetStatus(client, CreateSvnStatusArgs(SvnDepth.Infinity), workingCopyPath)) {
          var itemStatusPath = itemStatus.Path;
          if (itemStatus.LocalContentStatus == SvnStatus.Missing) {
            if (FileWrapper.Exists(itemStatusPath) || client.GetUriFromWorkingCopy(itemStatusPath) != null) {
              client.Delete(itemStatusPath, CreateDeleteArgs());
            }
            continue;
	        }
          if (itemStatus.LocalContentStatus == SvnStatus.NotVersioned) {
              // The existence check after Add is what tells a new folder from a new file.
              client.Add(itemStatusPath);
            if (!isFolderAdded) {
              isFolderAdded = DirectoryWrapper.Exists(itemStatusPath);
            }
            continue;
          }
        }
      });
      if (isFolderAdded) {
        ActualizeSvnStructure(workingCopyPath, sourceControlUri);
      }
    }

    /// <summary>
    /// Skips directories, deleted or missing items and anything not found on disk. Every remaining
    /// file gets svn:mime-type from the shared utilities, and non-binary types also get line-ending
    /// and charset properties.
    /// </summary>
    private void SetPropertyMimeType(string workingCopyPath, Uri sourceControlUri) {
      ExecuteSvnOperation(sourceControlUri, (client) => {
        foreach (var itemStatus in SvnGetStatus(client, CreateSvnStatusArgs(SvnDepth.Infinity), workingCopyPath)) {
          if (itemStatus.NodeKind == SvnNodeKind.Directory ||
              itemStatus.LocalContentStatus == SvnStatus.Deleted ||
              itemStatus.LocalContentStatus == SvnStatus.Missing || !FileWrapper.Exists(itemStatus.Path)) {
            continue;
          }
          string mimeType = SourceControlUtilities.GetFileMimeType(itemStatus.Path);
          if (mimeType != OctetStreamMimeTypeValue) {
            SetSvnFileProperty(client, itemStatus.Path, mimeType);
            continue;
          }
          client.SetProperty(itemStatus.Path, "svn:mime-type", OctetStreamMimeTypeValue);
        }
      });
    }

    /// <summary>
    /// Sets three properties, each a separate call; "charset" is a plain custom property name, not
    /// an svn: one.
    /// </summary>
    private void SetSvnFileProperty(ISvnClient client, string filePath, string mimeType) {
      client.SetProperty(filePath, "svn:mime-type", mimeType);
      client.SetProperty(filePath, "svn:eol-style", "native");
      client.SetProperty(filePath, "charset", "UTF-8");
    }

    private SvnCreateDirectoryArgs CreateSvnCreateDirectoryArgs(string logMessage) {
      return new SvnCreateDirectoryArgs {
        LogMessage = logMessage
      };
    }

    /// <summary>
    /// Lists only the direct children, so the server must accept the credentials; the listing
    /// itself is discarded, and failures surface through the error event.
    /// </summary>
    private void ValidateAccessibility(ISvnClient svnClient, Uri uri) {
      var target = SvnTarget.FromUri(uri);
      SvnListArgs args = new SvnListArgs {
        Depth = SvnDepth.Children,
        RetrieveLocks = false,
      };
      svnClient.GetList(target, args, out Collection<SvnListEventArgs> list);
    }

    /// <summary>
    /// Logs the full message, then throws with local paths removed when security utilities are
    /// present.
    /// </summary>
    private void ThrowCommitErrorException(string workingCopyPath) {
      var errorMessage =
        string.Format(
          new LocalizableString(ResourceManagerName,
            "PackageSvnStorage.Exception.CommitError"),
          workingCopyPath);
      _log.Error(errorMessage);
      errorMessage = _securityUtilities?.RemoveLocalPath(errorMessage) ?? errorMessage;
      throw new SourceControlOperationException(errorMessage);
    }

    private SourceControlAuthDescriptor GetAuthDescriptor(Uri sourceControlUri) {
      return _authManager.GetAuthDataByUri(sourceControlUri);
    }

    #endregion

    #region Methods: Protected
    /// <summary>
    /// A null args object uses the library's default status call. Entries are wrapped one by one,
    /// lazily, so enumeration must happen while the client is open.
    /// </summary>
    protected virtual IEnumerable<ISvnItemStatus> SvnGetStatus(ISvnClient client,
      SvnStatusArgs svnStatusArgs, string workingCopyPath) {
      Collection<SvnStatusEventArgs> svnStatusEventArgsCollection;
      if (svnStatusArgs == null) {
        client.GetStatus(workingCopyPath, out svnStatusEventArgsCollection);
      } else {
        client.GetStatus(workingCopyPath, svnStatusArgs, out svnStatusEventArgsCollection);
      }
      foreach (var svnStatusEventArgs in svnStatusEventArgsCollection) {
        yield return new SvnItemStatus(svnStatusEventArgs);
      }
    }

    /// <summary>
    /// The descriptor is set before the config path is built, because the config path depends on
    /// it. Empty log messages are allowed. The client authenticates itself only when the auth
    /// manager does not handle authentication.
    /// </summary>
    protected virtual ISvnClient CreateSvnClient(Uri sourceUri) {
      var svnClient = CreateSvnClient();
      if (sourceUri != null) {
        _authDescriptor = GetAuthDescriptor(sourceUri);
      }
      var svnConfigPath = CreateSvnConfigPath();
      svnClient.LoadConfiguration(svnConfigPath, true);
      svnClient.Configuration.LogMessageRequired = false;
      if (!_authManager.UseSourceControlAuthentication) {
        InitializeSvnClientAuthentication(svnClient, sourceUri);
      }
      return svnClient;
    }
    #endregion

    #region Methods: Internal
    /// <summary>
    /// Returns the library's result. The revision stays null when no commit result is produced and
    /// is otherwise cast down to int.
    /// </summary>
    internal virtual bool InternalCommit(ISvnClient client, IEnumerable<string> paths, string message,
      out int? commitRevision) {
      commitRevision = null;
      var args = CreateSvnCommitArgs(message);
      var collection = paths.ToArray();
      bool cmdResult = client.Commit(collection, args, out SvnCommitResult result);
      if (result != null) {
        commitRevision = (int)result.Revision;
      }
      return cmdResult;
    }

    /// <summary>
    /// Returns the last-changed revision of the URI's own info, cast to int, which is the latest
    /// change at that path.
    /// </summary>
    internal virtual int InternalGetHeadRevisionNumber(ISvnClient client, Uri sourceControlUri) {
      var target = SvnTarget.FromUri(sourceControlUri);
      client.GetInfo(target, out var eventArgs);
      var revision = (int)eventArgs.LastChangeRevision;
      return revision;
    }

    /// <summary>
    /// Overridable factory; CreateSvnClient(Uri) configures whatever this returns.
    /// </summary>
    internal virtual SvnClientWrapper CreateSvnClient() {
      var client = new SvnClientWrapper();
      return client;
    }
    #endregion

    #region Methods: Public
    /// <summary>
    /// Stores the login on the descriptor, then registers a handler that supplies the
    /// realm-prefixed login and password and asks for them to be saved. The SSL handler accepts no
    /// certificate failures and saves nothing. A request is only made when the auth manager uses
    /// source-control authentication; otherwise no server call happens here.
    /// </summary>
    public void SaveAuthData(Uri sourceUri, string login, string password) {
      ValidateUtilities.CheckArgumentNull(sourceUri, "sourceControlUri");
      var realmLogin = GetRealmPrefix() + login;
      _authDescriptor = GetAuthDescriptor(sourceUri);
      _authDescriptor.Login = login;
      using (var client = CreateSvnClient(sourceUri)) {
        try {
          client.SvnError += OnSvnError;
          client.Authentication.UserNamePasswordHandlers += (obj, args) => {
            args.UserName = realmLogin;
            args.Password = password;
            args.Save = true;
          };
          client.Authentication.SslServerTrustHandlers += (sender, args) => {
            args.AcceptedFailures = SvnCertificateTrustFailures.None;
            args.Save = false;
          };
          if (_authManager.UseSourceControlAuthentication) {
            ValidateAccessibility(client, sourceUri);
          }
        }
        finally {
          client.Authentication.UserNamePasswordHandlers -= null;
          client.Authentication.SslServerTrustHandlers -= null;
          client.SvnError -= OnSvnError;
        }
      }
    }

    /// <summary>
    /// An info call at empty depth is enough to reach the server; any failure arrives as a mapped
    /// exception.
    /// </summary>
    public void ValidateAccessibility(Uri sourceControlUri) {
      ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceControlUri");
      ExecuteSvnOperation(sourceControlUri, client => {
        var args = new SvnInfoArgs {
          Depth = SvnDepth.Empty
        };
        client.GetInfo(sourceControlUri, args, out _);
      });
    }

    public void ValidateAccessibility(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri uri = GetUriFromWorkingCopy(workingCopyPath);
      ValidateAccessibility(uri);
    }

    /// <summary>
    /// A null URI means the client is created without authentication. A null result is logged with
    /// the path, while the thrown message leaves the path out.
    /// </summary>
    public Uri GetUriFromWorkingCopy(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri result = null;
      ExecuteSvnOperation(null, (client) => {
        result = InternalGetUriFromWorkingCopy(client, workingCopyPath);
      });
      if (result == null) {
        string errorMessage = string.Format(
          new LocalizableString(ResourceManagerName, "SvnException.WorkingCopyPathNotUnderSourceControlLog"),
          workingCopyPath);
        _log.Error(errorMessage);
        throw new SourceControlOperationIllegalUrlException(new LocalizableString(ResourceManagerName,
          "SvnException.WorkingCopyPathNotUnderSourceControlMessage"));
      }
      return result;
    }

    /// <summary>
    /// Same lookup as GetUriFromWorkingCopy, but a null URI yields false instead of an exception.
    /// </summary>
    public bool GetIsUnderSourceControl(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri result = null;
      ExecuteSvnOperation(null, (client) => {
        result = InternalGetUriFromWorkingCopy(client, workingCopyPath);
      });
      return result != null;
    }

    /// <summary>
    /// The revision and depth go straight to the client wrapper, which replaces the returned
    /// revision through its out value. A false result throws a generic checkout failure.
    /// </summary>
    public int CheckOut(Uri sourceControlUri, string workingCopyPath, int revisionNumber = 0,
      bool useInfinityDepth = true) {
      ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceControlUri");
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      int checkOutRevisionNumber = revisionNumber;
      ExecuteSvnOperation(sourceControlUri, (client) => {
        if (!client.CheckOut(sourceControlUri, workingCopyPath, revisionNumber, useInfinityDepth, out checkOutRevisionNumber)) {
          throw new SourceControlOperationException(new LocalizableString(ResourceManagerName, "Exception.CheckOutFailed"));
        }
      });
      return checkOutRevisionNumber;
    }

    /// <summary>
    /// Picks the revision first: a positive argument is used as given, otherwise the last-changed
    /// revision is looked up. For example, 0 with a lookup of 57 updates to 57 and returns 57. Any
    /// exception triggers a cleanup and is rethrown, and recorded conflicts are resolved in every
    /// case.
    /// </summary>
    public int Update(string workingCopyPath, int revisionNumber = 0, bool useInfinityDepth = true) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      int updateRevisionNumber = revisionNumber;
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      ExecuteSvnOperation(sourceUri, (client) => {
        try {
          updateRevisionNumber = revisionNumber > 0 ? revisionNumber : InternalGetHeadRevisionNumber(client, workingCopyPath);
          SvnUpdateArgs args = CreateSvnUpdateArgs(updateRevisionNumber, useInfinityDepth);
          bool cmdResult = client.Update(workingCopyPath, args, out _);
          if (!cmdResult) {
            _log.Error(string.Format(new LocalizableString(ResourceManagerName,
              "PackageSvnStorage.Exception.UpdateToRevisionError"), updateRevisionNumber));
            var message = GetSvnUpdateOperationFalseException(workingCopyPath, updateRevisionNumber);
            message = _securityUtilities?.RemoveLocalPath(message) ?? message;
            throw new SourceControlOperationException(message);
          }
        } catch {
          CleanUp(client, workingCopyPath);
          throw;
        } finally {
          ResolveConflicts(client);
        }
      });
      return updateRevisionNumber;
    }

    /// <summary>
    /// Reverts the whole tree. Only on success are unversioned folders deleted and true returned.
    /// </summary>
    public bool Revert(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      bool result = false;
      ExecuteSvnOperation(sourceUri, (client) => {
        var svnRevertArgs = new SvnRevertArgs {
          Depth = SvnDepth.Infinity
        };
        var cmdResult = client.Revert(workingCopyPath, svnRevertArgs);
        if (cmdResult) {
          RemoveFoldersWithoutRevision(client, workingCopyPath);
          result = true;
        }
      });
      return result;
    }

    /// <summary>
    /// Uses the repository listing, not local status. It returns the listed paths of files locked
    /// under the current login, as the list reports them rather than as local paths.
    /// </summary>
    public IEnumerable<string> GetLockedFilesByCurrentUser(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      IEnumerable<string> lockedFiles = new List<string>();
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      var authDescriptor = GetAuthDescriptor(sourceUri);
      ExecuteSvnOperation(sourceUri, (client) =>
        lockedFiles = GetSvnItems(client, sourceUri).
        Where(item => item.Lock != null && item.Lock.Owner == authDescriptor.Login).
        Select(item => item.Path).ToList());
      return lockedFiles;
    }

    /// <summary>
    /// True when any listed file holds a lock owned by someone other than the current login.
    /// </summary>
    public bool GetIsFilesHaveForeignLock(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      bool result = false;
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      var authDescriptor = GetAuthDescriptor(sourceUri);
      ExecuteSvnOperation(sourceUri, client =>
        result = GetSvnItems(client, sourceUri).
        Any(item => item.Lock != null && item.Lock.Owner != authDescriptor.Login));
      return result;
    }

    /// <summary>
    /// Lists only the direct children. The entry with an empty path, the target itself, is
    /// excluded, and only directory names are kept.
    /// </summary>
    public IEnumerable<string> GetRootDirectories(Uri sourceControlUri) {
      ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceUri");
      Collection<string> directories = new Collection<string>();
      ExecuteSvnOperation(sourceControlUri, client => {
        SvnTarget target = SvnTarget.FromUri(sourceControlUri);
        SvnListArgs args = new SvnListArgs {
          Depth = SvnDepth.Children,
          RetrieveLocks = false,
        };
        client.GetList(target, args, out Collection<SvnListEventArgs> list);
        foreach (var item in list) {
          var directoryName = item.Path;
          if (directoryName.IsNotNullOrEmpty() && item.Entry.NodeKind == SvnNodeKind.Directory) {
            directories.Add(directoryName);
          }
        }
      });
      return directories;
    }

    /// <summary>
    /// The revision comes from the commit result, or from a head lookup when there is none. The
    /// commit-error throw is inside the try, so a false result also triggers cleanup.
    /// </summary>
    public int Commit(string workingCopyPath, string logMessage = null) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      int revisionNumber = 0;
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      ExecuteSvnOperation(sourceUri, (client) => {
        try {
          SvnCommitArgs args = CreateSvnCommitArgs(logMessage);
          bool cmdResult = client.Commit(workingCopyPath, args, out SvnCommitResult result);
          if (!cmdResult) {
            ThrowCommitErrorException(workingCopyPath);
          }
          revisionNumber = result != null ?
            (int)result.Revision : InternalGetHeadRevisionNumber(client, sourceUri);
        } catch {
          CleanUp(client, workingCopyPath);
          throw;
        }
      });
      return revisionNumber;
    }

    /// <summary>
    /// On failure, every committed path is cleaned up on its own, not the working-copy root.
    /// </summary>
    public int Commit(string workingCopyPath, IEnumerable<string> paths, string logMessage = null) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      ValidateUtilities.CheckArgumentNullOrEmpty<string>(paths, "paths");
      int revisionNumber = 0;
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      ExecuteSvnOperation(sourceUri, (client) => {
        try {
          if (!InternalCommit(client, paths, logMessage, out int? commitRevision)) {
            ThrowCommitErrorException(workingCopyPath);
          }
          revisionNumber = commitRevision ?? InternalGetHeadRevisionNumber(client, sourceUri);
        } catch {
          foreach (var path in paths) {
            CleanUp(client, path);
          }
          throw;
        }
      });
      return revisionNumber;
    }

    /// <summary>
    /// Takes the revision straight from the commit result. The error message keeps the local path,
    /// unlike the other commit paths.
    /// </summary>
    public int Import(string localPath, Uri sourceControlUri, string logMessage = null) {
      int revisionNumber = 0;
      ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceControlUri");
      ExecuteSvnOperation(sourceControlUri, (client) => {
        SvnImportArgs args = CreateSvnImportArgs(logMessage);
        bool cmdResult = client.Import(localPath, sourceControlUri, args, out SvnCommitResult result);
        if (!cmdResult) {
          string errorMessage = string.Format(new LocalizableString(ResourceManagerName,
            "PackageSvnStorage.Exception.CommitError"), localPath);
          _log.Error(errorMessage);
          throw new SourceControlOperationException(errorMessage);
        }
        revisionNumber = (int)result.Revision;
      });
      return revisionNumber;
    }

    /// <summary>
    /// Compares revisionNumber - 1 with revisionNumber at the same URI; for example, 40 compares 39
    /// with 40. The old URIs of deleted files are then unlocked remotely.
    /// </summary>
    public void UnlockDeletedItems(Uri sourceControlUri, int revisionNumber) {
      ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceControlUri");
      ExecuteSvnOperation(sourceControlUri, client => {
        Collection<Uri> deletedItemUris = new Collection<Uri>();
        SvnDiffSummaryArgs args = new SvnDiffSummaryArgs {
          Depth = SvnDepth.Infinity,
        };
        SvnUriTarget sourceSvnUriTarget = new SvnUriTarget(sourceControlUri, revisionNumber - 1);
        SvnUriTarget targetSvnUriTarget = new SvnUriTarget(sourceControlUri, revisionNumber);
        client.DiffSummary(sourceSvnUriTarget, targetSvnUriTarget, args, (sender, eventArgs) => {
          var sourceUri = eventArgs.FromUri;
          if (eventArgs.NodeKind == SvnNodeKind.File && eventArgs.DiffKind == SvnDiffKind.Deleted) {
            deletedItemUris.Add(sourceUri);
          }
        });
        RemoteUnlock(deletedItemUris, client);
      });
    }

    /// <summary>
    /// The first path's URI picks the credentials and client for the whole collection.
    /// </summary>
    public bool Lock(ICollection<string> localFilePaths, bool isForceLock = false) {
      ValidateUtilities.CheckArgumentNullOrEmpty<string>(localFilePaths, "localFilePaths");
      bool result = false;
      string localFilePath = localFilePaths.ElementAt(0);
      var sourceControlUri = GetUriFromWorkingCopy(localFilePath);
      ExecuteSvnOperation(sourceControlUri, (client) => {
        result = InternalLock(client, sourceControlUri, isForceLock, localFilePaths);
      });
      return result;
    }

    public bool Lock(string localFilePath, bool isForceLock = false) {
      ValidateUtilities.CheckArgumentNullOrEmpty(localFilePath, "localFilePath");
      var result = false;
      var sourceControlUri = GetUriFromWorkingCopy(localFilePath);
      ExecuteSvnOperation(sourceControlUri, (client) => {
        result = InternalLock(client, sourceControlUri, isForceLock, null, localFilePath);
      });
      return result;
    }

    /// <summary>
    /// Breaks the locks on all given paths in one call, using the first path's URI for
    /// authentication.
    /// </summary>
    public bool Unlock(ICollection<string> localFilePaths) {
      ValidateUtilities.CheckArgumentNullOrEmpty(localFilePaths, "localFilePaths");
      bool result = false;
      string localFilePath = localFilePaths.ElementAt(0);
      var sourceControlUri = GetUriFromWorkingCopy(localFilePath);
      ExecuteSvnOperation(sourceControlUri, (client) => {
        var args = CreateSvnUnlockArgs();
        result = client.Unlock(localFilePaths, args);
      });
      return result;
    }

    public bool Unlock(string localFilePath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(localFilePath, "localFilePath");
      bool result = false;
      var sourceControlUri = GetUriFromWorkingCopy(localFilePath);
      ExecuteSvnOperation(sourceControlUri, client => {
        var svnUnlockArgs = CreateSvnUnlockArgs();
        result = client.Unlock(localFilePath, svnUnlockArgs);
      });
      return result;
    }

    /// <summary>
    /// Collects the files locked by the current user from local status, using its own client, and
    /// unlocks them all with broken locks.
    /// </summary>
    public bool UnlockContent(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      var result = false;
      var sourceControlUri = GetUriFromWorkingCopy(workingCopyPath);
      ExecuteSvnOperation(sourceControlUri, client => {
        var localFilePaths = GetLocalFilePathsLockedByCurrentUser(workingCopyPath);
        var svnUnlockArgs = CreateSvnUnlockArgs();
        result = client.Unlock(localFilePaths, svnUnlockArgs);
      });
      return result;
    }

    /// <summary>
    /// The client starts without a URI. Each working copy is authenticated with its own URI, paths
    /// not under source control are skipped, and when nothing is locked it returns false without
    /// calling unlock.
    /// </summary>
    public bool UnlockContent(ICollection<string> workingCopyPaths) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPaths, "workingCopyPath");
      var result = false;

      ExecuteSvnOperation(null, client => {
        var localFilePaths = new Collection<string>();
        foreach (var workingCopyPath in workingCopyPaths) {
          var sourceControlUri = client.GetUriFromWorkingCopy(workingCopyPath);
          if (sourceControlUri == null) {
            continue;
          }
          if (!_authManager.UseSourceControlAuthentication) {
            InitializeSvnClientAuthentication(client, sourceControlUri);
          }
          var localFilePathsLockedByCurrentUser =
            GetLocalFilePathsLockedByCurrentUser(workingCopyPath);
          CollectionUtilities.AddRange(localFilePaths, localFilePathsLockedByCurrentUser);
        }
        if (localFilePaths.IsNullOrEmpty()) {
          return;
        }
        var svnUnlockArgs = CreateSvnUnlockArgs();
        result = client.Unlock(localFilePaths, svnUnlockArgs);
      });
      return result;
    }

    [Obsolete("7.10.3 | Method is not in use and will be removed in upcoming builds")]
    public void SynchronizeUsersLocks(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri sourceControlUri = GetUriFromWorkingCopy(workingCopyPath);
      ExecuteSvnOperation(sourceControlUri, client => {
        client.Resolve(workingCopyPath, SvnAccept.Merged, CreateSvnResolveArgs());
        var authData = _authManager.GetAuthDataByUri(sourceControlUri);
        Collection<string> localFilePaths =
          GetLocalFilePathsLockedByUser(authData.Login, GetSvnItems(client, sourceControlUri), sourceControlUri,
          workingCopyPath);
        InternalLock(client, sourceControlUri, true, localFilePaths);
      });
    }

    /// <summary>
    /// An illegal-URL mapped exception means the item is absent and gives false; every other
    /// exception propagates.
    /// </summary>
    public bool Exists(Uri sourceControlFileUri) {
      ValidateUtilities.CheckArgumentNull(sourceControlFileUri, "sourceControlFileUri");
      var result = false;
      ExecuteSvnOperation(sourceControlFileUri, (client) => {
        try {
          var args = CreateSvnInfoArgs();
          client.GetInfo(sourceControlFileUri, args, out _);
          result = true;
        } catch (SourceControlOperationIllegalUrlException) {
          result = false;
        }
      });
      return result;
    }

    /// <summary>
    /// No URI is given, so the add runs on a client without authentication, and the stored current
    /// URI stays unchanged.
    /// </summary>
    public void Add(string workingCopyFilePath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyFilePath, "workingCopyFilePath");
      ExecuteSvnOperation(null, (client) => {
        client.Add(workingCopyFilePath);
      });
    }

    /// <summary>
    /// True for a lock held by any owner, found through the repository listing.
    /// </summary>
    public bool GetIsLocked(string localFilePath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(localFilePath, "localFilePath");
      bool result = false;
      var sourceFileUri = GetUriFromWorkingCopy(localFilePath);
      ExecuteSvnOperation(sourceFileUri, client =>{
        var svnLockInfo = GetSvnLockInfoByFile(client, sourceFileUri);
        result = svnLockInfo != null;
      });
      return result;
    }

    /// <summary>
    /// Compares owners exactly against the current login; the check runs in GetIsFileLockedByUser.
    /// </summary>
    public bool GetIsLockedByCurrentUser(string localFilePath) {
      var sourceFileUri = GetUriFromWorkingCopy(localFilePath);
      var authDescriptor = GetAuthDescriptor(sourceFileUri);
      return GetIsFileLockedByUser(sourceFileUri, localFilePath, lockOwner => lockOwner == authDescriptor.Login);
    }

    public bool GetIsLockedByOtherUser(string localFilePath) {
      var sourceFileUri = GetUriFromWorkingCopy(localFilePath);
      var authDescriptor = GetAuthDescriptor(sourceFileUri);
      return GetIsFileLockedByUser(sourceFileUri, localFilePath, lockOwner => lockOwner != authDescriptor.Login);
    }

    /// <summary>
    /// Checks that the item exists and turns an illegal URL into a lock exception that names the
    /// item. The item's files are then walked: CommitLocker files are skipped, a foreign lock
    /// throws with its owner, and files present locally are collected. A file missing locally and
    /// unlocked throws out-of-date, while one missing but locked by this user is skipped.
    /// </summary>
    public ICollection<string> GetLocalFilePathsForLock(string workingCopyPath, string itemLocalPath, string itemName) {
      ValidateUtilities.CheckArgumentNullOrEmpty(itemLocalPath, "itemLocalPath");
      ValidateUtilities.CheckArgumentNullOrEmpty(itemName, "itemName");
      var sourceControlUri = GetUriFromWorkingCopy(itemLocalPath);
      try {
        ValidateAccessibility(sourceControlUri);
      } catch (SourceControlOperationIllegalUrlException) {
        throw new SourceControlLockException(
          string.Format(new LocalizableString(ResourceManagerName, "SvnLockMessage.ItemNotFound"),
          itemName), itemName);
      }
      // The working-copy path is checked only after the item's accessibility check has run.
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri sourceControlRootUri = GetUriFromWorkingCopy(workingCopyPath);
      Collection<string> result = new Collection<string>();
      ExecuteSvnOperation(sourceControlRootUri, client => {
        foreach (var svnItem in GetSvnItems(client, sourceControlUri)) {
          if (Path.GetFileName(svnItem.Path).Equals("CommitLocker")) {
            continue;
          }
          if (svnItem.Lock != null) {
            var authDescriptor = GetAuthDescriptor(sourceControlUri);
            if (svnItem.Lock.Owner != authDescriptor.Login) {
              throw new SourceControlLockException(
                string.Format(new LocalizableString(ResourceManagerName, "SvnLockMessage.ItemIsLocked"),
                itemName, svnItem.Lock.Owner), itemName, svnItem.Lock.Owner);
            }
          }
          var localFilePath = GetLocalFilePath(svnItem.Uri, sourceControlRootUri, workingCopyPath);
          if (FileWrapper.Exists(localFilePath)) {
            result.Add(localFilePath);
            continue;
          }
          if (svnItem.Lock == null) {
            throw new SourceControlLockException(
              string.Format(
              new LocalizableString(ResourceManagerName, "SvnLockMessage.ItemOutOfDate"), itemName),
              itemName);
          }
        }
      });
      return result;
    }

    /// <summary>
    /// Virtual, so the unlock methods that call it can have it replaced.
    /// </summary>
    public virtual ICollection<string> GetLocalFilePathsLockedByCurrentUser(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      var lockedFiles = new List<string>();
      Uri sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      SourceControlAuthDescriptor authDescriptor = GetAuthDescriptor(sourceUri);
      ExecuteSvnOperation(sourceUri, client => {
        lockedFiles = GetLockedItems(client, workingCopyPath, authDescriptor).ToList();
      });
      return lockedFiles;
    }

    public int GetHeadRevisionNumber(Uri sourceControlUri) {
      ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceControlUri");
      int revisionNumber = 0;
      ExecuteSvnOperation(sourceControlUri, client => {
        revisionNumber = InternalGetHeadRevisionNumber(client, sourceControlUri);
      });
      return revisionNumber;
    }

    /// <summary>
    /// Structure first, then properties, because properties can only be set on versioned items, and
    /// the new ones are added in the first step.
    /// </summary>
    public void ApplySourceControlChanges(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      ActualizeSvnStructure(workingCopyPath, sourceUri);
      SetPropertyMimeType(workingCopyPath, sourceUri);
    }

    public void SetPropertyMimeType(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      Uri sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      SetPropertyMimeType(workingCopyPath, sourceUri);
    }

    /// <summary>
    /// Exists opens its own client, and the remote create then commits the directory right away
    /// with the given message.
    /// </summary>
    public void CreateDirectoryIfNotExist(Uri directoryUri, string logMessage = null) {
      if (!Exists(directoryUri)) {
        var args = CreateSvnCreateDirectoryArgs(logMessage);
        ExecuteSvnOperation(directoryUri, client => {
          client.RemoteCreateDirectory(directoryUri, args);
        });
      }
    }

    /// <summary>
    /// Checks every URI with its own Exists call, uses the first new URI for authentication and
    /// creates all new directories in one request.
    /// </summary>
    public void CreateDirectoriesIfNotExist(ISet<Uri> directoryUries, string logMessage = null) {
      ICollection<Uri> newDirectoryUries = directoryUries
        .Where(path => !Exists(path))
        .ToArray();
      if (newDirectoryUries.IsNotEmpty()) {
        Uri sourceUri = newDirectoryUries.ElementAt(0);
        var args = CreateSvnCreateDirectoryArgs(logMessage);
        ExecuteSvnOperation(sourceUri, (client) => {
          client.RemoteCreateDirectories(newDirectoryUries, args);
        });
      }
    }

    /// <summary>
    /// Does nothing without subscribers. Otherwise it clears the recorded paths and reports the
    /// full path of each conflicted status entry, leaving its resolution to the handlers.
    /// </summary>
    public void ProcessWorkingCopyConflicts(string workingCopyPath) {
      ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
      if (Conflict == null) {
        return;
      }
      var sourceUri = GetUriFromWorkingCopy(workingCopyPath);
      ExecuteSvnOperation(sourceUri, (client) => {
        ConflictPaths.Clear();
        foreach (var svnStatusEventArgs in SvnGetStatus(client, null, workingCopyPath)) {
          if (svnStatusEventArgs.Conflicted) {
            var filePath = svnStatusEventArgs.FullPath;
            Conflict(this, filePath);
  	      }
	    }
      });
    }

    #endregion

  }
}

namespace Norlelia.Core.Packages
{
	#region Imported Namespaces

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Threading;
	using global::Common.Logging;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Represents a class that manages sources control.
	/// </summary>
	/// <remarks>
	/// Not null properties checking for parameters all methods are invoked in manager.
	/// </remarks>
	internal sealed class SourceControlManager : ISourceControlManager {
		#region Fields

		private const string ResourceManagerName = "Norlelia.Core";
		/// <summary>
		/// With the defaults, a commit waits at most 180 × 500 ms = 90 seconds for another holder
		/// to release the commit lock.
		/// </summary>
		private int _maxCountCommitAttempt = 180;
		private int _nextCommitAttemptDelay = 500;
		private ICommitLockerManager _commitLockerManager;
		private readonly ISourceControlClient _client;

		/// <summary>
		/// Created empty on first access and never filled here.
		/// </summary>
		private ICollection<string> _conflictPaths;

		#endregion

		#region Init

		static readonly ILog _log = LogManager.GetLogger("Svn");

		#endregion

		#region Constructors

		public SourceControlManager(ISourceControlClient sourceControlClient) {
			ValidateUtilities.CheckArgumentNull(sourceControlClient, "sourceControlClient");
			_client = sourceControlClient;
		}

		#endregion

		#region Properties

		internal int MaxCountCommitAttempt {
			get { return _maxCountCommitAttempt; }
			set { _maxCountCommitAttempt = value; }
		}

		internal int NextCommitAttemptDelay {
			get { return _nextCommitAttemptDelay; }
			set { _nextCommitAttemptDelay = value; }
		}

		internal ICommitLockerManager CommitLockerManager {
			get { return _commitLockerManager ?? (_commitLockerManager = new CommitLockerManager()); }
			set { _commitLockerManager = value; }
		}

		internal ISourceControlClient Client {
			get { return _client; }
		}

		public ICollection<string> ConflictPaths {
			get { return _conflictPaths ?? (_conflictPaths = new Collection<string>()); }
		}

		#endregion

		#region Methods

		#region Private
		/// <summary>
		/// Side effect: when the folder is a working copy of a different URI, it is wiped and
		/// recreated, and false is returned so that the caller performs a fresh checkout.
		/// </summary>
		private bool GetIsWorkingCopyPathUnderSourceControl(Uri sourceUri, string targetWorkingCopyPath) {
			if (!_client.GetIsUnderSourceControl(targetWorkingCopyPath)) {
				return false;
			}
			Uri workingCopyUri = _client.GetUriFromWorkingCopy(targetWorkingCopyPath);
			if (!UriUtilities.EqualsIgnoreCase(sourceUri, workingCopyUri)) {
				PrepareWorkingCopyPath(targetWorkingCopyPath);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Attributes are reset first so that read-only files do not make the recursive delete
		/// fail. The result is always an empty, existing directory.
		/// </summary>
		private void PrepareWorkingCopyPath(string targetWorkingCopyPath) {
			if (Directory.Exists(targetWorkingCopyPath)) {
				FileUtilities.ResetAllAttributes(targetWorkingCopyPath);
				Directory.Delete(targetWorkingCopyPath, true);
			}
			Directory.CreateDirectory(targetWorkingCopyPath);
		}

		private int InternalCheckOut(Uri sourceUri, string targetWorkingCopyPath, int revisionNumber,
			bool useInfinityDepth) {
			// A checkout always starts from an empty folder, discarding any local content.
			PrepareWorkingCopyPath(targetWorkingCopyPath);
			return _client.CheckOut(sourceUri, targetWorkingCopyPath, revisionNumber, useInfinityDepth);
		}

		private int InternalUpdate(string targetWorkingCopyPath, int revisionNumber) {
			// Conflicts are processed before updating, so the update is not blocked by leftover
			// conflict state.
			_client.ProcessWorkingCopyConflicts(targetWorkingCopyPath);
			return _client.Update(targetWorkingCopyPath, revisionNumber, true);
		}

		/// <summary>
		/// Checks the repository, not the local disk.
		/// </summary>
		private bool GetIsCommitLockerExistsInSvn(string workingCopyPath) {
			Uri uri = _client.GetUriFromWorkingCopy(workingCopyPath);
			Uri filePathUri = CommitLockerManager.GetFilePathUri(uri);
			return _client.Exists(filePathUri);
		}

		/// <summary>
		/// If the locker file exists in the repository but not locally, the copy predates it and
		/// the commit is refused. Otherwise the file is created, added and given a MIME type, so
		/// that it goes in with the pending commit.
		/// </summary>
		private void PrepareCommitLocker(string workingCopyPath) {
			if (GetIsCommitLockerExistsInSvn(workingCopyPath)) {
				if (!CommitLockerManager.Exists(workingCopyPath)) {
					throw new SourceControlOutOfDateException(string.Format(new LocalizableString(ResourceManagerName,
						"SvnLockMessage.ItemNotFound"), CommitLockerManager.FileName));
				}
			} else {
				CommitLockerManager.Create(workingCopyPath);
				string filePath = CommitLockerManager.GetFilePath(workingCopyPath);
				_client.Add(filePath);
				_client.SetPropertyMimeType(filePath);
			}
		}

		/// <summary>
		/// Waits while anyone holds the lock, polling MaxCountCommitAttempt times before giving up.
		/// When the locker is not yet in the repository, as on the commit that first adds it, no
		/// lock is taken.
		/// </summary>
		private void StartCommitLock(string workingCopyPath) {
			string filePath = CommitLockerManager.GetFilePath(workingCopyPath);
			if (GetIsCommitLockerExistsInSvn(workingCopyPath)) {
				int attemptCounter = 0;
				while (_client.GetIsLocked(filePath)) {
					if (attemptCounter >= MaxCountCommitAttempt) {
						throw new SvnLockPackageException(new LocalizableString(ResourceManagerName,
							"SvnLockMessage.CommitLockerIsLocked"));
					}
					Thread.Sleep(NextCommitAttemptDelay);
					attemptCounter++;
				}
				// Commit-lock acquisition: the false argument differs from the true used by the
				// public Lock method.
				_client.Lock(filePath, false);
			}
		}

		/// <summary>
		/// Releases the lock only when the current user holds it, so a failed acquisition does not
		/// remove someone else's lock.
		/// </summary>
		private void EndCommitUnlock(string workingCopyPath) {
			string filePath = CommitLockerManager.GetFilePath(workingCopyPath);
			if (GetIsCommitLockerExistsInSvn(workingCopyPath) && _client.GetIsLockedByCurrentUser(filePath)) {
				_client.Unlock(filePath);
			}
		}

		/// <summary>
		/// Strictly greater: a working copy already at head passes.
		/// </summary>
		private bool GetIsHeadRevisionGreater(Uri sourceControlUri, int workingRevisionNumber) {
			return _client.GetHeadRevisionNumber(sourceControlUri) > workingRevisionNumber;
		}

		/// <summary>
		/// Only an illegal-URL error means absent; any other failure propagates to the caller.
		/// </summary>
		private bool ExistsPath(Uri sourceUri) {
			try {
				_client.ValidateAccessibility(sourceUri);
			} catch (SourceControlOperationIllegalUrlException) {
				return false;
			}
			return true;
		}

		#endregion


		#region ISourceControlManager Members

		public bool GetIsUpdateNeed(string workingCopyPath, int workingRevisionNumber) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			if (!FileUtilities.GetIsPathValid(workingCopyPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					workingCopyPath));
			}
			// Zero is accepted; only negative revisions are rejected.
			if (workingRevisionNumber < 0) {
				throw new InvalidObjectStateException(new LocalizableString(ResourceManagerName,
					"SourceControlManager.Exception.RevisionNumberCannotBeNegative"));
			}
			Uri sourceControlUri = _client.GetUriFromWorkingCopy(workingCopyPath);
			return GetIsHeadRevisionGreater(sourceControlUri, workingRevisionNumber);
		}

		/// <summary>
		/// Gets, upload or updates a working copy.
		/// </summary>
		/// <param name="sourceUri">Uri connection to source control.</param>
		/// <param name="targetWorkingCopyPath">Physical path of working copy.</param>
		/// <param name="revisionNumber">Revision number to be recovered.</param>
		/// <param name="useInfinityDepth">Flag of recursive unload. Default value is true.</param>
		/// <returns>Revision number for working copy.</returns>
		public int Update(Uri sourceUri, string targetWorkingCopyPath, int revisionNumber = 0,
			bool useInfinityDepth = true) {
			ValidateUtilities.CheckArgumentNull(sourceUri, "sourceUri");
			ValidateUtilities.CheckArgumentNullOrEmpty(targetWorkingCopyPath, "targetWorkingCopyPath");
			if (revisionNumber < 0) {
				throw new InvalidObjectStateException(new LocalizableString(ResourceManagerName,
					"SourceControlManager.Exception.RevisionNumberCannotBeNegative"));
			}
			if (!FileUtilities.GetIsPathValid(targetWorkingCopyPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					targetWorkingCopyPath));
			}
			// Accessibility is checked before the folder is inspected, so an unreachable source
			// never triggers the wipe in GetIsWorkingCopyPathUnderSourceControl.
			_client.ValidateAccessibility(sourceUri);
			// An update is done only when the folder is already a working copy of this exact URI;
			// otherwise a checkout replaces it.
			if (GetIsWorkingCopyPathUnderSourceControl(sourceUri, targetWorkingCopyPath)) {
				return InternalUpdate(targetWorkingCopyPath, revisionNumber);
			}
			return InternalCheckOut(sourceUri, targetWorkingCopyPath, revisionNumber, useInfinityDepth);
		}

		/// <summary>
		/// Rejects changes in working copy.
		/// </summary>
		/// <param name="workingCopyPath">Local path of working copy.</param>
		/// <returns>Result flag: true, if successful and false if unsuccessful.</returns>
		public bool Revert(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			return _client.Revert(workingCopyPath);
		}

		/// <summary>
		/// Returns a collection of directory names.
		/// </summary>
		/// <param name="sourceUri">Source control uri.</param>
		/// <returns>A collection of directory names.</returns>
		public IEnumerable<string> GetRootDirectories(Uri sourceUri) {
			ValidateUtilities.CheckArgumentNull(sourceUri, "sourceUri");
			return _client.GetRootDirectories(sourceUri);
		}

		/// <summary>
		/// Validates the source control uri.
		/// </summary>
		/// <param name="sourceUri">Source control uri.</param>
		/// <exception cref="SourceControlOperationIllegalUrlException">
		/// <paramref name="sourceUri"/> is invalid.
		/// </exception>
		public void ValidateAccessibility(Uri sourceUri) {
			ValidateUtilities.CheckArgumentNull(sourceUri, "sourceUri");
			_client.ValidateAccessibility(sourceUri);
		}

		/// <summary>
		/// Validates the source control working copy path.
		/// </summary>
		/// <param name="workingCopyPath">Source control working copy path.</param>
		/// <exception cref="SourceControlOperationIllegalUrlException">
		/// <paramref name="workingCopyPath"/> is invalid.
		/// </exception>
		public void ValidateAccessibility(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			_client.ValidateAccessibility(workingCopyPath);
		}

		/// <summary>
		/// Saves the authorisation data.
		/// </summary>
		/// <param name="sourceUri">Uri connection to source control.</param>
		/// <param name="login">Login to login to the source control.</param>
		/// <param name="password">Password to access the source control.</param>
		public void SaveAuthData(Uri sourceUri, string login, string password) {
			ValidateUtilities.CheckArgumentNull(sourceUri, "sourceUri");
			ValidateUtilities.CheckArgumentNullOrEmpty(login, "login");
			ValidateUtilities.CheckArgumentNullOrEmpty(password, "password");
			_client.SaveAuthData(sourceUri, login, password);
		}

		/// <summary>
		/// Commits the specified paths.
		/// </summary>
		/// <param name="workingCopyPath">Source control working copy path.</param>
		/// <param name="workingRevisionNumber">SVN local working copy revision number</param>
		/// <param name="logMessage">Defines message of pinned tag to SVN.</param>
		/// <returns>
		/// The revision of the commit. If the revision is not
		/// available, such as for some atomic commits on
		/// SVN 1.5 and lower, SVN_INVALID_REVNUM is returned.
		/// </returns>
		public int Commit(string workingCopyPath, int workingRevisionNumber, string logMessage = null) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			if (!FileUtilities.GetIsPathValid(workingCopyPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					workingCopyPath));
			}
			Uri uri = _client.GetUriFromWorkingCopy(workingCopyPath);
			_client.ValidateAccessibility(uri);
			// Runs outside the try, so a failure here does not trigger the unlock in finally.
			PrepareCommitLocker(workingCopyPath);
			try {
				StartCommitLock(workingCopyPath);
				// Checked after the lock is taken, so no other commit can land between this check
				// and the commit itself.
				if (GetIsHeadRevisionGreater(uri, workingRevisionNumber)) {
					throw new SourceControlOutOfDateException(new LocalizableString(ResourceManagerName,
						"SvnException.UpdateToHeadRevision"));
				}
				return _client.Commit(workingCopyPath, logMessage);
			}
			finally {
				EndCommitUnlock(workingCopyPath);
			}
		}

		/// <summary>
		/// Commits the specified paths.
		/// </summary>
		/// <param name="workingCopyPath">Source control working copy path.</param>
		/// <param name="paths">Paths to commit.</param>
		/// <param name="workingRevisionNumber">SVN local working copy revision number</param>
		/// <param name="logMessage">Defines message of pinned tag to SVN.</param>
		/// <returns>
		/// The revision of the commit. If the revision is not
		/// available, such as for some atomic commits on
		/// SVN 1.5 and lower, SVN_INVALID_REVNUM is returned.
		/// </returns>
		public int Commit(string workingCopyPath, IEnumerable<string> paths, int workingRevisionNumber,
			string logMessage = null) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			// The path list must be non-empty, and every entry is validated before any repository
			// work begins.
			ValidateUtilities.CheckArgumentNullOrEmpty(paths, "paths");
			if (!FileUtilities.GetIsPathValid(workingCopyPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					workingCopyPath));
			}
			foreach (string workingCopyPaths in paths) {
				if (!FileUtilities.GetIsPathValid(workingCopyPaths)) {
					throw new InvalidObjectStateException(string.Format(
						new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
						workingCopyPaths));
				}
			}
			Uri uri = _client.GetUriFromWorkingCopy(workingCopyPath);
			_client.ValidateAccessibility(uri);
			// Same lock-then-check-then-commit order as the single-path overload.
			PrepareCommitLocker(workingCopyPath);
			try {
				StartCommitLock(workingCopyPath);
				if (GetIsHeadRevisionGreater(uri, workingRevisionNumber)) {
					throw new SourceControlOutOfDateException(new LocalizableString(ResourceManagerName,
						"SvnException.UpdateToHeadRevision"));
				}
				return _client.Commit(workingCopyPath, paths, logMessage);
			}
			finally {
				EndCommitUnlock(workingCopyPath);
			}
		}

		/// <summary>
		/// Sends files and folders in specified working copy in source control.
		/// </summary>
		/// <param name="localPath">Source control working copy path.</param>
		/// <param name="sourceUri">Source control uri to import into.</param>
		/// <param name="logMessage">Defines message of pinned tag to SVN.</param>
		/// <returns>Revision number.</returns>
		/// <exception cref="SourceControlOperationIllegalUrlException">
		/// <paramref name="sourceUri"/> already exists.
		/// </exception>
		public int Import(string localPath, Uri sourceUri, string logMessage = null) {
			ValidateUtilities.CheckArgumentNull(sourceUri, "sourceUri");
			ValidateUtilities.CheckArgumentNullOrEmpty(localPath, "localPath");
			if (!FileUtilities.GetIsPathValid(localPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					localPath));
			}
			// Import refuses to overwrite an existing repository path.
			if (ExistsPath(sourceUri)) {
				throw new SourceControlOperationIllegalUrlException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.SourceControlPathExists"),
					sourceUri), sourceUri.ToString());
			}
			return _client.Import(localPath, sourceUri, logMessage);
		}

		/// <summary>
		/// Unlocks files and folders, that deleted in source control to the specified revision number.
		/// </summary>
		/// <param name="sourceUri">Source control uri.</param>
		/// <param name="revisionNumber">Revision number</param>
		/// <exception cref="SourceControlOperationIllegalUrlException">
		/// <paramref name="sourceUri"/> doesn't exist.
		/// </exception>
		public void UnlockDeletedItems(Uri sourceUri, int revisionNumber) {
			ValidateUtilities.CheckArgumentNull(sourceUri, "sourceUri");
			if (revisionNumber < 0) {
				throw new InvalidObjectStateException(new LocalizableString(ResourceManagerName,
					"SourceControlManager.Exception.RevisionNumberCannotBeNegative"));
			}
			_client.ValidateAccessibility(sourceUri);
			_client.UnlockDeletedItems(sourceUri, revisionNumber);
		}

		/// <summary>
		/// Returns flag that folder in sourceControlPath under source control if folder under source control return true.
		/// </summary>
		/// <param name="workingCopyPath">Path to working directory.</param>
		/// <returns>Folder under source control true or false.</returns>
		public bool GetIsUnderSourceControl(string workingCopyPath) {
			return _client.GetIsUnderSourceControl(workingCopyPath);
		}

		/// <summary>
		/// Removes all locks from the working copy.
		/// If path is a directory, this function operates recursively.
		/// </summary>
		/// <param name="workingCopyPath">Local working copy path</param>
		/// <returns>True if successfully finished, otherwise false</returns>
		public bool UnlockContent(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNull(workingCopyPath, "workingCopyPath");
			return _client.UnlockContent(workingCopyPath);
		}

		/// <summary>
		/// Removes all locks from the working copy.
		/// If path is a directory, this function operates recursively.
		/// </summary>
		/// <param name="workingCopyPaths">Local working copy paths</param>
		/// <returns>True if successfully finished, otherwise false</returns>
		public bool UnlockContent(ICollection<string> workingCopyPaths) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPaths, "workingCopyPaths");
			return _client.UnlockContent(workingCopyPaths);
		}

		/// <summary>
		/// Removes all locks from the working copy.
		/// </summary>
		/// <param name="localFilePaths">Locked file local paths</param>
		/// <returns>True if successfully finished, otherwise false</returns>
		public bool Unlock(ICollection<string> localFilePaths) {
			ValidateUtilities.CheckArgumentNullOrEmpty(localFilePaths, "localFilePaths");
			return _client.Unlock(localFilePaths);
		}

		/// <summary>
		/// Set locks to the working copy.
		/// </summary>
		/// <param name="localFilePaths">Local paths of locked files.</param>
		/// <returns>True if successfully finished, otherwise false.</returns>
		public bool Lock(ICollection<string> localFilePaths) {
			ValidateUtilities.CheckArgumentNullOrEmpty(localFilePaths, "localFilePaths");
			return _client.Lock(localFilePaths, true);
		}

		/// <summary>
		/// Get all local paths of locked files after successfull execution method Lock
		/// or files be locked, which are deleted from source control.
		/// </summary>
		/// <param name="workingCopyPath">Local working copy path</param>
		/// <param name="itemLocalPath">Local sources path.</param>
		/// <param name="itemName">Local sources name.</param>
		/// <returns>paths of locked files</returns>
		public ICollection<string> GetLocalFilePathsForLock(string workingCopyPath, string itemLocalPath, string itemName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			if (!FileUtilities.GetIsPathValid(workingCopyPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					workingCopyPath));
			}
			ValidateUtilities.CheckArgumentNullOrEmpty(itemLocalPath, "itemLocalPath");
			ValidateUtilities.CheckArgumentNull(itemName, "itemName");
			return _client.GetLocalFilePathsForLock(workingCopyPath, itemLocalPath, itemName);
		}

		/// <summary>
		/// Get all local paths of locked by current user files.
		/// </summary>
		/// <param name="workingCopyPath">Local working copy path</param>
		/// <returns>Paths of locked files</returns>
		public ICollection<string> GetLocalFilePathsLockedByCurrentUser(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			if (!FileUtilities.GetIsPathValid(workingCopyPath)) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(ResourceManagerName, "SourceControlManager.Exception.WorkingCopyPathIsNotValid"),
					workingCopyPath));
			}
			return _client.GetLocalFilePathsLockedByCurrentUser(workingCopyPath);
		}

		/// <summary>
		/// Get all local paths of locked by current user files.
		/// </summary>
		/// <param name="workingCopyPath">Local working copy path.</param>
		/// <returns>Paths of locked files.</returns>
		public IEnumerable<string> GetLockedFilesByCurrentUser(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			return _client.GetLockedFilesByCurrentUser(workingCopyPath);
		}

		/// <summary>
		/// Get all local paths of locked by current user files.
		/// </summary>
		/// <param name="workingCopyPath">Local working copy path</param>
		/// <returns>paths of locked files</returns>
		public IEnumerable<string> GetLockedInWorkingCopyFilesByCurrentUser(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			return _client.GetLocalFilePathsLockedByCurrentUser(workingCopyPath);
		}

		/// <summary>
		/// Checks if the package element is locked by another user.
		/// </summary>
		/// <param name="workingCopyPath">Working copy path.</param>
		/// <returns>Whether the package element is locked by another user: true, if successful and false if unsuccessful.</returns>
		public bool GetIsPackageElementHasForeignLock(string workingCopyPath) {
			// A path that is not under source control reports no foreign lock, and the client is
			// not asked about locks.
			return _client.GetIsUnderSourceControl(workingCopyPath) && _client.GetIsFilesHaveForeignLock(workingCopyPath);
		}

		/// <summary>
		/// Synchronizes locks from a remote repository.
		/// </summary>
		/// <param name="workingCopyPath">Local path of package directory in working copy.</param>
		[Obsolete("7.10.3 | Method is not in use and will be removed in upcoming builds")]
		public void SynchronizeUsersLocks(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			_client.SynchronizeUsersLocks(workingCopyPath);
		}

		/// <summary>
		/// Checks if the file exists in the repository source control.
		/// </summary>
		/// <param name="sourceControlFileUri">URI of the file to check.</param>
		/// <returns>Whether the file exists in the repository: true if exists, otherwise false.</returns>
		public bool Exists(Uri sourceControlFileUri) {
			ValidateUtilities.CheckArgumentNull(sourceControlFileUri, "sourceControlFileUri");
			return _client.Exists(sourceControlFileUri);
		}

		/// <summary>
		/// Checks whether the file is under version control and is locked by another user.
		/// </summary>
		/// <param name="localFilePath">The path to the file to be checked.</param>
		/// <returns>Whether the file is blocked, is under version control and blocked by another user.</returns>
		public bool GetIsLockedByOtherUser(string localFilePath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(localFilePath, "localFilePath");
			// A file that is not under source control is treated as not locked by another user.
			return _client.GetIsUnderSourceControl(localFilePath) && _client.GetIsLockedByOtherUser(localFilePath);
		}

		/// <summary>
		/// Applies changes resulting from the repository source control to the local working copy.
		/// </summary>
		/// <param name="workingCopyPath">The path to the local working copy.</param>
		public void ApplySourceControlChanges(string workingCopyPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(workingCopyPath, "workingCopyPath");
			_client.ApplySourceControlChanges(workingCopyPath);
		}

		/// <summary>
		/// Gets the head revision number of the specified source control URI.
		/// </summary>
		/// <param name="sourceControlUri">Source control URI.</param>
		/// <returns>Head revision number.</returns>
		public int GetHeadRevisionNumber(Uri sourceControlUri) {
			ValidateUtilities.CheckArgumentNull(sourceControlUri, "sourceControlUri");
			return _client.GetHeadRevisionNumber(sourceControlUri);
		}

		/// <summary>
		/// Creates a directory on the repository, if it doesn't exist.
		/// </summary>
		/// <param name="directoryUri">The directory path.</param>
		/// <param name="logMessage">Defines message of pinned tag to SVN.</param>
		public void CreateDirectoryIfNotExist(Uri directoryUri, string logMessage = null) {
			ValidateUtilities.CheckArgumentNull(directoryUri, "directoryUri");
			_client.CreateDirectoryIfNotExist(directoryUri, logMessage);
		}

		/// <summary>
		/// Creates a directories on the repository.
		/// </summary>
		/// <param name="directoryUries">The directory paths.</param>
		/// <param name="logMessage">Defines message of pinned tag to SVN.</param>
		public void CreateDirectoriesIfNotExist(ISet<Uri> directoryUries, string logMessage = null) {
			ValidateUtilities.CheckArgumentNull(directoryUries, "directoryUries");
			_client.CreateDirectoriesIfNotExist(directoryUries, logMessage);
		}

		#endregion

		#endregion
	}
}

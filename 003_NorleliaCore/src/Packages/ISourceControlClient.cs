/*
 * Wraps a version-control client that works with two kinds of location: remote repository Uris and
 * local working-copy paths. Most operations therefore come in a Uri form or a string-path form.
 * Checkout, update, commit and import return an int. Lock queries and lock or unlock calls return
 * bool, and several of them have both a single-path and a collection overload. Conflicts come
 * through the Conflict event as a string, not through return values, so a caller has to subscribe
 * before the operations it wants to observe.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;

	public interface ISourceControlClient
	{
		event EventHandler<string> Conflict;

		void ValidateAccessibility(Uri sourceControlUri);

		void ValidateAccessibility(string workingCopyPath);

		void SaveAuthData(Uri sourceUri, string login, string password);

		Uri GetUriFromWorkingCopy(string workingCopyPath);

		bool GetIsUnderSourceControl(string workingCopyPath);

		/// <summary>
		/// revisionNumber defaults to 0 and useInfinityDepth to true, so a call with only a Uri and
		/// a path uses both defaults; Update repeats the same pair of defaults.
		/// </summary>
		int CheckOut(Uri sourceControlUri, string workingCopyPath, int revisionNumber = 0,
			bool useInfinityDepth = true);

		int Update(string workingCopyPath, int revisionNumber = 0, bool useInfinityDepth = true);

		IEnumerable<string> GetRootDirectories(Uri sourceControlUri);

		int Commit(string workingCopyPath, string logMessage = null);

		int Commit(string workingCopyPath, IEnumerable<string> paths, string logMessage = null);

		int Import(string localPath, Uri sourceControlUri, string logMessage = null);

		void UnlockDeletedItems(Uri sourceControlUri, int revisionNumber);

		/// <summary>
		/// isForceLock defaults to false and both Lock overloads share it, while Unlock and
		/// UnlockContent take no such flag.
		/// </summary>
		bool Lock(ICollection<string> localFilePaths, bool isForceLock = false);

		bool Lock(string localFilePath, bool isForceLock = false);

		bool Unlock(ICollection<string> localFilePaths);

		bool Unlock(string localFilePath);

		bool UnlockContent(string workingCopyPath);

		bool UnlockContent(ICollection<string> workingCopyPaths);

		/// <summary>
		/// This method is deprecated and is not in use!
		/// It will be removed in upcoming builds
		/// </summary>
		/// <param name="workingCopyPath"></param>
		[Obsolete("7.10.3 | Method is not in use and will be removed in upcoming builds")]
		void SynchronizeUsersLocks(string workingCopyPath);

		bool Exists(Uri sourceControlFileUri);

		void Add(string workingCopyFilePath);

		bool GetIsLocked(string localFilePath);

		bool GetIsLockedByCurrentUser(string localFilePath);

		bool GetIsLockedByOtherUser(string localFilePath);

		ICollection<string> GetLocalFilePathsForLock(string workingCopyPath, string itemLocalPath, string itemName);

		ICollection<string> GetLocalFilePathsLockedByCurrentUser(string workingCopyPath);

		#region Methods: Obsolete

		bool GetIsFilesHaveForeignLock(string workingCopyPath);

		#endregion

		int GetHeadRevisionNumber(Uri sourceControlUri);

		bool Revert(string workingCopyPath);

		IEnumerable<string> GetLockedFilesByCurrentUser(string workingCopyPath);

		void ApplySourceControlChanges(string workingCopyPath);

		void SetPropertyMimeType(string workingCopyPath);

		void CreateDirectoryIfNotExist(Uri directoryUri, string logMessage = null);

		/// <summary>
		/// Takes an ISet, so the same directory Uri cannot appear twice in one call; logMessage
		/// defaults to null, as in CreateDirectoryIfNotExist.
		/// </summary>
		void CreateDirectoriesIfNotExist(ISet<Uri> directoryUries, string logMessage = null);

		void ProcessWorkingCopyConflicts(string workingCopyPath);
	}
}

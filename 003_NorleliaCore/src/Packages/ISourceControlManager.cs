/*
 * Describes a higher-level source-control layer that works with remote Uris and working-copy paths
 * and exposes a ConflictPaths collection. Unlike the client-level commit, both Commit overloads
 * here also take the caller's working revision number. Update takes a source Uri together with the
 * target working-copy path. GetIsUpdateNeed takes the same working revision number, so a caller
 * can check it before calling Update or Commit.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	public interface ISourceControlManager
	{
		#region Properties: Public
		/// <summary>
		/// Only a getter is declared, but as an ICollection the paths can still be read or changed
		/// through the collection itself.
		/// </summary>
		ICollection<string> ConflictPaths { get; }
		#endregion

		#region Methods: Public

		bool GetIsUpdateNeed(string workingCopyPath, int workingRevisionNumber);

		int Update(Uri sourceUri, string targetWorkingCopyPath, int revisionNumber = 0,
			bool useInfinityDepth = true);

		IEnumerable<string> GetRootDirectories(Uri sourceUri);

		void ValidateAccessibility(Uri sourceUri);

		void ValidateAccessibility(string workingCopyPath);

		void SaveAuthData(Uri sourceUri, string login, string password);

		int Commit(string workingCopyPath, int workingRevisionNumber, string logMessage = null);

		int Commit(string workingCopyPath, IEnumerable<string> paths, int workingRevisionNumber, string logMessage = null);

		int Import(string localPath, Uri sourceUri, string logMessage = null);

		void UnlockDeletedItems(Uri sourceUri, int revisionNumber);

		bool GetIsUnderSourceControl(string workingCopyPath);

		bool UnlockContent(string workingCopyPath);

		bool UnlockContent(ICollection<string> workingCopyPaths);

		bool Unlock(ICollection<string> localFilePaths);

		bool Revert(string workingCopyPath);

		/// <summary>
		/// Unlike the client's Lock, this takes no force flag and accepts only a collection of
		/// paths.
		/// </summary>
		bool Lock(ICollection<string> localFilePaths);

		ICollection<string> GetLocalFilePathsForLock(string workingCopyPath, string itemLocalPath, string itemName);

		ICollection<string> GetLocalFilePathsLockedByCurrentUser(string workingCopyPath);

		IEnumerable<string> GetLockedFilesByCurrentUser(string workingCopyPath);

		IEnumerable<string> GetLockedInWorkingCopyFilesByCurrentUser(string workingCopyPath);

		bool GetIsPackageElementHasForeignLock(string workingCopyPath);

		/// <summary>
		/// This method is deprecated and is not in use!
		/// It will be removed in upcoming builds
		/// </summary>
		/// <param name="workingCopyPath"></param>
		[Obsolete("7.10.3 | Method is not in use and will be removed in upcoming builds")]
		void SynchronizeUsersLocks(string workingCopyPath);

		bool Exists(Uri sourceControlFileUri);

		bool GetIsLockedByOtherUser(string localFilePath);

		void ApplySourceControlChanges(string workingCopyPath);

		int GetHeadRevisionNumber(Uri sourceControlUri);

		void CreateDirectoryIfNotExist(Uri directoryUri, string logMessage = null);

		void CreateDirectoriesIfNotExist(ISet<Uri> directoryUries, string logMessage = null);

		#endregion
	}
}

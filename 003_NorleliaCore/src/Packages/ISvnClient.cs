/*
 * Puts SharpSvn client operations behind a disposable interface. Each operation takes SharpSvn
 * argument objects, and all but GetUriFromWorkingCopy and Authenticate return bool. Results such
 * as info, lists, statuses, update and commit results come back through out parameters. Errors and
 * conflicts come through the SvnError and Conflict events, which carry SharpSvn event arguments.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using SharpSvn;
	using SharpSvn.Security;

	internal interface ISvnClient: IDisposable
	{
		SvnAuthentication Authentication { get; }

		event EventHandler<SvnErrorEventArgs> SvnError;

		event EventHandler<SvnConflictEventArgs> Conflict;

		bool Revert(string path, SvnRevertArgs args);

		bool Revert(ICollection<string> path, SvnRevertArgs args);

		Uri GetUriFromWorkingCopy(string path);

		/// <summary>
		/// Gives back one info entry; the overload with SvnInfoArgs fills a Collection instead of a
		/// single item.
		/// </summary>
		bool GetInfo(SvnTarget target, out SvnInfoEventArgs info);

		bool GetInfo(SvnTarget target, SvnInfoArgs args,
			out Collection<SvnInfoEventArgs> info);

		bool CheckOut(SvnUriTarget url, string path, SvnCheckOutArgs args);

		bool CheckOut(SvnUriTarget url, string path, SvnCheckOutArgs args, out SvnUpdateResult result);

		bool Update(string path, SvnUpdateArgs args, out SvnUpdateResult result);

		bool CleanUp(string path, SvnCleanUpArgs args);

		bool CreateDirectory(string path, SvnCreateDirectoryArgs args);

		bool CreateDirectory(string path);

		bool CreateDirectories(ICollection<string> paths, SvnCreateDirectoryArgs args);

		bool Resolve(string path, SvnAccept choice);

		/// <summary>
		/// Hands the repository id back through an out Guid alongside the bool result.
		/// </summary>
		bool TryGetRepositoryId(string path, out Guid id);

		bool GetList(SvnTarget target, SvnListArgs args,
			out Collection<SvnListEventArgs> list);

		bool GetList(SvnTarget target, out Collection<SvnListEventArgs> list);

		bool Commit(string path, SvnCommitArgs args, out SvnCommitResult result);

		bool Commit(ICollection<string> paths, SvnCommitArgs args, out SvnCommitResult result);

		bool Import(string path, Uri target, SvnImportArgs args, out SvnCommitResult result);

		/// <summary>
		/// Summaries are not returned; each one goes to summaryHandler, so the caller has to
		/// collect them inside that handler.
		/// </summary>
		bool DiffSummary(SvnTarget from, SvnTarget to, SvnDiffSummaryArgs args, EventHandler<SvnDiffSummaryEventArgs> summaryHandler);

		bool RemoteUnlock(ICollection<Uri> targets, SvnUnlockArgs args);

		bool Lock(ICollection<string> targets, SvnLockArgs args);

		bool Lock(string target, SvnLockArgs args);

		bool Move(string sourcePath, string toPath);

		bool Move(ICollection<string> sourcePaths, string toPath);

		bool Move(string sourcePath, string toPath, SvnMoveArgs args);

		bool Unlock(ICollection<string> targets, SvnUnlockArgs args);

		bool Unlock(string target, SvnUnlockArgs args);

		bool Unlock(string target);

		bool Unlock(ICollection<string> target);

		bool Update(string path, SvnUpdateArgs args);

		bool Resolve(string path, SvnAccept choice, SvnResolveArgs args);

		bool Add(string path);

		bool Delete(string path, SvnDeleteArgs svnDeleteArgs);

		bool SetProperty(string target, string propertyName, string value);

		bool GetStatus(string path, SvnStatusArgs args, out Collection<SvnStatusEventArgs> svnStatuses);

		bool GetStatus(string path, out Collection<SvnStatusEventArgs> svnStatuses);

		/// <summary>
		/// Works on repository Uris, not working-copy paths, as do RemoteCreateDirectories and
		/// RemoteUnlock.
		/// </summary>
		bool RemoteCreateDirectory(Uri path, SvnCreateDirectoryArgs args);

		bool RemoteCreateDirectories(ICollection<Uri> paths, SvnCreateDirectoryArgs args);

		void Authenticate(string login, string password);

		/// <summary>
		/// Takes a plain Uri, an int revision and a depth flag instead of SharpSvn types; the
		/// second overload also returns the checked-out revision through checkoutRevision.
		/// </summary>
		bool CheckOut(Uri sourceUri, string workingCopyPath, int revision, bool useInfinityDepth);

		bool CheckOut(Uri sourceUri, string workingCopyPath, int revision, bool useInfinityDepth, out int checkoutRevision);
	}
}

/*
 * Adapts the SharpSvn client to the ISvnClient interface and adds a few convenience operations for
 * checkout and login. SvnClientWrapper inherits SvnClient, so every explicit ISvnClient member
 * forwards straight to the inherited SharpSvn method on this object. Only the two public CheckOut
 * overloads go through the Instance property, which lets a caller-supplied ISvnClient receive the
 * prepared checkout arguments in place of this object. Authenticate changes the inherited
 * Authentication settings, so it should run before any remote operation that needs credentials.
 */
namespace Norlelia.Core.Packages
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Net;
    using SharpSvn;
    using SharpSvn.Security;

    /// <summary>
    /// The base class provides the real Subversion behaviour, and the interface lets callers
    /// substitute another client for the checkout path.
    /// </summary>
    internal class SvnClientWrapper : SvnClient, ISvnClient
    {
        /// <summary>
        /// Client that the public CheckOut overloads delegate to; it stays null when the
        /// parameterless constructor is used, until Instance first fills it.
        /// </summary>
        private ISvnClient _instance;

        /// <summary>
        /// Injects the client used by the public CheckOut overloads; the other ISvnClient members
        /// still run against this object's own base class.
        /// </summary>
        internal SvnClientWrapper(ISvnClient instance)
        {
            _instance = instance;
        }

        public SvnClientWrapper()
        {
        }

        /// <summary>
        /// Lazily falls back to this object when no client was injected, so checkout then runs
        /// through the explicit ISvnClient.CheckOut members below and on to SvnClient.
        /// </summary>
        private ISvnClient Instance => _instance ?? (_instance = this);

        /// <summary>
        /// Builds checkout arguments where revision 0 or below leaves the Revision property at its
        /// default, and useInfinityDepth false gives SvnDepth.Files, which fetches only the files
        /// directly inside the target folder; for example (5, false) yields revision 5 at Files
        /// depth.
        /// </summary>
        private static SvnCheckOutArgs CreateSvnCheckOutArgs(int revision = 0, bool useInfinityDepth = true)
        {
            var svnArgs = new SvnCheckOutArgs {
                Depth = useInfinityDepth ? SvnDepth.Infinity : SvnDepth.Files
            };
            if (revision > 0) {
                svnArgs.Revision = new SvnRevision(revision);
            }
            return svnArgs;
        }

        public void Authenticate(string login, string password)
        {
            // Clears the existing authentication settings first, so credentials from an earlier
            // call do not mix with the new ones.
            Authentication.Clear();
            Authentication.DefaultCredentials = new NetworkCredential(login, password);
            // Registers a handler for server certificates that fail validation: it accepts none of
            // the failures and does not store the decision, so such a certificate is rejected on
            // every connection.
            Authentication.SslServerTrustHandlers += (sender, args) =>
            {
                args.AcceptedFailures = SvnCertificateTrustFailures.None;
                args.Save = false;
            };
        }

        /// <summary>
        /// Same checkout as the overload below, but the revision actually checked out is not
        /// reported.
        /// </summary>
        [Obsolete("Use CheckOut(Uri sourceUri, string workingCopyPath, int revision, bool useInfinityDepth, out int checkoutRevison) instead.")]
        public bool CheckOut(Uri sourceUri, string workingCopyPath, int revision, bool useInfinityDepth)
        {
            var svnArgs = CreateSvnCheckOutArgs(revision, useInfinityDepth);
            return Instance.CheckOut(sourceUri, workingCopyPath, svnArgs);
        }

        public bool CheckOut(Uri sourceUri, string workingCopyPath, int revision, bool useInfinityDepth, out int checkoutRevison)
        {
            // Stays -1 when the result carries no revision.
            checkoutRevison = -1;
            SvnUpdateResult result;
            var svnArgs = CreateSvnCheckOutArgs(revision, useInfinityDepth);
            var action = Instance.CheckOut(sourceUri, workingCopyPath, svnArgs, out result);
            // The result's Revision is a long and is narrowed to int here; for example, a checkout
            // with revision 0 that lands on revision 1234 sets checkoutRevison to 1234.
            if (result.HasRevision) {
                checkoutRevison = (int)result.Revision;
            }
            // Returns the success flag from the underlying checkout, whether or not a revision was
            // reported.
            return action;
        }

        #region ISvnClient implementation

        /// <summary>
        /// These explicit members map each interface call onto the SvnClient member of the same
        /// name on this object, including its events, and do not go through _instance.
        /// </summary>
        SvnAuthentication ISvnClient.Authentication => Authentication;

        event EventHandler<SvnErrorEventArgs> ISvnClient.SvnError
        {
            add => SvnError += value;
            remove => SvnError -= value;
        }

        event EventHandler<SvnConflictEventArgs> ISvnClient.Conflict
        {
            add => Conflict += value;
            remove => Conflict -= value;
        }

        bool ISvnClient.Revert(string path, SvnRevertArgs args) => Revert(path, args);

        bool ISvnClient.Revert(ICollection<string> path, SvnRevertArgs args) => Revert(path, args);

        Uri ISvnClient.GetUriFromWorkingCopy(string path) => GetUriFromWorkingCopy(path);

        bool ISvnClient.GetInfo(SvnTarget target, out SvnInfoEventArgs info) => GetInfo(target, out info);

        bool ISvnClient.GetInfo(SvnTarget target, SvnInfoArgs args,
            out Collection<SvnInfoEventArgs> info) => GetInfo(target, args, out info);

        bool ISvnClient.CheckOut(SvnUriTarget url, string path, SvnCheckOutArgs args) => CheckOut(url, path, args);

        bool ISvnClient.CheckOut(SvnUriTarget url, string path,
            SvnCheckOutArgs args, out SvnUpdateResult result) => CheckOut(url, path, args, out result);

        bool ISvnClient.Update(string path, SvnUpdateArgs args, out SvnUpdateResult result) =>
            Update(path, args, out result);

        bool ISvnClient.Update(string path, SvnUpdateArgs args) => Update(path, args);

        bool ISvnClient.CleanUp(string path, SvnCleanUpArgs args) => CleanUp(path, args);

        bool ISvnClient.CreateDirectory(string path, SvnCreateDirectoryArgs args) => CreateDirectory(path, args);

        bool ISvnClient.CreateDirectory(string path) => CreateDirectory(path);

        bool ISvnClient.CreateDirectories(ICollection<string> paths, SvnCreateDirectoryArgs args) =>
            CreateDirectories(paths, args);

        bool ISvnClient.Resolve(string path, SvnAccept choice) => Resolve(path, choice);

        bool ISvnClient.Resolve(string path, SvnAccept choice, SvnResolveArgs args) =>
            Resolve(path, choice, args);

        bool ISvnClient.TryGetRepositoryId(string path, out Guid id) => TryGetRepositoryId(path, out id);

        bool ISvnClient.GetList(SvnTarget target, SvnListArgs args,
            out Collection<SvnListEventArgs> list) => GetList(target, args, out list);

        bool ISvnClient.GetList(SvnTarget target, out Collection<SvnListEventArgs> list) =>
            GetList(target, out list);

        bool ISvnClient.Commit(string path, SvnCommitArgs args,
            out SvnCommitResult result) => Commit(path, args, out result);

        bool ISvnClient.Commit(ICollection<string> paths, SvnCommitArgs args,
            out SvnCommitResult result) => Commit(paths, args, out result);

        bool ISvnClient.Import(string path, Uri target, SvnImportArgs args,
            out SvnCommitResult result) => Import(path, target, args, out result);

        bool ISvnClient.DiffSummary(SvnTarget from, SvnTarget to, SvnDiffSummaryArgs args,
            EventHandler<SvnDiffSummaryEventArgs> summaryHandler) => DiffSummary(from, to, args, summaryHandler);

        bool ISvnClient.RemoteUnlock(ICollection<Uri> targets, SvnUnlockArgs args) =>
            RemoteUnlock(targets, args);

        bool ISvnClient.Lock(ICollection<string> targets, SvnLockArgs args) => Lock(targets, args);

        bool ISvnClient.Lock(string target, SvnLockArgs args) => Lock(target, args);

        bool ISvnClient.Move(string sourcePath, string toPath) => Move(sourcePath, toPath);

        bool ISvnClient.Move(ICollection<string> sourcePaths, string toPath) => Move(sourcePaths, toPath);

        bool ISvnClient.Move(string sourcePath, string toPath, SvnMoveArgs args) =>
            Move(sourcePath, toPath, args);

        bool ISvnClient.Unlock(ICollection<string> targets, SvnUnlockArgs args) => Unlock(targets, args);

        bool ISvnClient.Unlock(string target, SvnUnlockArgs args) => Unlock(target, args);

        bool ISvnClient.Unlock(string target) => Unlock(target);

        bool ISvnClient.Unlock(ICollection<string> target) => Unlock(target);

        bool ISvnClient.Add(string path) => Add(path);

        bool ISvnClient.Delete(string path, SvnDeleteArgs svnDeleteArgs) => Delete(path, svnDeleteArgs);

        bool ISvnClient.SetProperty(string target, string propertyName, string value) =>
            SetProperty(target, propertyName, value);

        bool ISvnClient.GetStatus(string path, SvnStatusArgs args,
            out Collection<SvnStatusEventArgs> svnStatuses) => GetStatus(path, args, out svnStatuses);

        bool ISvnClient.GetStatus(string path, out Collection<SvnStatusEventArgs> svnStatuses) =>
            GetStatus(path, out svnStatuses);

        bool ISvnClient.RemoteCreateDirectory(Uri path, SvnCreateDirectoryArgs args) =>
            RemoteCreateDirectory(path, args);

        bool ISvnClient.RemoteCreateDirectories(ICollection<Uri> paths, SvnCreateDirectoryArgs args) =>
            RemoteCreateDirectories(paths, args);

        #endregion
    }
}

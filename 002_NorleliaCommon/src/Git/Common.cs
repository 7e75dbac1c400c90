namespace Norlelia.Common.Git {
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	///  Provides the methods needed when implementing an Odb
	///  backend.
	/// </summary>
	public interface IGitOdbBackend
	{
		/// <summary>
		/// Equals, GetHashCode, GetType and ToString here and in the interfaces below add no work
		/// for implementers: every class or struct already gets public versions of them from
		/// System.Object, and those satisfy the interface.
		/// </summary>
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
		bool Exists(IGitObjectId id);
		/// <summary>
		/// Implementations have to assign every out parameter on every return path, including
		/// failing ones, or they will not compile.
		/// </summary>
		int ExistsPrefix(string shortSha, out IGitObjectId found);
		int ForEach(IGitOdbBackend_ForEachCallback callback);
		int Read( IGitObjectId id, out UnmanagedMemoryStream data, out GitObjectType objectType);
		int ReadHeader( IGitObjectId id, out int length, out GitObjectType objectType);
		int ReadPrefix( string shortSha, out IGitObjectId oid, out UnmanagedMemoryStream data, out GitObjectType objectType);
		int ReadStream( IGitObjectId id, out IGitOdbBackendStream stream);
		int Write( IGitObjectId id, Stream dataStream, long length, GitObjectType objectType);
		int WriteStream( long length, GitObjectType objectType, out IGitOdbBackendStream stream);
	}

	/// <summary>
	///  Represents a streaming backend.
	/// </summary>
	public interface IGitOdbBackendStream
	{
		bool CanRead { get; }
		bool CanWrite { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		int Read( Stream dataStream, long length);
		string ToString();
		int Write( Stream dataStream, long length);
	}

	/// <summary>
	///  A packbuilder
	/// </summary>
	public interface IGitPackBuilder
	{
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Option parameters for Git pack builder.
	/// </summary>
	public interface IGitPackBuilderOptions
	{
		int MaximumNumberOfThreads { get; }
		string PackDirectoryPath { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Results after a packbuilder has been written.
	/// </summary>
	public interface IGitPackBuilderResults
	{
		long WrittenObjectsCount { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents a collection of patch entry changes.
	/// </summary>
	public interface IGitPatch : IEnumerable<IGitPatchEntryChanges>, IEnumerable
	{
		/// <summary>
		/// Dispose is declared directly rather than inherited from IDisposable. A using statement
		/// therefore will not accept a value typed as IGitPatch, and callers have to call Dispose
		/// themselves, for example in a finally block.
		/// </summary>
		IGitPatchEntryChanges this[string path] { get; }
		void Dispose();
		bool Equals(object obj);
		string Content { get; }
		int LinesAdded { get; }
		int LinesDeleted { get; }
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  <para>Represents changes between 2 objects</para>
	/// <para>@see IGitPatch</para>
	/// </summary>
	public interface IGitPatchEntryChanges
	{
		List<IGitLine> AddedLines { get; }
		List<IGitLine> DeletedLines { get; }
		bool Equals(object obj);
		int GetHashCode();
		bool IsBinaryComparison { get; }
		int LinesAdded { get; }
		int LinesDeleted { get; }
		GitMode Mode { get; }
		IGitObjectId Oid { get; }
		GitMode OldMode { get; }
		IGitObjectId OldOid { get; }
		string OldPath { get; }
		string Patch { get; }
		string Path { get; }
		GitChangeKind Status { get; }
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  <para>Represents a collection of content change statistics.</para>
	/// <para>@see IGitPatch</para>
	/// </summary>
	public interface IGitPatchStats : IEnumerable<IGitContentChangeStats>, IEnumerable
	{
		IGitContentChangeStats this[string path] { get; }
		/// <summary>
		/// As with IGitPatch, this type does not derive from IDisposable, so Dispose has to be
		/// called explicitly.
		/// </summary>
		void Dispose();
		bool Equals(object obj);
		int GetHashCode();
		int TotalLinesAdded { get; }
		int TotalLinesDeleted { get; }
		Type GetType();
		string ToString();
	}

	public interface IGitProxyOptions
	{
		IGitHandlers_CertificateCheckHandler CertificateCheck { get; }
		IGitHandlers_CredentialsHandler CredentialsProvider { get; }
		bool Equals(object obj);
		int GetHashCode();
		GitProxyType ProxyType { get; }
		string Url { get; }
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Options for client side pull command
	/// </summary>
	public interface IGitPullOptions
	{
		IGitFetchOptions FetchOptions { get; }
		IGitMergeOptions MergeOptions { get; }
	}

	/// <summary>
	///  Options for client side push command
	/// </summary>
	public interface IGitPushOptions
	{
		IGitHandlers_CertificateCheckHandler CertificateCheck { get; }
		/// <summary>
		/// This is a plain Func, not IGitHandlers_CredentialsHandler as used by IGitProxyOptions.
		/// One cannot be assigned to the other directly; a handler has to be wrapped in a lambda
		/// first.
		/// </summary>
		Func<string, string, GitSupportedCredentialTypes, IGitCredentials> CredentialsProvider { get; }
		string[] CustomHeaders { get; }
		IGitHandlers_PrePushHandler OnNegotiationCompletedBeforePush { get; }
		IGitHandlers_PackBuilderProgressHandler OnPackBuilderProgress { get; }
		IGitHandlers_PushStatusErrorHandler OnPushStatusError { get; }
		IGitHandlers_PushTransferProgressHandler OnPushTransferProgress { get; }
		int PackbuilderDegreeOfParallelism { get; }
		IGitProxyOptions ProxyOptions { get; }
	}

	/// <summary>
	///  Result of a client side push command
	/// </summary>
	public interface IGitPushResult
	{
		bool HasErrors { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Status error of a client side push command
	/// </summary>
	public interface IGitPushStatusError
	{
		string Message { get; }
		string Reference { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents a client side push update object - contains information about each ref before and after a push.
	/// </summary>
	public interface IGitPushUpdate
	{
		IGitObjectId DestinationObjectId { get; }
		string DestinationRefName { get; }
		IGitObjectId SourceObjectId { get; }
		string SourceRefName { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Exposes handles to working with a rebase in progress
	/// </summary>
	public interface IGitRebase
	{
		void Abort();
		bool Equals(object obj);
		long GetCurrentStepIndex();
		int GetHashCode();
		long GetTotalStepCount();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Options when performing a rebase
	/// </summary>
	public interface IGitRebaseOptions
	{
		GitCheckoutNotifyFlags CheckoutNotifyFlags { get; }
		GitCheckoutFileConflictStrategy FileConflictStrategy { get; }
		IGitHandlers_CheckoutNotifyHandler OnCheckoutNotify { get; }
		IGitHandlers_CheckoutProgressHandler OnCheckoutProgress { get; }
		IGitHandlers_RebaseStepCompletedHandler RebaseStepCompleted { get; }
		IGitHandlers_RebaseStepStartingHandler RebaseStepStarting { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Results when performing a rebase
	/// </summary>
	public interface IGitRebaseResult
	{
		long CompletedStepCount { get; }
		IGitRebaseStepInfo CurrentStepInfo { get; }
		GitRebaseStatus Status { get; }
		long TotalStepCount { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	public interface IGitRebaseStepInfo
	{
		IGitCommit Commit { get; }
		GitRebaseStepOperation Type { get; }
		bool Equals(object obj);
		int GetHashCode();
		/// <summary>
		/// This returns System.Type. It has nothing to do with the Type property above, which is a
		/// GitRebaseStepOperation.
		/// </summary>
		System.Type GetType();
		string ToString();
	}

	/// <summary>
	///  <para>Represents a refspec used in a remote.</para>
	/// <para>@see IGitRemote</para>
	/// </summary>
	public interface IGitRefSpec
	{
		string Destination { get; }
		bool DestinationMatches( string reference);
		bool Equals(object obj);
		bool ForceUpdate { get; }
		int GetHashCode();
		Type GetType();
		string ReverseTransform( string reference);
		string Source { get; }
		string Specification { get; }
		bool SourceMatches( string reference);
		string ToString();
		string Transform( string reference);
	}

	/// <summary>
	///  Represents a collection of <see cref='IGitRefSpec'/>
	/// </summary>
	public interface IGitRefSpecCollection : IEnumerable<IGitRefSpec>, IEnumerable
	{
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents a reference in the Git repository
	/// </summary>
	public interface IGitReference
	{
		string CanonicalName { get; }
		bool Equals(object obj);
		int GetHashCode();
		bool IsLocalBranch { get; }
		bool IsNote { get; }
		bool IsRemoteTrackingBranch { get; }
		bool IsTag { get; }
		string TargetIdentifier { get; }
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Provides methods for working with <see cref='IGitReference'/>
	/// </summary>
	public interface IGitReferenceCollection : IEnumerable<IGitReference>, IEnumerable
	{
		IGitReference Head { get; }
		IGitReference this[string name] { get; }
		/// <summary>
		/// A null second argument matches the string, IGitObjectId and IGitReference overloads
		/// equally and will not compile without a cast. A null third argument picks the logMessage
		/// overload, because null cannot convert to bool.
		/// </summary>
		IGitReference Add( string name, string canonicalRefNameOrObjectish);
		IGitReference Add( string name, IGitObjectId targetId);
		IGitReference Add( string name, IGitReference targetRef);
		IGitReference Add( string name, string canonicalRefNameOrObjectish, string logMessage);
		IGitReference Add( string name, string canonicalRefNameOrObjectish, bool allowOverwrite);
		IGitReference Add( string name, IGitObjectId targetId, string logMessage);
		IGitReference Add( string name, IGitObjectId targetId, bool allowOverwrite);
		IGitReference Add( string name, IGitReference targetRef, string logMessage);
		IGitReference Add( string name, IGitReference targetRef, bool allowOverwrite);
		IGitReference Add( string name, string canonicalRefNameOrObjectish, string logMessage, bool allowOverwrite);
		IGitReference Add( string name, IGitObjectId targetId, string logMessage, bool allowOverwrite);
		IGitReference Add( string name, IGitReference targetRef, string logMessage, bool allowOverwrite);
		/// <summary>
		/// Passing an IGitCommit[] or nothing at all binds to the params overload; an empty call
		/// passes a zero-length array, not null. A List or other sequence binds to the IEnumerable
		/// overload.
		/// </summary>
		void RewriteHistory( IGitRewriteHistoryOptions options,  params IGitCommit[] commitsToRewrite);
		void RewriteHistory( IGitRewriteHistoryOptions options,  IEnumerable<IGitCommit> commitsToRewrite);
		IEnumerable<IGitReference> ReachableFrom( IEnumerable<IGitCommit> targets);
		IEnumerable<IGitReference> ReachableFrom( IEnumerable<IGitReference> refSubset,  IEnumerable<IGitCommit> targets);
		bool Equals(object obj);
		IEnumerable<IGitReference> FromGlob( string pattern);
		int GetHashCode();
		Type GetType();
		IGitReflogCollection Log( string canonicalName);
		IGitReflogCollection Log( IGitReference reference);
		void Remove( string name);
		void Remove( IGitReference reference);
		/// <summary>
		/// A null first argument matches both the string and IGitReference overloads and needs a
		/// cast. A null third argument resolves to logMessage rather than allowOverwrite.
		/// </summary>
		IGitReference Rename( string currentName, string newName);
		IGitReference Rename( IGitReference reference, string newName);
		IGitReference Rename( IGitReference reference, string newName, string logMessage);
		IGitReference Rename( string currentName, string newName, bool allowOverwrite);
		IGitReference Rename( string currentName, string newName, string logMessage);
		IGitReference Rename( IGitReference reference, string newName, bool allowOverwrite);
		IGitReference Rename( IGitReference reference, string newName, string logMessage, bool allowOverwrite);
		IGitReference Rename( string currentName, string newName, string logMessage, bool allowOverwrite);
		string ToString();
		/// <summary>
		/// A null second argument is ambiguous across the string, IGitObjectId and IGitReference
		/// overloads. A string first argument selects the overload that looks the reference up by
		/// name instead of taking an IGitReference.
		/// </summary>
		IGitReference UpdateTarget( IGitReference directRef,  string objectish);
		IGitReference UpdateTarget( string name,  string canonicalRefNameOrObjectish);
		IGitReference UpdateTarget( IGitReference directRef,  IGitObjectId targetId);
		IGitReference UpdateTarget( IGitReference symbolicRef,  IGitReference targetRef);
		IGitReference UpdateTarget( IGitReference directRef,  IGitObjectId targetId, string logMessage);
		IGitReference UpdateTarget( IGitReference directRef,  string objectish, string logMessage);
		IGitReference UpdateTarget( string name,  string canonicalRefNameOrObjectish, string logMessage);
		IGitReference UpdateTarget( IGitReference symbolicRef,  IGitReference targetRef, string logMessage);
	}

	/// <summary>
	///  Defines if the target instance implements IGitReference, or if it's wrapper.
	/// </summary>
	/// <typeparam name="TObject">The type that contains the valid IGitReference object.</typeparam>
	public interface IGitReferenceWrapper<TObject>
	{
		string CanonicalName { get; }
		string FriendlyName { get; }
		IGitReference Reference { get; }
		Type GetType();
	}

	/// <summary>
	///  Represents a collection of <see cref='IGitReflogEntry'/>
	/// </summary>
	public interface IGitReflogCollection : IEnumerable<IGitReflogEntry>, IEnumerable
	{
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents a reflog entry
	/// </summary>
	public interface IGitReflogEntry
	{
		IGitSignature Committer { get; }
		IGitObjectId From { get; }
		string Message { get; }
		IGitObjectId To { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents a remote in Git
	/// </summary>
	public interface IGitRemote
	{
		bool AutomaticallyPruneOnFetch { get; }
		IEnumerable<IGitRefSpec> FetchRefSpecs { get; }
		string Name { get; }
		IEnumerable<IGitRefSpec> PushRefSpecs { get; }
		string PushUrl { get; }
		IEnumerable<IGitRefSpec> RefSpecs { get; }
		GitTagFetchMode TagFetchMode { get; }
		string Url { get; }
		/// <summary>
		/// Dispose is declared here without IDisposable, so a using statement cannot take an
		/// IGitRemote directly.
		/// </summary>
		void Dispose();
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Methods for working with <see cref='IGitRemote'/>
	/// </summary>
	public interface IGitRemoteCollection : IEnumerable<IGitRemote>, IEnumerable
	{
		IGitRemote this[string name] { get; }
		IGitRemote Add( string name,  string url);
		IGitRemote Add( string name,  string url, string fetchRefSpec);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		void Remove( string name);
		string ToString();
		IGitRemote Rename( string name,  string newName);
		IGitRemote Rename( string name,  string newName,  IGitHandlers_RemoteRenameFailureHandler callback);
		/// <summary>
		/// actions is a params array, so a call with no actions is legal and passes an empty array.
		/// </summary>
		void Update( string remote, params Action<IGitRemoteUpdater>[] actions);
	}

	/// <summary>
	///  Updates remote settings
	/// </summary>
	public interface IGitRemoteUpdater
	{
		/// <summary>
		/// The refspecs are changed by editing these collections in place. PushUrl, TagFetchMode
		/// and Url can only be set through this interface, never read back.
		/// </summary>
		ICollection<string> FetchRefSpecs { get; }
		ICollection<string> PushRefSpecs { get; }
		string PushUrl { set; }
		GitTagFetchMode TagFetchMode { set; }
		string Url { set; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents the details of a rename of a file
	/// </summary>
	public interface IGitRenameDetails
	{
		string NewFilePath { get; }
		string OldFilePath { get; }
		int Similarity { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	/// Unlike IGitPatch and IGitRemote, this interface derives from IDisposable, so a using
	/// statement can scope it.
	/// </summary>
	public interface IGitRepository : IDisposable
	{
		string WorkingDirectory { get; }
		IGitBranch Head { get; }
		IGitBranchCollection Branches { get; }
		IGitIQueryableCommitLog Commits { get; }
		IGitConfiguration Config { get; }
		IGitDiff Diff { get; }
		IGitIgnore Ignore { get; }
		IGitIndex Index { get; }
		IGitRepositoryInformation Info { get; }
		IGitNetwork Network { get; }
		IGitNoteCollection Notes { get; }
		IGitObjectDatabase ObjectDatabase { get; }
		IGitRebase Rebase { get; }
		IGitReferenceCollection Refs { get; }
		IGitStashCollection Stashes { get; }
		IGitSubmoduleCollection Submodules { get; }
		IGitTagCollection Tags { get; }
		IGitWorktreeCollection Worktrees { get; }

		string GetHeadCanonicalName();
		string GetHeadFriendlyName();
		string GetHeadCommitSha();
		void Stage(string pathSpec);
		IGitCommit Commit(string message, IGitSignature author, IGitSignature committer);
		IGitCommit LookupCommit(string sha);
		IReadOnlyCollection<IGitBranch> GetBranches();
		IReadOnlyCollection<IGitCommit> GetCommits();
		IGitRepositoryStatus GetStatus();
		/// <summary>
		/// refSpecs is a sequence, so callers can pass any IEnumerable, including an empty one.
		/// </summary>
		void Fetch(string remoteName, IEnumerable<string> refSpecs, IGitFetchOptions options, string logMessage);
		IGitMergeResult Pull(IGitSignature merger, IGitPullOptions options);
		void Push(string remoteName, string pushRefSpec, IGitPushOptions options);
	}

	public interface IGitRepositoryFactory
	{
		IGitRepository CreateRepository(string path);
		string DiscoverRepository(string path);
		bool IsRepository(string path);
		string InitRepository(string path);
		string InitRepository(string path, bool isBare);
		string CloneRepository(string sourceUrl, string workdirPath);
		string CloneRepository(string sourceUrl, string workdirPath, IGitCloneOptions options);
		IEnumerable<IGitReference> ListRemoteReferences(string url);
		IEnumerable<IGitReference> ListRemoteReferences(string url, IGitProxyOptions proxyOptions);
		IEnumerable<IGitReference> ListRemoteReferences(string url, IGitHandlers_CredentialsHandler credentialsProvider);
		IEnumerable<IGitReference> ListRemoteReferences(string url, IGitHandlers_CredentialsHandler credentialsProvider, IGitProxyOptions proxyOptions);
		/// <summary>
		/// The time is a DateTimeOffset, so the signature keeps the offset from UTC as well as the
		/// instant.
		/// </summary>
		IGitSignature CreateSignature(string name, string email, DateTimeOffset when);
	}

	/// <summary>
	///  Information about the repository
	/// </summary>
	public interface IGitRepositoryInformation
	{
		GitCurrentOperation CurrentOperation { get; }
		bool IsBare { get; }
		bool IsHeadDetached { get; }
		bool IsHeadUnborn { get; }
		bool IsShallow { get; }
		string Message { get; }
		string Path { get; }
		string WorkingDirectory { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}


	/// <summary>
	///  Information about the repository during a clone operation
	/// </summary>
	public interface IGitRepositoryOperationContext
	{
		string ParentRepositoryPath { get; }
		int RecursionDepth { get; }
		string RemoteUrl { get; }
		string RepositoryPath { get; }
		string SubmoduleName { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  <para>Configuration information for the repository.</para>
	/// <para>@see IGitRepository</para>
	/// </summary>
	public interface IGitRepositoryOptions
	{
		IGitIdentity Identity { get; }
		string IndexPath { get; }
		string WorkingDirectoryPath { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Represents a collection of StatusEntries
	/// </summary>
	public interface IGitRepositoryStatus : IEnumerable<IGitStatusEntry>, IEnumerable
	{
		bool IsDirty { get; }
		IGitStatusEntry this[ string path] { get; }
		IEnumerable<IGitStatusEntry> Added { get; }
		/// <summary>
		/// Entries exposes Count, while the category views below are plain IEnumerable, so counting
		/// one of them means enumerating it.
		/// </summary>
		IReadOnlyCollection<IGitStatusEntry> Entries { get; }
		IEnumerable<IGitStatusEntry> Ignored { get; }
		IEnumerable<IGitStatusEntry> Missing { get; }
		IEnumerable<IGitStatusEntry> Modified { get; }
		IEnumerable<IGitStatusEntry> Removed { get; }
		IEnumerable<IGitStatusEntry> RenamedInIndex { get; }
		IEnumerable<IGitStatusEntry> RenamedInWorkDir { get; }
		IEnumerable<IGitStatusEntry> Staged { get; }
		IEnumerable<IGitStatusEntry> Unaltered { get; }
		IEnumerable<IGitStatusEntry> Untracked { get; }
	}

	public interface IGitRevertOptions
	{
		bool CommitOnSuccess { get; }
		bool FailOnConflict { get; }
		bool FindRenames { get; }
		bool IgnoreWhitespaceChange { get; }
		int Mainline { get; }
		bool SkipReuc { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
	public interface IGitRevertResult
	{
		IGitCommit Commit { get; }
		GitRevertStatus Status { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  These are the options passed to the <see cref='IGitReferenceCollection.RewriteHistory(IGitRewriteHistoryOptions, IEnumerable{IGitCommit})'/> method
	/// </summary>
	public interface IGitRewriteHistoryOptions
	{
		string BackupRefsNamespace { get; }
		Action<Exception> OnError { get; }
		Action OnSucceeding { get; }
		bool PrettifyMessages { get; }
		bool PruneEmptyCommits { get; }
		Func<string, bool, string, string> TagNameRewriter { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  This class is a minimal set of the actions that must be implemented
	///  when writing a custom smart subtransport that communicates using a
	///  custom network protocol with the libgit2 library.
	/// </summary>
	public interface IGitRpcSmartSubtransport
	{
		/// <summary>
		/// cred must be assigned before any return. Because methods is a params array, a caller may
		/// pass no types, and the implementation then receives an empty array.
		/// </summary>
		int AcquireCredentials(out IGitCredentials cred, string user,  params Type[] methods);
		int CertificateCheck( IGitCertificate cert, bool valid,string hostname);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	public interface IGitSecureUsernamePasswordCredentials
	{
		System.Security.SecureString Password { get; }
		string Username { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  A class that that captures a person and a timestamp.
	/// </summary>
	public interface IGitSignature
	{
		/// <summary>
		/// When is a DateTimeOffset. Two signatures with the same instant but different offsets are
		/// therefore not equal as DateTimeOffset.EqualsExact values, though == treats them as
		/// equal.
		/// </summary>
		string Name { get; }
		string Email { get; }
		DateTimeOffset When { get; }
	}

	public interface IGitSignatureInfo
	{
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Information about similarity for renames
	/// </summary>
	public interface IGitSimilarityOptions
	{
		int BreakRewriteThreshold { get; }
		int CopyThreshold { get; }
		int RenameFromRewriteThreshold { get; }
		int RenameLimit { get; }
		int RenameThreshold { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  This class is a minimal set of the actions that must be implemented
	///  when writing a custom smart subtransport.
	/// </summary>
	public interface IGitSmartSubtransport
	{
		int AcquireCredentials(out IGitCredentials cred, string user,  params Type[] methods);
		int CertificateCheck( IGitCertificate cert, bool valid,string hostname);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	public interface IGitSmartSubtransportRegistrationData
	{
		string Scheme { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  These options are used when registering a custom smart subtransport.
	/// </summary>
	/// <typeparam name="T">The subtransport type that is going to be registered.</typeparam>
	public interface IGitSmartSubtransportRegistration<T> where T : new()
	{
		/// <summary>
		/// T is bound by new(), so only a non-abstract type with a public parameterless constructor
		/// can be registered. This lets an implementation create instances with new T().
		/// </summary>
		string Scheme { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  This class is a minimal set of the actions that must be implemented
	///  when writing the stream implementation of a smart subtransport.
	/// </summary>
	public interface IGitSmartSubtransportStream
	{
		IGitSmartSubtransport SmartTransport { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		/// <summary>
		/// bytesRead has to be assigned on every return path. Write has no matching out value, so
		/// it reports nothing beyond its int result.
		/// </summary>
		int Read( Stream dataStream, long length, out long bytesRead);
		string ToString();
		int Write( Stream dataStream, long length);
	}

	/// <summary>
	///  Options for staging files
	/// </summary>
	public interface IGitStageOptions
	{
		IGitExplicitPathsOptions ExplicitPathsOptions { get; }
		bool IncludeIgnored { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  A class that represents a git stash.
	/// </summary>
	public interface IGitStash
	{
		string CanonicalName { get; }
		string FriendlyName { get; }
		string Message { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}

	/// <summary>
	///  Stash apply options
	/// </summary>
	public interface IGitStashApplyOptions
	{
		GitStashApplyModifiers ApplyModifiers { get; }
		IGitCheckoutOptions CheckoutOptions { get; }
		IGitHandlers_StashApplyProgressHandler ProgressHandler { get; }
		Type GetType();
	}

	/// <summary>
	///  Collection of stashed states within a repository.
	/// </summary>
	public interface IGitStashCollection : IEnumerable<IGitStash>, IEnumerable
	{
		IGitStash this[int index] { get; }
		IGitStash Add( IGitSignature stasher);
		IGitStash Add( IGitSignature stasher, GitStashModifiers options);
		IGitStash Add( IGitSignature stasher,  string message);
		IGitStash Add( IGitSignature stasher, string message, GitStashModifiers options);
		GitStashApplyStatus Apply(int index);
		GitStashApplyStatus Apply(int index, IGitStashApplyOptions options);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		GitStashApplyStatus Pop(int index);
		GitStashApplyStatus Pop(int index, IGitStashApplyOptions options);
		void Remove(int index);
		string ToString();
	}

	/// <summary>
	///  Represents an entry in the RepositoryStatus class.
	/// </summary>
	public interface IGitStatusEntry
	{
		string FilePath { get; }
		IGitRenameDetails HeadToIndexRenameDetails { get; }
		IGitRenameDetails IndexToWorkDirRenameDetails { get; }
		GitFileStatus State { get; }
	}

	/// <summary>
	///  Options provided to a RepositoryStatus object.
	/// </summary>
	public interface IGitStatusOptions 
	{
		bool DetectRenamesInIndex { get; }
		bool DetectRenamesInWorkDir { get; }
		bool DisablePathSpecMatch { get; }
		bool ExcludeSubmodules { get; }
		bool IncludeIgnored { get; }
		bool IncludeUnaltered { get; }
		bool IncludeUntracked { get; }
		/// <summary>
		/// PathSpec is the only settable member here; every other option is read-only through this
		/// interface.
		/// </summary>
		string[] PathSpec { get; set; }
		bool RecurseIgnoredDirs { get; }
		bool RecurseUntrackedDirs { get; }
		GitStatusShowOption Show { get; }
		Type GetType();
	}

	/// <summary>
	///  Represents a submodule
	/// </summary>
	public interface IGitSubmodule
	{
		GitSubmoduleRecurse FetchRecurseSubmodulesRule { get; }
		IGitObjectId HeadCommitId { get; }
		GitSubmoduleIgnore IgnoreRule { get; }
		IGitObjectId IndexCommitId { get; }
		string Name { get; }
		string Path { get; }
		GitSubmoduleUpdate UpdateRule { get; }
		string Url { get; }
		IGitObjectId WorkDirCommitId { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		GitSubmoduleStatus RetrieveStatus();
		string ToString();
	}

	/// <summary>
	///  Collection of info about submodules in a repository.
	/// </summary>
	public interface IGitSubmoduleCollection : IEnumerable<IGitSubmodule>, IEnumerable
	{
		IGitSubmodule this[ string name] { get; }
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		void Init( string name, bool overwrite);
		void Update( string name,  IGitSubmoduleUpdateOptions options);
		string ToString();
	}

	/// <summary>
	///  Extensions for submodules
	/// </summary>
	public interface IGitSubmoduleExtensions
	{
		/// <summary>
		/// These are ordinary instance members rather than C# extension methods, so calling them
		/// needs an implementing object.
		/// </summary>
		bool IsUnmodified( GitSubmoduleStatus status);
		bool IsWorkingDirectoryDirty( GitSubmoduleStatus status);
	}
}

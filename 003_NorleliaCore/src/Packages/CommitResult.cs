namespace Norlelia.Core.Packages
{
	#region Enum: CommitResult

	/// <summary>
	/// Result of committing a package into source control, or of the checks before it.
	/// </summary>
	public enum CommitResult
	{
		/// <summary>The package can be (or was) committed.</summary>
		Success = 0,
		Ok = Success,
		/// <summary>The package has no changes to commit.</summary>
		NoChangesToCommit = 1,
		/// <summary>The custom package of the workspace is never committed.</summary>
		ErrorCustomPackageCommit = 2,
		/// <summary>A package installed as assembly only is not committed.</summary>
		ErrorBinaryPackageCommit = 3,
		/// <summary>The package has no working copy.</summary>
		ErrorPackageIsNotUnderRevisionControl = 4,
		/// <summary>Another user holds a lock on the package.</summary>
		ErrorPackageIsLockedByAnotherUser = 5,
		/// <summary>The working copy is older than the repository.</summary>
		ErrorWorkingCopyIsOutdated = 6
	}

	#endregion
}

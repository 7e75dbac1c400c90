namespace Norlelia.Common.Git {
	/// <summary>
	/// Called before an operation on a repository (or submodule) starts; false skips it.
	/// </summary>
	public interface IGitHandlers_RepositoryOperationStarting {
		bool Invoke(IGitRepositoryOperationContext context);
	}
}

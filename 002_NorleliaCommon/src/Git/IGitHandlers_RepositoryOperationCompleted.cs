namespace Norlelia.Common.Git {
	/// <summary>
	/// Called when an operation on a repository (or submodule) has finished.
	/// </summary>
	public interface IGitHandlers_RepositoryOperationCompleted {
		void Invoke(IGitRepositoryOperationContext context);
	}
}

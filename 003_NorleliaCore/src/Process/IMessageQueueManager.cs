namespace Norlelia.Core.Process
{
	using System;

	/// <summary>
	/// Provides access to base interfaces with messaging queue.
	/// </summary>
	public interface IMessageQueueManager : IDisposable
	{
		/// <summary>
		/// Separate queues for the flow engine and the task executor.
		/// </summary>
		IMessageQueueManagerItem FlowEngineInstance { get; }

		IMessageQueueManagerItem TaskExecutorInstance { get; }

		bool IsExternalQueue { get; }
	}
}

namespace Norlelia.Core.Process
{
	using System;

	/// <summary>
	/// Provides interface of messaging queues.
	/// </summary>
	public interface IMessageQueueManagerItem : IDisposable
	{

		/// <summary>
		/// Called when <see cref="TaskServiceQueueItem" /> has been received.
		/// </summary>
		event Action<TaskServiceQueueItem> ReceiveMessage;
		
		/// <summary>
		/// Called when an error occurred in the queue.
		/// </summary>
		event Action<string> Error;

		/// <summary>
		/// Sends the message to the queue.
		/// </summary>
		/// <param name="message">queue item.</param>
		/// <param name="priority">Message priority (0 - low, 255 - high).</param>
		void Send(TaskServiceQueueItem message, byte priority = 0);
	}
}

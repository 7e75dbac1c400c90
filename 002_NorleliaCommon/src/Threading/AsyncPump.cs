namespace Norlelia.Common.Threading
{
	using System;
	using System.Collections.Concurrent;
	using System.Threading;
	using System.Threading.Tasks;

	#region Class: AsyncPump

	/// <summary>
	/// Runs an asynchronous operation to its end from synchronous code: its continuations run on the calling
	/// thread, so a caller with a synchronization context of its own cannot deadlock on them.
	/// </summary>
	public static class AsyncPump
	{
		#region Class: SingleThreadSynchronizationContext

		private sealed class SingleThreadSynchronizationContext : SynchronizationContext
		{
			private readonly BlockingCollection<Tuple<SendOrPostCallback, object>> _queue =
				new BlockingCollection<Tuple<SendOrPostCallback, object>>();

			public override void Post(SendOrPostCallback d, object state) {
				_queue.Add(Tuple.Create(d, state));
			}

			public void RunOnCurrentThread() {
				foreach (Tuple<SendOrPostCallback, object> workItem in _queue.GetConsumingEnumerable()) {
					workItem.Item1(workItem.Item2);
				}
			}

			public void Complete() {
				_queue.CompleteAdding();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Runs <paramref name="func"/> and returns the result of its task; the task's exception is rethrown.
		/// </summary>
		public static T Run<T>(Func<Task<T>> func) {
			ValidateUtilities.CheckArgumentNull(func, nameof(func));
			SynchronizationContext previousContext = SynchronizationContext.Current;
			var context = new SingleThreadSynchronizationContext();
			SynchronizationContext.SetSynchronizationContext(context);
			try {
				Task<T> task = func();
				if (task == null) {
					throw new InvalidOperationException("No task provided.");
				}
				task.ContinueWith(_ => context.Complete(), TaskScheduler.Default);
				context.RunOnCurrentThread();
				return task.GetAwaiter().GetResult();
			} finally {
				SynchronizationContext.SetSynchronizationContext(previousContext);
			}
		}

		#endregion
	}

	#endregion
}

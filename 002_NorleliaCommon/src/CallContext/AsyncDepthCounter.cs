using System.Threading;

namespace Norlelia.Common.CallContext
{
	/// <summary>
	/// Provides asynchronous call depth tracking by maintaining a depth counter that is isolated to
	/// the logical execution flow (AsyncLocal) and associated with the current managed thread.
	/// </summary>
	internal class AsyncDepthCounter
	{
		/// <summary>
		/// AsyncLocal lets the value flow into child async operations, but changes made there do
		/// not flow back to the caller.
		/// </summary>
		private readonly AsyncLocal<AsyncDepthCounterValue> _stackDepth = new AsyncLocal<AsyncDepthCounterValue>();

		/// <summary>
		/// Resets the asynchronous depth counter to its default empty state.
		/// </summary>
		public void Reset()
		{
			// Empty has thread id 0 and depth 0, so the next GetCurrentValue starts a fresh value
			// at depth 1.
			_stackDepth.Value = AsyncDepthCounterValue.Empty;
		}

		/// <summary>
		/// Retrieves the current asynchronous depth counter value. Creates a new instance with an incremented
		/// depth value if no counter exists in the current context or if the context belongs to a different thread.
		/// </summary>
		/// <returns>The current <see cref="AsyncDepthCounterValue"/> containing the thread identifier and depth level.</returns>
		public AsyncDepthCounterValue GetCurrentValue()
		{
			// The depth grows only when the flow is seen on a thread other than the stored owner.
			int currentThreadId = Thread.CurrentThread.ManagedThreadId;
			AsyncDepthCounterValue value = _stackDepth.Value;
			if (value == null || value.ThreadId != currentThreadId)
			{
				// Example: the first call on thread 5 stores (5, 1). After resuming on thread 7 it
				// stores (7, 2). Further calls on thread 7 return (7, 2) unchanged.
				var newDepth = (value?.Depth ?? 0) + 1;
				value = new AsyncDepthCounterValue(currentThreadId, newDepth);
				_stackDepth.Value = value;
			}

			return value;
		}
	}

	internal sealed class AsyncDepthCounterValue
	{
		public static AsyncDepthCounterValue Empty { get; } = new AsyncDepthCounterValue(0, 0);

		public AsyncDepthCounterValue(int ownerThreadId, int depth)
		{
			ThreadId = ownerThreadId;
			Depth = depth;
		}

		/// <summary>
		/// Copies both fields, giving an equal but separate instance.
		/// </summary>
		public AsyncDepthCounterValue(AsyncDepthCounterValue depthCounter)
		{
			Depth = depthCounter.Depth;
			ThreadId = depthCounter.ThreadId;
		}

		public int ThreadId { get; }
		public int Depth { get; }

		/// <summary>
		/// Value equality on thread id and depth, so separately created counters with the same
		/// numbers compare equal.
		/// </summary>
		private bool Equals(AsyncDepthCounterValue other)
			=> ThreadId == other.ThreadId && Depth == other.Depth;

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			return obj is AsyncDepthCounterValue value && Equals(value);
		}

		public override int GetHashCode()
		{
			// The tuple hash combines both fields, consistent with Equals.
			return (ThreadId, Depth).GetHashCode();
		}
	}
}

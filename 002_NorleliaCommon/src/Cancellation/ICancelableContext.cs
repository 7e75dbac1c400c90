/*
 * Contract for a cancellable unit of work: its token, activation as ambient state, and delayed
 * cancel.
 */
using System;
using System.Threading;

namespace Norlelia.Common.Cancellation {
	internal interface ICancelableContext : IDisposable {
		CancellationToken Token { get; }
		CancelableContextSuppressor Activate();
		void Cancel(TimeSpan? gracePeriod = null);
	}
}

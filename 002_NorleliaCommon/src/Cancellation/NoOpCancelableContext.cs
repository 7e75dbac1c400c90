/*
 * Inert ICancelableContext shared through a single instance: its token is CancellationToken.None,
 * Activate returns a suppressor that restores nothing, and Cancel and Dispose do nothing.
 */
using System;
using System.Threading;

namespace Norlelia.Common.Cancellation
{
    internal sealed class NoOpCancelableContext : ICancelableContext
    {
        public static ICancelableContext Instance { get; } = new NoOpCancelableContext();
        public CancellationToken Token => CancellationToken.None;

        public CancelableContextSuppressor Activate()
        {
            return default;
        }

        public void Cancel(TimeSpan? gracePeriod = null)
        {

        }

        public void Dispose()
        {
        }
    }
}

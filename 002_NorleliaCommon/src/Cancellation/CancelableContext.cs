/*
 * Gives a unit of work its own cancellation token and publishes it as the ambient state of an
 * IContextCancellationToken, so nested code can check for cancellation without a token parameter.
 * Activate installs a state that depends on the reentrancy mode of the state already active. It
 * returns a suppressor whose Dispose puts the earlier state back. Cancel first arms a delayed
 * cancellation and cancels at once when called again.
 */
using System;
using System.Threading;

namespace Norlelia.Common.Cancellation
{
    internal sealed class CancelableContext : ICancelableContext
    {
        private readonly IContextCancellationToken _contextCancellationToken;
        private readonly CancelableContextReentrancyMode _reentrancyMode;
        private volatile bool _cancelRequested;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Default grace period of 90 seconds, read on each Cancel call made without a period.
        /// </summary>
        internal static Func<TimeSpan> GracePeriodProvider { get; set; } = () => TimeSpan.FromSeconds(90);
        /// <summary>
        /// Its state lives in a [ThreadStatic] field, so each thread sees only what was activated
        /// on that thread.
        /// </summary>
        public static IContextCancellationToken ThreadLocalCancellationToken { get; } = new ThreadLocalContextCancellationTokenImpl();

        public CancelableContext(IContextCancellationToken contextCancellationToken,
            CancelableContextReentrancyMode reentrancyMode = CancelableContextReentrancyMode.IgnoreNested)
        {
            _contextCancellationToken = contextCancellationToken;
            _reentrancyMode = reentrancyMode;
        }

        public CancellationToken Token => _cancellationTokenSource.Token;

        /// <summary>
        /// Installs the given state, with null clearing it, and disposes the state it replaces,
        /// which releases any linked source made by Combine.
        /// </summary>
        internal void Deactivate(ContextCancellationState state = null)
        {
            ContextCancellationState current = _contextCancellationToken.State;
            _contextCancellationToken.State = state;
            current?.Dispose();
        }

        /// <summary>
        /// Example: a first Cancel() with the default period calls CancelAfter(90 s), while a
        /// second call or Cancel(TimeSpan.Zero) cancels immediately.
        /// </summary>
        public void Cancel(TimeSpan? gracePeriod = null)
        {
            if (_cancelRequested || gracePeriod == TimeSpan.Zero)
            {
                _cancellationTokenSource.Cancel();
                return;
            }

            _cancelRequested = true;

            TimeSpan timeToCancel = gracePeriod ?? GracePeriodProvider();
            _cancellationTokenSource.CancelAfter(timeToCancel);
        }

        public CancelableContextSuppressor Activate()
        {
            CancellationToken newToken = _cancellationTokenSource.Token;
            ContextCancellationState previous = _contextCancellationToken.State;
            // IgnoreNested keeps the outer state and returns a default suppressor; its null
            // context makes Dispose a no-op.
            if (previous != null)
            {
                if (previous.ReentrancyMode == CancelableContextReentrancyMode.IgnoreNested)
                {
                    return default;
                }

                if (previous.ReentrancyMode == CancelableContextReentrancyMode.Combine)
                {
                    CancellationToken combinedToken = previous.CancellationToken;
                    // A matching token means this context is already the active one, so nothing is
                    // linked.
                    if (combinedToken == newToken)
                    {
                        return default;
                    }

                    // The linked token cancels when either token does; its source is kept as
                    // DisposableResource so that replacing the state disposes it.
                    CancellationTokenSource tokenSource = CancellationTokenSource.CreateLinkedTokenSource(combinedToken, newToken);
                    _contextCancellationToken.State = new ContextCancellationState
                    {
                        DisposableResource = tokenSource,
                        CancellationToken = tokenSource.Token,
                        ReentrancyMode = _reentrancyMode
                    };
                    return new CancelableContextSuppressor(this, previous);
                }
            }
            // Reached for Replace or when nothing is active: this context's token alone governs
            // until the suppressor is disposed.
            _contextCancellationToken.State = new ContextCancellationState
            {
                CancellationToken = newToken,
                ReentrancyMode = _reentrancyMode
            };
            return new CancelableContextSuppressor(this, previous);
        }

        public void Dispose()
        {
            _cancellationTokenSource?.Dispose();
        }

        private class ThreadLocalContextCancellationTokenImpl : IContextCancellationToken
        {
            [ThreadStatic]
            private static ContextCancellationState _state;

            public ContextCancellationState State
            {
                get => _state;
                set => _state = value;
            }

            public void ThrowIfCancellationRequested()
            {
                ContextCancellationState currentCancellationState = _state;
                currentCancellationState?.CancellationToken.ThrowIfCancellationRequested();
            }
        }
    }

    /// <summary>
    /// Each suppressor reinstalls its own saved state, so nested suppressors must be disposed
    /// innermost first.
    /// </summary>
    public readonly struct CancelableContextSuppressor : IDisposable
    {
        private readonly CancelableContext _context;
        private readonly ContextCancellationState _previousState;

        internal CancelableContextSuppressor(CancelableContext context, ContextCancellationState previousState)
        {
            _context = context;
            _previousState = previousState;
        }

        public void Dispose()
        {
            _context?.Deactivate(_previousState);
        }
    }
}

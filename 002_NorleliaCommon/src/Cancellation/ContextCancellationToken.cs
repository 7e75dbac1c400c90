/*
 * Instance-held cancellation holder: unlike the thread-static one, its state is shared by every
 * thread using the same instance, and a check with no state does nothing.
 */
using System.Runtime.CompilerServices;

namespace Norlelia.Common.Cancellation
{
    internal class ContextCancellationToken : IContextCancellationToken
    {
        private ContextCancellationState _state = null;

        public ContextCancellationState State
		{
			get => _state;
			set => _state = value;
		}

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void ThrowIfCancellationRequested() => _state?.CancellationToken.ThrowIfCancellationRequested();
    }
}

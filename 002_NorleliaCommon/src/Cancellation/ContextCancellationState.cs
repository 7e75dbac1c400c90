/*
 * The ambient cancellation record: the token to check, the mode for nested activations, and an
 * optional resource released when the record is replaced.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Norlelia.Common.Cancellation
{
	internal sealed class ContextCancellationState : IDisposable
	{
		public IDisposable DisposableResource { get; set;}
		public CancellationToken CancellationToken { get; set; }
		public CancelableContextReentrancyMode ReentrancyMode { get; set; }
		
		public void Dispose()
		{
			DisposableResource?.Dispose();
		}
	}
}

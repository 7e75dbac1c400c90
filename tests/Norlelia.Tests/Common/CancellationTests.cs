/*
 * Checks how CancelableContext activations set and restore the shared ContextCancellationToken
 * state, and when Cancel takes effect. Also checks that CircuitBreaker throws when an id repeats.
 */
namespace Norlelia.Tests.Common
{
	using System;
	using System.Threading;
	using Norlelia.Common;
	using Norlelia.Common.Cancellation;
	using Xunit;

	public class CancellationTests
	{
		[Fact]
		public void CancelableContextStates() {
			var contextToken = new ContextCancellationToken();
			using (var outer = new CancelableContext(contextToken, CancelableContextReentrancyMode.Combine))
			using (var inner = new CancelableContext(contextToken)) {
				Assert.Null(contextToken.State);
				using (outer.Activate()) {
					// Activating outer makes its token the shared state; before any activation the
					// state is null.
					Assert.Equal(outer.Token, contextToken.State.CancellationToken);
					using (inner.Activate()) {
						// With inner active, canceling outer at zero delay still makes the shared
						// token throw, while inner's own token stays uncanceled.
						outer.Cancel(TimeSpan.Zero);
						Assert.Throws<OperationCanceledException>(() => contextToken.ThrowIfCancellationRequested());
						Assert.False(inner.Token.IsCancellationRequested);
					}
					// Disposing inner's activation restores outer as the state, and disposing
					// outer's clears it.
					Assert.Equal(outer.Token, contextToken.State.CancellationToken);
				}
				Assert.Null(contextToken.State);
			}
		}

		[Fact]
		public void CancelTwiceCancelsAtOnce() {
			using (var context = new CancelableContext(new ContextCancellationToken())) {
				// The first Cancel does not cancel the token yet; only the second does.
				context.Cancel();
				Assert.False(context.Token.IsCancellationRequested);
				context.Cancel();
				Assert.True(context.Token.IsCancellationRequested);
			}
		}

		[Fact]
		public void CircuitBreakerOpensOnRepeatedItem() {
			// The formatter builds the message from the item and all ids seen, so repeating id 1
			// on "c" gives "c: 1,2,1".
			var breaker = new CircuitBreaker<string, int>((item, ids) => item + ": " + string.Join(",", ids));
			breaker.Check("a", 1);
			breaker.Check("b", 2);
			var error = Assert.Throws<InvalidOperationException>(() => breaker.Check("c", 1));
			Assert.Equal("c: 1,2,1", error.Message);
		}
	}
}

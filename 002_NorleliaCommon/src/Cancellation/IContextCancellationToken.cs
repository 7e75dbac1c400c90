/*
 * Holder of the ambient cancellation state that nested code checks against.
 */
namespace Norlelia.Common.Cancellation
{
    internal interface IContextCancellationToken
    {
        ContextCancellationState State { get; set; }
        void ThrowIfCancellationRequested();
    }
}

/*
 * Decides how Activate treats a new context when another is already active.
 */
namespace Norlelia.Common.Cancellation
{
    internal enum CancelableContextReentrancyMode
	{
		IgnoreNested,
		Replace,
		Combine,
	}
}

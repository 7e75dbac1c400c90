/*
 * Stores in one byte whether a timer ignores missed firings or fires at once.
 */
namespace Norlelia.Core.Process
{
	public enum TimerMisfireInstructionType : byte
	{
		IgnoreMisfires = 0,
		FireNow = 1,
	}
}

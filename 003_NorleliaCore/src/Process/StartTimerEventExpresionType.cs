namespace Norlelia.Core.Process
{
	/// <summary>
	/// Byte-backed with explicit values, so the numbers stay fixed even if members move.
	/// </summary>
	public enum StartTimerEventExpresionType : byte
	{
		SingleRun = 0,
		MinuteHour = 1,
		Day = 2,
		Week = 3,
		Month = 4,
		Year = 5,
		CustomCronExpression = 6,
		// The name StartTimerScheduleSynchronizer uses for a timer that fires once, at its start time.
		Absolute = SingleRun,
	}
}

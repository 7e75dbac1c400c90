/*
 * Units for process durations, from minutes up to months.
 */
namespace Norlelia.Core.Process
{

	#region Enum: ProcessDurationPeriod

	public enum ProcessDurationPeriod
	{
		Minutes,
		Hours,
		Days,
		Weeks,
		Months
	}

	#endregion
}

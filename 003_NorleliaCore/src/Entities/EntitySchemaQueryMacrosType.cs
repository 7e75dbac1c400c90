namespace Norlelia.Core.Entities
{

	#region Enum: EntitySchemaQueryMacrosType

	/// <summary>
	/// Macro that a query filter compares a column with: a value of the current user or a period
	/// relative to the current time. The codes of the primary column macros are those that clients
	/// send (34, 35, 36).
	/// </summary>
	public enum EntitySchemaQueryMacrosType
	{
		None = 0,
		CurrentUser,
		CurrentUserContact,
		CurrentHour,
		CurrentPreviousHour,
		CurrentNextHour,
		CurrentHoursInterval,
		CurrentPreviousHoursInterval,
		CurrentDate,
		CurrentPreviousDate,
		CurrentNextDate,
		CurrentDaysInterval,
		CurrentPreviousDaysInterval,
		CurrentWeek,
		CurrentPreviousWeek,
		CurrentNextWeek,
		CurrentMonth,
		CurrentPreviousMonth,
		CurrentNextMonth,
		CurrentQuarter,
		CurrentPreviousQuarter,
		CurrentNextQuarter,
		CurrentHalfYear,
		CurrentPreviousHalfYear,
		CurrentNextHalfYear,
		CurrentYear,
		CurrentPreviousYear,
		CurrentNextYear,
		YearDayValue,
		YearWeekValue,
		MonthDayValue,
		MonthWeekValue,
		HourMinuteValue,
		PrimaryColumnValue = 34,
		PrimaryDisplayColumnValue = 35,
		PrimaryImageColumnValue = 36
	}

	#endregion

}

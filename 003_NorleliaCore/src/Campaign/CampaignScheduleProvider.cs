/*
 * Computes the next UTC minute at which a campaign schema should fire. GetNextJobUtcFireTime uses
 * the previous fire time as the benchmark, or the current clock rounded to the minute on a first
 * start. It asks GetElementFireTime for a time for each transition element and keeps the earliest.
 * If some start event has no outgoing flow, it also considers the next step on the default period
 * grid from RoundedToDefault. An element with its own time of day fires at that time today or
 * tomorrow, and an element without one falls back to the default grid.
 */
using System;
using System.Linq;

namespace Norlelia.Core.Campaign
{
	[AttributeUsage(AttributeTargets.Property)]
	public class UtcConversionAttribute : Attribute
	{
		public UtcConversionAttribute() { }
	}

	public class CampaignScheduleProvider
	{
		private DateTime RoundToMinutes(DateTime time) {
			// Drops seconds and sub-second ticks and stamps the result as Utc whatever Kind the
			// input had, so all later comparisons are at whole-minute precision.
			return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0, DateTimeKind.Utc);
		}

		protected DateTime GetElementFireTime(CampaignSchemaElement campaignSchemaElement,
			int defaultCampaignFireTime, DateTime benchmarkUtcDateTime, bool isCurrentFireTime,
			bool isFirstStart) {
			DateTime utcNow = RoundToMinutes(benchmarkUtcDateTime);
			TimeSpan? timeSpan = GetElementConditionFireTime(campaignSchemaElement);
			if (timeSpan == null) {
				return RoundedToDefault(defaultCampaignFireTime, utcNow, isCurrentFireTime, isFirstStart);
			}
			int timeSpanTotalMinutes = (int)timeSpan.Value.TotalMinutes;
			int utcNowTimeTotalMinutes = (int)utcNow.TimeOfDay.TotalMinutes;
			// Example: the element time is 09:00 (540) and the benchmark is 10:30 (630), so 540 <
			// 630 and the result is tomorrow at 09:00. On an exact minute match, the time moves to
			// tomorrow unless the current or first-start flag lets the same minute count.
			if (timeSpanTotalMinutes < utcNowTimeTotalMinutes
				|| timeSpanTotalMinutes == utcNowTimeTotalMinutes && !isCurrentFireTime && !isFirstStart) {
				timeSpan = timeSpan.Value.Add(TimeSpan.FromDays(1));
			}
			return utcNow.Date.AddMinutes(timeSpan.Value.TotalMinutes);
		}

		internal DateTime RoundedToDefault(int defaultCampaignFireTime, DateTime benchmarkUtcDateTime,
			bool isCurrentFireTime, bool isFirstStart) {
			DateTime utcNow = RoundToMinutes(benchmarkUtcDateTime);
			int timeOfDayMinutes = (int)utcNow.TimeOfDay.TotalMinutes;
			// This is the number of minutes to the next multiple of the period. With a period of
			// 15 at 10:37 (637 minutes), 637 % 15 = 7, so delta = 8 and the result is 10:45. At
			// 10:30, 630 % 15 = 0 and delta = 15. A period of zero makes the modulo throw
			// DivideByZeroException.
			int delta = defaultCampaignFireTime - timeOfDayMinutes % defaultCampaignFireTime;
			if (isCurrentFireTime || isFirstStart) {
				// When the benchmark already lies on the grid, delta equals the period and becomes
				// 0, so the current minute itself is returned.
				delta = Math.Abs(delta - defaultCampaignFireTime) > 0 ? delta : 0;
			}
			else {
				delta = delta != 0 ? delta : defaultCampaignFireTime;
			}
			return utcNow.AddMinutes(delta);
		}

		/// <summary>
		/// Virtual, so a subclass can replace the element's own time lookup. A null result sends
		/// the caller to the default-period grid.
		/// </summary>
		internal virtual TimeSpan? GetElementConditionFireTime(CampaignSchemaElement campaignSchemaElement) {
			return campaignSchemaElement.GetFireTime();
		}

		/// <summary>
		/// Takes the earliest fire time over all transition elements, and also the default period
		/// when some start event has no outgoing flow. With no transitions and no such start event it
		/// returns DateTime.MaxValue.
		/// </summary>
		internal DateTime GetNextJobUtcFireTime(CampaignSchema schema, DateTime? previousFireTime) {
			var startFlows = schema.FlowElements.Where(x => x.ElementType == CampaignSchemaElementType.Transition);
			bool haveNonConditionalElement = schema.FlowElements.Any(
				x => x.ElementType == CampaignSchemaElementType.StartEvent && !x.Outgoings.Any());
			bool isFirstStart = !previousFireTime.HasValue;
			// An explicit previous time is not rounded here, but both fire-time helpers round it
			// before use.
			DateTime utcNow = previousFireTime ?? RoundToMinutes(DateTime.UtcNow);
			int defaultCampaignFireTime = schema.DefaultCampaignFirePeriod;
			DateTime nearestUtcFireTime = DateTime.MaxValue;
			foreach (var campaignSchemaElement in startFlows) {
				DateTime utcFireTime = GetElementFireTime(campaignSchemaElement, defaultCampaignFireTime,
					utcNow, false, isFirstStart);
				if (utcFireTime < nearestUtcFireTime) {
					nearestUtcFireTime = utcFireTime;
				}
			}
			if (!haveNonConditionalElement) {
				return nearestUtcFireTime;
			}
			DateTime roundedUtcFireTime = RoundedToDefault(defaultCampaignFireTime, utcNow,
				false, isFirstStart);
			if (roundedUtcFireTime < nearestUtcFireTime) {
				nearestUtcFireTime = roundedUtcFireTime;
			}
			return nearestUtcFireTime;
		}

		/// <summary>
		/// Overload for callers that never treat the call as a first start.
		/// </summary>
		internal DateTime GetElementFireTime(CampaignSchemaElement campaignSchemaElement,
			int defaultCampaignFireTime, DateTime benchmarkUtcDateTime, bool isCurrentFireTime) {
			return GetElementFireTime(campaignSchemaElement, defaultCampaignFireTime, benchmarkUtcDateTime,
				isCurrentFireTime, isFirstStart: false);
		}
	}
}

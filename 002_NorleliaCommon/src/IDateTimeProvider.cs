/*
 * Abstraction over the clock, so current UTC and local time can be supplied from outside.
 */
using System;

namespace Norlelia.Common
{
	public interface IDateTimeProvider
	{
		DateTime UtcNow { get; }
		DateTime Now { get; }

		DateTime ToDateTime(TimeSpan time);
	}
}

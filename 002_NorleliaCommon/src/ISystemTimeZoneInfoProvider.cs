/*
 * Contract for listing system time zones by an integer offset, or for getting the first of them.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common
{
    internal interface ISystemTimeZoneInfoProvider
    {
        IEnumerable<TimeZoneInfo> GetSystemTimeZones(int offset);
        TimeZoneInfo GetFirstOrDefaultSystemTimeZone(int offset);
    }
}

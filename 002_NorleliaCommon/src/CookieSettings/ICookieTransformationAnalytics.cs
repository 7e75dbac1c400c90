/*
 * Contract for recording legacy cookie use and writing what was collected to a log.
 */
namespace Norlelia.Common.CookieSettings {
	internal interface ICookieTransformationAnalytics
	{
		void RecordLegacyCookieUsage(string userIdentifier, string userAgent);
		void DumpToLogger(object state);
	}
}
